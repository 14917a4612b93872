/*
 * Holds big-number terms in the inherited entries array: eight of them (modulus, exponent, private
 * exponent, two primes, two exponents derived from those primes, and a coefficient), or just two
 * after SetEntries. It lazily creates a DigestSigner, which Dispose releases. GetEntries and
 * SetEntries exchange the pair in exponent-then-modulus order while storing it modulus first.
 */
using System;

internal sealed class Session : SignatureContainer, IDisposable
{
    private DigestSigner signer;

    private bool disposed;

    public Session()
    {
    }

    public Session(byte[] data)
        : base(data)
    {
        // The data must decode to exactly eight terms.
        if (entries.Length != 8)
        {
            throw new InvalidOperationException(StringTable.Lookup(1231907717));
        }
    }

    public Session(Block modulus, Block exponent, Block privateExponent, Block prime1, Block prime2, Block coefficient)
    {
        entries = new Block[8];
        entries[0] = modulus;
        entries[1] = exponent;
        entries[2] = privateExponent;
        entries[3] = prime1;
        entries[4] = prime2;
        // Terms 6 and 7 are privateExponent mod (prime − 1) for each prime; for example, 23 mod
        // (11 − 1) = 3.
        entries[5] = ComputeCrtExponent(privateExponent, prime1);
        entries[6] = ComputeCrtExponent(privateExponent, prime2);
        entries[7] = coefficient;
    }

    public Block GetTerm1()
    {
        return entries[0];
    }

    public Block GetTerm2()
    {
        return entries[1];
    }

    /// <summary>
    /// After SetEntries the array holds only two terms, so each getter past the second checks the
    /// length and returns Block.hjv() when its term is absent.
    /// </summary>
    public Block GetTerm3()
    {
        if (entries.Length > 2)
        {
            return entries[2];
        }
        return Block.hjv();
    }

    public Block GetTerm4()
    {
        if (entries.Length > 3)
        {
            return entries[3];
        }
        return Block.hjv();
    }

    public Block GetTerm5()
    {
        if (entries.Length > 4)
        {
            return entries[4];
        }
        return Block.hjv();
    }

    public Block GetTerm6()
    {
        if (entries.Length > 5)
        {
            return entries[5];
        }
        return Block.hjv();
    }

    public Block GetTerm7()
    {
        if (entries.Length > 6)
        {
            return entries[6];
        }
        return Block.hjv();
    }

    public Block GetTerm8()
    {
        if (entries.Length > 7)
        {
            return entries[7];
        }
        return Block.hjv();
    }

    public override int GetEntryCount()
    {
        return GetTerm1().hje();
    }

    /// <summary>
    /// Created on the first request and reused until Dispose.
    /// </summary>
    protected override CursorBase CreateSigner()
    {
        if (signer == null)
        {
            signer = new DigestSigner(this);
        }
        return signer;
    }

    public override Block[] GetEntries()
    {
        return new Block[2] { GetTerm2(), GetTerm1() };
    }

    /// <summary>
    /// Reverses the order back, so values[1] becomes term 1 and values[0] becomes term 2; the six
    /// later terms are dropped.
    /// </summary>
    public override void SetEntries(Block[] values)
    {
        if (values.Length != 2)
        {
            throw new InvalidOperationException(StringTable.Lookup(1231907717));
        }
        entries = new Block[2] { values[1], values[0] };
    }

    private static Block ComputeCrtExponent(Block value, Block prime)
    {
        Block divisor = prime - new Block(1);
        return value % divisor;
    }

    public void Dispose()
    {
        DisposeResources(disposing: true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Only the disposing path releases the signer and sets disposed; the finalizer call does
    /// nothing, so a later Dispose still runs.
    /// </summary>
    protected void DisposeResources(bool disposing)
    {
        if (disposed)
        {
            return;
        }
        if (disposing)
        {
            DigestSigner current = signer;
            if (current != null)
            {
                current.Dispose();
                signer = null;
            }
            disposed = true;
        }
    }

    ~Session()
    {
        DisposeResources(disposing: false);
    }
}
