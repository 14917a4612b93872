/*
 * Keeps its strings as encoded byte arrays and decodes them on each getter call, so the stored
 * form is the form that is written. The arrays stay null until the four-argument constructor or
 * ReadFields sets them.
 */
using System.Runtime.CompilerServices;

/// <summary>
/// Serialized record holding a name, an enabled flag, a value and a label. The name is encoded with
/// AsciiEncoding; the value and label are encoded with Utf8Encoding.
/// </summary>
internal sealed class SettingsRecord : ChannelSettings
{
	private byte[] nameBytes;

	private byte[] valueBytes;

	private byte[] labelBytes;

	private bool enabled;

	public SettingsRecord()
	{
		this.guh(false);
	}

	public SettingsRecord(string name, bool isEnabled, string value, string label)
		: this()
	{
		SetName(name);
		SetEnabled(isEnabled);
		SetValue(value);
		SetLabel(label);
	}

	[SpecialName]
	public override string RecordName()
	{
		return StringTable.Lookup(1231911563);
	}

	public string GetName()
	{
			return CoderBase.AsciiEncoding.GetString(nameBytes, 0, nameBytes.Length);
	}

	private void SetName(string value)
	{
		nameBytes = CoderBase.AsciiEncoding.GetBytes(value);
	}

	public bool IsEnabled()
	{
			return enabled;
	}

	private void SetEnabled(bool value)
	{
		enabled = value;
	}

	public string GetValue()
	{
			return CoderBase.Utf8Encoding.GetString(valueBytes, 0, valueBytes.Length);
	}

	private void SetValue(string value)
	{
		valueBytes = CoderBase.Utf8Encoding.GetBytes(value);
	}

	public string GetLabel()
	{
			return CoderBase.Utf8Encoding.GetString(labelBytes, 0, labelBytes.Length);
	}

	private void SetLabel(string value)
	{
		labelBytes = CoderBase.Utf8Encoding.GetBytes(value);
	}

	/// <summary>
	/// Adds 4 bytes for each of the three blobs on top of its length, plus 1 byte for the flag.
	/// Example: name "ab", value "x" and an empty label add 4+2+1+4+1+4+0 = 16 bytes to the base
	/// size.
	/// </summary>
	[SpecialName]
	protected override int ComputeSize()
	{
		return base.ComputeSize() + 4 + nameBytes.Length + 1 + 4 + valueBytes.Length + 4 + labelBytes.Length;
	}

	/// <summary>
	/// The order must match WriteFields exactly (name, flag, value, label); the blobs are stored as
	/// read, without re-encoding.
	/// </summary>
	protected override void ReadFields()
	{
            base.ReadFields();
            nameBytes = ReadBlob();
            SetEnabled(ReadBool());
            valueBytes = ReadBlob();
            labelBytes = ReadBlob();
    }

	protected override void WriteFields()
	{
            base.WriteFields();
            WriteBlob(nameBytes);
            Write(IsEnabled());
            WriteBlob(valueBytes);
            WriteBlob(labelBytes);
    }
}
