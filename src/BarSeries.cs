/*
 * Keeps a buffer of Sweep objects in insertion order and derives per-point statistics over a
 * chosen index range: median, mean, maximum and minimum, with the last three also available
 * limited to a frequency band. Sweeps enter through TryAdd, which also folds each one into a
 * running peak sweep. They leave either by sliding out when the array's last slot is in use and
 * the buffer is not continuous, or through RemoveFirst, which drops those older than a time span.
 * The fill level is an index held by the base class through GetNumberSpectrum and
 * SetNumberSpectrum; Reset sets it to -1, and the range methods read up to and including it.
 * ExportCsv writes delimited text, SaveBinary writes a header plus a gzip-compressed block, and
 * LoadBinary reads such files back in layouts chosen by a file type taken from the version string.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.IO.Compression;

//! Class is list of sweep results
internal sealed class BarSeries : SeriesBase
{
    /// <summary>
    /// Upper bound used in several places: it clamps the size given to either constructor, is the
    /// fill index at which IsFull reports true, is the number of slots added per Grow in continuous
    /// mode, and, plus two, caps the slots allocated by LoadBinary.
    /// </summary>
    private const int MaxSweepCount = 10000;

    /// <summary>
    /// Slots 0 through GetNumberSpectrum() hold the stored sweeps, oldest first; later slots may be
    /// null or may still hold references moved by RemoveFirst. Its length is what Capacity reports.
    /// </summary>
    private Sweep[] spectrum;    // actual buffer of sweep data.
    /// <summary>
    /// Null after Reset until UpdateSummary first runs with a target sweep or a table; from then on
    /// it holds, per point index, the highest amplitude seen. Summary hands out this same object,
    /// so later updates are visible to anyone holding it.
    /// </summary>
    private Sweep spectralPeaks;     // Hold peak values of sweeps in the buffer.

    /// <summary>
    /// Creates an empty buffer of size slots, clamped to MaxSweepCount, so a request for 20000
    /// slots yields 10000.
    /// </summary>
    public BarSeries(uint size, bool hasGps)
    {
        if (size > MaxSweepCount)
            size = MaxSweepCount;

        SetHasGps(hasGps);

        // bufferSize must be set before Reset, because Reset allocates the slot array from it.
        bufferSize = size;

        Reset();
    }

    /// <summary>
    /// Builds a buffer sized exactly to the given sweeps and adds them in array order with peak
    /// tracking on.
    /// </summary>
    public BarSeries(Sweep[] _spectrum, bool hasGps)
    {
        // Only the first MaxSweepCount entries are taken; any later ones are ignored.
        uint spectrumCount = (uint)_spectrum.Length;

        if (spectrumCount > MaxSweepCount)
            spectrumCount = MaxSweepCount;

        SetHasGps(hasGps);

        bufferSize = spectrumCount;

        Reset();

        // With n slots, adding the k-th sweep (0-based) sees a fill index of k - 1, which never
        // reaches n - 1 for k below n, so no sweep is shifted out and the buffer never grows here.
        for (int i = 0; i < spectrumCount; i++)
            TryAdd(_spectrum[i], true);
    }

    // Get peak sweep
    public Sweep Summary()
    {
        // Returns null when no sweep has been added with peak tracking and UpdateSummary has not
        // run since the last Reset.
        return spectralPeaks;
    }

    // return true if a sweep with the same start time is in the list of results.
    public bool Contains(Sweep _spectrum)
    {
        // Matches on start time alone, so two different sweeps with equal timestamps count as the
        // same; every slot is scanned, including those past the fill index, and null slots are
        // skipped.
        return spectrum.Any(x => x != null && x.GetStartTime() == _spectrum.GetStartTime());
    }

    // Get total number of slots in the list of sweep results.
    public int Capacity()
    {
        // This is the slot count, not the number of stored sweeps, which is GetNumberSpectrum() +
        // 1.
        return spectrum.Length;
    }

    // Get sweep from slot at position.
    public Sweep GetBar(uint position)
    {
        // The uint position and the int fill index are compared as long values, so with an empty
        // buffer (fill index -1) every position yields null, and a position equal to the fill
        // index returns the newest sweep.
        if (position <= GetNumberSpectrum())
        {
            return spectrum[position];
        }

        return null;
    }

    public bool IsFull()
    {
        // Tests the fill index rather than the array length: with MaxSweepCount at 10000 the
        // buffer reports full once index 10000 is in use, that is, after 10001 sweeps.
        return (GetNumberSpectrum() >= MaxSweepCount);
    }

    /// <summary>
    /// Appends a sweep at the next slot and optionally folds it into the peak sweep; returns false
    /// when IsFull is true or when any step throws, and true otherwise.
    /// </summary>
    public bool TryAdd(Sweep spec, bool updatePeaks)
    {
        bool success;

        try
        {
            if (IsFull())
                return false;

            // Reached when the newest sweep sits in the last slot, so the next index would fall
            // past the array.
            if (this.GetNumberSpectrum() >= (this.spectrum.Length - 1))
            {
                // Continuous mode keeps everything by adding MaxSweepCount more slots; otherwise
                // the oldest sweep is dropped to make room.
                if (IsContinuous())
                    this.Grow(MaxSweepCount);
                else
                {
                    // Sliding-window trace with 4 slots all filled (fill index 3): the index drops
                    // to 2, slots 1, 2 and 3 move down to 0, 1 and 2, and the steps below raise
                    // the index back to 3 and store the new sweep there, so the window holds the
                    // latest 4.
                    SetNumberSpectrum(this.spectrum.Length-2);
                    spectrum[0] = null;

                    for (int i = 0; i <= GetNumberSpectrum(); i++)
                    {
                        spectrum[i] = spectrum[i+1];
                    }
                }
            }

            // The index is advanced before the store so the new sweep lands in the slot just past
            // the previous newest.
            int spectrumsCount = GetNumberSpectrum();
            SetNumberSpectrum(spectrumsCount + 1);

            // adding sweeps one by one
            spectrum[GetNumberSpectrum()] = spec;

            // No table is passed, so every point of the new sweep is compared against the peaks.
            if (updatePeaks)
                this.UpdateSummary(spec, null, true);
        }
        catch
        {
            success = false;

            return success;
        }

        success = true;

        return success;
    }

    //! Updates the peak sweep with the values of the target sweep.
    /*! The points already covered by the table are taken from the table,
     * the remaining points from the target sweep when isHeaderUpdate is set.
     */
    public void UpdateSummary(Sweep targetSpectrum, WeightTable table, bool isHeaderUpdate)
    {
        // The peak sweep is created lazily. It takes its start frequency, step and point count
        // from the target sweep on a header update, otherwise from the table; with neither usable
        // the call changes nothing.
        if (spectralPeaks == null)
        {
            if (isHeaderUpdate)
                spectralPeaks = new Sweep(targetSpectrum.GetStartFreq(),
                   targetSpectrum.GetStepSize(), targetSpectrum.GetPointCount());

            else if (table != null)
                spectralPeaks = new Sweep(table.GetStartFreq(),
                    table.GetStepSize(), table.GetPointCount());

            else
                return;
        }

        Sweep peaks = spectralPeaks;

        // Update peaks with the points covered by the table
        if (table != null && table.GetProgress() > 0)
        {
            // Table points 0 through GetProgress() - 1 are compared index by index with the peak
            // sweep, keeping the larger value; frequencies are not compared, so the table and the
            // peak sweep must share point indexing.
            for (ushort i = 0; i < table.GetProgress(); i++)
            {
                float y = table.GetAmplitude(i, null, false);

                if (y > peaks.GetAmplitude(i, null, false))
                {
                    peaks.SetValue(i, y);
                }
            }

            // The peak sweep takes the table's start time, which the header step below overwrites
            // when it also runs.
            spectralPeaks.SetStartTime(table.GetStartTime());
        }

        // Going for the points not covered by the table
        if (isHeaderUpdate)
        {
            // Starting at the table's progress keeps points already taken from the table from
            // being revisited: with progress 40 on a 100-point sweep, the table supplies points 0
            // to 39 and the target sweep points 40 to 99.
            ushort start = 0;

            if (table != null && table.GetProgress() > 0)
            {
                start = table.GetProgress();
            }

            // The loop runs to the target's own point count, so the peak sweep needs at least that
            // many points.
            for (ushort i = start; i < targetSpectrum.GetPointCount(); i++)
            {
                float y = targetSpectrum.GetAmplitude(i, null, false);

                if (y > peaks.GetAmplitude(i, null, false))
                {
                    peaks.SetValue(i, y);
                }
            }

            spectralPeaks.SetStartTime(targetSpectrum.GetStartTime());
        }
    }

    // remove the sweeps older than the given number of hours (plus one minute).
    public void RemoveFirst(int hours)
    {
        // IndexWithin finds the first sweep newer than now minus the span; for hours = 2 the span
        // is 2 hours and 1 minute.
        int index = (int)IndexWithin(new TimeSpan(hours, 1, 0));

        // Index 0 means either the oldest sweep is already recent or none is, and both leave the
        // buffer unchanged; the index must also be below the fill index, so at least two sweeps
        // remain after a removal.
        if (index > 0 && index < GetNumberSpectrum() && spectrum != null)
        {
            int temp = index;
            int i = 0;
            // Moves slots index through the fill index down to the front. Trace with fill index 5
            // and index 3: slots 3, 4 and 5 move to 0, 1 and 2, and the fill index becomes 2;
            // slots 3 to 5 are not cleared and keep their old references.
            while(temp <= GetNumberSpectrum())
            {
                spectrum[i] = spectrum[temp];
                temp++; i++;
            }

            SetNumberSpectrum(GetNumberSpectrum() - index);
        }
    }

    // clear all sweeps in the buffer.
    public void Reset()
    {
        // A fresh array of bufferSize slots replaces the old one rather than clearing it, and the
        // peak sweep and fill index are reset so the next TryAdd starts at slot 0 and rebuilds the
        // peaks.
        this.spectrum = new Sweep[this.bufferSize];
        this.spectralPeaks = null;
        this.SetNumberSpectrum(-1);
    }

    public string ToText()
    {
        // Produces one line per slot, covering all slots rather than only those up to the fill
        // index, with a fixed lookup text written for empty slots; a line break goes before each
        // entry except while the accumulated text is still empty.
        string s = string.Empty;

        foreach (Sweep specValue in this.spectrum)
        {
            if (!string.IsNullOrEmpty(s))
            {
                s += Environment.NewLine;
            }

            if (specValue != null)
            {
                s += specValue.EnumerateValues();
            }
            else
            {
                s += StringTable.Lookup(1231841394);
            }
        }

        return s;
    }

    /// <summary>
    /// Per-point median across the sweeps from fromSpectrumIndex to toSpectrumIndex inclusive.
    /// Returns null when either index lies past the fill index, when from exceeds to, when the
    /// sweeps differ in proportions, or when anything throws. Unlike the other range methods it
    /// does not clamp toSpectrumIndex.
    /// </summary>
    public Sweep MedianBar(uint fromSpectrumIndex, uint toSpectrumIndex)
    {
        Sweep filteredSpectrum = null;

        // With an empty buffer the fill index is -1 and the uint indices are compared as long
        // values, so every call returns null.
        if (fromSpectrumIndex > this.GetNumberSpectrum() || toSpectrumIndex > this.GetNumberSpectrum() ||
            fromSpectrumIndex > toSpectrumIndex)
        {
            return null;
        }

        uint totalSpectrum = (uint)(toSpectrumIndex - fromSpectrumIndex + 1);

        try
        {
            // Get median traces over time as defined by start to end
            filteredSpectrum = new Sweep(this.spectrum[toSpectrumIndex].GetStartFreq(),
                this.spectrum[toSpectrumIndex].GetStepSize(), this.spectrum[toSpectrumIndex].GetPointCount());

            // For each point, the amplitudes of all sweeps in range are gathered and sorted, and
            // the element at count / 2 is taken. With values 3, 1, 4, 2 the sorted array is 1, 2,
            // 3, 4 and index 2 gives 3, the upper of the two middle values; an odd count of 3
            // gives the true middle at index 1.
            for (ushort i = 0; i < filteredSpectrum.GetPointCount(); i++)
            {
                float acc = 0.0F;

                // place sample over time in array to then sort
                float[] samplesOverTime = new float[totalSpectrum];

                for (uint j = fromSpectrumIndex; j <= toSpectrumIndex; j++)
                {
                    // First determine if sweeps are of same size in terms of points count
                    if (i == 0 && !this.spectrum[j].IsSameProportionAs(filteredSpectrum))
                        return null;

                    uint insertAt = j - fromSpectrumIndex;
                    samplesOverTime[insertAt] = this.spectrum[j].GetAmplitude(i, null, false);
                }

                // Sort time based samples.
                Array.Sort(samplesOverTime);

                // Get median and set value
                acc = samplesOverTime[(totalSpectrum / 2)];

                filteredSpectrum.SetValue(i, acc);
            }
        }
        catch
        {
            filteredSpectrum = null;
        }

        return filteredSpectrum;
    }

    /// <summary>
    /// Returns the index of the first stored sweep whose start time is later than DateTime.Now
    /// minus the span. At 12:00 with a one-hour span and sweeps at 10:30, 11:15 and 11:45, the
    /// cutoff is 11:00 and the result is 1. It returns 0 for an empty buffer, when the first sweep
    /// is already recent, and when none is, so callers cannot tell these cases apart.
    /// </summary>
    public uint IndexWithin(TimeSpan minutes)
    {
        if (GetNumberSpectrum() < 0)
        {
            return 0;
        }

        uint fromIndex = 0;
        DateTime startMinutes = DateTime.Now - minutes;

        for (int i = 0; i <= GetNumberSpectrum(); i++)
        {
            if (startMinutes < this.spectrum[i].GetStartTime())
            {
                fromIndex = (uint)i;

                break;
            }
        }

        return fromIndex;
    }

    /// <summary>
    /// Per-point arithmetic mean of the sweeps in range. A toSpectrumIndex past the newest sweep is
    /// clamped to it, while a bad fromSpectrumIndex, a reversed range or an empty buffer gives
    /// null.
    /// </summary>
    public Sweep AverageBar(uint fromSpectrumIndex, uint toSpectrumIndex)
    {
        Sweep filteredSpectrum = null;

        if (GetNumberSpectrum() < 0 || fromSpectrumIndex > this.GetNumberSpectrum() ||
                fromSpectrumIndex > toSpectrumIndex)
        {
            return null;
        }

        if (toSpectrumIndex > this.GetNumberSpectrum())
        {
            toSpectrumIndex = (uint)this.GetNumberSpectrum();
        }

        try
        {
            // Get avg traces over time as defined by start to end
            filteredSpectrum = new Sweep(this.spectrum[toSpectrumIndex].GetStartFreq(),
                this.spectrum[toSpectrumIndex].GetStepSize(), this.spectrum[toSpectrumIndex].GetPointCount());

            for (ushort j = 0; j < filteredSpectrum.GetPointCount(); j++)
            {
                float acc = 0.0F;

                for (uint i = fromSpectrumIndex; i <= toSpectrumIndex; i++)
                {
                    // First determine if sweeps are of same size in terms of points count
                    if (j == 0 && !this.spectrum[i].IsSameProportionAs(filteredSpectrum))
                        return null;

                    acc += this.spectrum[i].GetAmplitude(j, null, false);
                }

                // The divisor counts both ends: from 2 to 4 averages three sweeps, and values -80,
                // -70 and -90 at a point give -80.
                acc /= (toSpectrumIndex - fromSpectrumIndex + 1);

                filteredSpectrum.SetValue(j, acc);
            }
        }
        catch
        {
            filteredSpectrum = null;
        }

        return filteredSpectrum;
    }

    /// <summary>
    /// Like AverageBar, but only points from the band's first index up to its last index are
    /// averaged; points outside keep whatever values a new Sweep starts with.
    /// </summary>
    public Sweep AverageWithinBand(uint fromSpectrumIndex, uint toSpectrumIndex, double startFreq, double stopFreq)
    {
        Sweep filteredSpectrum = null;

        if (GetNumberSpectrum() < 0 || fromSpectrumIndex > this.GetNumberSpectrum() ||
                fromSpectrumIndex > toSpectrumIndex || startFreq > stopFreq)
        {
            return null;
        }

        if (toSpectrumIndex > this.GetNumberSpectrum())
        {
            toSpectrumIndex = (uint)this.GetNumberSpectrum();
        }

        try
        {
            filteredSpectrum = new Sweep(this.spectrum[toSpectrumIndex].GetStartFreq(),
                this.spectrum[toSpectrumIndex].GetStepSize(), this.spectrum[toSpectrumIndex].GetPointCount());

            // A band edge at or beyond the sweep edge means the whole sweep on that side
            if (startFreq <= filteredSpectrum.GetStartFreq())
                startFreq = 0.0;

            // Zero marks an open edge: a zero start means point 0 and a zero stop means the point
            // count, so a stop at or past start plus span covers the band to the last point.
            if (stopFreq >= filteredSpectrum.GetStartFreq() + filteredSpectrum.GetSpan())
                stopFreq = 0.0;

            // lastPoint is exclusive, so the point at the index returned for stopFreq is not
            // included. The proportion check below runs on firstPoint rather than point 0 because
            // point 0 may lie outside the band.
            ushort firstPoint = startFreq == 0.0 ? (ushort)0 : filteredSpectrum.GetIndexFromFreq(startFreq);
            ushort lastPoint = stopFreq == 0.0 ? filteredSpectrum.GetPointCount() : filteredSpectrum.GetIndexFromFreq(stopFreq);

            for (ushort j = firstPoint; j < lastPoint; j++)
            {
                float acc = 0.0F;

                for (uint i = fromSpectrumIndex; i <= toSpectrumIndex; i++)
                {
                    // First determine if sweeps are of same size in terms of points count
                    if (j == firstPoint && !this.spectrum[i].IsSameProportionAs(filteredSpectrum))
                        return null;

                    acc += this.spectrum[i].GetAmplitude(j, null, false);
                }

                // Uses the same inclusive divisor as AverageBar, applied only within the band.
                acc /= (toSpectrumIndex - fromSpectrumIndex + 1);

                filteredSpectrum.SetValue(j, acc);
            }
        }
        catch
        {
            filteredSpectrum = null;
        }

        return filteredSpectrum;
    }

    /// <summary>
    /// Per-point maximum over the sweeps in range, with the same null and clamping rules as
    /// AverageBar.
    /// </summary>
    public Sweep MaxBar(uint fromSpectrumIndex, uint toSpectrumIndex)
    {
        Sweep filteredSpectrum = null;

        if (GetNumberSpectrum() < 0 || fromSpectrumIndex > this.GetNumberSpectrum() ||
                fromSpectrumIndex > toSpectrumIndex)
        {
            return null;
        }

        if (toSpectrumIndex > this.GetNumberSpectrum())
        {
            toSpectrumIndex = (uint)this.GetNumberSpectrum();
        }

        try
        {
            filteredSpectrum = new Sweep(this.spectrum[toSpectrumIndex].GetStartFreq(), this.spectrum[toSpectrumIndex].GetStepSize(),
               this.spectrum[toSpectrumIndex].GetPointCount());

            for (ushort j = 0; j < filteredSpectrum.GetPointCount(); j++)
            {
                // Must initialize value of peak to appropriate reverse value
                float peak = -140.0F;

                // Each point starts at -140, so a point whose amplitudes are at or below -140 in
                // every sweep comes out as exactly -140.
                for (uint i = fromSpectrumIndex; i <= toSpectrumIndex; i++)
                {
                    // First determine if sweeps are of same size in terms of points count
                    if (j == 0 && !this.spectrum[i].IsSameProportionAs(filteredSpectrum))
                        return null;

                    // Find Maximum
                    float acc = this.spectrum[i].GetAmplitude(j, null, false);

                    if (peak < acc)
                    {
                        peak = acc;
                    }
                }

                filteredSpectrum.SetValue(j, peak);
            }
        }
        catch
        {
            filteredSpectrum = null;
        }

        return filteredSpectrum;
    }

    /// <summary>
    /// Combines the per-point maximum of MaxBar with the band limits of AverageWithinBand; points
    /// outside the band are not written.
    /// </summary>
    public Sweep MaxWithinBand(uint fromSpectrumIndex, uint toSpectrumIndex, double startFreq, double stopFreq)
    {
        Sweep filteredSpectrum = null;

        if (GetNumberSpectrum() < 0 || fromSpectrumIndex > this.GetNumberSpectrum() ||
                fromSpectrumIndex > toSpectrumIndex || startFreq > stopFreq)
        {
            return null;
        }

        if (toSpectrumIndex > this.GetNumberSpectrum())
        {
            toSpectrumIndex = (uint)this.GetNumberSpectrum();
        }

        try
        {
            filteredSpectrum = new Sweep(this.spectrum[toSpectrumIndex].GetStartFreq(), this.spectrum[toSpectrumIndex].GetStepSize(),
               this.spectrum[toSpectrumIndex].GetPointCount());

            // A band edge at or beyond the sweep edge means the whole sweep on that side
            if (startFreq <= filteredSpectrum.GetStartFreq())
                startFreq = 0.0;

            if (stopFreq >= filteredSpectrum.GetStartFreq() + filteredSpectrum.GetSpan())
                stopFreq = 0.0;

            ushort firstPoint = startFreq == 0.0 ? (ushort)0 : filteredSpectrum.GetIndexFromFreq(startFreq);
            ushort lastPoint = stopFreq == 0.0 ? filteredSpectrum.GetPointCount() : filteredSpectrum.GetIndexFromFreq(stopFreq);

            for (ushort j = firstPoint; j < lastPoint; j++)
            {
                // Must initialize value of peak to appropriate reverse value
                float peak = -140.0F;

                // The -140 starting value applies here too, so no result inside the band is below
                // -140.
                for (uint i = fromSpectrumIndex; i <= toSpectrumIndex; i++)
                {
                    // First determine if sweeps are of same size in terms of points count
                    if (j == firstPoint && !this.spectrum[i].IsSameProportionAs(filteredSpectrum))
                        return null;

                    // Find Maximum
                    float acc = this.spectrum[i].GetAmplitude(j, null, false);

                    if (peak < acc)
                    {
                        peak = acc;
                    }
                }

                filteredSpectrum.SetValue(j, peak);
            }
        }
        catch
        {
            filteredSpectrum = null;
        }

        return filteredSpectrum;
    }

    /// <summary>
    /// Per-point minimum within the band. The starting value of 50 caps every result at 50, so a
    /// point whose amplitudes all exceed 50 comes out as 50.
    /// </summary>
    public Sweep MinWithinBand(uint fromSpectrumIndex, uint toSpectrumIndex, double startFreq, double stopFreq)
    {
        Sweep filteredSpectrum = null;

        if (GetNumberSpectrum() < 0 || fromSpectrumIndex > this.GetNumberSpectrum() ||
                fromSpectrumIndex > toSpectrumIndex || startFreq > stopFreq)
        {
            return null;
        }

        if (toSpectrumIndex > this.GetNumberSpectrum())
        {
            toSpectrumIndex = (uint)this.GetNumberSpectrum();
        }

        try
        {
            filteredSpectrum = new Sweep(this.spectrum[toSpectrumIndex].GetStartFreq(), this.spectrum[toSpectrumIndex].GetStepSize(),
               this.spectrum[toSpectrumIndex].GetPointCount());

            // A band edge at or beyond the sweep edge means the whole sweep on that side
            if (startFreq <= filteredSpectrum.GetStartFreq())
                startFreq = 0.0;

            if (stopFreq >= filteredSpectrum.GetStartFreq() + filteredSpectrum.GetSpan())
                stopFreq = 0.0;

            ushort firstPoint = startFreq == 0.0 ? (ushort)0 : filteredSpectrum.GetIndexFromFreq(startFreq);
            ushort lastPoint = stopFreq == 0.0 ? filteredSpectrum.GetPointCount() : filteredSpectrum.GetIndexFromFreq(stopFreq);

            for (ushort j = firstPoint; j < lastPoint; j++)
            {
                // Must initialize value of minimum to appropriate reverse value
                float lowest = 50.0F;

                for (uint i = fromSpectrumIndex; i <= toSpectrumIndex; i++)
                {
                    // First determine if sweeps are of same size in terms of points count
                    if (j == firstPoint && !this.spectrum[i].IsSameProportionAs(filteredSpectrum))
                        return null;

                    // Find Minimum
                    float acc = this.spectrum[i].GetAmplitude(j, null, false);

                    if (lowest > acc)
                    {
                        lowest = acc;
                    }
                }

                filteredSpectrum.SetValue(j, lowest);
            }
        }
        catch
        {
            filteredSpectrum = null;
        }

        return filteredSpectrum;
    }

    /// <summary>
    /// Performs the same checks, band handling and minimum search as MinWithinBand, step for step,
    /// and returns the same result for the same arguments.
    /// </summary>
    public Sweep MinWithinRange(uint fromSpectrumIndex, uint toSpectrumIndex, double startFreq, double stopFreq)
    {
        Sweep filteredSpectrum = null;

        if (GetNumberSpectrum() < 0 || fromSpectrumIndex > this.GetNumberSpectrum() ||
                fromSpectrumIndex > toSpectrumIndex || startFreq > stopFreq)
        {
            return null;
        }

        if (toSpectrumIndex > this.GetNumberSpectrum())
        {
            toSpectrumIndex = (uint)this.GetNumberSpectrum();
        }

        try
        {
            filteredSpectrum = new Sweep(this.spectrum[toSpectrumIndex].GetStartFreq(), this.spectrum[toSpectrumIndex].GetStepSize(),
               this.spectrum[toSpectrumIndex].GetPointCount());

            // A range edge at or beyond the sweep edge means the whole sweep on that side
            if (startFreq <= filteredSpectrum.GetStartFreq())
                startFreq = 0.0;

            if (stopFreq >= filteredSpectrum.GetStartFreq() + filteredSpectrum.GetSpan())
                stopFreq = 0.0;

            ushort firstPoint = startFreq == 0.0 ? (ushort)0 : filteredSpectrum.GetIndexFromFreq(startFreq);
            ushort lastPoint = stopFreq == 0.0 ? filteredSpectrum.GetPointCount() : filteredSpectrum.GetIndexFromFreq(stopFreq);

            for (ushort j = firstPoint; j < lastPoint; j++)
            {
                // Must initialize value of minimum to appropriate reverse value
                float lowest = 50.0F;

                for (uint i = fromSpectrumIndex; i <= toSpectrumIndex; i++)
                {
                    // First determine if sweeps are of same size in terms of points count
                    if (j == firstPoint && !this.spectrum[i].IsSameProportionAs(filteredSpectrum))
                        return null;

                    // Find Minimum
                    float acc = this.spectrum[i].GetAmplitude(j, null, false);

                    if (lowest > acc)
                    {
                        lowest = acc;
                    }
                }

                filteredSpectrum.SetValue(j, lowest);
            }
        }
        catch
        {
            filteredSpectrum = null;
        }

        return filteredSpectrum;
    }

    /// <summary>
    /// Writes a text header and one delimited row per stored sweep; with an empty buffer it returns
    /// before the file is created. Frequencies and the point count come from the first sweep, and
    /// amplitudes have the profile applied when one is given.
    /// </summary>
    public void ExportCsv(string filename, char delimiter, ProfileData profile)
    {
        if (GetNumberSpectrum() < 0)
            return;

        Sweep spectCoord = spectrum[0];

        // The false argument overwrites any existing file instead of appending to it.
        StreamWriter outFileStream = new StreamWriter(filename, false);

        try
        {
            outFileStream.WriteLine(StringTable.Lookup(1231841377) + GetVersion());
            // The step is written multiplied by 1000, and the sweep count as the fill index plus
            // one.
            outFileStream.WriteLine(StringTable.Lookup(1231841359) + spectCoord.GetStartFreq().ToString() + StringTable.Lookup(1231841447) + Environment.NewLine +
                StringTable.Lookup(1231841453) + (spectCoord.GetStepSize() * 1000).ToString() + StringTable.Lookup(1231841412) + Environment.NewLine +
                StringTable.Lookup(1231841418) + (GetNumberSpectrum() + 1).ToString() + Environment.NewLine +
                StringTable.Lookup(1231841505) + spectCoord.GetPointCount().ToString());

            string headerLine = StringTable.Lookup(1231841475) + delimiter.ToString() + StringTable.Lookup(1231841591) + delimiter.ToString()
                + StringTable.Lookup(1231841594) + delimiter.ToString() + StringTable.Lookup(1231841569);

            // Column labels are computed as start + i * step from the first sweep's geometry.
            for (ushort i = 0; i < spectCoord.GetPointCount(); i++)
            {
                double frequencyMark = spectCoord.GetStartFreq() + (i * spectCoord.GetStepSize());

                headerLine += delimiter.ToString() + frequencyMark.ToString(StringTable.Lookup(1231841564));
            }

            outFileStream.WriteLine(headerLine);

            for (int i = 0; i <= GetNumberSpectrum(); i++)
            {
                outFileStream.Write(i.ToString() + delimiter.ToString());
                outFileStream.Write(spectrum[i].GetStartTime().ToShortDateString() + delimiter.ToString());
                outFileStream.Write(spectrum[i].GetStartTime().ToString(StringTable.Lookup(1231841551)) + delimiter.ToString());
                outFileStream.Write(spectrum[i].GetStartTime().ToString(StringTable.Lookup(1231841662)) + delimiter.ToString());

                // A sweep whose proportions differ from the first ends the export at that row,
                // after its index and time fields are already written; the finally block still
                // closes the file.
                if (!spectrum[i].IsSameProportionAs(spectCoord))
                    return;

                for (ushort j = 0; j < spectCoord.GetPointCount(); j++)
                {
                    // Amplitudes are separated by the delimiter with no trailing one, and each row
                    // then ends with a line break.
                    outFileStream.Write(spectrum[i].GetAmplitude(j, profile, profile != null));

                    if (j != (spectCoord.GetPointCount() - 1))
                    {
                        outFileStream.Write(delimiter);
                    }
                }
                outFileStream.Write(Environment.NewLine);
            }
        }
        finally
        {
            outFileStream.Dispose();
        }
    }

    // Writes the sweeps to a binary file with a compressed data block.
    public bool SaveBinary(string pathFilename, string equipmentID, string model, ProfileData profile, string pdtCode, string initials)
    {
        bool retVal = false;

        if (GetNumberSpectrum() < 0)
            return retVal;

        Sweep spec = spectrum[0];

        int savedCount = 0;
        bool hasGps = spec.HasGps();

        FileStream outFileStream = null;

        try
        {
            outFileStream = new FileStream(pathFilename, FileMode.Create);
            BinaryWriter outputBuffer = new BinaryWriter(outFileStream);

            try
            {
                outputBuffer.Write(GetVersion());
                // The ushort after the version string is 4 when the first sweep reports GPS and 1
                // otherwise.
                outputBuffer.Write((ushort)(hasGps ? 4 : 1));

                outputBuffer.Write(spec.GetStartFreq()); // (double) start Freq (MHz)
                outputBuffer.Write(spec.GetStepSize());   // (double) stepFreq (MHz)
                outputBuffer.Write(GetCount());

                outputBuffer.Write(spec.GetPointCount());

                // These four strings use BinaryWriter's length-prefixed string format, unlike the
                // per-sweep strings in the compressed body.
                outputBuffer.Write(model);
                outputBuffer.Write(equipmentID);
                outputBuffer.Write(pdtCode);
                outputBuffer.Write(initials);

                // New buffer using stream;
                MemoryStream streamBuffer = new MemoryStream();

                // leaveOpen is true so streamBuffer survives disposal of the compressor and can be
                // read back afterwards.
                GZipStream compressor = new GZipStream(streamBuffer, CompressionMode.Compress, true);

                try
                {
                    int dataSize = 0;
                    BinaryWriter typeBStream = new BinaryWriter(compressor);

                    try
                    {
                        // Each sweep record is an int length plus an ASCII timestamp, the same for
                        // the code from GetPdtCode and for the initials, then one double per
                        // point; dataSize tallies the uncompressed bytes. A 19-character
                        // timestamp, a 3-character code, 2-character initials and 100 points add
                        // 23 + 7 + 6 + 800 = 836 bytes.
                        for (int i = 0; i <= GetNumberSpectrum(); i++)
                        {
                            // Writing stops at the first sweep whose proportions differ from the
                            // first one, and savedCount counts only the records written.
                            if (!spectrum[i].IsSameProportionAs(spec))
                                break;

                            // Timestamp
                            string timeStamp = spectrum[i].GetStartTime().ToString(StringTable.Lookup(1231842442));
                            // The length written is the character count, which matches the number
                            // of ASCII bytes written after it.
                            typeBStream.Write(timeStamp.Length);
                            byte[] meta = Encoding.ASCII.GetBytes(timeStamp);
                            typeBStream.Write(meta, 0, meta.Length);
                            dataSize += meta.Length + 4;

                            string code = spectrum[i].GetPdtCode();
                            typeBStream.Write(code.Length);
                            byte[] codeBytes = Encoding.ASCII.GetBytes(code);
                            typeBStream.Write(codeBytes, 0, codeBytes.Length);
                            dataSize += codeBytes.Length + 4;

                            string sweepInitials = spectrum[i].GetInitials();
                            typeBStream.Write(sweepInitials.Length);
                            byte[] initialsBytes = Encoding.ASCII.GetBytes(sweepInitials);
                            typeBStream.Write(initialsBytes, 0, initialsBytes.Length);
                            dataSize += initialsBytes.Length + 4;

                            savedCount++;

                            // Write actual sweep trace / points
                            for (ushort j = 0; j < spec.GetPointCount(); j++)
                            {
                                typeBStream.Write((double)spectrum[i].GetAmplitude(j, profile, profile != null));
                            }

                            dataSize += (sizeof(double) * spec.GetPointCount());
                        }
                    }
                    finally
                    {
                        // Disposing the writer also disposes the compressor, which flushes the
                        // remaining compressed data and the gzip trailer into streamBuffer;
                        // reading before this point would yield an incomplete block.
                        typeBStream.Dispose();
                    }

                    // Re-use streamBuffer
                    streamBuffer.Position = 0;
                    // The whole compressed block is copied out so its length can be written ahead
                    // of it.
                    byte[] data = new byte[streamBuffer.Length];
                    streamBuffer.Read(data, 0, data.Length);

                    outputBuffer.Write(dataSize);   // Total size of buffer
                    outputBuffer.Write(data.Length);    // Length of compressed buffer.
                    outputBuffer.Write(data, 0, data.Length);
                }
                finally
                {
                    // The compressor was already disposed through typeBStream, and a second
                    // Dispose has no further effect.
                    compressor.Dispose();
                }

                // Goes back and writes the header prefix again so that the number of sweeps
                // actually saved replaces the value first written here from GetCount. The
                // rewritten prefix must stay the same size in bytes as the first write, or the
                // count will land in the wrong place.
                outFileStream.Seek(0, SeekOrigin.Begin);    // Go to the start of buffer, write number of sweeps

                outputBuffer.Write(GetVersion());
                outputBuffer.Write((ushort)(hasGps ? 4 : 1));
                outputBuffer.Write(spec.GetStartFreq());
                outputBuffer.Write(spec.GetStepSize());

                // savedCount is an int, so this write takes four bytes; the point count and
                // strings after it keep the values from the first pass.
                outputBuffer.Write(savedCount);
                retVal = true;
            }
            finally
            {
                // Disposing the writer also closes outFileStream; the outer finally disposes it
                // again, which also covers the case where the writer was never created.
                outputBuffer.Dispose();
            }
        }
        finally
        {
            if (outFileStream != null)
                outFileStream.Dispose();
        }

        return retVal;
    }

    // Opens a binary sweep file and loads its contents into this instance.
    public bool LoadBinary(string pathFilename, out string equipmentID, out string model,
        out string pdtCode, out string initials)
    {
        // Every out parameter gets a default first, as C# requires them to be assigned on each
        // path, including the early false returns. The method reads a file in a layout chosen by
        // the file type, replaces the buffer's contents with its sweeps, and returns false for a
        // rejected version or model; most malformed data throws instead.
        model = StringTable.Lookup(1231842546);
        equipmentID = StringTable.Lookup(1231842497);
        pdtCode = StringTable.Lookup(1231842603);
        initials = StringTable.Lookup(1231842603);

        FileStream inputStream = null;

        try
        {
            inputStream = new FileStream(pathFilename, FileMode.Open);
            BinaryReader input = new BinaryReader(inputStream);

            try
            {
                // Ownership of the file stream passes to the reader, which closes it when
                // disposed. Clearing the local keeps the outer finally from disposing it again,
                // while a failure in the reader's constructor still leaves the stream to that
                // outer finally.
                inputStream = null;

                // Validate file.
                string version = input.ReadString();

                if (!IsSDKVersion(version))
                    return false;

                // For types below 6 the format version is fixed to V1 without reading; from type 6
                // on, a ushort read from the file gives it.
                ushort fileType = GetFileType(version);

                if (fileType < 6)
                {
                    SetFormatVersion(FormatVersion.V1);
                }
                else
                {
                    SetFormatVersion((FormatVersion)input.ReadUInt16());
                }

                double startFreq = input.ReadDouble();
                double stepFreq = input.ReadDouble();

                uint numOfSpectrum = 0;

                // Type 1 stores the sweep count in 16 bits, every other type in 32 bits.
                if (fileType == 1)
                    numOfSpectrum = input.ReadUInt16();
                else
                    numOfSpectrum = input.ReadUInt32();

                ushort totalPoints = input.ReadUInt16();

                if (fileType != 1)
                {
                    // Types other than 1 carry model and equipment ID strings, each stored here
                    // with a lookup prefix added in front.
                    model = StringTable.Lookup(1231842579) + input.ReadString();
                    equipmentID = StringTable.Lookup(1231842579) + input.ReadString();

                    if (fileType == 2 || fileType == 3)
                    {
                        int trimAt = 0;

                        // Types 2 and 3 keep everything from 11 characters past the marker, so a
                        // marker at position 4 keeps the text from position 15 on. If the marker
                        // is missing, IndexOf gives -1 and the cut starts at 10; a string too
                        // short for the cut throws ArgumentOutOfRangeException.
                        trimAt = equipmentID.IndexOf(StringTable.Lookup(1231841634));
                        equipmentID = equipmentID.Substring(trimAt + 1 + 10);

                        trimAt = model.IndexOf(StringTable.Lookup(1231841634));
                        model = model.Substring(trimAt + 1 + 10);
                    }
                }

                // Types below 5 whose model contains this lookup text are rejected with false.
                if (fileType < 5 && model.Contains(StringTable.Lookup(1231844216)))
                    return false;

                // Tags are present when the equipment ID contains one marker; types 6 and 7 also
                // accept a second marker, which is rewritten to the first.
                bool hasTags = equipmentID.Contains(StringTable.Lookup(1231841619));

                if (fileType == 6 || fileType == 7)
                {
                    if (equipmentID.Contains(StringTable.Lookup(1231841714)))
                    {
                        hasTags = true;

                        equipmentID = equipmentID.Replace(StringTable.Lookup(1231841714), StringTable.Lookup(1231841619));
                    }
                }

                // Tagged types below 7 get default code and initials, while tagged type 7 and
                // every type from 8 read both strings from the header.
                if (hasTags || fileType >= 8)
                {
                    if (fileType < 7)
                    {
                        pdtCode = StringTable.Lookup(1231842603);
                        initials = StringTable.Lookup(1231842603);
                    }
                    else
                    {
                        pdtCode = input.ReadString();
                        initials = input.ReadString();
                    }
                }

                this.Reset();
                // Sweeps beyond the buffer limit are never kept, so the slots are capped
                spectrum = new Sweep[Math.Min(numOfSpectrum, (uint)MaxSweepCount + 2)];

                // Open compressed data.
                MemoryStream ms = new MemoryStream();

                try
                {
                    // Types 1 and 2 keep their sweep records uncompressed right after the header,
                    // so they are read straight from the file.
                    BinaryReader inStream = input;

                    if (fileType != 1 && fileType != 2)
                    {
                        int dataSize = input.ReadInt32();
                        int length = input.ReadInt32();

                        // A negative uncompressed size is rejected with InvalidDataException,
                        // which propagates to the caller.
                        if (dataSize < 0)
                            throw new InvalidDataException();

                        MemoryStream inMs = new MemoryStream();

                        try
                        {
                            // ReadBounded caps the compressed length at the bytes left in the
                            // file, so a size field larger than the file cannot force a larger
                            // read.
                            byte[] packedData = ReadBounded(input, length);
                            inMs.Write(packedData, 0, packedData.Length);

                            inMs.Position = 0;
                            GZipStream inputStr = new GZipStream(inMs, CompressionMode.Decompress);

                            try
                            {
                                byte[] chunk = new byte[81920];
                                int remaining = dataSize;

                                // Decompression stops at dataSize bytes or at the end of the gzip
                                // data, whichever comes first, in chunks of up to 81920 bytes;
                                // when every read is filled, dataSize 200000 takes reads of 81920,
                                // 81920 and 36160.
                                while (remaining > 0)
                                {
                                    int read = inputStr.Read(chunk, 0, Math.Min(chunk.Length, remaining));

                                    if (read <= 0)
                                        break;

                                    ms.Write(chunk, 0, read);
                                    remaining -= read;
                                }
                            }
                            finally
                            {
                                inputStr.Dispose();
                            }

                            // Rewinding makes the decompressed bytes readable from the start, and
                            // every sweep record below comes from this reader.
                            ms.Position = 0;
                            inStream = new BinaryReader(ms);
                        }
                        finally
                        {
                            // inMs holds only the compressed copy, which is no longer needed once
                            // ms is filled.
                            inMs.Dispose();
                        }
                    }

                    // Read all sweeps
                    for (uint index = 0; index < numOfSpectrum; index++)
                    {
                        // For format V0 with types 1 to 3, each sweep holds one point more than
                        // the file stores: with 100 stored points the sweep gets 101, points 0 to
                        // 99 are read, and point 100 repeats the value of point 99.
                        ushort storedPoints = totalPoints;
                        ushort sweepPoints = totalPoints;

                        // Older files store one point less than the sweep holds
                        if (GetFormatVersion() == FormatVersion.V0)
                        {
                            if (fileType == 1 || fileType == 2 || fileType == 3)
                            {
                                sweepPoints++;
                            }
                        }

                        Sweep sweep = new Sweep((float)startFreq, (float)stepFreq, sweepPoints);

                        if (fileType == 1)
                        {
                            // Type 1 stores no timestamps, so every sweep gets the same fixed
                            // start time.
                            sweep.SetStartTime(new DateTime(2000, 1, 1));
                        }
                        else
                        {
                            // An int length precedes the timestamp for every type but 1; type 2
                            // then holds a length-prefixed .NET string, and later types hold raw
                            // ASCII bytes of that length.
                            int stampLength = inStream.ReadInt32();
                            string timeStamp = string.Empty;

                            if (fileType == 1 || fileType == 2)
                            {
                                timeStamp = inStream.ReadString();
                            }
                            else
                            {
                                byte[] stampBytes = ReadBounded(inStream, stampLength);
                                timeStamp = Encoding.ASCII.GetString(stampBytes);
                            }

                            // The timestamp is applied only when its text length matches the
                            // stored length and is positive; otherwise the sweep keeps the start
                            // time a new Sweep has. DateTime.Parse uses the current culture and
                            // throws on text it cannot read.
                            if (timeStamp.Length == stampLength && stampLength > 0)
                            {
                                sweep.SetStartTime(DateTime.Parse(timeStamp));
                            }
                        }

                        // The per-sweep tag handling mirrors the header: defaults below type 7,
                        // and from type 7 on an int length plus ASCII text for the code and then
                        // for the initials.
                        if (hasTags || fileType >= 8)
                        {
                            if (fileType < 7)
                            {
                                sweep.SetPdtCode(StringTable.Lookup(1231842603));
                                sweep.SetInitials(StringTable.Lookup(1231842603));
                            }
                            else
                            {
                                int codeLength = inStream.ReadInt32();
                                string code = string.Empty;
                                byte[] codeBytes = ReadBounded(inStream, codeLength);
                                code = Encoding.ASCII.GetString(codeBytes);
                                sweep.SetPdtCode(code);

                                int initialsLength = inStream.ReadInt32();
                                string sweepInitials = string.Empty;
                                byte[] initialsBytes = ReadBounded(inStream, initialsLength);
                                sweepInitials = Encoding.ASCII.GetString(initialsBytes);
                                sweep.SetInitials(sweepInitials);
                            }
                        }

                        float value = 0.0F;

                        // Stored values are doubles narrowed to float.
                        for (ushort i = 0; i < storedPoints; i++)
                        {
                            value = (float)inStream.ReadDouble();
                            sweep.SetValue(i, value);
                        }

                        // Repeat the last stored value in the extra point
                        if (GetFormatVersion() == FormatVersion.V0)
                        {
                            if (fileType == 1 || fileType == 2 || fileType == 3)
                            {
                                sweep.SetValue((ushort)(sweepPoints - 1), value);
                            }
                        }

                        // A sweep that TryAdd rejects while the buffer is not full is dropped and
                        // reading continues; once the buffer is full, the remaining records are
                        // not read.
                        if (!TryAdd(sweep, true) && IsFull())
                            break;
                    }

                    // The decompressing reader is disposed here only when one was created; the
                    // file reader is disposed by the finally below.
                    if (inStream != input)
                        inStream.Dispose();
                }
                finally
                {
                    ms.Dispose();
                }
            }
            finally
            {
                input.Dispose();
            }
        }
        finally
        {
            if (inputStream != null)
                inputStream.Dispose();
        }

        // True is returned once the loop ends, whether every record was read or the buffer filled
        // first; read errors throw instead.
        return true;
    }

    // Reads up to count bytes, never more than the stream still holds.
    private static byte[] ReadBounded(BinaryReader reader, int count)
    {
        // For a seekable stream the count is capped at the bytes left, so 5000 requested with 3000
        // total and position 2800 gives 200. Non-seekable streams get the count unchanged, and a
        // negative count passes through to ReadBytes, which throws for it.
        Stream stream = reader.BaseStream;

        if (count > 0 && stream.CanSeek)
            count = (int)Math.Min((long)count, Math.Max(0L, stream.Length - stream.Position));

        return reader.ReadBytes(count);
    }

    /// <summary>
    /// Scans every amplitude of every stored sweep, with the profile applied when given, for the
    /// overall highest and lowest values. The start values -240 and 150 are returned unchanged for
    /// an empty buffer, and also remain when no amplitude passes them.
    /// </summary>
    public void GetValueRange(out double max, out double min, ProfileData profile)
    {
        max = -240.00;
        min = 150;

        if (GetNumberSpectrum() < 0)
            return;

        // Go through all sweeps in the list.
        for (uint index = 0; index <= this.GetNumberSpectrum(); index++)
        {
            // Go through all points.
            for (ushort i = 0; i < spectrum[0].GetPointCount(); i++)
            {
                // The point count comes from the first sweep and is used for all sweeps.
                double value = spectrum[index].GetAmplitude(i, profile, profile != null);

                if (max < value)
                {
                    max = value;
                }

                if (min > value)
                {
                    min = value;
                }
            }
        }
    }

    /// <summary>
    /// Adds amount slots while keeping the stored sweeps, since Array.Resize copies them, and
    /// records the new length in bufferSize so a later Reset allocates the grown size. A negative
    /// amount shrinks the array: 10 slots with amount -4 leave 6, and a fill index of 8 is cut to
    /// 5.
    /// </summary>
    public void Grow(int amount)
    {
        bufferSize = (uint)(spectrum.Length + amount);

        Array.Resize<Sweep>(ref spectrum, (int)bufferSize);

        if (bufferSize < (GetNumberSpectrum() + 1))
        {
            SetNumberSpectrum((int)bufferSize - 1);
        }
    }

    /// <summary>
    /// Empties the buffer and stores onespec as its only sweep, so the peak sweep is rebuilt from
    /// it alone.
    /// </summary>
    public void ResetWith(Sweep onespec)
    {
        Reset();
        TryAdd(onespec, true);
    }
}
