/*
 * Packs a character and an optional decimal count of 0 to 99 into two bytes, with byte.MaxValue in
 * the count byte meaning that there is no count. Parse reads a symbol followed by digits from a
 * char buffer or a string, and ToString writes the same form back. Equality and hashing compare
 * both bytes, so 'A' with no count never equals 'A' with count 0.
 */
using System;

[xv]
internal struct CountedChar : System.IEquatable<CountedChar>
{
    private readonly byte symbol;

    private readonly byte count;

    public CountedChar(char majorVersion, byte minorVersion = byte.MaxValue)
    {
        // A count above 99 is rejected unless it is the 255 "no count" marker.
        if (minorVersion != byte.MaxValue && minorVersion > 99)
        {
            ThrowHelper.hwl();
        }
        // The cast keeps only the low byte, so any char above 255 fails this check; for example
        // 'Ā' (256) casts to 0.
        if (majorVersion != (byte)majorVersion)
        {
            ThrowHelper.hwn();
        }
        symbol = (byte)majorVersion;
        count = (byte)minorVersion;
    }

    public char GetSymbol()
    {
        return (char)symbol;
    }

    public byte GetCount()
    {
        return count;
    }

    public bool HasCount()
    {
        return count != byte.MaxValue;
    }

    /// <summary>
    /// Holds for default(CountedChar), which Parse returns for empty input, but not for a symbol
    /// with no count, because its count byte is 255.
    /// </summary>
    public bool IsEmpty()
    {
        return symbol == 0 && count == 0;
    }

    public static implicit operator CountedChar(char a)
    {
        return new CountedChar(a, byte.MaxValue);
    }

    public static CountedChar Parse(Buffer2<char> b)
    {
        // qbk acts as the element count here, since the loop below indexes up to it.
        if (b.qbk() == 0)
        {
            return default(CountedChar);
        }
        byte minorVersion;
        if (b.qbk() == 1)
        {
            // A lone symbol such as "A" gets the 255 "no count" marker.
            minorVersion = 255;
        }
        else
        {
            // Digits after the symbol build the count, for example "A12" gives v = 1 and then 12;
            // "A100" throws as soon as v reaches 100.
            var v = 0u;
            for (var i = 1; i < b.qbk(); i++)
            {
                // Subtracting '0' as an unsigned value wraps chars below '0' to large numbers, so
                // this one comparison rejects non-digits on both sides.
                var c = (uint)(b[i] - 48);
                if (c > 9u)
                {
                    throw new FormatException(ExceptionFactory.ifi(ExceptionFactory.ifs(), (byte)99));
                }
                v = v * 10u + c;
                if (v > 99u)
                {
                    throw new FormatException(ExceptionFactory.ifi(ExceptionFactory.ift(), (byte)99));
                }
            }
            minorVersion = (byte)v;
        }
        return new CountedChar(b[0], minorVersion);
    }
    public static CountedChar Parse(string a)
    {
        if(a != null)
        {
            return CountedChar.Parse(CharSequenceParser.exb(a));
        }
        return default(CountedChar);
    }

    public override bool Equals(object a)
    {
        if (a is CountedChar)
        {
            var other = (CountedChar)a;
            return this.Equals(other);
        }
        return false;
    }

    public override int GetHashCode()
    {
        // XOR of the two bytes; equal values always hash alike.
        return symbol.GetHashCode() ^ count.GetHashCode();
    }
    public bool Equals(CountedChar other)
    {
        return symbol == other.symbol && count == other.count;
    }

    public override unsafe string ToString()
    {
        // Four chars cover the symbol plus at most three digits.
        char* ptr = stackalloc char[4];
        int num = 0;
        char c = GetSymbol();
        // A zero symbol yields an empty string, so the default value prints as "".
        if (c != 0)
        {
            ptr[num++] = c;
            byte b = GetCount();
            if (b != byte.MaxValue)
            {
                if (b >= 100)
                {
				    ptr[num++] = (char)(48 + b / 100 % 10);
                    b %= 100;
                }
                if (b >= 10)
                {
				    ptr[num++] = (char)(48 + b / 10 % 10);
                    b %= 10;
                }
				// The last digit is always written, so count 7 gives "A7" and count 42 gives
				// "A42".
				ptr[num++] = (char)(48 + b);
            }
        }
        return new string(ptr, 0, num);
    }

    public static bool operator ==(CountedChar a, CountedChar b)
    {
        return a.Equals(b);
    }

    public static bool operator !=(CountedChar a, CountedChar b)
    {
        return !a.Equals(b);
    }
}
