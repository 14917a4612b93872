internal abstract class CodeOnlyBase : ByteTransform
{
	protected CodeOnlyBase()
	{
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override byte GetBlockSize()
	{
		// Zero is returned as the block size because this transform works with no fixed block.
		return 0;
	}
}
