/*
 * Holds fixed Wi-Fi channel tables for the 2.4, 5 and 6 GHz bands and returns single entries by
 * position through small getters. The point lists are ZedGraph PointPairLists whose x is the
 * frequency and y the channel number. The 5 GHz widths also have separate plain frequency arrays
 * with their own getters. Bit-mask helpers test a ushort index for parity and for alignment to
 * fours or eights. A shared sample list is filled by AddSample, emptied by ClearSamples and read
 * from its tail by GetRecentPeak, so enough samples must exist before a peak is requested.
 */
using ZedGraph;
using System.Collections.Generic;

internal static class ChannelTables
{
	/// <summary>
	/// Sets how many of the newest samples GetRecentPeak inspects: Short reads 2, Medium 4 and Long
	/// 8.
	/// </summary>
	public enum SampleWindow
	{
		Short = 1,
		Medium = 2,
		Long = 3
	}

	/// <summary>
	/// Thirteen pairs from 2412 to 2472 in steps of 5, with y running from 1 to 13. Lookups start
	/// at 0, so index 0 gives channel 1.
	/// </summary>
	private static readonly PointPairList Channels24Ghz = new PointPairList(new double[13]
	{
		2412.0, 2417.0, 2422.0, 2427.0, 2432.0, 2437.0, 2442.0, 2447.0, 2452.0, 2457.0,
		2462.0, 2467.0, 2472.0
	}, new double[13]
	{
		1.0, 2.0, 3.0, 4.0, 5.0, 6.0, 7.0, 8.0, 9.0, 10.0,
		11.0, 12.0, 13.0
	});

	private static readonly PointPairList Channels5GhzCommon = new PointPairList(new double[13]
	{
		5180.0, 5200.0, 5220.0, 5240.0, 5260.0, 5280.0, 5300.0, 5320.0, 5745.0, 5765.0,
		5785.0, 5805.0, 5825.0
	}, new double[13]
	{
		36.0, 40.0, 44.0, 48.0, 52.0, 56.0, 60.0, 64.0, 149.0, 153.0,
		157.0, 161.0, 165.0
	});

	private static readonly PointPairList Channels5GhzAll = new PointPairList(new double[28]
	{
		5160.0, 5180.0, 5200.0, 5220.0, 5240.0, 5260.0, 5280.0, 5300.0, 5320.0, 5340.0,
		5480.0, 5500.0, 5520.0, 5540.0, 5560.0, 5580.0, 5600.0, 5620.0, 5640.0, 5660.0,
		5680.0, 5700.0, 5720.0, 5745.0, 5765.0, 5785.0, 5805.0, 5825.0
	}, new double[28]
	{
		32.0, 36.0, 40.0, 44.0, 48.0, 52.0, 56.0, 60.0, 64.0, 68.0,
		96.0, 100.0, 104.0, 108.0, 112.0, 116.0, 120.0, 124.0, 128.0, 132.0,
		136.0, 140.0, 144.0, 149.0, 153.0, 157.0, 161.0, 165.0
	});

	/// <summary>
	/// Read only by GetFrequency5Ghz and GetLastFrequency5Ghz. Its first ten values match the x
	/// values of Channels5GhzAll and later ones differ, so one index need not give the same value
	/// from both.
	/// </summary>
	private static readonly double[] Frequencies5Ghz = new double[28]
	{
		5160.0, 5180.0, 5200.0, 5220.0, 5240.0, 5260.0, 5280.0, 5300.0, 5320.0, 5340.0,
		5365.0, 5385.0, 5405.0, 5425.0, 5445.0, 5465.0, 5485.0, 5505.0, 5525.0, 5545.0,
		5565.0, 5585.0, 5605.0, 5630.0, 5650.0, 5670.0, 5690.0, 5710.0
	};

	private static readonly PointPairList Channels40Mhz = new PointPairList(new double[12]
	{
		5190.0, 5230.0, 5270.0, 5310.0, 5510.0, 5550.0, 5590.0, 5630.0, 5670.0, 5710.0,
		5755.0, 5795.0
	}, new double[12]
	{
		38.0, 46.0, 54.0, 62.0, 102.0, 110.0, 118.0, 126.0, 134.0, 142.0,
		151.0, 159.0
	});

	private static readonly double[] Frequencies40Mhz = new double[12]
	{
		5190.0, 5230.0, 5270.0, 5310.0, 5395.0, 5435.0, 5475.0, 5515.0, 5555.0, 5595.0,
		5640.0, 5680.0
	};

	private static readonly PointPairList Channels80Mhz = new PointPairList(new double[6]
	{
		5210.0, 5290.0, 5530.0, 5610.0, 5690.0, 5775.0
	}, new double[6]
	{
		42.0, 58.0, 106.0, 122.0, 138.0, 155.0
	});

	private static readonly double[] Frequencies80Mhz = new double[6]
	{
		5210.0, 5290.0, 5415.0, 5495.0, 5575.0, 5660.0
	};

	private static readonly PointPairList Channels160Mhz = new PointPairList(new double[2]
	{
		5250.0, 5570.0
	}, new double[2]
	{
		50.0, 114.0
	});

	private static readonly double[] Frequencies160Mhz = new double[2]
	{
		5250.0, 5455.0
	};

	/// <summary>
	/// Holds 59 entries 20 apart, so entry n is 5955 + 20n with channel 1 + 4n; for example, n = 58
	/// gives 7115 and channel 233.
	/// </summary>
	private static readonly PointPairList Channels6Ghz = new PointPairList(new double[59]
	{
		5955.0, 5975.0, 5995.0, 6015.0, 6035.0, 6055.0, 6075.0, 6095.0, 6115.0, 6135.0,
		6155.0, 6175.0, 6195.0, 6215.0, 6235.0, 6255.0, 6275.0, 6295.0, 6315.0, 6335.0,
		6355.0, 6375.0, 6395.0, 6415.0, 6435.0, 6455.0, 6475.0, 6495.0, 6515.0, 6535.0,
		6555.0, 6575.0, 6595.0, 6615.0, 6635.0, 6655.0, 6675.0, 6695.0, 6715.0, 6735.0,
		6755.0, 6775.0, 6795.0, 6815.0, 6835.0, 6855.0, 6875.0, 6895.0, 6915.0, 6935.0,
		6955.0, 6975.0, 6995.0, 7015.0, 7035.0, 7055.0, 7075.0, 7095.0, 7115.0
	}, new double[59]
	{
		1.0, 5.0, 9.0, 13.0, 17.0, 21.0, 25.0, 29.0, 33.0, 37.0,
		41.0, 45.0, 49.0, 53.0, 57.0, 61.0, 65.0, 69.0, 73.0, 77.0,
		81.0, 85.0, 89.0, 93.0, 97.0, 101.0, 105.0, 109.0, 113.0, 117.0,
		121.0, 125.0, 129.0, 133.0, 137.0, 141.0, 145.0, 149.0, 153.0, 157.0,
		161.0, 165.0, 169.0, 173.0, 177.0, 181.0, 185.0, 189.0, 193.0, 197.0,
		201.0, 205.0, 209.0, 213.0, 217.0, 221.0, 225.0, 229.0, 233.0
	});

	private static readonly PointPairList Channels6Ghz40Mhz = new PointPairList(new double[29]
	{
		5965.0, 6005.0, 6045.0, 6085.0, 6125.0, 6165.0, 6205.0, 6245.0, 6285.0, 6325.0,
		6365.0, 6405.0, 6445.0, 6485.0, 6525.0, 6565.0, 6605.0, 6645.0, 6685.0, 6725.0,
		6765.0, 6805.0, 6845.0, 6885.0, 6925.0, 6965.0, 7005.0, 7045.0, 7085.0
	}, new double[29]
	{
		3.0, 11.0, 19.0, 27.0, 35.0, 43.0, 51.0, 59.0, 67.0, 75.0,
		83.0, 91.0, 99.0, 107.0, 115.0, 123.0, 131.0, 139.0, 147.0, 155.0,
		163.0, 171.0, 179.0, 187.0, 195.0, 203.0, 211.0, 219.0, 227.0
	});

	private static readonly PointPairList Channels6Ghz80Mhz = new PointPairList(new double[14]
	{
		5985.0, 6065.0, 6145.0, 6225.0, 6305.0, 6385.0, 6465.0, 6545.0, 6625.0, 6705.0,
		6785.0, 6865.0, 6945.0, 7025.0
	}, new double[14]
	{
		7.0, 23.0, 39.0, 55.0, 71.0, 87.0, 103.0, 119.0, 135.0, 151.0,
		167.0, 183.0, 199.0, 215.0
	});

	private static readonly PointPairList Channels6Ghz160Mhz = new PointPairList(new double[7]
	{
		6025.0, 6185.0, 6345.0, 6505.0, 6665.0, 6825.0, 6985.0
	}, new double[7]
	{
		15.0, 47.0, 79.0, 111.0, 143.0, 175.0, 207.0
	});

	/// <summary>
	/// Shared by every caller; GetRecentPeak treats the last element as the newest sample.
	/// </summary>
	public static List<double> Samples = new List<double>();

	public static void AddSample(double value)
	{
		Samples.Add(value);
	}

	public static void ClearSamples()
	{
		Samples.Clear();
	}

	public static double GetLastFrequency5Ghz()
	{
		return Frequencies5Ghz[Frequencies5Ghz.Length - 1];
	}

	public static double GetLastChannel6Ghz()
	{
		// Returns the x value (frequency) of the final pair, 7115, not its channel number.
		return Channels6Ghz[Channels6Ghz.Count - 1].x;
	}

	/// <summary>
	/// Indexes the list directly, so an index at or past its count (13 here) throws rather than
	/// returning a default. Every getter below behaves the same way.
	/// </summary>
	public static ChannelPoint GetChannel24Ghz(ushort index)
	{
		return Channels24Ghz[index];
	}

	public static ChannelPoint GetChannel5GhzCommon(ushort index)
	{
		return Channels5GhzCommon[index];
	}

	public static ChannelPoint GetChannel5GhzAll(ushort index)
	{
		return Channels5GhzAll[index];
	}

	public static double GetFrequency5Ghz(ushort index)
	{
		return Frequencies5Ghz[index];
	}

	public static ChannelPoint GetChannel40Mhz(ushort index)
	{
		return Channels40Mhz[index];
	}

	public static double GetFrequency40Mhz(ushort index)
	{
		return Frequencies40Mhz[index];
	}

	public static ChannelPoint GetChannel80Mhz(ushort index)
	{
		return Channels80Mhz[index];
	}

	public static double GetFrequency80Mhz(ushort index)
	{
		return Frequencies80Mhz[index];
	}

	public static ChannelPoint GetChannel160Mhz(ushort index)
	{
		return Channels160Mhz[index];
	}

	public static double GetFrequency160Mhz(ushort index)
	{
		return Frequencies160Mhz[index];
	}

	public static ChannelPoint GetChannel6Ghz(ushort index)
	{
		return Channels6Ghz[index];
	}

	public static ChannelPoint GetChannel6Ghz40Mhz(ushort index)
	{
		return Channels6Ghz40Mhz[index];
	}

	public static ChannelPoint GetChannel6Ghz80Mhz(ushort index)
	{
		return Channels6Ghz80Mhz[index];
	}

	public static ChannelPoint GetChannel6Ghz160Mhz(ushort index)
	{
		return Channels6Ghz160Mhz[index];
	}

	public static bool IsEven(ushort index)
	{
		return (index & 1) == 0;
	}

	/// <summary>
	/// Indexes up to 10 are tested as multiples of 4, and above 10 counting restarts from 10. So 8,
	/// 14 and 18 pass, while 12 fails, and 10 fails because 10 &amp; 3 is 2.
	/// </summary>
	public static bool IsAligned4Channel(ushort index)
	{
		bool result = false;
		if (index > 10)
		{
			result = (((index - 10) & 3) == 0);
		}
		else
		{
			result = ((index & 3) == 0);
		}
		return result;
	}

	/// <summary>
	/// Only indexes below 19 can pass. Index 8 passes directly, and 18 passes because 18 - 10 = 8,
	/// while 16 fails.
	/// </summary>
	public static bool IsAligned8Channel(ushort index)
	{
		bool result = false;
		if (index < 19)
		{
			if (index > 10)
			{
				result = (((index - 10) & 7) == 0);
			}
			else
			{
				result = ((index & 7) == 0);
			}
		}
		return result;
	}

	/// <summary>
	/// Adding one before masking makes odd indexes true; for example, 5 + 1 = 6 has a clear low
	/// bit.
	/// </summary>
	public static bool IsOdd(ushort index)
	{
		return ((index + 1) & 1) == 0;
	}

	/// <summary>
	/// True for indexes one short of a multiple of 4 (3, 7, 11...); IsOffsetAligned8 does the same
	/// with 8 (7, 15, 23...).
	/// </summary>
	public static bool IsOffsetAligned4(ushort index)
	{
		return ((index + 1) & 3) == 0;
	}

	public static bool IsOffsetAligned8(ushort index)
	{
		return ((index + 1) & 7) == 0;
	}

	/// <summary>
	/// False for exactly 0, 9, 10 and 27, and true for every other index.
	/// </summary>
	public static bool IsUsableChannel(ushort index)
	{
		switch (index)
		{
		case 0:
		case 9:
		case 10:
		case 27:
			return false;
		default:
			return true;
		}
	}

	/// <summary>
	/// Returns the largest of the newest 2, 4 or 8 samples. The search starts at -120, so if every
	/// sample in the window is lower, -120 is returned.
	/// </summary>
	public static double GetRecentPeak(SampleWindow window)
	{
		int count = 0;
		// Any other enum value leaves count at 0, so the loop is skipped and the result is -120.
		switch (window)
		{
		case SampleWindow.Short:
			count = 2;
			break;
		case SampleWindow.Medium:
			count = 4;
			break;
		case SampleWindow.Long:
			count = 8;
			break;
		}
		double peak = -120.0;
		// Reads backwards from the last element. With fewer samples than the window needs, last -
		// i goes negative and the List indexer throws. For example, samples -70, -65, -80 with
		// Short read -80, then -65, and return -65.
		int last = Samples.Count - 1;
		for (int i = 0; i < count; i++)
		{
			double sample = Samples[last - i];
			if (sample > peak)
			{
				peak = sample;
			}
		}
		return peak;
	}
}
