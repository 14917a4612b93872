internal sealed class FileSizeFilter : FilterBase
{
	internal Ionic.ComparisonOperator Operator;

	internal long Threshold;

	public FileSizeFilter()
	{
	}

	public override string ToString()
	{
		System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(StringTable.Lookup(1231825684));
		stringBuilder.Append(it.dwo(Operator)).Append(' ').Append(Threshold.ToString());
		return stringBuilder.ToString();
	}

	/// <summary>
	/// The size is read from disk, so a file that does not exist raises an exception here rather
	/// than failing the match.
	/// </summary>
	internal override bool Matches(string fileName)
	{
		System.IO.FileInfo fileInfo = new System.IO.FileInfo(fileName);
		return CompareSize(fileInfo.Length);
	}

	private bool CompareSize(long size)
	{
		bool result = false;
		switch (Operator)
		{
			case Ionic.ComparisonOperator.GreaterThanOrEqualTo:
				result = size >= Threshold;
				break;
			case Ionic.ComparisonOperator.GreaterThan:
				result = size > Threshold;
				break;
			case Ionic.ComparisonOperator.LesserThanOrEqualTo:
				result = size <= Threshold;
				break;
			case Ionic.ComparisonOperator.LesserThan:
				result = size < Threshold;
				break;
			case Ionic.ComparisonOperator.EqualTo:
				result = size == Threshold;
				break;
			case Ionic.ComparisonOperator.NotEqualTo:
				result = size != Threshold;
				break;
			// Any operator outside the six comparisons is rejected rather than treated as no
			// match.
			default:
				throw new System.ArgumentException(StringTable.Lookup(1231825688));
		}

		return result;
	}

	internal override bool Matches(EntryAttributes entry)
	{
		return CompareSize(entry.feh());
	}
}
