/*
 * A ChannelSettings record that carries one unsigned 32-bit value, serialized after the base
 * fields.
 */
using System.Runtime.CompilerServices;

internal sealed class IntegerRecord : ChannelSettings
{
	private uint value;

	public IntegerRecord()
	{
		this.guh(false);
	}

	public IntegerRecord(uint initialValue)
		: this()
	{
            SetValue(initialValue);
	}

	[SpecialName]
	public override string RecordName()
	{
		return StringTable.Lookup(1231911673);
	}

	public uint GetValue()
	{
			return value;
	}

	private void SetValue(uint newValue)
	{
		value = newValue;
	}

	/// <summary>
	/// Adds 4 bytes for the uint to the base size.
	/// </summary>
	[SpecialName]
	protected override int ComputeSize()
	{
		return base.ComputeSize() + 4;
	}

	/// <summary>
	/// Reads the base fields first and then the value, in the same order WriteFields writes them;
	/// changing one order without the other would misread the stream.
	/// </summary>
	protected override void ReadFields()
	{
            base.ReadFields();
            SetValue(ReadUInt32());
    }

	protected override void WriteFields()
	{
            base.WriteFields();
            Write(GetValue());
    }
}
