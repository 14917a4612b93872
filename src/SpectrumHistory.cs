/// <summary>
/// Keeps up to historyEntries rows of scaled sweep amplitudes with their start times, newest first.
/// Add stages each new row in pending lists and skips start times already seen, and Flush moves
/// pending rows ahead of committed ones and trims both lists to capacity. Clear empties the
/// committed lists only.
/// </summary>
internal sealed class SpectrumHistory
{

	private System.Collections.Generic.List<float[]> values;

	private System.Collections.Generic.List<float[]> pendingValues;

	private System.Collections.Generic.List<System.DateTime> times;

	private System.Collections.Generic.List<System.DateTime> pendingTimes;

	private ushort historyEntries;

	/// <summary>
	/// Default scaling range, used until SetRange replaces it.
	/// </summary>
	private double minLevel = -120.0;

	private double maxLevel = 35.0;

	internal SpectrumHistory(ushort historyEntries)
	{
		this.historyEntries = historyEntries;
		values = new System.Collections.Generic.List<float[]>((int)historyEntries);
		times = new System.Collections.Generic.List<System.DateTime>((int)historyEntries);
	}


	public System.Collections.Generic.List<float[]> GetValues()
	{
		return values;
	}

	public System.Collections.Generic.List<System.DateTime> GetTimes()
	{
		return times;
	}


	~SpectrumHistory()
	{
		values = null;
		pendingValues = null;
		times = null;
		pendingTimes = null;
	}

	internal void SetRange(double min, double max)
	{
		minLevel = min;
		maxLevel = max;
	}

	internal void Add(Sweep sweep, bool applyProfile, double factor)
	{
		EnsurePendingLists();
		// A sweep whose start time is already pending or committed is dropped.
		if (pendingTimes.Contains(sweep.GetStartTime()))
		{
			return;
		}
		if (times.Contains(sweep.GetStartTime()))
		{
			return;
		}
		float[] row = new float[(int)sweep.GetPointCount()];
		for (ushort i = 0; i < sweep.GetPointCount(); i++)
		{
			// Each point is scaled against the current range and row count before storage.
			double value = BitmapRenderer.ScaleToRows((float)sweep.GetAmplitude(i, null, applyProfile), factor, maxLevel, minLevel, historyEntries);
			row[(int)i] = (float)value;
		}
		if (values.Count > historyEntries)
		{
			pendingValues.Insert(0, row);
			pendingTimes.Insert(0, sweep.GetStartTime());
			pendingValues.RemoveAt(historyEntries - 1);
			pendingTimes.RemoveAt(historyEntries - 1);
		}
		else
		{
			pendingValues.Add(row);
			pendingTimes.Add(sweep.GetStartTime());
		}
	}

	internal void Clear()
	{
		values.Clear();
		times.Clear();
	}

	internal void Flush()
	{
		EnsurePendingLists();
		// Example with capacity 3: committed [c1, c2] and pending [p1, p2] merge to [p1, p2, c1,
		// c2], which is trimmed to [p1, p2, c1].
		if ((ushort)(pendingValues.Count + values.Count) > historyEntries)
		{
			System.Collections.Generic.List<float[]> merged = new System.Collections.Generic.List<float[]>();
			merged.InsertRange(0, values);
			merged.InsertRange(0, pendingValues);
			merged.RemoveRange(historyEntries, merged.Count - historyEntries);
			System.Collections.Generic.List<System.DateTime> mergedTimes = new System.Collections.Generic.List<System.DateTime>();
			mergedTimes.InsertRange(0, times);
			mergedTimes.InsertRange(0, pendingTimes);
			mergedTimes.RemoveRange(historyEntries, mergedTimes.Count - historyEntries);
			values = merged;
			times = mergedTimes;
		}
		else
		{
			// Under capacity, pending rows are prepended in place and keep their order.
			values.InsertRange(0, pendingValues);
			times.InsertRange(0, pendingTimes);
		}
		pendingValues.Clear();
		pendingTimes.Clear();
		// The final trims keep both lists at or below historyEntries.
		if (values.Count > historyEntries)
		{
			values.RemoveRange(historyEntries, values.Count - historyEntries);
		}
		if (times.Count > historyEntries)
		{
			times.RemoveRange(historyEntries, times.Count - historyEntries);
		}
	}

	private void EnsurePendingLists()
	{
		if (pendingValues == null)
		{
			// Created on first use with historyEntries as the capacity.
			pendingValues = new System.Collections.Generic.List<float[]>(historyEntries);
		}
		if (pendingTimes == null)
		{
			pendingTimes = new System.Collections.Generic.List<System.DateTime>(historyEntries);
		}
	}

}
