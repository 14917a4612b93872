/*
 * Signs under a fixed object identifier and PKCS#1 padding built from the session, with digests
 * taken from the hash object that HashFactory.oxt supplies. The hash object is owned here and
 * released by Dispose.
 */
using System;

internal sealed class DigestSigner : SignatureBase, System.IDisposable
{
	private System.Security.Cryptography.HashAlgorithm hash;

	private bool disposed;

	public DigestSigner(Session a)
		: base(new Asn1ObjectId(1uL, 3uL, 14uL, 3uL, 2uL, 26uL), new Pkcs1Padding(a))
	{
		hash = HashFactory.oxt();
	}

	protected override byte[] ComputeHash(byte[] a)
	{
		return hash.ComputeHash(a);
	}

	public void Dispose()
	{
		Dispose3(disposing: true);
		GC.SuppressFinalize(this);
	}

	protected void Dispose3(bool disposing)
	{
		bool flag = disposed;
		bool flag2 = disposing;
		// Only the first explicit Dispose releases the hash; the finalizer passes false and leaves
		// state unchanged.
		if (!flag && flag2)
		{
			System.Security.Cryptography.HashAlgorithm hashAlgorithm = hash;
			if (hashAlgorithm != null)
			{
				((System.IDisposable)hashAlgorithm).Dispose();
				hash = null;
			}
			disposed = true;
		}
	}

	~DigestSigner()
	{
		Dispose3(disposing: false);
	}
}
