/*
 * Embedded COM interop interface for a chart object, with the DispId of each automation member
 * recorded on it. Parameters and results marked Struct marshal as VARIANTs, and IDispatch results
 * come back as plain objects. LCIDConversion gives the position at which the runtime inserts the
 * caller's locale ID into the unmanaged argument list, so getters marked 0 receive it as their
 * only argument.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

[ComImport]
[TypeIdentifier]
[Guid("000208D6-0000-0000-C000-000000000046")]
public interface ChartAccess
{
	/// <summary>
	/// The locale ID goes into position 2, after both optional arguments.
	/// </summary>
	[LCIDConversion(2)]
	[DispId(23)]
	[MethodImpl(MethodImplOptions.InternalCall)]
	[return: MarshalAs(UnmanagedType.IDispatch)]
	object Activate([In][MarshalAs(UnmanagedType.Struct)][Optional] object type, [In][Optional] AxisGroup axisGroup);

	[DispId(81)]
	IStringHolder Parent
	{
		[LCIDConversion(0)]
		[DispId(81)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		get;
	}

	/// <summary>
	/// IndexerName exposes this two-argument indexer to other .NET languages as a property named
	/// Value.
	/// </summary>
	[IndexerName("Value")]
	[DispId(52)]
	object this[[In][Optional][MarshalAs(UnmanagedType.Struct)] object index1, [In][Optional][MarshalAs(UnmanagedType.Struct)] object index2]
	{
		[LCIDConversion(2)]
		[DispId(52)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Struct)]
		get;
		[LCIDConversion(2)]
		[DispId(52)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[param: In]
		[param: Optional]
		[param: MarshalAs(UnmanagedType.Struct)]
		set;
	}

	[DispId(54)]
	bool IsVisible
	{
		[LCIDConversion(0)]
		[DispId(54)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
		[LCIDConversion(0)]
		[DispId(54)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[param: In]
		set;
	}

	[LCIDConversion(1)]
	[DispId(68)]
	[MethodImpl(MethodImplOptions.InternalCall)]
	[return: MarshalAs(UnmanagedType.IDispatch)]
	object Paste([In][MarshalAs(UnmanagedType.Struct)][Optional] object type);

	[DispId(1400)]
	ChartKind Axes
	{
		[DispId(1400)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
		[DispId(1400)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[param: In]
		set;
	}

	[DispId(202)]
	ExcelRowCol ChartArea
	{
		[DispId(202)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		get;
		[DispId(202)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[param: In]
		set;
	}

	/// <summary>
	/// source is marshalled as a COM interface pointer, while plotBy travels as a VARIANT and may
	/// be left out.
	/// </summary>
	[DispId(1413)]
	[MethodImpl(MethodImplOptions.InternalCall)]
	void SetSourceData([In][MarshalAs(UnmanagedType.Interface)] IComEnumerable source, [In][MarshalAs(UnmanagedType.Struct)][Optional] object plotBy);
}
