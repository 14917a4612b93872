/*
 * Builds an Excel chart through COM interop from columns of data. Callers write header lines and
 * value columns into a data sheet, and AddChart then turns the filled range into a chart on a
 * second sheet. WriteRow advances columnCount and raises maxRow, and AddChart reads both to size
 * its source ranges, so every row must be written before the chart is added. FormatAxes and
 * ShowSeriesOnSecondary act on activeChart instead, and CloseWorkbook releases the COM objects.
 * Each public step catches its own errors, reports them as status text and returns false.
 */
using System;
using Microsoft.CSharp.RuntimeBinder;
using Microsoft.Office.Interop.Excel;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;

internal sealed class ExcelChartWriter
{
	private ExcelWorkbook excel;

	private WorkbookHandle workbook;

	private Worksheet dataSheet;

	private Worksheet chartSheet;

	private ChartModel activeChart;

	/// <summary>
	/// Tallest value-row count seen so far by WriteRow, so the last data row is 5 + maxRow; it is
	/// -1 before any row is written.
	/// </summary>
	private int maxRow = -1;

	/// <summary>
	/// Number of columns written so far; WriteRow increments it before writing, so the first column
	/// is 1 (A).
	/// </summary>
	private int columnCount;

	/// <summary>
	/// Multicast status delegate, changed only through the compare-exchange loops in
	/// AddStatusHandler and RemoveStatusHandler.
	/// </summary>
	private EventHandler statusHandler;

	public ExcelChartWriter()
	{
	}

	/// <summary>
	/// Does nothing and returns true when excel is null. Otherwise it runs the workbook command
	/// with fileName, then releases the two sheets, the workbook and the application object.
	/// </summary>
	public bool CloseWorkbook(string fileName)
	{
		bool success = true;
		try
		{
			if (excel != null)
			{
				excel.qkj = false;
				if (workbook != null)
				{
					((IComDispatch)workbook).RunCommand(true, fileName, Type.Missing);
				}
				excel.__n29b7d483f289fc08b63095aa();
				Marshal.ReleaseComObject(dataSheet);
				Marshal.ReleaseComObject(chartSheet);
				Marshal.ReleaseComObject(workbook);
				Marshal.ReleaseComObject(excel);
				// Clearing excel makes a later call skip all of the release steps.
				excel = null;
			}
		}
		catch (Exception exception)
		{
			success = false;
			LogStatus(StringTable.Lookup(1231839299) + exception);
		}
		return success;
	}

	/// <summary>
	/// Writes one column: the prefixed label in row 6 and each value from row 7 downward. With
	/// three values, num ends at 4, so the values land in rows 7 to 9 and maxRow becomes at least
	/// 4, which gives 5 + 4 = 9 as the last row AddChart reads.
	/// </summary>
	public bool WriteRow(string label, List<string> values)
	{
		bool success = true;
		// The increment comes before the try, so a failed write still uses up a column.
		columnCount++;
		try
		{
			((IComDocument)dataSheet).Sheets[6, columnCount] = StringTable.Lookup(1231829199) + label;
			int num = 1;
			foreach (string item in values)
			{
				num++;
				((IComDocument)dataSheet).Sheets[num + 5, columnCount] = item;
			}
			// maxRow only grows, so columns of unequal length all share the extent of the tallest
			// one.
			if (maxRow < num)
			{
				maxRow = num;
			}
		}
		catch (Exception exception)
		{
			success = false;
			LogStatus(StringTable.Lookup(1231839299) + exception);
		}
		return success;
	}

	/// <summary>
	/// Needs at least two written columns, the first holding x values and the rest series; with
	/// fewer it only logs a message and still returns true. The cell at column
	/// ColumnName(columnCount), row 5 + maxRow is the bottom-right corner of the source range, and
	/// x values are read from row 7 down to that same row.
	/// </summary>
	public bool AddChart(string title, string xAxisTitle, string yAxisTitle, double minimum, double maximum, bool columnChart, string secondaryAxisTitle, int firstSecondarySeries)
	{
		bool success = true;
		try
		{
			if (columnCount > 1)
			{
				// Caps the count at 100 and logs the change; the field itself is lowered, so later
				// calls also see 100.
				if (columnCount > 100)
				{
					LogStatus(StringTable.Lookup(1231857409) + columnCount + StringTable.Lookup(1231857521) + 100);
					columnCount = 100;
				}
				// Example: columnCount 3 and maxRow 4 give the corner cell C9.
				string text = ColumnName(columnCount) + (5 + maxRow).ToString();
				LogStatus(string.Concat(new string[]
					{
						title,
						StringTable.Lookup(1231857516),
						6.ToString(),
						StringTable.Lookup(1231829322),
						text
					}));
				IComEnumerable cells = ((IComDocument)dataSheet)[StringTable.Lookup(1231857477) + 6.ToString(), text];
				LogStatus(string.Concat(new string[]
					{
						title,
						StringTable.Lookup(1231857485),
						7.ToString(),
						StringTable.Lookup(1231857574),
						(5 + maxRow).ToString()
					}));
				IComEnumerable values = ((IComDocument)dataSheet)[StringTable.Lookup(1231827616) + 7.ToString(), StringTable.Lookup(1231827616) + (5 + maxRow).ToString()];
				if (ChartSiteCache.chartObjectsSite == null)
				{
					ChartSiteCache.chartObjectsSite = CreateConvertSite<ChartObjects>(CSharpBinderFlags.ConvertExplicit);
				}
				ChartObjects chartObjects = ChartSiteCache.chartObjectsSite.Target(ChartSiteCache.chartObjectsSite, ((IComDocument)chartSheet).Evaluate(Type.Missing));
				// Embeds a new 1000 by 500 chart at offset 10,10 on the chart sheet.
				ChartModel chart = (ChartModel)chartObjects.Add(10.0, 10.0, 1000.0, 500.0).Chart;
				chart.qjx = true;
				chart.qjv.qka = title;
				((ChartAccess)chart).__nb82b30c0b39828b02bf0e5ac(cells, ExcelRowCol.xlColumns);
				// Series indices run from 1 to columnCount - 1, one for each data column after the
				// first, and every series gets the same x-value range.
				for (int i = 2; i <= columnCount; i++)
				{
					if (ChartSiteCache.seriesSite == null)
					{
						ChartSiteCache.seriesSite = CreateConvertSite<Series>(CSharpBinderFlags.None);
					}
					Series series = ChartSiteCache.seriesSite.Target(ChartSiteCache.seriesSite, ((ChartAccess)chart).__nf842f69fa4a4757c5db83197(i - 1));
					series.XValues = values;
				}
				// Stacked column charts plot by rows unless the title contains the lookup text;
				// scatter charts always plot by columns.
				if (columnChart)
				{
					chart.qjy = ChartKind.xlColumnStacked;
					if (!title.Contains(StringTable.Lookup(1231857580)))
					{
						chart.qjz = ExcelRowCol.xlRows;
					}
				}
				else
				{
					chart.qjy = ChartKind.xlXYScatterLinesNoMarkers;
					chart.qjz = ExcelRowCol.xlColumns;
				}
				if (ChartSiteCache.categoryAxisSite == null)
				{
					ChartSiteCache.categoryAxisSite = CreateConvertSite<Axis>(CSharpBinderFlags.None);
				}
				Axis axis = ChartSiteCache.categoryAxisSite.Target(ChartSiteCache.categoryAxisSite, ((ChartAccess)chart).__n4043256f22a340e01989c930(ExcelAxisType.xlCategory, AxisGroup.xlPrimary));
				axis.HasTitle = true;
				axis.AxisTitle.Text = xAxisTitle;
				axis.TickLabelPosition = XlTickLabelPosition.xlTickLabelPositionLow;
				// The limits are fixed only when maximum exceeds minimum; equal or reversed bounds
				// leave autoscaling on.
				if (maximum > minimum)
				{
					axis.MaximumScaleIsAuto = false;
					axis.MaximumScale = maximum;
					axis.MinimumScaleIsAuto = false;
					axis.MinimumScale = minimum;
				}
				if (ChartSiteCache.valueAxisSite == null)
				{
					ChartSiteCache.valueAxisSite = CreateConvertSite<Axis>(CSharpBinderFlags.None);
				}
				axis = ChartSiteCache.valueAxisSite.Target(ChartSiteCache.valueAxisSite, ((ChartAccess)chart).__n4043256f22a340e01989c930(ExcelAxisType.xlValue, AxisGroup.xlPrimary));
				axis.HasTitle = true;
				axis.TickLabelPosition = XlTickLabelPosition.xlTickLabelPositionLow;
				axis.AxisTitle.Orientation = ExcelOrientation.xlUpward;
				axis.AxisTitle.Text = yAxisTitle;
				// For such titles the value axis reuses the same bounds padded by 10 on each side,
				// so 0..100 becomes -10..110.
				if (title.Contains(StringTable.Lookup(1231857561)))
				{
					axis.MaximumScaleIsAuto = false;
					axis.MaximumScale = maximum + 10.0;
					axis.MinimumScaleIsAuto = false;
					axis.MinimumScale = minimum - 10.0;
				}
				// Series from columnCount - 1 down to firstSecondarySeries move to the secondary
				// group. If firstSecondarySeries is larger, none move, but the secondary value
				// axis is still enabled and titled.
				if (!string.IsNullOrEmpty(secondaryAxisTitle))
				{
					for (int j = columnCount - 1; j >= firstSecondarySeries; j--)
					{
						if (ChartSiteCache.setMemberSite == null)
						{
							ChartSiteCache.setMemberSite = CreateSetMemberSite();
						}
						ChartSiteCache.setMemberSite.Target(ChartSiteCache.setMemberSite, ((ChartAccess)chart).__nf842f69fa4a4757c5db83197(j), AxisGroup.xlSecondary);
					}
					((ChartAccess)chart)[ExcelAxisType.xlValue, AxisGroup.xlSecondary] = true;
					if (ChartSiteCache.secondaryAxisSite == null)
					{
						ChartSiteCache.secondaryAxisSite = CreateConvertSite<Axis>(CSharpBinderFlags.None);
					}
					Axis axis2 = ChartSiteCache.secondaryAxisSite.Target(ChartSiteCache.secondaryAxisSite, ((ChartAccess)chart).__n4043256f22a340e01989c930(ExcelAxisType.xlValue, AxisGroup.xlSecondary));
					axis2.HasTitle = true;
					axis2.AxisTitle.Orientation = ExcelOrientation.xlUpward;
					axis2.AxisTitle.Text = secondaryAxisTitle;
				}
			}
			else
			{
				LogStatus(StringTable.Lookup(1231857657));
			}
		}
		catch (Exception exception)
		{
			success = false;
			LogStatus(StringTable.Lookup(1231839299) + exception);
		}
		return success;
	}

	/// <summary>
	/// Turns a 1-based column number into spreadsheet letters as bijective base 26, building the
	/// higher letters first through recursion. A remainder of 0 means Z and borrows one from the
	/// quotient: 52 gives remainder 0 and quotient 2, lowered to 1, so the result is AZ; 28 gives
	/// AB. Zero or a negative number gives an empty string.
	/// </summary>
	public string ColumnName(int index)
	{
		string text = string.Empty;
		if (index > 0)
		{
			int num = Convert.ToInt32(index % 26);
			index /= 26;
			if (num == 0)
			{
				index--;
			}
			text = this.ColumnName(index);
			if (num == 0)
			{
				num += 90;
			}
			else
			{
				num += 64;
			}
			text += char.ConvertFromUtf32(num);
		}
		return text;
	}

	/// <summary>
	/// Writes at most the first five lines, each with a prefix, into column 1 rows 1 to 5, above
	/// the label row 6 that WriteRow uses; further lines are ignored, and a null array returns
	/// false.
	/// </summary>
	public bool WriteHeader(string[] lines)
	{
		bool success = true;
		try
		{
			for (int i = 1; i <= lines.Length && i <= 5; i++)
			{
				((IComDocument)dataSheet).Sheets[i, 1] = StringTable.Lookup(1231829199) + lines[i - 1];
			}
		}
		catch (Exception exception)
		{
			success = false;
			this.LogStatus(StringTable.Lookup(1231839299) + exception);
		}
		return success;
	}

	/// <summary>
	/// Applies the axis titling from AddChart to activeChart, but with separate x and y bounds; the
	/// y axis gets 10 units of padding on each side when yMaximum exceeds yMinimum.
	/// </summary>
	public bool FormatAxes(string xAxisTitle, string yAxisTitle, double xMinimum, double xMaximum, double yMinimum, double yMaximum, string secondaryAxisTitle)
	{
		bool success = true;
		try
		{
			if (AxisCache.primaryCategoryAxisSite == null)
			{
				AxisCache.primaryCategoryAxisSite = CreateConvertSite<Axis>(CSharpBinderFlags.None);
			}
			Axis axis = AxisCache.primaryCategoryAxisSite.Target(AxisCache.primaryCategoryAxisSite, ((ChartAccess)activeChart).__n4043256f22a340e01989c930(ExcelAxisType.xlCategory, AxisGroup.xlPrimary));
			axis.HasTitle = true;
			axis.AxisTitle.Text = xAxisTitle;
			axis.TickLabelPosition = XlTickLabelPosition.xlTickLabelPositionLow;
			if (xMaximum > xMinimum)
			{
				axis.MaximumScaleIsAuto = false;
				axis.MaximumScale = xMaximum;
				axis.MinimumScaleIsAuto = false;
				axis.MinimumScale = xMinimum;
			}
			if (AxisCache.primaryValueAxisSite == null)
			{
				AxisCache.primaryValueAxisSite = CreateConvertSite<Axis>(CSharpBinderFlags.None);
			}
			axis = AxisCache.primaryValueAxisSite.Target(AxisCache.primaryValueAxisSite, ((ChartAccess)activeChart).__n4043256f22a340e01989c930(ExcelAxisType.xlValue, AxisGroup.xlPrimary));
			axis.HasTitle = true;
			axis.TickLabelPosition = XlTickLabelPosition.xlTickLabelPositionLow;
			axis.AxisTitle.Orientation = ExcelOrientation.xlUpward;
			axis.AxisTitle.Text = yAxisTitle;
			if (yMaximum > yMinimum)
			{
				axis.MaximumScaleIsAuto = false;
				axis.MaximumScale = yMaximum + 10.0;
				axis.MinimumScaleIsAuto = false;
				axis.MinimumScale = yMinimum - 10.0;
			}
			if (!string.IsNullOrEmpty(secondaryAxisTitle))
			{
				if (AxisCache.secondaryValueAxisSite == null)
				{
					AxisCache.secondaryValueAxisSite = CreateConvertSite<Axis>(CSharpBinderFlags.None);
				}
				axis = AxisCache.secondaryValueAxisSite.Target(AxisCache.secondaryValueAxisSite, ((ChartAccess)activeChart).__n4043256f22a340e01989c930(ExcelAxisType.xlValue, AxisGroup.xlSecondary));
				axis.HasTitle = true;
				axis.AxisTitle.Orientation = ExcelOrientation.xlUpward;
				axis.AxisTitle.Text = secondaryAxisTitle;
			}
		}
		catch (Exception exception)
		{
			success = false;
			LogStatus(StringTable.Lookup(1231839299) + exception);
		}
		return success;
	}

	/// <summary>
	/// Moves the series from first to last, inclusive, to the secondary group and then enables the
	/// secondary value axis; an empty range still enables the axis.
	/// </summary>
	public bool ShowSeriesOnSecondary(int first, int last)
	{
		bool success = true;
		try
		{
			for (int i = first; i <= last; i++)
			{
				if (SetMemberCache.setMemberSite == null)
				{
					SetMemberCache.setMemberSite = CreateSetMemberSite();
				}
				SetMemberCache.setMemberSite.Target(SetMemberCache.setMemberSite, ((ChartAccess)activeChart).__nf842f69fa4a4757c5db83197(i), AxisGroup.xlSecondary);
			}
			((ChartAccess)activeChart)[ExcelAxisType.xlValue, AxisGroup.xlSecondary] = true;
		}
		catch (Exception exception)
		{
			success = false;
			LogStatus(StringTable.Lookup(1231839299) + exception);
		}
		return success;
	}

	private void LogStatus(string message)
	{
		OnStatus(new LogEventArgs(message));
	}

	/// <summary>
	/// Subscribes without a lock: it combines the handler with the delegate it read and tries again
	/// if another thread replaced statusHandler before the compare-exchange.
	/// </summary>
	public void AddStatusHandler(EventHandler handler)
    {
        EventHandler eventHandler = statusHandler;
        EventHandler eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            EventHandler value = (EventHandler)Delegate.Combine(eventHandler2, handler);
            eventHandler = Interlocked.CompareExchange(ref statusHandler, value, eventHandler2);
        }
        while (eventHandler != eventHandler2);
    }

	/// <summary>
	/// Uses the same retry loop to remove a handler; removing one that was never added leaves the
	/// delegate unchanged.
	/// </summary>
	public void RemoveStatusHandler(EventHandler handler)
    {
        EventHandler eventHandler = statusHandler;
        EventHandler eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            EventHandler value = (EventHandler)Delegate.Remove(eventHandler2, handler);
            eventHandler = Interlocked.CompareExchange(ref statusHandler, value, eventHandler2);
        }
        while (eventHandler != eventHandler2);
    }

	/// <summary>
	/// With no subscribers the message is dropped.
	/// </summary>
	private void OnStatus(LogEventArgs e)
	{
		if (statusHandler != null)
		{
			statusHandler(this, e);
		}
	}

	/// <summary>
	/// Creates a call site that converts a late-bound COM result to T; callers keep the site in a
	/// static field and reuse it after it is first created.
	/// </summary>
	private static CallSite<Func<CallSite, object, T>> CreateConvertSite<T>(CSharpBinderFlags flags)
	{
		return CallSite<Func<CallSite, object, T>>.Create(Binder.Convert(flags, typeof(T), typeof(ExcelChartWriter)));
	}

	/// <summary>
	/// Creates a call site that assigns an AxisGroup to the member named by the string-table entry
	/// on a late-bound object, passing the value with its compile-time type as a constant.
	/// </summary>
	private static CallSite<Func<CallSite, object, AxisGroup, object>> CreateSetMemberSite()
	{
		return CallSite<Func<CallSite, object, AxisGroup, object>>.Create(Binder.SetMember(CSharpBinderFlags.None, StringTable.Lookup(1231857545), typeof(ExcelChartWriter), new CSharpArgumentInfo[]
		{
			CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.None, null),
			CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.UseCompileTimeType | CSharpArgumentInfoFlags.Constant, null)
		}));
	}

    /// <summary>
    /// Static holders for call sites that are created lazily and shared by all writer instances;
    /// each caller checks its site for null before using it.
    /// </summary>
    private static class SetMemberCache
    {
        public static CallSite<Func<CallSite, object, AxisGroup, object>> setMemberSite;
    }

    /// <summary>
    /// Used only by FormatAxes, separate from the sites AddChart keeps in ChartSiteCache.
    /// </summary>
    private static class AxisCache
    {
        public static CallSite<Func<CallSite, object, Axis>> primaryCategoryAxisSite;

        public static CallSite<Func<CallSite, object, Axis>> primaryValueAxisSite;

        public static CallSite<Func<CallSite, object, Axis>> secondaryValueAxisSite;
    }

    private static class ChartSiteCache
    {
        public static CallSite<Func<CallSite, object, ChartObjects>> chartObjectsSite;

        public static CallSite<Func<CallSite, object, Series>> seriesSite;

        public static CallSite<Func<CallSite, object, Axis>> categoryAxisSite;

        public static CallSite<Func<CallSite, object, Axis>> valueAxisSite;

        public static CallSite<Func<CallSite, object, AxisGroup, object>> setMemberSite;

        public static CallSite<Func<CallSite, object, Axis>> secondaryAxisSite;
    }

    private static class WorksheetCache
    {
        public static CallSite<Func<CallSite, object, Worksheet>> firstSheetSite;

        public static CallSite<Func<CallSite, object, Worksheet>> secondSheetSite;
    }
}
