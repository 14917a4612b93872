/*
 * Computes power levels over frequency windows, formats and stores the session's device settings,
 * builds sweep commands, and downloads recorded sweeps from the device's flash. The level methods
 * sum linear milliwatt power over the half-open window [start, stop). Points below the gate's
 * progress come from the live gate trace and the rest from a stored bar in counter. When nothing
 * falls in the window they return the lower limit. Most settings come as get/set pairs, and the
 * "Adjusted" and "Corrected" variants add or remove accuracy, gainOffset and GetGain so the stored
 * value stays raw. Record download runs in order: ReadAllSweeps scans 32-byte headers from block
 * 256 into records, auxRecords and allRecords, and SaveRecords then uses those lists to locate
 * each record's blocks, fetch them through RequestBlock, decode rows via ParseRecord and
 * ParseSweepRecord, and write one file per record.
 */
using System;
using System.IO.Ports;
using System.Threading;
using System.Diagnostics;
using System.Data;
using System.IO;
using System.Globalization;
using System.Windows.Forms;
using System.Security;
using System.Reflection;

using System.Collections.Concurrent;

using System.Collections.Generic;
using System.Linq;


#pragma warning disable 1591

internal sealed partial class DeviceSession : IDisposable
{
	/// <summary>
	/// Dispatches on kind. DATA_MILLIWATTS returns IntegrateLevel's dBm result with live data
	/// enabled. DATA_WATTS and DATA_LOG sum the window themselves, but only in TD_WIFI_6GHZ_RESULTS
	/// mode, so in any other mode the sum stays 0 and the lower-limit fallback is used. Any other
	/// kind returns 0.0.
	/// </summary>
	public double MeasureLevel(ushort index, double startFreq, double stopFreq, ChartMath.MeasureMode mode, ChartMath.MeasureKind kind)
	{
		double sum;
		ushort i, j;
		double result = 0.0;
		sum = 0.0;
		if (kind == ChartMath.MeasureKind.DATA_MILLIWATTS)
		{
			result = this.IntegrateLevel(index, startFreq, stopFreq, mode, true);
		}
		else if (kind == ChartMath.MeasureKind.DATA_WATTS)
		{
			// With 100 gate points and progress 40, points 0–39 are read from the gate and points
			// 40–99 from the stored bar at index. The bar is indexed with the same i, so it is
			// expected to line up point for point with the gate.
			if (mode == ChartMath.MeasureMode.TD_WIFI_6GHZ_RESULTS)
			{
				Sweep sweep = this.counter.GetBar(index);
				// The gate object is held as a lock for the whole loop, so its count, progress and
				// samples are read together with respect to any other code that locks the same
				// object; the finally block releases it even if a read throws.
				Monitor.Enter(this.gate);
				try
				{
					for (i = 0; i < this.gate.GetPointCount(); i++)
					{
						if (i < this.gate.GetProgress())
						{
							if (this.gate.GetFrequency(i) >= startFreq && this.gate.GetFrequency(i) < stopFreq)
							{
								sum += ChartMath.DbmToMilliwatts(this.gate.GetAmplitude(i));
							}
						}
						else if (sweep != null && sweep.GetFrequency(i) >= startFreq && sweep.GetFrequency(i) < stopFreq)
						{
							sum += ChartMath.DbmToMilliwatts(sweep.GetAmplitude(i));
						}
					}
				}
				finally
				{
					Monitor.Exit(this.gate);
				}
			}
			// A zero sum means no point fell inside [startFreq, stopFreq). The fallback then
			// expresses the lower limit, treated as dBm, on the watt scale.
			if (sum > 0.0)
			{
				// The linear milliwatt sum goes back through dBm to reach the watt scale, so both
				// branches use the same conversion path.
				result = ChartMath.DbmToWatts(ChartMath.MilliwattsToDbm(sum));
			}
			else
			{
				result = ChartMath.DbmToWatts(this.GetLowerLimit());
			}
		}
		else if (kind == ChartMath.MeasureKind.DATA_LOG)
		{
			if (mode == ChartMath.MeasureMode.TD_WIFI_6GHZ_RESULTS)
			{
				Sweep sweep = this.counter.GetBar(index);
				Monitor.Enter(this.gate);
				try
				{
					for (j = 0; j < this.gate.GetPointCount(); j++)
					{
						if (j < this.gate.GetProgress())
						{
							if (this.gate.GetFrequency(j) >= startFreq && this.gate.GetFrequency(j) < stopFreq)
							{
								sum += ChartMath.DbmToMilliwatts(this.gate.GetAmplitude(j));
							}
						}
						else if (sweep != null && sweep.GetFrequency(j) >= startFreq && sweep.GetFrequency(j) < stopFreq)
						{
							sum += ChartMath.DbmToMilliwatts(sweep.GetAmplitude(j));
						}
					}
				}
				finally
				{
					Monitor.Exit(this.gate);
				}
			}
			// Unlike the watt branch, this returns the linear milliwatt sum itself, not a
			// logarithmic value. Its fallback converts the lower limit to milliwatts.
			if (sum > 0.0)
			{
				result = sum;
			}
			else
			{
				result = ChartMath.DbmToMilliwatts(this.GetLowerLimit());
			}
		}
		return result;
	}
	/// <summary>
	/// Returns a dBm total over [startFreq, stopFreq). Outside TD_WIFI_6GHZ_RESULTS mode nothing is
	/// summed and the lower limit is returned. IsOffline reports isActive, and when it is set only
	/// the stored bar is read, without taking the gate lock. Otherwise the gate is locked and
	/// useLive decides whether points below its progress come from the live trace.
	/// </summary>
	public double IntegrateLevel(ushort index, double startFreq, double stopFreq, ChartMath.MeasureMode mode, bool useLive)
	{
		double sum;
		ushort i;
		Sweep sweep;
		double freq;
		ushort k;
		double result = 0.0;
		sum = 0.0;
		if (mode == ChartMath.MeasureMode.TD_WIFI_6GHZ_RESULTS)
		{
			sweep = this.counter.GetBar(index);
			if (!this.isActive)
			{
				Monitor.Enter(this.gate);
				try
				{
					for (i = 0; i < this.gate.GetPointCount(); i++)
					{
						freq = 0.0;
						// When useLive is false, every point comes from the stored bar, even those
						// the live gate has already filled.
						if (useLive && this.gate != null && i < this.gate.GetProgress())
						{
							freq = this.gate.GetFrequency(i);
							if (freq >= startFreq && freq < stopFreq)
							{
								sum += ChartMath.DbmToMilliwatts(this.gate.GetAmplitude(i));
							}
						}
						else if (sweep != null)
						{
							freq = sweep.GetFrequency(i);
							if (freq >= startFreq && freq < stopFreq)
							{
								sum += ChartMath.DbmToMilliwatts(sweep.GetAmplitude(i));
							}
						}
					}
				}
				finally
				{
					Monitor.Exit(this.gate);
				}
			}
			else if (sweep != null)
			{
				// The offline path walks the bar's own point count, so the bar and gate lengths
				// need not match here.
				for (k = 0; k < sweep.GetPointCount(); k++)
				{
					double pointFreq = sweep.GetFrequency(k);
					if (pointFreq >= startFreq && pointFreq < stopFreq)
					{
						sum += ChartMath.DbmToMilliwatts(sweep.GetAmplitude(k));
					}
				}
			}
		}
		// Powers are summed in the linear domain before converting once, so two equal points of
		// -30 dBm add to about -27 dBm, not -60.
		if (sum > 0.0)
		{
			result = ChartMath.MilliwattsToDbm(sum);
		}
		else
		{
			result = this.GetLowerLimit();
		}
		return result;
	}
	/// <summary>
	/// Sums values[first] up to but not including values[last], converting each one with the
	/// current result mode. For first 10 and last 20 that covers ten values. If first is not below
	/// last, the sum stays 0 and the lower limit is returned.
	/// </summary>
	public double IntegrateLevel(float[] values, ushort first, ushort last)
	{
		double result = 0.0;
		double sum = 0.0;
		for (ushort i = first; i < last; i++)
		{
			sum += ChartMath.ConvertAmplitude(GetResultMode(), values[(int)i], ChartMath.MeasureKind.DATA_LOG);
		}

		if (sum > 0.0)
		{
			result = ChartMath.MilliwattsToDbm(sum);
		}
		else
		{
			result = this.GetLowerLimit();
		}
		return result;
	}
	/// <summary>
	/// Picks the largest multiplier that keeps the scaled value at 0.5 or more, so results land in
	/// [0.5, 500). For example, 2E-6 is not below 5E-7 but is below 0.0005, so it becomes 2.0 with
	/// the matching unit. Values of 0.5 or more keep the default unit unchanged. Zero and negative
	/// values fall into the first branch and are multiplied by 1E24.
	/// </summary>
	public string ScaleToUnit(ref double value)
	{
		string unit = StringTable.Lookup(1231893653);
		if (value < 5E-22)
		{
			value *= 1000000000000000000000000.0;
			unit = StringTable.Lookup(1231893657);
		}
		else
		{
			if (value < 5E-19)
			{
				value *= 1000000000000000000000.0;
				unit = StringTable.Lookup(1231893647);
			}
			else
			{
				if (value < 5E-16)
				{
					value *= 1000000000000000000.0;
					unit = StringTable.Lookup(1231893749);
				}
				else
				{
					if (value < 5E-13)
					{
						value *= 1000000000000000.0;
						unit = StringTable.Lookup(1231893755);
					}
					else
					{
						if (value < 5E-10)
						{
							value *= 1000000000000.0;
							unit = StringTable.Lookup(1231893729);
						}
						else
						{
							if (value < 5E-07)
							{
								value *= 1000000000.0;
								unit = StringTable.Lookup(1231893719);
							}
							else
							{
								if (value < 0.0005)
								{
									value *= 1000000.0;
									unit = StringTable.Lookup(1231893725);
								}
								else
								{
									// 0.3 becomes 300 here, while 0.0005 itself misses the
									// previous test and becomes 0.5.
									if (value < 0.5)
									{
										value *= 1000.0;
										unit = StringTable.Lookup(1231893699);
									}
								}
							}
						}
					}
				}
			}
		}
		return unit;
	}
	public ChartMath.DeviceModel GetPrimaryModel()
	{
		return this.primaryModel;
	}
	public ChartMath.DeviceModel GetDetectedModel()
	{
		return this.secondaryModel;
	}
	public ChartMath.DeviceModel GetActiveModel()
	{
		return this.deviceModel;
	}
	public bool IsOpen()
	{
		return this.hasDevice;
	}
	public uint GetSessionId()
	{
		return this.serialNumber;
	}
	public void SetSessionId(uint value)
	{
		this.serialNumber = value;
	}
	/// <summary>
	/// Reports 0 when no port object exists, for example after Dispose has released it.
	/// </summary>
	public int GetBaudRate()
	{
		if (this.serialPort != null)
		{
			return this.serialPort.BaudRate;
		}
		return 0;
	}
	/// <summary>
	/// A fixed placeholder replaces the version whenever the device is not connected, even if a
	/// version string is still stored.
	/// </summary>
	public string GetFirmwareVersion()
	{
		if (string.IsNullOrEmpty(this.firmwareVersion2) || !this.connected)
		{
			return StringTable.Lookup(1231896242);
		}
		return this.firmwareVersion2;
	}
	/// <summary>
	/// Strips leading zeros, then parses the first four characters with the invariant culture. For
	/// example, "01.31" becomes "1.31", which passes a 1.28 check. A string shorter than four
	/// characters after trimming throws in Substring; the exception is logged and the result is
	/// false.
	/// </summary>
	public bool IsFirmwareAtLeast(double version)
	{
		bool result = false;
		try
		{
			if (!string.IsNullOrEmpty(this.firmwareVersion2) && this.firmwareVersion2 != StringTable.Lookup(1231896242) && double.Parse(this.firmwareVersion2.TrimStart(new char[1] { '0' }).Substring(0, 4), CultureInfo.InvariantCulture) >= version)
			{
				result = true;
			}
		}
		catch (Exception ex)
		{
			this.WriteLog(ex.ToString() + StringTable.Lookup(1231893705) + version.ToString() + StringTable.Lookup(1231825145) + this.firmwareVersion2, true);
		}
		return result;
	}
	/// <summary>
	/// Wideband units count as legacy for versions from 3.1 up to but not including 3.19; other
	/// units count as legacy below 1.28. An unparseable version makes IsFirmwareAtLeast return
	/// false, so a non-wideband unit is then reported as legacy.
	/// </summary>
	public bool IsLegacyFirmware()
	{
		bool result = false;
		if (IsWideband())
		{
			result = IsFirmwareAtLeast(3.1) && !IsFirmwareAtLeast(3.19);
		}
		else
		{
			result = !IsFirmwareAtLeast(1.28);
		}
		return result;
	}
	/// <summary>
	/// Produces the summary only when connected or when bars are already stored; otherwise the
	/// default text is returned. Model names are looked up by the enum's numeric value, so
	/// modelNames must have an entry for every model value.
	/// </summary>
	public string BuildStatusSummary()
	{
		string result = StringTable.Lookup(1231893819);
		if (this.connected || this.counter.GetCount() > 0u)
		{
			string mainModel = modelNames[(int)this.primaryModel];
			// The active-model marker goes on exactly one name. It is added to the main name when
			// the active model is not the secondary one, and to the expansion name otherwise.
			if (this.deviceModel != this.secondaryModel)
			{
				mainModel += StringTable.Lookup(1231893782);
			}
			string expansionModel;
			if (this.secondaryModel == ChartMath.DeviceModel.MODEL_NONE)
			{
				expansionModel = StringTable.Lookup(1231893785);
			}
			else
			{
				expansionModel = StringTable.Lookup(1231893860) + modelNames[(int)this.secondaryModel];
				if (this.deviceModel == this.secondaryModel)
				{
					expansionModel += StringTable.Lookup(1231893782);
				}
			}
			result = StringTable.Lookup(1231893851) + Assembly.GetExecutingAssembly().GetName().Version.ToString() + StringTable.Lookup(1231893834) + this.firmwareVersion2 + StringTable.Lookup(1231893926) + mainModel + expansionModel + StringTable.Lookup(1231893910) + this.baseLevel.ToString() + StringTable.Lookup(1231842603) + this.frequencyMax.ToString() + StringTable.Lookup(1231841971);
		}
		return result;
	}
	private string BuildDetailedStatus()
	{
		string result = StringTable.Lookup(1231893819);
		CultureInfo invariantCulture = CultureInfo.InvariantCulture;
		// Two layouts exist. A ready device shows frequency settings, the step times 1000, the
		// offsets and the smoothing state. A running device not reporting ready shows limits,
		// levels, gain code, lock flag and counts instead. Each numeric field is formatted with
		// the invariant culture.
		if (this.IsDeviceReady(false))
		{
			if (this.connected || this.counter.GetCount() > 0u)
			{
				result = StringTable.Lookup(1231893889) + GetStartFreqAdjusted().ToString(StringTable.Lookup(1231841297), invariantCulture) + StringTable.Lookup(1231894003) + GetStopFreq().ToString(StringTable.Lookup(1231841297), invariantCulture) + StringTable.Lookup(1231893985) + GetMarkerFreq().ToString(StringTable.Lookup(1231841297), invariantCulture) + StringTable.Lookup(1231893981) + GetSweepWidth().ToString(StringTable.Lookup(1231841297), invariantCulture) + StringTable.Lookup(1231893963) + (this.bandwidth * 1000.0).ToString(StringTable.Lookup(1231880121), invariantCulture) + StringTable.Lookup(1231894051);
				// The marker offset line appears only for positive offsets; zero and negative
				// values are left out.
				if (this.markerOffset > 0.0)
				{
					result = result + StringTable.Lookup(1231894057) + this.markerOffset.ToString(StringTable.Lookup(1231880121), invariantCulture) + StringTable.Lookup(1231894051);
				}
				result = result + StringTable.Lookup(1231894043) + this.gainOffset.ToString(StringTable.Lookup(1231880121), invariantCulture) + StringTable.Lookup(1231842328);
				result = result + StringTable.Lookup(1231894132) + this.accuracy.ToString(StringTable.Lookup(1231841297), invariantCulture) + StringTable.Lookup(1231841971);
				if (this.isCalibrationOn)
				{
					result += StringTable.Lookup(1231894126);
				}
				else
				{
					result += StringTable.Lookup(1231894085);
				}
			}
		}
		else if (this.IsRunning())
		{
			// In this layout the frequency fields are read directly, without the accuracy
			// adjustment the first layout uses.
			result = StringTable.Lookup(1231894200) + centerFreq.ToString(StringTable.Lookup(1231841297), invariantCulture) + StringTable.Lookup(1231894191) + lowerLimit.ToString(StringTable.Lookup(1231841297), invariantCulture) + StringTable.Lookup(1231894003) + centerLevel.ToString(StringTable.Lookup(1231841297), invariantCulture) + StringTable.Lookup(1231894170) + GetStopFrequency().ToString(StringTable.Lookup(1231841297), invariantCulture) + StringTable.Lookup(1231894152) + gainCode.ToString(StringTable.Lookup(1231842370)) + StringTable.Lookup(1231894240) + hasAlarm.ToString() + StringTable.Lookup(1231894214) + pointCount.ToString(StringTable.Lookup(1231894323)) + StringTable.Lookup(1231894328) + stepCount.ToString(StringTable.Lookup(1231894295)) + StringTable.Lookup(1231880086);
			result = result + StringTable.Lookup(1231894132) + accuracy.ToString(StringTable.Lookup(1231841297), invariantCulture) + StringTable.Lookup(1231841971);
			if (isCalibrationOn)
			{
				result += StringTable.Lookup(1231894126);
			}
			else
			{
				result += StringTable.Lookup(1231894085);
			}
		}
		return result;
	}
	public string GetProductName()
	{
		return this.productName;
	}
	public string GetSerialNumber()
	{
		return this.serialNumber2;
	}
	public string GetBoardRevision()
	{
		return this.angleText;
	}
	public ChartMath.OperatingMode GetOperatingMode()
	{
		return this.operatingMode;
	}
	public double GetTargetLevel()
	{
		return this.calibrationFactor;
	}
	public void SetTargetLevel(double value)
	{
		this.calibrationFactor = value;
	}
	public double GetMinimumLevel()
	{
		return this.minimumLevel;
	}
	public void SetMinimumLevel(double value)
	{
		this.minimumLevel = value;
	}
	public double GetBaseLevel()
	{
		return this.baseLevel;
	}
	public void SetBaseLevel(double value)
	{
		this.baseLevel = value;
	}
	/// <summary>
	/// Recomputes and caches the value on every call, so anything stored through SetDisplayLevel is
	/// overwritten here. For example, a base of 0.1 with an offset of -0.5 gives -0.4, which is
	/// clamped to 0.
	/// </summary>
	public double GetDisplayLevel()
	{
		this.displayLevel = this.baseLevel + this.GetCalibrationOffset2();
		if (this.displayLevel < 0.0)
		{
			this.displayLevel = 0.0;
		}
		return this.displayLevel;
	}
	public void SetDisplayLevel(double value)
	{
		this.displayLevel = value;
	}
	public double GetTopLevel()
	{
		return this.frequencyMax;
	}
	public void SetTopLevel(double value)
	{
		this.frequencyMax = value;
	}
	/// <summary>
	/// Same recompute-and-cache behaviour as GetDisplayLevel, but without the clamp at zero.
	/// </summary>
	public double GetDisplayTop()
	{
		this.displayTop = this.frequencyMax + this.GetCalibrationOffset2();
		return this.displayTop;
	}
	public void SetDisplayTop(double value)
	{
		this.displayTop = value;
	}
	public double GetReportLevel()
	{
		return this.currentPosition;
	}
	public void SetReportLevel(double value)
	{
		this.currentPosition = value;
	}
	public double GetBottomLevel()
	{
		return this.bottomLevel;
	}
	public void SetBottomLevel(double value)
	{
		this.bottomLevel = value;
	}
	public double GetRawLevel()
	{
		return this.offsetA;
	}
	public void SetRawLevel(double value)
	{
		this.offsetA = value;
	}
	/// <summary>
	/// Stores the raw value and reports it with both corrections added. For example, raw -50,
	/// gainOffset 2 and gain 10 give -38.
	/// </summary>
	public double GetCorrectedLevel()
	{
		return this.offsetA + (double)this.gainOffset + this.GetGain();
	}
	/// <summary>
	/// This is the exact inverse of the getter, so a set followed by a get returns the same value
	/// only while gainOffset and GetGain are unchanged in between.
	/// </summary>
	public void SetCorrectedLevel(double value)
	{
		this.offsetA = value - (double)this.gainOffset - this.GetGain();
	}
	public double GetRawLimit()
	{
		return this.lowerLimitAlt;
	}
	public void SetRawLimit(double value)
	{
		this.lowerLimitAlt = value;
	}
	/// <summary>
	/// Same raw-plus-corrections scheme as the level pair above, applied to the limit.
	/// </summary>
	public double GetCorrectedLimit()
	{
		return this.lowerLimitAlt + (double)this.gainOffset + this.GetGain();
	}
	public void SetCorrectedLimit(double value)
	{
		this.lowerLimitAlt = value - (double)this.gainOffset - this.GetGain();
	}
	/// <summary>
	/// Read-and-clear, so each time the flag is raised it is reported to only one caller. The other
	/// Take methods work the same way.
	/// </summary>
	public bool TakeNewFrameFlag()
	{
		bool result = this.autoStart;
		this.autoStart = false;
		return result;
	}
	public bool TakePendingSweepFlag()
	{
		bool result = this.hasPendingSweep;
		this.hasPendingSweep = false;
		return result;
	}
	public bool TakePendingStatusFlag()
	{
		bool result = this.hasPendingStatus;
		this.hasPendingStatus = false;
		return result;
	}
	public bool IsAutoScale()
	{
		return this.autoRefresh;
	}
	public void SetAutoScale(bool value)
	{
		this.autoRefresh = value;
	}
	public double GetMarkerOffset()
	{
		return this.markerOffset;
	}
	public void SetMarkerOffset(double value)
	{
		this.markerOffset = value;
	}
	public float GetGainDb()
	{
		return this.gainDb;
	}
	public void SetGainDb(float value)
	{
		this.gainDb = value;
	}
	public float GetCorrectionDb()
	{
		return this.gainOffset;
	}
	public void SetCorrectionDb(float value)
	{
		this.gainOffset = value;
	}
	/// <summary>
	/// This accuracy value is the offset that every "Adjusted" accessor adds on read and subtracts
	/// on write.
	/// </summary>
	public double GetCalibrationOffset2()
	{
		return this.accuracy;
	}
	public void SetCalibrationOffset(double value)
	{
		this.accuracy = value;
	}
	public void SetSmoothing(bool value)
	{
		this.isCalibrationOn = value;
	}
	/// <summary>
	/// Unlike GetBaudRate, this has no fallback when serialPort is null, so it needs the port
	/// object to exist.
	/// </summary>
	public string GetPortName()
	{
		return this.serialPort.PortName;
	}
	public string GetPortLabel()
	{
		return this.deviceTag;
	}
	public void SetPortLabel(string value)
	{
		this.deviceTag = value;
	}
	public BarSeries GetPrimarySweeps()
	{
		return this.primarySweeps;
	}
	public RecordStore GetProfile()
	{
		return this.config;
	}
	public BarSeries GetSweepData()
	{
		return this.counter;
	}
	public PageStore GetCapabilities()
	{
		return this.capabilities;
	}
	public ushort GetSelectedIndex()
	{
		return this.sampleIndex;
	}
	/// <summary>
	/// Clamps requests above capabilities.NextIndex() to that value; smaller values are stored
	/// unchanged.
	/// </summary>
	public void SetSelectedIndex(ushort value)
	{
		if (value > this.capabilities.NextIndex())
		{
			this.sampleIndex = this.capabilities.NextIndex();
			return;
		}
		this.sampleIndex = value;
	}
	/// <summary>
	/// Capturing requires the aligned flag to be set and the session not to be paused, so
	/// SetCapturing(true) alone is not enough.
	/// </summary>
	public bool IsCapturing()
	{
		return this.isAligned && !this.isPaused2;
	}
	public void SetCapturing(bool value)
	{
		this.isAligned = value;
	}
	public double GetStartFreq()
	{
		return this.frequencyMhz;
	}
	public void SetStartFreq(double value)
	{
		this.frequencyMhz = value;
	}
	/// <summary>
	/// Start plus accuracy, floored at zero. For example, start 0.1 with accuracy -0.2 reads as 0.
	/// The setter subtracts accuracy, so the stored start stays unadjusted.
	/// </summary>
	public double GetStartFreqAdjusted()
	{
		if (this.frequencyMhz + this.accuracy < 0.0)
		{
			return 0.0;
		}
		return this.frequencyMhz + this.accuracy;
	}
	public void SetStartFreqAdjusted(double value)
	{
		this.frequencyMhz = value - this.accuracy;
	}
	public double GetStepFreq()
	{
		return this.bandwidth;
	}
	public void SetStepFreq(double value)
	{
		this.bandwidth = value;
	}
	/// <summary>
	/// The step is scaled by one million; a step of 0.1 reads as 100000.
	/// </summary>
	public double GetStepFreqHz()
	{
		return this.bandwidth * 1000.0 * 1000.0;
	}
	/// <summary>
	/// Start plus step times speed gives the unadjusted end of the sweep. For example, 5000 + 0.1 ×
	/// 1000 = 5100. GetStopFreq adds accuracy to this, and GetTotalFreq computes the same sum.
	/// </summary>
	public double GetSpanFreq()
	{
		return this.frequencyMhz + this.bandwidth * (double)this.speed;
	}
	public double GetStopFreq()
	{
		return this.GetSpanFreq() + this.accuracy;
	}
	/// <summary>
	/// The Wi-Fi analyzer mode on the two 6G models uses a fixed width; every other case uses step
	/// times speed.
	/// </summary>
	public double GetSweepWidth()
	{
		if (this.operatingMode == ChartMath.OperatingMode.MODE_WIFI_ANALYZER)
		{
			if (this.deviceModel == ChartMath.DeviceModel.MODEL_6G || this.deviceModel == ChartMath.DeviceModel.MODEL_6G_PLUS)
			{
				return 645.0;
			}
		}
		return this.bandwidth * (double)this.speed;
	}
	public double GetCenterFreq()
	{
		return this.frequencyMhz + this.GetSweepWidth() / 2.0;
	}
	/// <summary>
	/// When the adjusted start is zero, including when it was clamped to zero, the marker sits half
	/// a width above zero. Otherwise it is the centre plus accuracy; for example, start 2400, width
	/// 100 and accuracy 0.5 give 2450.5.
	/// </summary>
	public double GetMarkerFreq()
	{
		if (this.GetStartFreqAdjusted() == 0.0)
		{
			return this.GetStartFreqAdjusted() + this.GetSweepWidth() / 2.0;
		}
		return this.GetCenterFreq() + this.GetCalibrationOffset2();
	}
	public double GetMinBound()
	{
		return this.minBound;
	}
	public void SetMinBound(double value)
	{
		this.minBound = value;
	}
	public double GetLowerLimit2()
	{
		return this.lowerLimit;
	}
	public void SetLowerLimit(double value)
	{
		this.lowerLimit = value;
	}
	public double GetUpperLimit2()
	{
		return this.centerFreq;
	}
	/// <summary>
	/// Rounds to three decimals, so 2412.34567 is stored as 2412.346.
	/// </summary>
	public void SetUpperLimit(double value)
	{
		this.centerFreq = Math.Round(1000.0 * value) / 1000.0;
	}
	public double GetCenterLevel()
	{
		return this.centerLevel;
	}
	public void SetCenterLevel(double value)
	{
		this.centerLevel = value;
	}
	public double GetLowerLimitAdjusted()
	{
		if (this.lowerLimit + this.accuracy < 0.0)
		{
			return 0.0;
		}
		return this.lowerLimit + this.accuracy;
	}
	public void SetLowerLimitAdjusted(double value)
	{
		this.lowerLimit = value - this.accuracy;
	}
	/// <summary>
	/// A negative adjusted value is replaced by a fixed constant instead of being clamped at zero
	/// as the other "Adjusted" getters do.
	/// </summary>
	public double GetUpperLimitAdjusted()
	{
		if (this.centerFreq + this.accuracy < 0.0)
		{
			this.IsRfetabPro();
			return 23.438;
		}
		return this.centerFreq + this.accuracy;
	}
	/// <summary>
	/// Unlike SetUpperLimit, this setter stores the value without rounding.
	/// </summary>
	public void SetUpperLimitAdjusted(double value)
	{
		this.centerFreq = value - this.accuracy;
	}
	public double GetCenterLevelAdjusted()
	{
		return this.centerLevel + this.accuracy;
	}
	public void SetCenterLevelAdjusted(double value)
	{
		this.centerLevel = value - this.accuracy;
	}
	public ushort GetPointCount()
	{
		return this.pointCount;
	}
	public void SetPointCount(ushort value)
	{
		this.pointCount = value;
	}
	public ushort GetSweepCount()
	{
		return this.stepCount;
	}
	public void SetSweepCount(ushort value)
	{
		this.stepCount = value;
	}
	public bool IsLocked()
	{
		return this.hasAlarm;
	}
	public void SetLocked(bool value)
	{
		this.hasAlarm = value;
	}
	public byte GetGainCode()
	{
		return this.gainCode;
	}
	public void SetGainCode(byte value)
	{
		this.gainCode = value;
	}
	public bool IsReady2()
	{
		return this.isInverted;
	}
	public bool IsMuted()
	{
		return this.isLocked;
	}
	public void SetMuted(bool value)
	{
		this.isLocked = value;
	}
	public byte GetAttenuation()
	{
		return this.attenuation;
	}
	public void SetAttenuation(byte value)
	{
		this.attenuation = value;
	}
	public bool IsRecording()
	{
		return this.isPeakHold;
	}
	public void SetRecording(bool value)
	{
		this.isPeakHold = value;
	}
	public byte GetFilterCode()
	{
		return this.detectorMode;
	}
	public void SetFilterCode(byte value)
	{
		this.detectorMode = value;
	}
	public double GetMinLevel()
	{
		return this.minLevel;
	}
	public void SetMinLevel(double value)
	{
		this.minLevel = value;
	}
	public double GetMaxLevel()
	{
		return this.maxLevel;
	}
	public void SetMaxLevel(double value)
	{
		this.maxLevel = value;
	}
	public double GetNoiseFloor2()
	{
		return this.maxLevel2;
	}
	public void SetNoiseFloor(double value)
	{
		this.maxLevel2 = value;
	}
	public double GetReferenceLevel()
	{
		return this.referenceLevel;
	}
	public void SetReferenceLevel(double value)
	{
		this.referenceLevel = value;
	}
	public double GetDrift()
	{
		return this.averageInterval;
	}
	public ChartWorker GetPoller()
	{
		return this.frameProcessor;
	}
	public bool IsPaused()
	{
		return this.isPaused2;
	}
	public void SetPaused(bool value)
	{
		this.isPaused2 = value;
	}
	public bool IsOffline()
	{
		return this.isActive;
	}
	public bool IsTraceEnabled()
	{
		return this.isTraceEnabled;
	}
	public void SetTraceEnabled(bool value)
	{
		this.isTraceEnabled = value;
	}
	public int GetRetryCount()
	{
		return this.debugLevel;
	}
	public bool IsBusy2()
	{
		return this.isBusy2;
	}
	public void SetBusy2(bool value)
	{
		this.isBusy2 = value;
	}
	public bool TakeResponseFlag()
	{
		bool result = this.hasResponse;
		this.hasResponse = false;
		return result;
	}
	public void SetResponseFlag(bool value)
	{
		this.hasResponse = value;
	}
	public void Dispose()
	{
		this.Dispose(true);
		GC.SuppressFinalize(this);
	}
	/// <summary>
	/// Calls StopReader on every call, including from the finalizer and on repeated disposal. The
	/// isDirty flag guards only the one-time release of the port and mutex.
	/// </summary>
	protected void Dispose(bool disposing)
	{
		this.StopReader();
		// The port and mutex are released only on the disposing path; when called from the
		// finalizer, only isDirty is set.
		if (!this.isDirty)
		{
			if (disposing)
			{
				if (this.serialPort != null)
				{
					if (this.serialPort.IsOpen)
					{
						this.serialPort.Close();
					}
					this.serialPort.Dispose();
					this.serialPort = null;
				}
				if (this.deviceMutex != null)
				{
					this.deviceMutex.Dispose();
					this.deviceMutex = null;
				}
			}
			this.isDirty = true;
		}
	}
	/// <summary>
	/// Stops the worker and reader thread only when isPaused3 is set, and clears it first so a
	/// second call skips this part. Disconnect runs on every call, receiving autoRefresh, even when
	/// stopping threw.
	/// </summary>
	public void StopReader()
	{
		try
		{
			if (this.isPaused3)
			{
				this.isPaused3 = false;
				this.frameProcessor.Stop();
				// Waits up to two seconds for the reader thread to finish, then logs and aborts it
				// if it is still alive.
				if (this.readerThread != null && this.readerThread.IsAlive && !this.readerThread.Join(2000))
				{
					this.WriteLog(StringTable.Lookup(1231894300), true);
					this.readerThread.Abort();
				}
			}
		}
		catch
		{
		}
		this.Disconnect(this.autoRefresh);
	}
	~DeviceSession()
	{
		this.Dispose(false);
	}
	/// <summary>
	/// Compares using current-culture rules, ignoring case.
	/// </summary>
	public static bool EndsWithIgnoreCase(string text, string suffix)
	{
		return text.EndsWith(suffix, StringComparison.CurrentCultureIgnoreCase);
	}
	public double GetTotalFreq()
	{
		return this.frequencyMhz + this.bandwidth * (double)this.speed;
	}
	/// <summary>
	/// Because of the Conditional attribute, calls to this method are compiled out unless
	/// NOT_RFETABPRO is defined where they are made. The frequencies are clamped to the base level
	/// and the top limit, and the levels to the range -120 to 35, before encoding.
	/// </summary>
	[Conditional("NOT_RFETABPRO")]
	public void SendStepSweep(double startFreq, double stopFreq, double topLevel, double bottomLevel, double stepKhz, int delay)
	{
		if (this.connected)
		{
			if (startFreq < this.GetBaseLevel())
			{
				startFreq = this.GetBaseLevel();
			}
			if (stopFreq > this.frequencyMax)
			{
				stopFreq = this.frequencyMax;
			}
			if (topLevel > 35.0)
			{
				topLevel = 35.0;
			}
			if (bottomLevel < -120.0)
			{
				bottomLevel = -120.0;
			}
			string topText, bottomText;
			uint steps;
			string command;
			// Frequencies are multiplied by 1000 and truncated to whole units, so 2400.0005
			// becomes 2400000.
			uint startKhz = (uint)(startFreq * 1000.0);
			uint stopKhz = (uint)(stopFreq * 1000.0);
			short top = (short)topLevel;
			short bottom = (short)bottomLevel;
			topText = string.Empty;
			if (top >= 0)
			{
				topText = top.ToString(StringTable.Lookup(1231894323));
			}
			else
			{
				topText = top.ToString(StringTable.Lookup(1231842370));
			}
			bottomText = string.Empty;
			if (bottom >= 0)
			{
				bottomText = bottom.ToString(StringTable.Lookup(1231894323));
			}
			else
			{
				bottomText = bottom.ToString(StringTable.Lookup(1231842370));
			}
			// Level fields shorter than four characters get a prefix so both level fields are
			// padded the same way.
			if (topText.Length < 4)
			{
				topText = StringTable.Lookup(1231830117) + topText;
			}
			if (bottomText.Length < 4)
			{
				bottomText = StringTable.Lookup(1231830117) + bottomText;
			}
			command = StringTable.Lookup(1231894361) + startKhz.ToString(StringTable.Lookup(1231894349)) + StringTable.Lookup(1231844216) + stopKhz.ToString(StringTable.Lookup(1231894349)) + StringTable.Lookup(1231844216) + topText + StringTable.Lookup(1231844216) + bottomText;
			// A step count is appended only when the requested step is between 3 and 620. For
			// example, a 100-unit span with step 100 gives round(100000 / 100) = 1000 steps and an
			// unchanged step. The count is bounded to 111–65535, which can change the effective
			// step.
			if (stepKhz >= 3.0 && stepKhz <= 620.0)
			{
				steps = Convert.ToUInt32(Math.Round((stopFreq - startFreq) * 1000.0 / stepKhz));
				if (steps < 111u)
				{
					steps = 111u;
				}
				if (steps > 65535u)
				{
					steps = 65535u;
				}
				// The step is recomputed from the bounded count. For example, a 10-unit span with
				// step 620 rounds to 16 steps, is raised to 111, and becomes about 90.09. If the
				// recomputed step falls outside 3–620, it is logged and the command is sent
				// without a step count.
				stepKhz = Math.Round((stopFreq - startFreq) * 1000.0) / steps;
				if (stepKhz >= 3.0 && stepKhz <= 620.0)
				{
					command = command + StringTable.Lookup(1231844216) + steps.ToString(StringTable.Lookup(1231894295));
				}
				else
				{
					this.WriteLog(StringTable.Lookup(1231894450) + stepKhz.ToString() + StringTable.Lookup(1231894433), false);
				}
			}
			// The caller is blocked for delay milliseconds after sending, on every connected call.
			this.SendMessage(command);
			Thread.Sleep(delay);
		}
	}
	/// <summary>
	/// Clamps the range like SendStepSweep, then derives a point count from a 25-unit spacing of
	/// the frequencies after they are multiplied by 1000.
	/// </summary>
	public void SendSweepCommand(double startFreq, double stopFreq, int delay)
	{
		if (this.connected)
		{
			if (startFreq < this.GetBaseLevel())
			{
				startFreq = this.GetBaseLevel();
			}
			if (stopFreq > this.frequencyMax)
			{
				stopFreq = this.frequencyMax;
			}
			uint points;
			uint startKhz = (uint)(startFreq * 1000.0);
			uint stopKhz = (uint)(stopFreq * 1000.0);
			points = 1023u;
			// For 2400–2500, the span is 100000 units, giving ceil(100000 / 25) = 4000 points. The
			// difference is unsigned, so if stop is below start it wraps to a very large value,
			// which the upper bound then caps at 65534.
			points = Convert.ToUInt32(Math.Ceiling((stopKhz - startKhz) / 25.0));
			if (points > 65534u)
			{
				points = 65534u;
				this.WriteLog(StringTable.Lookup(1231894423) + points.ToString(), false);
			}
			else if (points < 100u)
			{
				points = 100u;
				this.WriteLog(StringTable.Lookup(1231894408) + points.ToString(), false);
			}
			// Odd counts are rounded up to even, so 4001 becomes 4002.
			if ((points & 1u) != 0u)
			{
				points += 1u;
			}
			// The command carries the even count plus one; 4000 points are sent as 4001.
			string command = StringTable.Lookup(1231894509) + startKhz.ToString(StringTable.Lookup(1231894349)) + StringTable.Lookup(1231844216) + stopKhz.ToString(StringTable.Lookup(1231894349)) + StringTable.Lookup(1231844216) + (points + 1u).ToString(StringTable.Lookup(1231894295));
			this.SendMessage(command);
			Thread.Sleep(delay);
		}
	}
	/// <summary>
	/// Succeeds only when more than minLength bytes are buffered and byte 1 of the header equals
	/// code. On success it enqueues one frame of length + 2 bytes as text into messageQueue.
	/// </summary>
	private bool TryExtractFrame(CircularBuffer buffer, Buffer2<byte> header, int minLength, char code, ushort length)
	{
		bool result = false;
		if (buffer.Count() > minLength && header[1] == (byte)code)
		{
			if (length == 0)
			{
				// A length of 0 means the length comes from header byte 2.
				length = header[2];
			}
			// The buffer must hold length + 4 bytes; for length 10 that is 14 buffered bytes, of
			// which 12 are read.
			if (buffer.Count() >= length + 4)
			{
				result = true;
				this.messageQueue.Enqueue(buffer.ReadString(length + 2, false));
				// A two-byte line ending following the frame is consumed so the next frame starts
				// at position 0.
				if (buffer.HasLineEndingAt(0))
				{
					buffer.Skip(2);
				}
			}
		}
		return result;
	}
	public void ClearRecords()
	{
		this.records.Clear();
		this.annotations.Clear();
		this.allRecords.Clear();
		this.auxRecords.Clear();
	}
	public int GetRecordCount()
	{
		return this.records.Count;
	}
	public string GetRecordText(ushort index)
	{
		return this.GetRecord(index).ToString();
	}
	/// <summary>
	/// Out-of-range indices clamp to the last record. On an empty list the clamp produces 65535 and
	/// the indexer throws.
	/// </summary>
	public EntryHeader GetRecord(ushort index)
	{
		if (index > this.records.Count - 1)
		{
			index = (ushort)(this.records.Count - 1);
		}
		return this.records[(int)index];
	}
	public EntryHeader GetAllRecord(ushort index)
	{
		if (index > this.allRecords.Count - 1)
		{
			index = (ushort)(this.allRecords.Count - 1);
		}
		return this.allRecords[(int)index];
	}
	/// <summary>
	/// Takes a one-based record number, so 3 removes records[2]. Removal is by value, which drops
	/// the first equal entry from records only; allRecords is left unchanged.
	/// </summary>
	private bool RemoveRecord(ushort index)
	{
		bool result = true;
		// For 0, the unsigned decrement wraps to 65535, which fails the range check and is logged,
		// returning false.
		index -= 1;
		try
		{
			result = (index < this.records.Count);
			if (result)
			{
				this.records.Remove(this.GetRecord(index));
				return result;
			}
			this.WriteLog(StringTable.Lookup(1231894481) + index.ToString(), true);
			return result;
		}
		catch (Exception ex)
		{
			result = false;
			this.WriteLog(StringTable.Lookup(1231892499) + ex.ToString(), true);
		}
		return result;
	}
	public ushort GetRecordLength(ushort index)
	{
		return this.GetRecord(index).Width();
	}
	/// <summary>
	/// The byte at offset in the block's data selects how the block is decoded. Exceptions are
	/// logged, not rethrown.
	/// </summary>
	private void ParseRecord(ushort block, byte offset, ushort size, ushort recordIndex)
	{
		try
		{
			uint start = 0u;
			string prefix = string.Empty;
			byte[] data = Bands[(int)block].GetData();
			HeaderMode mode = (HeaderMode)Bands[(int)block].GetData()[(int)start + offset];
			switch (mode)
			{
			case HeaderMode.Record:
			{
				EntryHeader entry = new EntryHeader(ref data, start + offset, HeaderMode.Record);
				// A width of 65535 marks a header that is logged but not stored. It still resets
				// errorCount2 and counts in recordsParsed, so ReadAllSweeps then reports a
				// mismatch.
				if (entry.Width() != 65535)
				{
					this.records.Add(entry);
					this.allRecords.Add(entry);
					this.WriteLog(StringTable.Lookup(1231892580) + prefix + entry.ToString(), true);
					// Becomes the timestamp of the first sweep row that ParseSweepRecord decodes
					// next.
					this.lastRecordTime = DateTime.Now;
				}
				else
				{
					string message = StringTable.Lookup(1231892544);
					byte level = entry.Level();
					this.WriteLog(message + level.ToString(), true);
				}
				this.errorCount2 = 0u;
				this.recordsParsed += 1;
				break;
			}
			case HeaderMode.Data:
			{
				// The same header bytes are kept as an annotation, then decoded as sweep rows from
				// offset over size - offset bytes.
				Tile item = new Tile(ref data, start + offset);
				this.annotations.Add(item);
				if (this.ParseSweepRecord(ref data, start + offset, size - offset, recordIndex))
				{
					this.WriteLog(StringTable.Lookup(1231892626) + prefix + item.ToString(), true);
				}
				else
				{
					this.WriteLog(StringTable.Lookup(1231892723) + recordIndex.ToString(), true);
				}
				break;
			}
			case HeaderMode.Group:
			{
				EntryHeader group = new EntryHeader(ref data, start + offset, HeaderMode.Group);
				this.auxRecords.Add(group);
				this.allRecords.Add(group);
				string message = StringTable.Lookup(1231892672);
				byte level = group.Level();
				this.WriteLog(message + level.ToString() + StringTable.Lookup(1231892758) + group.Name(), true);
				break;
			}
			case HeaderMode.Empty:
				this.WriteLog(prefix + StringTable.Lookup(1231892742), true);
				break;
			default:
				this.WriteLog(prefix + StringTable.Lookup(1231892837), true);
				break;
			}
		}
		catch (Exception ex)
		{
			this.WriteLog(StringTable.Lookup(1231839299) + ex.ToString(), false);
		}
	}
	/// <summary>
	/// Each row is rowSize bytes: a zero byte, then a byte equal to rowSize / 16, then valueCount
	/// amplitude bytes, then padding. Every complete row becomes one Sweep appended to
	/// measurements, with timestamps advancing by the record's interval. Rows whose first two bytes
	/// fail the checks are skipped and counted in errorCount2.
	/// </summary>
	private bool ParseSweepRecord(ref byte[] data, uint offset, int length, ushort recordIndex)
	{
		EntryHeader entry = this.GetAllRecord(recordIndex);
		ushort valueCount = entry.Index();
		ushort rowSize = entry.DataSize();
		byte[] block = new byte[length];
		Array.Copy(data, (long)offset, block, 0L, (long)length);
		float[] values = new float[(int)valueCount];
		// Status is treated as a rate. A zero status is replaced by 10 before it is used as a
		// divisor.
		if (entry.Status() == 0)
		{
			entry.SetStatus(10);
			this.WriteLog(StringTable.Lookup(1231892827), true);
		}
		// For status 10 the interval is round(1000 / 10) = 100 ms; for status 3 it is round(333.3)
		// = 333 ms.
		TimeSpan interval = new TimeSpan(0, 0, 0, 0, (int)Math.Round(Convert.ToDouble(1.0 / entry.Status() * 1000.0)));
		int position = 0;
		int column = 0;
		while (position < block.Length)
		{
			column = position % rowSize;
			if (column == 0)
			{
				// A bad first byte skips the whole row, since the position is still at the row
				// start.
				if (block[position] != 0)
				{
					this.WriteLog(StringTable.Lookup(1231892888) + block[position].ToString(), true);
					this.errorCount2 += 1u;
					position += rowSize;
				}
				else
				{
					position++;
				}
			}
			else if (column == 1)
			{
				// For rowSize 128 the byte must be 8. On a mismatch the rest of the row is
				// skipped, which is rowSize - 1 bytes because one byte was already consumed.
				if (rowSize != block[position] * 16)
				{
					this.WriteLog(StringTable.Lookup(1231892976) + block[position].ToString(), true);
					this.errorCount2 += 1u;
					position += rowSize - 1;
				}
				else
				{
					position++;
				}
			}
			else if (column >= 2 && column < valueCount + 2)
			{
				// Amplitude bytes are halved and negated, so 90 becomes -45.0.
				values[column - 2] = block[position] / -2.0f;
				position++;
			}
			else
			{
				// Reaching the first padding byte completes a row. The Sweep is built from the
				// header's Length divided by 1000 and Crc divided by 1,000,000, using the values
				// collected so far.
				Sweep sweep = new Sweep(entry.Length() / 1000.0, entry.Crc() / 1000000.0, ref values, this.lastRecordTime);
				this.measurements.Add(sweep);
				this.lastRecordTime = this.lastRecordTime.Add(interval);
				// Skips the padding to the next row start; with rowSize 128 and 112 values this is
				// 14 bytes.
				position += rowSize - (valueCount + 2);
			}
		}
		// counter is rebuilt from all measurements collected so far, which accumulate until
		// SaveRecords clears them.
		bool any = this.measurements.Count > 0;
		if (any)
		{
			this.counter = new BarSeries(this.measurements.ToArray(), true);
		}
		if (this.errorCount2 > 0u)
		{
			this.WriteLog(StringTable.Lookup(1231892951) + entry.Level().ToString() + StringTable.Lookup(1231893041) + entry.Width().ToString() + StringTable.Lookup(1231893032) + this.errorCount2.ToString(), true);
		}
		return any;
	}
	/// <summary>
	/// Asks the device for one flash block, then polls for a reply every 100 ms for up to 5
	/// seconds. It returns true only if a reply came and the block's type byte is Record, Data or
	/// Group. The response flag is cleared first so a reply left over from earlier does not count.
	/// </summary>
	private bool RequestBlock(ushort block, ushort size, HeaderMode mode, ushort recordIndex)
	{
		byte offset = 0;
		bool answered = this.TakeResponseFlag();
		HeaderMode found = HeaderMode.Empty;
		// Record blocks skip their first 32 bytes, both in the flash address and when reading the
		// type byte.
		if (mode == HeaderMode.Record)
		{
			offset = 32;
		}
		uint address = this.Bands[(int)block].GetAddress() + offset;
		// The request carries the count of 16-byte pages minus one. A 32-byte header scan gives 1,
		// a full 4096-byte block gives 255, and a 4000-byte record block gives (4000 - 32) / 16 -
		// 1 = 247.
		byte pages = (byte)((size - offset) / 16 - 1);
		this.RequestFlash(address, pages, true);
		DateTime now = DateTime.Now;
		do
		{
			Thread.Sleep(100);
			string text;
			this.ReadResponse(false, out text);
			answered = this.TakeResponseFlag();
		}
		while (!answered && !(DateTime.Now - now > new TimeSpan(0, 0, 5)));
		if (answered)
		{
			// The type byte is read from the band's data at the same offset after the reply.
			found = (HeaderMode)this.Bands[(int)block].GetData()[(int)offset];
			answered = (found == HeaderMode.Record || found == HeaderMode.Data || found == HeaderMode.Group);
		}
		else
		{
			this.WriteLog(StringTable.Lookup(1231892993), true);
		}
		// Data blocks met during the header scan, when mode is Empty, are accepted but not
		// decoded; every other accepted block is parsed.
		if (answered && (found != HeaderMode.Data || mode != HeaderMode.Empty))
		{
			this.ParseRecord(block, offset, size, recordIndex);
		}
		return answered;
	}
	/// <summary>
	/// Records are laid out back to back from block 256, each taking ComputeBlockSize blocks. If
	/// record 0 spans 3 blocks, record 1 starts at block 259.
	/// </summary>
	private ushort ComputeBlockBase(ushort index)
	{
		ushort block = 256;
		for (ushort i = 0; i < index; i += 1)
		{
			block += this.ComputeBlockSize(i);
		}
		return block;
	}
	/// <summary>
	/// The header plus width rows of DataSize bytes, rounded up to 4096-byte blocks. For example,
	/// 32 + 100 × 128 = 12832 bytes needs 4 blocks.
	/// </summary>
	private ushort ComputeBlockSize(ushort index)
	{
		EntryHeader entry = this.allRecords[(int)index];
		return Convert.ToUInt16(Math.Ceiling((uint)(entry.HeaderSize() + entry.Width() * entry.DataSize()) / 4096.0));
	}
	/// <summary>
	/// Maps a one-based record number to its position in allRecords. If the record is not found,
	/// IndexOf's -1 becomes 65535.
	/// </summary>
	private ushort FindBlockIndex(ushort number)
	{
		EntryHeader value = this.records[number - 1];
		return (ushort)this.allRecords.IndexOf(value);
	}
	/// <summary>
	/// Uses the first group whose level matches; when none matches the size stays 0 and the result
	/// is 0 blocks.
	/// </summary>
	private ushort FindAuxBlockSize(ushort level)
	{
		uint size = 0u;
		bool found = false;
		for (int i = 0; i < this.auxRecords.Count; i++)
		{
			if (!found)
			{
				EntryHeader entry = this.auxRecords[i];
				found = (entry.Level() == level);
				if (found)
				{
					size = (uint)entry.HeaderSize() + (uint)entry.Width() * (uint)entry.DataSize();
				}
			}
		}
		return Convert.ToUInt16(Math.Ceiling(size / 4096.0));
	}
	/// <summary>
	/// Gives the bytes used in the final block: the total modulo 4096, plus 96 when the record
	/// spans more than one block.
	/// </summary>
	private ushort ComputeLastBlockSize(ushort index, uint blockCount)
	{
		uint size = 0u;
		EntryHeader entry = this.allRecords[(int)index];
		size += (uint)entry.HeaderSize() + (uint)entry.Width() * (uint)entry.DataSize();
		// 12832 & 4095 leaves 544; with 4 blocks the result is 640.
		size &= 4095u;
		if (blockCount > 1u)
		{
			size += 96u;
		}
		return Convert.ToUInt16(size);
	}
	/// <summary>
	/// Discards any pending reply, requests address 4096, and polls for up to 5 seconds. It returns
	/// the first byte of Bands[1], or -1 if no reply arrived.
	/// </summary>
	public short ReadStatus()
	{
		bool answered = true;
		short status = -1;
		FlashImage image = this.Bands[1];
		string text;
		this.ReadResponse(true, out text);
		this.WriteLog(StringTable.Lookup(1231893078), false);
		this.RequestFlash(4096u, 0, true);
		DateTime now = DateTime.Now;
		do
		{
			Thread.Sleep(100);
			string reply;
			this.ReadResponse(false, out reply);
			answered = this.TakeResponseFlag();
		}
		while (!answered && !(DateTime.Now - now > new TimeSpan(0, 0, 5)));
		if (answered)
		{
			status = image.GetData()[0];
			this.WriteLog(StringTable.Lookup(1231893156) + status.ToString(), false);
		}
		else
		{
			this.WriteLog(StringTable.Lookup(1231893132), true);
		}
		return status;
	}
	public bool ReadAllSweeps()
	{
		this.recordsParsed = 0;
		string text;
		this.ReadResponse(true, out text);
		int auxIndex = 0;
		bool ok = true;
		// Scans from block 256 one 32-byte header at a time and stops at the first block that gets
		// no reply or an unknown type, such as Empty.
		for (ushort i = 256; i < this.Bands.Length && ok; i += 1)
		{
			ok = this.RequestBlock(i, 32, HeaderMode.Empty, 0);
			// After a group header is stored, the scan jumps past the remaining blocks of the
			// newest group. Other headers advance the scan by one block.
			if (auxIndex < this.auxRecords.Count)
			{
				EntryHeader entry = this.auxRecords[this.auxRecords.Count - 1];
				ushort blocks = this.FindAuxBlockSize(entry.Level());
				i += (ushort)(blocks - 1);
				auxIndex++;
			}
		}
		// Succeeds only when every parsed Record header was kept, so a rejected header with width
		// 65535 makes this false.
		bool result = this.recordsParsed == this.GetRecordCount();
		if (!result)
		{
			this.WriteLog(StringTable.Lookup(1231893197), true);
		}
		return result;
	}
	/// <summary>
	/// An index of 0 saves every record; a one-based number saves only that record. Each saved
	/// record's sweeps are written to a file in folder, and the path is added to messages. Download
	/// finishes only if every step succeeded.
	/// </summary>
	public bool SaveRecords(ushort index, string folder)
	{
		bool ok = true;
		ushort block;
		ushort part;
		HeaderMode mode;
		ushort blockCount;
		string path;
		ushort number = 1;
		this.measurements.Clear();
		this.messages.Clear();
		this.AdvanceStep(false);
		block = 256;
		ushort end = (ushort)this.allRecords.Count;
		// For a single record, end and index become the same position, so the do-while body runs
		// once before index++ makes the loop condition false.
		if (index > 0)
		{
			number = index;
			end = index = this.FindBlockIndex(index);
			block = this.ComputeBlockBase(index);
		}
		else if (end == 0)
		{
			// No records: nothing to download or save.
			this.FinishDownload();
			return ok;
		}
		// Each pass handles one entry of allRecords, with block tracking its first flash block.
		do
		{
			blockCount = this.ComputeBlockSize(index);
			ushort size;
			string fileName;
			EntryHeader entry = this.GetAllRecord(index);
			mode = entry.Mode();
			if (mode == HeaderMode.Record)
			{
				// The first part is read in Record mode with 4000 bytes, and later parts are read
				// as Data with 4096 bytes. The last part, which is also the first when blockCount
				// is 1, uses ComputeLastBlockSize instead.
				size = 4000;
				part = 0;
				while (block < this.Bands.Length && part < blockCount && ok)
				{
					if (part != 0)
					{
						mode = HeaderMode.Data;
						size = 4096;
					}
					if (part == blockCount - 1)
					{
						size = this.ComputeLastBlockSize(index, blockCount);
					}
					ok = this.RequestBlock(block, size, mode, index);
					part++;
					block++;
				}
				path = string.Empty;
				if (ok)
				{
					// number counts only saved records, so file numbers stay consecutive even when
					// group entries sit between them.
					fileName = string.Concat(new string[]
					{
						StringTable.Lookup(1231893374),
						number.ToString(),
						StringTable.Lookup(1231855339),
						entry.Name(),
						StringTable.Lookup(1231855339),
						DateTime.Now.ToString(StringTable.Lookup(1231849378)),
						StringTable.Lookup(1231849468)
					});
					path = Path.Combine(folder, fileName);
					ok = this.SaveRecordSweeps(path, false);
				}
				if (ok)
				{
					this.WriteLog(StringTable.Lookup(1231893353) + path, false);
					this.messages.Add(path);
					number += 1;
				}
			}
			else
			{
				// Non-record entries are not downloaded; block just moves past their extent.
				block += blockCount;
			}
			index++;
			// Clears the sweeps between records so each file holds only its own record's rows.
			if (index < end)
			{
				this.measurements.Clear();
				this.counter.Reset();
			}
		}
		while (index < end && ok);
		if (ok)
		{
			this.FinishDownload();
		}
		return ok;
	}
}
#pragma warning restore 1591
