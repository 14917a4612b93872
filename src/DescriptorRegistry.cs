/*
 * Maps one-byte message codes to descriptors that construct message objects, using a fixed static
 * table of every known descriptor and a per-instance table of the ones currently active. Register
 * and Unregister activate or drop one descriptor by name and set or clear the flag of its group.
 * CommitRegistrations then activates every table entry whose group is enabled, and Create builds a
 * fresh message from the active entry for a received code. Two descriptors sharing a code cannot
 * be active together, because each activation path checks the slot first and throws a conflict
 * error.
 */
using System;
using System.Globalization;
using System.Collections.Generic;

internal sealed class DescriptorRegistry
{
    // Tabelle der Nachrichtentypen, die über ihren Code erzeugt werden

    readonly DescriptorRegistry.Descriptor[] activeDescriptors;
    /// <summary>
    /// Indexed by descriptor Group; the table's groups run from 0 to 30, matching the 31 flags
    /// allocated in the constructor.
    /// </summary>
    readonly bool[] enabledGroups;

    /// <summary>
    /// Codes here are not unique: 60 belongs to groups 15, 19 and 22, and 31 to groups 28 and 29,
    /// so only one entry of each shared code can hold its slot at a time.
    /// </summary>
    internal static readonly DescriptorRegistry.Descriptor[] Descriptors;
    private static readonly IDictionary<string, DescriptorRegistry.Descriptor> descriptorsByName;

    public DescriptorRegistry()
    {
        enabledGroups = new bool[31];
        // Indexed directly by message code, so 101 slots cover codes 0 to 100, the highest code in
        // the table; a null slot means the code is inactive.
        activeDescriptors = new DescriptorRegistry.Descriptor[101];
    }

    /// <summary>
    /// After this, Create throws for every code until descriptors are registered again.
    /// </summary>
    public void ClearAll()
    {
        Array.Clear(enabledGroups, 0, enabledGroups.Length);
        Array.Clear(activeDescriptors, 0, activeDescriptors.Length);
    }

    public EncoderBase Create(byte code)
    {
        // erzeugt eine Instanz des aktiven Eintrags mit diesem Code

        if (code > 100)
        {
            // Codes above 100 have no slot, so they are rejected before indexing.
            throw UnknownCode(code);
        }

        DescriptorRegistry.Descriptor descriptor = activeDescriptors[code];
        // An empty slot is split into two errors: a code missing from the static table gets the
        // unknown-code error, while a known but inactive code gets its own ProtocolException.
        if (descriptor == null)
        {
            // in der globalen Liste suchen
            DescriptorRegistry.Descriptor known = null;
            // Only whether some entry has this code matters here, so for a shared code the first
            // match is enough.
            for (int i = 0; i < Descriptors.Length; i++)
            {
                DescriptorRegistry.Descriptor candidate = Descriptors[i];

                if (candidate.Code == code)
                {
                    known = candidate;
                    break;
                }
            }

            if (known == null)
            {
                throw UnknownCode(code);
            }

            throw new ProtocolException(string.Format(CultureInfo.InvariantCulture, StringTable.Lookup(1231901623), new object[]
            {
                code
            }));
        }

        // Each call returns a new instance, never a cached one.
        return descriptor.CreateInstance();
    }

    /// <summary>
    /// Empties the slot of every table code from 3 to 19 and above 30, leaving codes 0 to 2 and 20
    /// to 30 (here 1, 2, 20 and 21) untouched. Group flags stay set, so a later CommitRegistrations
    /// re-activates cleared entries of enabled groups.
    /// </summary>
    public void ResetOutOfRange()
    {
        for (int i = 0; i < Descriptors.Length; i++)
        {
            byte code = Descriptors[i].Code;

            // && binds tighter than ||: code 4 gives 4 > 2 && 4 < 20 and is cleared, while code 21
            // fails both tests and stays.
            if (code > 2 && code < 20 || code > 30)
            {
                activeDescriptors[(int)code] = null;
            }
        }
    }

    public void CommitRegistrations()
    {
        // trägt alle Einträge freigegebener Gruppen als aktiv ein
        for (int i = 0; i < Descriptors.Length; i++)
        {
            DescriptorRegistry.Descriptor candidate = Descriptors[i];
            if (enabledGroups[(int)candidate.Group])
            {
                DescriptorRegistry.Descriptor existing = activeDescriptors[(int)candidate.Code];
                // Entries are processed in table order: with groups 28 and 29 both enabled, entry
                // 28 fills slot 31, then entry 29 finds it taken and the conflict is thrown,
                // leaving the slots set earlier in the loop active. Re-setting a descriptor
                // already in its own slot is not a conflict.
                if (existing != null && existing != candidate)
                {
                    throw Conflict(candidate.Code, candidate.Name, existing.Name);
                }

                activeDescriptors[(int)candidate.Code] = candidate;
            }
        }
    }

    /// <summary>
    /// Fails on a null or unknown name or when another descriptor holds the same code; registering
    /// the same descriptor twice is accepted.
    /// </summary>
    public void Register(string name)
    {
        if (name == null)
        {
            throw new ArgumentNullException(StringTable.Lookup(1231901579));
        }

        // The slot check and both updates happen under the instance lock, so a concurrent Register
        // or Unregister cannot slip in between them.
        lock (this)
        {
            DescriptorRegistry.Descriptor descriptor;

            if (!descriptorsByName.TryGetValue(name, out descriptor))
            {
                throw UnknownName(name);
            }

            DescriptorRegistry.Descriptor existing = activeDescriptors[(int)descriptor.Code];
            if (existing != null && existing != descriptor)
            {
                throw Conflict(descriptor.Code, descriptor.Name, existing.Name);
            }

            // Eintrag aktiv setzen und Gruppe freigeben
            activeDescriptors[(int)descriptor.Code] = descriptor;
            enabledGroups[(int)descriptor.Group] = true;
        }
    }

    /// <summary>
    /// Reverses Register, but throws if a different descriptor holds the slot, so one entry of a
    /// shared code cannot remove another; an already empty slot is accepted.
    /// </summary>
    public void Unregister(string name)
    {
        if (name == null)
        {
            throw new ArgumentNullException(StringTable.Lookup(1231901694));
        }

        lock (this)
        {
            DescriptorRegistry.Descriptor descriptor;

            if (!descriptorsByName.TryGetValue(name, out descriptor))
            {
                throw UnknownName(name);
            }

            DescriptorRegistry.Descriptor existing = activeDescriptors[(int)descriptor.Code];
            if (existing != null && existing != descriptor)
            {
                throw Conflict(descriptor.Code, descriptor.Name, existing.Name);
            }

            // Clearing the group flag also stops CommitRegistrations from re-adding any entry of
            // that group.
            enabledGroups[(int)descriptor.Group] = false;
            activeDescriptors[(int)descriptor.Code] = null;
        }
    }

    /// <summary>
    /// These helpers throw the formatted ProtocolException themselves; the return type only lets
    /// call sites be written as throw statements.
    /// </summary>
    private static ProtocolException UnknownCode(byte code)
    {
        throw new ProtocolException(string.Format(CultureInfo.InvariantCulture, StringTable.Lookup(1231901669), new object[]
        {
            code
        }));
    }

    private static ProtocolException UnknownName(string name)
    {
        throw new ProtocolException(string.Format(CultureInfo.InvariantCulture, StringTable.Lookup(1231901642), new object[]
        {
            name
        }));
    }

    /// <summary>
    /// Format arguments are the new name, the code, then the name already holding that code.
    /// </summary>
    private static ProtocolException Conflict(byte code, string name, string existingName)
    {
        throw new ProtocolException(string.Format(CultureInfo.InvariantCulture, StringTable.Lookup(1231899668), new object[]
        {
            name,
            code,
            existingName
        }));
    }

    static DescriptorRegistry()
    {
        DescriptorRegistry.Descriptors = new DescriptorRegistry.Descriptor[]
        {
            new DescriptorRegistry.TypedDescriptor<RenderContext>(0, StringTable.Lookup(1231906665), 20),
            new DescriptorRegistry.TypedDescriptor<NewKeysMessage>(1, StringTable.Lookup(1231906627), 21),
            new DescriptorRegistry.TypedDescriptor<UpdateInfo>(2, StringTable.Lookup(1231910181), 82),
            new DescriptorRegistry.TypedDescriptor<StartInfo>(3, StringTable.Lookup(1231906759), 92),
            new DescriptorRegistry.TypedDescriptor<DisconnectInfo>(4, StringTable.Lookup(1231904942), 100),
            new DescriptorRegistry.TypedDescriptor<ConnectInfo>(5, StringTable.Lookup(1231904782), 95),
            new DescriptorRegistry.TypedDescriptor<DataInfo>(6, StringTable.Lookup(1231904896), 94),
            new DescriptorRegistry.TypedDescriptor<FaultInfo>(7, StringTable.Lookup(1231904874), 98),
            new DescriptorRegistry.TypedDescriptor<EventData>(8, StringTable.Lookup(1231881896), 53),
            new DescriptorRegistry.TypedDescriptor<UserAuthInfoResponse>(9, StringTable.Lookup(1231901546), 61),
            new DescriptorRegistry.TypedDescriptor<ExitStatusInfo>(10, StringTable.Lookup(1231881814), 51),
            new DescriptorRegistry.TypedDescriptor<ri>(11, StringTable.Lookup(1231906584), 4),
            new DescriptorRegistry.TypedDescriptor<BinaryBlock>(12, StringTable.Lookup(1231906714), 80),
            new DescriptorRegistry.TypedDescriptor<CompleteInfo>(13, StringTable.Lookup(1231910265), 90),
            new DescriptorRegistry.TypedDescriptor<Attachment>(14, StringTable.Lookup(1231906815), 91),
            new DescriptorRegistry.TypedDescriptor<UserAuthInfoRequest>(15, StringTable.Lookup(1231910456), 60),
            new DescriptorRegistry.TypedDescriptor<rb>(16, StringTable.Lookup(1231906596), 3),
            new DescriptorRegistry.TypedDescriptor<CancelInfo>(17, StringTable.Lookup(1231910151), 81),
            new DescriptorRegistry.TypedDescriptor<RetryInfo>(18, StringTable.Lookup(1231904844), 99),
            new DescriptorRegistry.TypedDescriptor<FaultedArgs>(19, StringTable.Lookup(1231909687), 60),
            new DescriptorRegistry.TypedDescriptor<uq>(20, StringTable.Lookup(1231906514), 1),
            new DescriptorRegistry.TypedDescriptor<ChannelCloseInfo>(21, StringTable.Lookup(1231881801), 52),
            new DescriptorRegistry.TypedDescriptor<ia>(22, StringTable.Lookup(1231909634), 60),
            new DescriptorRegistry.TypedDescriptor<PollRequest>(23, StringTable.Lookup(1231906507), 2),
            new DescriptorRegistry.TypedDescriptor<IdleInfo>(24, StringTable.Lookup(1231904802), 93),
            new DescriptorRegistry.TypedDescriptor<ClosedInfo>(25, StringTable.Lookup(1231904999), 96),
            new DescriptorRegistry.TypedDescriptor<ErrorInfo2>(26, StringTable.Lookup(1231904989), 97),
            new DescriptorRegistry.TypedDescriptor<agx>(27, StringTable.Lookup(1231906676), 6),
            new DescriptorRegistry.TypedDescriptor<KexDhGexGroupMessage>(28, StringTable.Lookup(1231906102), 31),
            new DescriptorRegistry.TypedDescriptor<KexDhReplyPacket>(29, StringTable.Lookup(1231906056), 31),
            new DescriptorRegistry.TypedDescriptor<rj>(30, StringTable.Lookup(1231906089), 33)
        };
        // Dictionary.Add throws on a repeated key, so every name in the table must differ or type
        // initialization fails.
        DescriptorRegistry.descriptorsByName = new Dictionary<string, DescriptorRegistry.Descriptor>(DescriptorRegistry.Descriptors.Length);
        for (int i = 0; i < DescriptorRegistry.Descriptors.Length; i++)
        {
            DescriptorRegistry.Descriptor descriptor = DescriptorRegistry.Descriptors[i];
            DescriptorRegistry.descriptorsByName.Add(descriptor.Name, descriptor);
        }
    }

    /// <summary>
    /// Immutable description of one message type: the group that enables it, its lookup name and
    /// the wire code that selects its slot.
    /// </summary>
    internal abstract class Descriptor
    {
        public readonly byte Group;
        public readonly string Name;
        public readonly byte Code;

        public abstract EncoderBase CreateInstance();

        protected Descriptor(byte group, string name, byte code)
        {
            Group = group;
            Name = name;
            Code = code;
        }
    }

    /// <summary>
    /// The new() constraint lets CreateInstance construct the concrete message type directly.
    /// </summary>
    internal sealed class TypedDescriptor<T0> : Descriptor where T0 : EncoderBase, new()
    {
        public TypedDescriptor(byte group, string name, byte code) : base(group, name, code)
        {

        }

        public override EncoderBase CreateInstance()
        {
            return new T0();
        }
    }
}
