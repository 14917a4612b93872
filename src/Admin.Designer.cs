using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;

internal sealed class TypeCriterion : FilterBase
{
    private char targetType;

    internal Ionic.ComparisonOperator comparison;

    public TypeCriterion()
    {
    }

    internal string GetTargetType() => this.targetType.ToString();

    internal void SetTargetType(string value)
    {
        if (value.Length != 1 || (int)value[0] != 68 && (int)value[0] != 70)
            throw new ArgumentException(StringTable.Lookup(1231825788));
        this.targetType = value[0];
    }

    public override string ToString()
    {
        System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(StringTable.Lookup(1231825740));
        stringBuilder.Append(EnumHelper.dwo((Enum)this.comparison)).Append(' ').Append(this.GetTargetType());
        return stringBuilder.ToString();
    }

    internal override bool __nff1b83d18d56bba863a648e3(string basedir)
    {
        bool flag = (int)this.targetType != 68 ? File.Exists(basedir) : Directory.Exists(basedir);
        if (this.comparison != Ionic.ComparisonOperator.EqualTo)
            flag = !flag;
        return flag;
    }

    internal override bool __nff1b83d18d56bba863a648e3(EntryAttributes entry)
    {
        bool flag = (int)this.targetType != 68 ? !entry.fek() : entry.fek();
        if (this.comparison != Ionic.ComparisonOperator.EqualTo)
            flag = !flag;
        return flag;
    }
}

internal sealed class AsyncStateResult : AsyncResultBase
{
    public AsyncStateResult(AsyncCallback acb, object ao)
        : base(acb, ao)
    {
    }
}

internal sealed class RecordEntry2 : ChannelSettings
{
    private string label;

    private uint firstValue;

    private uint secondValue;

    private uint thirdValue;

    private uint fourthValue;

    private IDictionary<ResourceKey, uint> mappings;

    public RecordEntry2()
    {
        this.guh(true);
    }

    public RecordEntry2(string label, uint firstValue, uint secondValue, uint thirdValue, uint fourthValue, IDictionary<ResourceKey, uint> mappings)
        : this()
    {
        this.SetLabel(label);
        this.SetFirstValue(firstValue);
        this.SetSecondValue(secondValue);
        this.SetThirdValue(thirdValue);
        this.SetFourthValue(fourthValue);
        this.SetMappings(mappings);
    }

    [SpecialName]
    public override string __n0cc86401af4c9da7f38e9be7()
    {
        return StringTable.Lookup(1231911639);
    }

    public string GetLabel()
    {
        return this.label;
    }

    public void SetLabel(string value)
    {
        this.label = value;
    }

    public uint GetFirstValue()
    {
        return this.firstValue;
    }

    public void SetFirstValue(uint value)
    {
        this.firstValue = value;
    }

    public uint GetSecondValue()
    {
        return this.secondValue;
    }

    public void SetSecondValue(uint value)
    {
        this.secondValue = value;
    }

    public uint GetThirdValue()
    {
        return this.thirdValue;
    }

    public void SetThirdValue(uint value)
    {
        this.thirdValue = value;
    }

    public uint GetFourthValue()
    {
        return this.fourthValue;
    }

    public void SetFourthValue(uint value)
    {
        this.fourthValue = value;
    }

    public IDictionary<ResourceKey, uint> GetMappings()
    {
        return this.mappings;
    }

    public void SetMappings(IDictionary<ResourceKey, uint> ef)
    {
        this.mappings = ef;
    }

    [SpecialName]
    protected override int __n33ad5f0008c0db2e0da38b6c()
    {
        return -1;
    }

    protected override void __n3904aeb6b1ca7f9b67896b4f()
    {
        base.__n3904aeb6b1ca7f9b67896b4f();
        this.Write(this.GetLabel());
        this.Write(this.GetFirstValue());
        this.Write(this.GetSecondValue());
        this.Write(this.GetThirdValue());
        this.Write(this.GetFourthValue());
        if (this.GetMappings() != null && this.GetMappings().Count > 0)
        {
            this.Write((uint)(this.GetMappings().Count * 5 + 1));
            foreach (KeyValuePair<ResourceKey, uint> sp in (IEnumerable<KeyValuePair<ResourceKey, uint>>)this.GetMappings())
            {
                this.Write((byte)sp.Key);
                this.Write(sp.Value);
            }
            this.Write((byte)0);
        }
        else
            this.Write(0U);
    }
}

internal sealed class LookupRequest : ItemEventArgs
{
    internal LookupRequest()
    {
    }

    private LookupRequest(string path, EntryKind entryType)
        : base(path, entryType)
    {
    }

    internal static LookupRequest CreateWithNode(string path, EntryAttributes cachedEntry, int level)
    {
        LookupRequest request = new LookupRequest(path, EntryKind.WithNode);
        request.SetCode(level);
        request.SetSource(cachedEntry);
        return request;
    }

    internal static LookupRequest CreateSimple(string path)
    {
        return new LookupRequest(path, EntryKind.Simple);
    }

    internal static LookupRequest CreateAlternate(string path)
    {
        return new LookupRequest(path, EntryKind.Alternate);
    }
}

internal sealed class EncodedStringValue : MessageHandlerBase
{
    private byte[] data;

    private readonly Action<StatResponse> responseAction;

    private Encoding encoding;

    public EncodedStringValue(
        uint uidp,
        uint gidp,
        string namep,
        Encoding gcd,
        Action<StatResponse> actionp,
        Action<ErrorInfo> actionh)
        : base(uidp, gidp, actionh)
    {
        this.SetEncoding(gcd);
        this.SetText(namep);
        this.responseAction = actionp;
    }

    [SpecialName]
    public override SftpPacketType __nddb2eacc7ff52db6551661d3() => SftpPacketType.LStat;

    public string GetText()
    {
        return this.GetEncoding().GetString(this.data, 0, this.data.Length);
    }

    private void SetText(string value)
    {
        this.data = this.GetEncoding().GetBytes(value);
    }

    public Encoding GetEncoding() => this.encoding;

    private void SetEncoding(Encoding value) => this.encoding = value;

    [SpecialName]
    protected override int GetHeaderLength()
    {
        return base.GetHeaderLength() + 4 + this.data.Length;
    }

    protected override void ResetState()
    {
        base.ResetState();
        this.data = this.ReadBlob();
    }

    protected override void WriteTag()
    {
        base.WriteTag();
        this.WriteBlob(this.data);
    }

    public override void __n09e28948ed6bcecec7988601(MessageBase body)
    {
        if (body is StatResponse response)
            this.responseAction(response);
        else
            base.__n09e28948ed6bcecec7988601(body);
    }
}

internal abstract class EntryBase : SerializableBase
{
    protected EntryBase()
    {
    }

    protected override byte[] __na8c70d28661b78cc1b558076()
    {
        tk message = new tk();
        message.hph(this.jmm().ikt());
        message.hpf(this.jmm().ikr());
        message.hpj(this.hostPublicKey);
        message.hpl(this.signatureData);
        message.hpn(this.encodedKey);
        message.hpp(1024u);
        message.hpr(1024u);
        message.hpt(8192u);
        message.hpv(this.upperBound);
        message.hpx(this.modulus);
        message.hpz(this.result);
        message.hqb(this.peerValue);
        message.hqd(this.jmo());
        byte[] data = message.Serialize();
        return this.__nfa96e8708aa1628ad8791009(data);
    }

    public override void __n994a73ccca23c15c9f010635(MessageVisitor oldState, RenderContext newState)
    {
        base.__n994a73ccca23c15c9f010635(oldState, newState);
        this.jmm().__n2cfd93c4c8f65b70b13d21fe(StringTable.Lookup(1231906102));
        this.jmm().ild(new EventHandler<PayloadEventArgs<KexDhGexGroupMessage>>(this.OnGroupReceived));
        this.jmr(new nm(1024u, 1024u, 8192u));
    }

    public override void __n605fee4146ac2a73c6195186()
    {
        base.__n605fee4146ac2a73c6195186();
        this.jmm().ile(new EventHandler<PayloadEventArgs<KexDhGexGroupMessage>>(this.OnGroupReceived));
        this.jmm().ilg(new EventHandler<PayloadEventArgs<rj>>(this.OnReplyReceived));
    }

    private void OnGroupReceived(object sender, PayloadEventArgs<KexDhGexGroupMessage> response)
    {
        KexDhGexGroupMessage body = response.GetValue();
        this.jmm().__nf59fd74423c537077d425ba4(StringTable.Lookup(1231906102));
        this.jmm().ile(new EventHandler<PayloadEventArgs<KexDhGexGroupMessage>>(this.OnGroupReceived));
        this.jmm().__n2cfd93c4c8f65b70b13d21fe(StringTable.Lookup(1231906089));
        this.jmm().ilf(new EventHandler<PayloadEventArgs<rj>>(this.OnReplyReceived));
        this.upperBound = body.GetPrime();
        this.modulus = body.GetGenerator();
        this.GenerateParameters();
        this.jmr(new DhGexInitMessage(this.result));
    }

    private void OnReplyReceived(object sender, PayloadEventArgs<rj> response)
    {
        rj body = response.GetValue();
        this.jmm().__nf59fd74423c537077d425ba4(StringTable.Lookup(1231906089));
        this.jmm().ilg(new EventHandler<PayloadEventArgs<rj>>(this.OnReplyReceived));
        this.SetPeerKey(body.gus(), body.guu(), body.guv());
        this.__n605fee4146ac2a73c6195186();
    }
}
