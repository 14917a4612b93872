/// <summary>
/// Pairs a name with a 16-bit id, both fixed at construction; ToString returns the name for
/// display.
/// </summary>
internal sealed class NamedId
{
	private string name;

	private ushort id;

	public NamedId(string name, ushort id)
	{
		this.name = name;
		this.id = id;
	}

	public string GetName()
	{
			return name;
	}

	public ushort GetId()
	{
			return id;
	}

	public override string ToString()
	{
			return name;
	}
}
