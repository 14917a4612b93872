/*
 * Holds a required key object and a hash algorithm obtained from HashFactory, and frees the
 * algorithm through the standard dispose pattern.
 */
using System;
using System.Security.Cryptography;

internal sealed class HashCalculator : CursorBase, IDisposable
{
	private readonly FivePartKey key;

	private HashAlgorithm hashAlgorithm;

	private bool disposed;

	public HashCalculator(FivePartKey fivePartKey)
	{
		if (fivePartKey == null)
		{
			throw new ArgumentNullException(StringTable.Lookup(1231907675));
		}
		key = fivePartKey;
		hashAlgorithm = HashFactory.oxt();
	}

	public void Dispose()
	{
		this.DisposeCore(true);
		GC.SuppressFinalize(this);
	}

	/// <summary>
	/// Frees the algorithm only on an explicit Dispose; the finalizer path does nothing and leaves
	/// disposed unset, and repeated calls return early.
	/// </summary>
	protected void DisposeCore(bool disposing)
	{
			if (disposed)
			{
					return;
			}
			if (disposing)
			{
					HashAlgorithm algorithm = hashAlgorithm;
					if (algorithm != null)
					{
							algorithm.Dispose();
							hashAlgorithm = null;
					}
					disposed = true;
			}
	}

	~HashCalculator()
	{
		this.DisposeCore(false);
	}
}
