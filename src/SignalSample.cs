/*
 * Holds one sweep of level readings as a float array sized by the point count, with a step between
 * points and a reference value used to look up a profile correction. Readings come either from a
 * character string in TryParseValues or directly through SetValue. Every read goes through
 * GetCorrectedValue, which adds the profile value only when a profile is given and the test flag
 * is set. RemoveSpikes and FindEdgeOffset both walk the points with a running extreme and react
 * when a point moves away from it by a fixed margin.
 */
using System;
using System.Linq;

internal sealed class SignalSample : ChartMath
{
    private double referenceTemperature;

    private ushort interval = 100;

    /// <summary>
    /// Every point starts at -240, below the -140 starting peak used by RemoveSpikes and
    /// FindEdgeOffset. The start time is the moment of construction.
    /// </summary>
    public SignalSample(ushort nSize, ushort nStep, double EachRecordMultiplier)
    {
        referenceTemperature = EachRecordMultiplier;
        interval = nStep;
        SetStartTime(DateTime.Now);
        base.pointCount = nSize;
        levels = new float[(uint)base.pointCount];
        for (int i = 0; i < base.pointCount; i++)
        {
            levels[i] = -240f;
        }
    }

    /// <summary>
    /// Creates a single-point sample. Here interval keeps its field default of 100.
    /// </summary>
    public SignalSample(float IFPowerIncludingIFAmpAtThisTime, double EachRecordMultiplier)
    {
        SetStartTime(DateTime.Now);
        base.pointCount = 1;
        referenceTemperature = EachRecordMultiplier;
        levels = new float[1];
        for (int i = 0; i < base.pointCount; i++)
        {
            levels[i] = IFPowerIncludingIFAmpAtThisTime;
        }
    }

    public double GetReferenceTemperature()
    {
        return referenceTemperature;
    }

    public void SetReferenceTemperature(double nTimeStamp)
    {
        referenceTemperature = nTimeStamp;
    }

    public ushort GetInterval()
    {
        return interval;
    }

    public void SetInterval(ushort nVal)
    {
        interval = nVal;
    }

    /// <summary>
    /// Gives the span from the first to the last point: 11 points at interval 100 give 1000.
    /// </summary>
    public uint GetTotalSpan()
    {
        return (uint)((base.pointCount - 1) * interval);
    }

    public uint GetOffset()
    {
        return 0u;
    }

    public bool TryParseValues(string nHexString, float levelOffset, ConnectionMode eMsgType, double SweepTimeStamp)
    {
        bool result = true;
        // The offset is stored before the string is checked, so even a rejected string changes it.
        SetLevelOffset(levelOffset);
        try
		{
			// The string needs more than two characters and must start with the looked-up prefix.
			// Readings start at index 2.
			if (nHexString.Length <= 2 || !nHexString.StartsWith(StringTable.Lookup(1231842379)))
			{
				return false;
			}
			for (ushort place = 0; place < GetPointCount(); place++)
			{
				// Convert.ToByte(char) takes the character code, so each character is one reading:
				// code 80 gives -40, plus GetLevelOffset(). A string shorter than the point count throws here
				// and returns false, keeping the points already stored.
				float value = (float)Convert.ToByte(nHexString[2 + place]) / -2f;
				SetValue(place, value + GetLevelOffset());
			}
			return result;
		}
		catch (Exception)
		{
			return false;
		}
    }

    public void RemoveSpikes(bool IFPowerReadingsIncludeIFAmp, ProfileData profile, bool OutTest)
    {
        if (!IFPowerReadingsIncludeIFAmp)
        {
            return;
        }
        // Any point more than 3.5 below the highest value seen so far is overwritten with the
        // corrected value at GetPeakIndex(). The peak only looks left.
        float replacement = GetCorrectedValue(GetPeakIndex(), profile, OutTest);
        float value = -140f;
        float peak = -140f;
        for (ushort place = 0; place < GetPointCount(); place++)
        {
            value = GetCorrectedValue(place, profile, OutTest);
            if (value > peak)
            {
                peak = value;
            }
            // A drop of more than 3.5 below the running peak marks a spike. With a peak of -20, a
            // point at -24 is replaced and one at -23 is kept.
            if (peak - value > 3.5f)
            {
                SetValue(place, replacement);
            }
        }
    }

    public float GetValue(ushort nPlace)
    {
        return GetCorrectedValue(nPlace, null, false);
    }

    public float GetCorrectedValue(ushort nPlace, ProfileData profile, bool OutTest)
    {
        if (nPlace < base.pointCount)
        {
            if (profile != null && OutTest)
            {
                // The reference value is truncated to int before the lookup, so 25.7 is passed as
                // 25.
                return levels[nPlace] + profile.GetPrimary((int)referenceTemperature);
            }
            return levels[nPlace];
        }
        // Positions beyond the point count yield -140 offset by GetLevelOffset().
        return -140f + GetLevelOffset();
    }

    /// <summary>
    /// Builds a header with the point count, then joins the uncorrected values (GetValue passes no
    /// profile) with a table separator. Any exception stops the loop and returns the text built so
    /// far.
    /// </summary>
    public string Describe()
    {
        string text = StringTable.Lookup(1231840530) + base.pointCount.ToString() + StringTable.Lookup(1231842472);
        try
        {
            for (ushort place = 0; place < GetPointCount(); place++)
            {
                if (place > 0)
                {
                    text += StringTable.Lookup(1231844216);
                }
                text += GetValue(place).ToString(StringTable.Lookup(1231842439));
            }
        }
        catch
        {
        }
        return text;
    }

    /// <summary>
    /// Two samples match when both interval and point count are equal. TraceSet.SaveToFile uses
    /// this to stop at the first trace of a different shape.
    /// </summary>
    public bool HasSameShape(SignalSample other)
    {
        if (other.GetInterval() == interval)
        {
            return other.GetPointCount() == base.pointCount;
        }
        return false;
    }

    /// <summary>
    /// With Peak true it tracks the running maximum and stops at the first point more than 3.25
    /// below it. Otherwise it tracks the running minimum, starting from 50, and stops at the first
    /// point more than 3.25 above it. The result is interval times the index before that point:
    /// interval 100 and an edge at place 4 give 300. No edge, or any exception, gives 0.
    /// </summary>
    public float FindEdgeOffset(bool Peak)
    {
        float result = 0f;
        try
        {
            bool isEdge = false;
            float value = -140f;
            float peak = -140f;
            float floor = 50f;
            if (!Peak)
            {
                value = 50f;
            }
            for (ushort place = 0; place < GetPointCount(); place++)
            {
                value = GetValue(place);
                if (Peak)
                {
                    if (value > peak)
                    {
                        peak = value;
                    }
                    isEdge = peak - value > 3.25f;
                }
                else
                {
                    if (value < floor)
                    {
                        floor = value;
                    }
                    isEdge = value - floor > 3.25f;
                }
                if (isEdge)
                {
                    result = interval * (place - 1);
                    break;
                }
            }
            return result;
        }
        catch
        {
            return 0f;
        }
    }
}
