/*
 * Turns a zero-terminated buffer of ASCII decimal digits, with a decimal position in Tag and a
 * sign in IsFlagged, into an IEEE double by bit arithmetic. NumberToDouble packs up to 18 leading
 * digits into an integer and normalizes it so bit 63 is set, tracking a binary exponent. It then
 * multiplies by table mantissas for the decimal scale, using the small tables for the low four
 * bits and the big tables for the rest. Finally it rounds to 53 bits and packs the bits, handling
 * subnormals and infinity. TryConvert wraps this and rejects an all-ones exponent; IncrementDigits
 * separately rounds the digit buffer to a digit count.
 */
using System;

/// <summary>
/// Converts a buffer of parsed decimal digits to a double value.
/// </summary>
internal static class DecimalToDouble
{
    /// <summary>
    /// Indexed together with Power10Exponents: indexes 0 to 14 serve positive scales 1 to 15, and
    /// indexes 15 to 29 serve the matching negative scales.
    /// </summary>
    private static readonly ulong[] Power10Mantissas = new ulong[]
    {
        11529215046068469760ul, 14411518807585587200ul, 18014398509481984000ul, 11258999068426240000ul,
        14073748835532800000ul, 17592186044416000000ul, 10995116277760000000ul, 13743895347200000000ul,
        17179869184000000000ul, 10737418240000000000ul, 13421772800000000000ul, 16777216000000000000ul,
        10485760000000000000ul, 13107200000000000000ul, 16384000000000000000ul, 14757395258967641293ul,
        11805916207174113035ul, 9444732965739290428ul, 15111572745182864686ul, 12089258196146291749ul,
        9671406556917033399ul, 15474250491067253438ul, 12379400392853802751ul, 9903520314283042201ul,
        15845632502852867522ul, 12676506002282294018ul, 10141204801825835215ul, 16225927682921336344ul,
        12980742146337069075ul, 10384593717069655260ul
    };

    private static readonly sbyte[] Power10Exponents = new sbyte[]
    {
        4, 7, 10, 14, 17, 20, 24, 27, 30, 34, 37, 40, 44, 47, 50
    };

    /// <summary>
    /// Indexes 0 to 20 serve positive multiples of 16 from 16 to 336, and indexes 21 to 41 serve
    /// the matching negative ones.
    /// </summary>
    private static readonly ulong[] Power10BigMantissas = new ulong[]
    {
        10240000000000000000ul, 11368683772161602974ul, 12621774483536188886ul, 14012984643248170708ul,
        15557538194652854266ul, 17272337110188889248ul, 9588073174409622172ul, 10644899600020376798ul,
        11818212630765741798ul, 13120851772591970216ul, 14567071740625403792ul, 16172698447808779622ul,
        17955302187076837696ul, 9967194951097567532ul, 11065809325636130658ul, 12285516299433008778ul,
        13639663065038175358ul, 15143067982934716296ul, 16812182738118149112ul, 9332636185032188787ul,
        10361307573072618722ul, 16615349947311448416ul, 14965776766268445891ul, 13479973333575319909ul,
        12141680576410806707ul, 10936253623915059637ul, 9850501549098619819ul, 17745086042373215136ul,
        15983352577617880260ul, 14396524142538228461ul, 12967236152753103031ul, 11679847981112819795ul,
        10520271803096747049ul, 9475818434452569218ul, 17070116948172427008ul, 15375394465392026135ul,
        13848924157002783096ul, 12474001934591998882ul, 11235582092889474480ul, 10120112665365530972ul,
        18230774251475056952ul, 16420821625123739930ul
    };

    private static readonly short[] Power10BigExponents = new short[]
    {
        54, 107, 160, 213, 266, 319, 373, 426, 479, 532, 585, 638, 691, 745, 798, 851, 904, 957, 1010, 1064, 1117
    };

    /// <summary>
    /// Rounds the digit buffer to the given number of digits.
    /// </summary>
    public static void IncrementDigits(ref InlineNameBuffer number, int count)
    {
        FixedSpan<byte> digits = number.AsSpan();
        int index = 0;
        while (index < count && digits[index] != 0)
        {
            index++;
        }

        // Rounds up only when at least count digits exist and the first dropped digit is '5' or
        // higher. For example, "1996" cut to 3 digits sees '6', walks back over both '9's and
        // bumps the '1', leaving "2" with Tag unchanged.
        if (index == count && digits[index] >= '5')
        {
            while (index > 0 && digits[index - 1] == '9')
            {
                index--;
            }

            if (index > 0)
            {
                digits[index - 1]++;
            }
            else
            {
                // Every kept digit was '9': for example, "999" cut to 2 digits becomes "1" and Tag
                // grows by one to keep the magnitude.
                number.Tag++;
                digits[0] = (byte)'1';
                index = 1;
            }
        }
        else
        {
            while (index > 0 && digits[index - 1] == '0')
            {
                index--;
            }
        }

        // Nothing is left, e.g. "0004" cut to 2 digits; Tag and the sign flag are reset so the
        // buffer reads as plain zero.
        if (index == 0)
        {
            number.Tag = 0;
            number.IsFlagged = false;
        }

        digits[index] = 0;
    }

    internal static bool TryConvert(ref InlineNameBuffer number, out double result)
    {
        double value = NumberToDouble(ref number);
        uint exponent = DoubleBits.GetExponent(value);
        ulong mantissa = DoubleBits.GetMantissa(value);

        // An all-ones exponent field means infinity or NaN, so overflow, including the
        // NumberToDouble limit path, reports failure with result 0.
        if (exponent == 2047u)
        {
            result = 0d;
            return false;
        }

        // Replaces any zero pattern with literal 0d, so a negative zero comes back as positive
        // zero.
        if (exponent == 0u && mantissa == 0ul)
        {
            value = 0d;
        }

        result = value;
        return true;
    }

    private static uint DigitsToUInt32(Buffer2<byte> digits, int count)
    {
        uint value;
        int processed;
        IntegerParser.TryParse(digits.Slice(0, count), out value, out processed, 'D');
        return value;
    }

    private static ulong Multiply32(uint left, uint right)
    {
        return (ulong)left * right;
    }

    /// <summary>
    /// Approximates the high 64 bits of the 128-bit product from the high-by-high term plus the
    /// upper halves of both cross terms, leaving out the low-by-low term. When both inputs have bit
    /// 63 set, the product is at least 2^126, so one left shift with exponent minus one restores
    /// bit 63.
    /// </summary>
    private static ulong MultiplyHigh64(ulong left, ulong right, ref int exponent)
    {
        ulong result = Multiply32((uint)(left >> 32), (uint)(right >> 32))
            + (Multiply32((uint)(left >> 32), (uint)right) >> 32)
            + (Multiply32((uint)left, (uint)(right >> 32)) >> 32);

        if ((result & 0x8000000000000000UL) == 0ul)
        {
            result <<= 1;
            exponent--;
        }

        return result;
    }

    private static int Abs(int value)
    {
        if (value < 0)
        {
            return -value;
        }

        return value;
    }

    private static double NumberToDouble(ref InlineNameBuffer number)
    {
        Buffer2<byte> digits = number.AsSpan();
        int start = 0;
        int total = number.GetLength();
        int remaining = total;

        while (digits[start] == '0')
        {
            start++;
            remaining--;
        }

        if (remaining == 0)
        {
            return 0d;
        }

        int count = Math.Min(remaining, 9);
        remaining -= count;
        ulong value = DigitsToUInt32(digits, count);

        if (remaining > 0)
        {
            count = Math.Min(remaining, 9);
            remaining -= count;
            uint multiplier = (uint)(Power10Mantissas[count - 1] >> (64 - Power10Exponents[count - 1]));
            value = Multiply32((uint)value, multiplier) + DigitsToUInt32(digits.Slice(9), count);
        }

        // Decimal scale still to apply is Tag minus the digits consumed. For example, Tag 3 with
        // digits "12345" gives value 12345 and scale -2.
        int scale = number.Tag - (total - remaining);
        int absScale = Abs(scale);

        // At 352 or more in either direction, the result is signed infinity or signed zero with no
        // multiplication. This also keeps absScale >> 4 within the 21 big-table steps.
        if (absScale >= 352)
        {
            ulong limitBits = scale > 0 ? 0x7FF0000000000000UL : 0UL;
            if (number.IsFlagged)
            {
                limitBits |= 0x8000000000000000UL;
            }

            return BitConverter.Int64BitsToDouble((long)limitBits);
        }

        // Normalizes value so bit 63 is set, keeping value times 2^(exponent - 64) equal to the
        // integer. For example, 12345 shifts by 32, 16 and 2, leaving exponent 14.
        int exponent = 64;

        if ((value & 0xFFFFFFFF00000000UL) == 0ul)
        {
            value <<= 32;
            exponent -= 32;
        }

        if ((value & 0xFFFF000000000000UL) == 0ul)
        {
            value <<= 16;
            exponent -= 16;
        }

        if ((value & 0xFF00000000000000UL) == 0ul)
        {
            value <<= 8;
            exponent -= 8;
        }

        if ((value & 0xF000000000000000UL) == 0ul)
        {
            value <<= 4;
            exponent -= 4;
        }

        if ((value & 0xC000000000000000UL) == 0ul)
        {
            value <<= 2;
            exponent -= 2;
        }

        if ((value & 0x8000000000000000UL) == 0ul)
        {
            value <<= 1;
            exponent--;
        }

        // The low four bits of absScale pick the small table and the higher bits pick the big
        // table. For example, scale -40 uses small index 8 and big index 2, both from the negative
        // halves.
        int index = absScale & 15;
        if (index != 0)
        {
            int power = Power10Exponents[index - 1];
            exponent += scale < 0 ? -power + 1 : power;
            ulong multiplier = Power10Mantissas[index + (scale < 0 ? 15 : 0) - 1];
            value = MultiplyHigh64(value, multiplier, ref exponent);
        }

        index = absScale >> 4;
        if (index != 0)
        {
            int power = Power10BigExponents[index - 1];
            exponent += scale < 0 ? -power + 1 : power;
            ulong multiplier = Power10BigMantissas[index + (scale < 0 ? 21 : 0) - 1];
            value = MultiplyHigh64(value, multiplier, ref exponent);
        }

        // Bit 10 is the highest of the 11 bits dropped when keeping 53. Adding 1023 plus the
        // lowest kept bit rounds half to even. A carry out of bit 63 shows as rounded < value and
        // is folded back with exponent plus one.
        if ((value & 0x400UL) != 0ul)
        {
            ulong rounded = value + 1023ul + ((value >> 11) & 1ul);
            if (rounded < value)
            {
                rounded = (rounded >> 1) | 0x8000000000000000UL;
                exponent++;
            }

            value = rounded;
        }

        exponent += 1022;

        // Zero or below is the subnormal range, where the mantissa is shifted right by 12 -
        // exponent bits; exponent 0 puts the leading bit at bit 51. At -52 or below the result is
        // zero, except that at exactly -52 a value at or above the threshold becomes bit pattern
        // 1.
        if (exponent <= 0)
        {
            if (exponent == -52 && value >= 0x8000000000000058UL)
            {
                value = 1ul;
            }
            else if (exponent <= -52)
            {
                value = 0ul;
            }
            else
            {
                value >>= -exponent + 11 + 1;
            }
        }
        else if (exponent >= 2047)
        {
            value = 0x7FF0000000000000UL;
        }
        else
        {
            // Puts the biased exponent above the 52 fraction bits; the mask drops the leading bit,
            // which the format keeps implicit.
            value = ((ulong)exponent << 52) + ((value >> 11) & 0xFFFFFFFFFFFFFUL);
        }

        if (number.IsFlagged)
        {
            value |= 0x8000000000000000UL;
        }

        return BitConverter.Int64BitsToDouble((long)value);
    }

    private static class DoubleBits
    {
        public static uint GetExponent(double value)
        {
            ulong bits = (ulong)BitConverter.DoubleToInt64Bits(value);
            return (uint)((bits >> 52) & 2047ul);
        }

        public static ulong GetMantissa(double value)
        {
            ulong bits = (ulong)BitConverter.DoubleToInt64Bits(value);
            return bits & 0xFFFFFFFFFFFFFUL;
        }

        public static bool IsNegative(double value)
        {
            ulong bits = (ulong)BitConverter.DoubleToInt64Bits(value);
            return (bits >> 63) != 0ul;
        }
    }
}
