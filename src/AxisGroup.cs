/*
 * Embedded copy of Excel's XlAxisGroup enumeration; xlSecondary takes the implicit value 2.
 */
using System.Runtime.InteropServices;

[TypeIdentifier("00020813-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Excel.XlAxisGroup")]
public enum AxisGroup
{
	xlPrimary = 1,

	xlSecondary
}
