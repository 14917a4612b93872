/*
 * Immutable two-value pair compared by value. Equals requires the same closed generic type and
 * uses the default equality comparer for each part, so a null part equals only null. GetHashCode
 * mixes both hashes with fixed multipliers so that equal pairs hash alike. ToString passes null
 * for a null part into a format looked up from the string table.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class Pair2<T0, T1>
{
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private readonly T0 m_First;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private readonly T1 m_Second;

	[System.Diagnostics.DebuggerHidden]
	public Pair2(T0 first, T1 second)
	{
		m_First = first;
		m_Second = second;
	}

	public T0 First()
	{
		return m_First;
	}

	public T1 Second()
	{
		return m_Second;
	}

	[System.Diagnostics.DebuggerHidden]
	public override bool Equals(object obj)
	{
		return obj is Pair2<T0, T1> other
			&& System.Collections.Generic.EqualityComparer<T0>.Default.Equals(m_First, other.m_First)
			&& System.Collections.Generic.EqualityComparer<T1>.Default.Equals(m_Second, other.m_Second);
	}


	[System.Diagnostics.DebuggerHidden]
	public override int GetHashCode()
	{
		return ((-976668555 + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(m_First)) * -1521134295) + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(m_Second);
	}


	[System.Diagnostics.DebuggerHidden]
	public override string ToString()
	{
		return string.Format(null, StringTable.Lookup(1231830039), m_First?.ToString(), m_Second?.ToString());
	}
}
