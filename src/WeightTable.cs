using System;
using System.Threading.Tasks;

/// <summary>
/// A sweep whose values are filled from byte segments.
/// </summary>
internal sealed class WeightTable : Sweep
{
    private volatile ushort audioWord;

    public WeightTable()
    {
        // All 65535 slots exist from the start, and each begins at -240.
        levels = new float[65535];
        for (var i = 0; i < 65535; i++)
        {
            levels[i] = -240f;
        }
    }

    public ushort GetProgress()
    {
        return audioWord;
    }

    public void SetProgress(ushort word)
    {
        audioWord = word;
    }

    /// <summary>
    /// Fill the values from the given sample segment and optional second segment.
    /// </summary>
    /// <param name="sample"></param>
    /// <param name="source"></param>
    /// <param name="gain">The scale to apply to the values</param>
    /// <param name="error">the error text (if any) from filling the values.</param>
    /// <param name="format"></param>
    public bool TryFill(Segment<byte> sample, Segment<byte>? source, float gain, out string error, ChartMath.ConnectionMode format)
    {
        var job = new ElementJob();
        job.source = sample;
        job.owner = this;
        job.scale = gain;
        job.options = format;
        job.mask = source;
        var b = true;

        error = string.Empty;
        SetLevelOffset(job.scale);
        try
        {
            // The total is capped at the configured size pointCount, so the overflow branch below cannot
            // be reached through this value.
            int sampleSize = job.source.GetLength() + (job.mask.HasValue ? job.mask.GetValueOrDefault().GetLength() : 0);
            if (sampleSize > pointCount)
            {
                sampleSize = pointCount;
            }
            // The cast makes a shrinking total wrap to a large ushort, so any change in size
            // passes this test, not only growth.
            if ((ushort)(sampleSize - audioWord) > 0)
            {
                // One element before the recorded progress is filled again, so the boundary value
                // is recomputed.
                int startFrom = audioWord - 1;
                if (startFrom < 0)
                {
                    startFrom = 0;
                }
                // Progress is recorded before the fill runs, so a failure below still leaves it
                // advanced.
                audioWord = (ushort)sampleSize;
                if (audioWord > pointCount)
                {
                    b = false;
                }
                else
                {
                    if (startFrom < job.source.GetLength())
                    {
                        Parallel.For(startFrom, job.source.GetLength(), new Action<int>(job.FillElement));
                    }
                    if (job.mask.HasValue)
                    {
                        if (!job.mask.Value.IsEmpty())
                        {
                            var row = new RowJob();
                            row.context = job;
                            // Elements from the second segment are placed directly after those of
                            // the first.
                            row.offset = row.context.source.GetLength();
                            Parallel.For(0, row.context.mask.Value.GetLength(), new Action<int>(row.FillRow));
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Any exception, including one from a parallel job, fails the fill and its text
            // becomes the error.
            error = error + ex.ToString();
            b = false;
        }
        return b;
    }

    public void Configure(double start, double step, ushort size, double startOffset)
    {
        SetPointCount(size);
        startFrequency = start + startOffset;
        stepFrequency = step;
        pointCount = size;
    }

    public WeightTable Clone()
    {
        var waveData = new WeightTable();
        waveData.Configure(startFrequency, stepFrequency, pointCount, 0d);
        waveData.SetProgress(audioWord);
        // Only the first pointCount values are copied. The remaining slots of the clone keep their
        // default of -240.
        Array.Copy(this.levels, waveData.levels, (int)pointCount);
        return waveData;
    }

    private sealed class RowJob
    {
        public int offset;
        public ElementJob context;

        internal void FillRow(int index)
        {
            byte value = context.mask.Value.ToBuffer()[index];
            int position = offset + index;
            float result = context.owner.ToLevel((ushort)position, value, context.scale, false, context.options);
            context.owner.SetValue((ushort)position, result);
        }
    }

    private sealed class ElementJob
    {
        public Segment<byte> source;
        public WeightTable owner;
        public float scale;
        public ChartMath.ConnectionMode options;
        public Segment<byte>? mask;

        internal void FillElement(int index)
        {
            Buffer2<byte> items = source.ToBuffer();
            byte value = items[index];
            float result = owner.ToLevel((ushort)index, value, scale, false, options);
            owner.SetValue((ushort)index, result);
        }
    }
}
