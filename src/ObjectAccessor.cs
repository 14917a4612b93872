/*
 * Gives one view over an object that may be a PrimaryRecord, SecondaryRecord or TertiaryRecord.
 * The constructor keeps all three as casts, so the types that don't match stay null. Each
 * dispatching member tries the primary record first, in most cases checks the tertiary record
 * next, and otherwise falls back to the secondary record. For a tertiary record, members variously
 * throw NotSupportedException, return null or a default, or do nothing.
 */
#pragma warning disable 1591
#pragma warning disable CS3021, CA2243

using System;
using System.IO;
using System.Text;

internal sealed class ObjectAccessor
{
	private PrimaryRecord _primary;
	private SecondaryRecord _secondary;
	private TertiaryRecord _tertiary;

	/// <summary>
	/// The as casts never throw. Callers must pass one of the three types, because the members that
	/// fall back to the secondary record dereference it.
	/// </summary>
	public ObjectAccessor(object obj)
	{
		_primary = (obj as PrimaryRecord);
		_secondary = (obj as SecondaryRecord);
		_tertiary = (obj as TertiaryRecord);
	}

	public PrimaryRecord GetSourceA()
	{
		return _primary;
	}

	public SecondaryRecord GetSourceB()
	{
		return _secondary;
	}

	public string GetDisplayName()
	{
		if (_primary != null)
		{
			return _primary.dqp();
		}
		if (_tertiary != null)
		{
			throw new NotSupportedException();
		}
		return _secondary.jsk();
	}

	public string GetLocation()
	{
		if (_primary != null)
		{
			return _primary.dnr;
		}
		if (_tertiary != null)
		{
			return _tertiary.nfx;
		}
		return _secondary.jri;
	}

	public Buffer3 GetStreamInfo()
	{
		if (_primary != null)
		{
			return _primary.dou;
		}
		if (_tertiary != null)
		{
			throw new NotSupportedException();
		}
		return _secondary.jrm;
	}

	/// <summary>
	/// Only a primary record supplies this value; a secondary record reads as 0.
	/// </summary>
	public int GetSecondaryId()
	{
		if (_primary != null)
		{
			return _primary.dqh();
		}
		if (_tertiary != null)
		{
			throw new NotSupportedException();
		}
		return 0;
	}

	public Handle GetCredential()
	{
		if (_primary != null)
		{
			return _primary.dor;
		}
		if (_tertiary != null)
		{
			return null;
		}
		return _secondary.jsd;
	}

	/// <summary>
	/// A tertiary record is left untouched, which matches GetCredential returning null for it.
	/// </summary>
	public void SetCredential(Handle valuePlat)
	{
		if (_primary != null)
		{
			_primary.dor = valuePlat;
		}
		else if (_secondary != null)
		{
			_secondary.jsd = valuePlat;
		}
	}

	public long GetLongValue()
	{
		if (_primary != null)
		{
			return _primary.dso();
		}
		return _secondary.XWhXwydcu8I4HP();
	}

	public int GetIntValue()
	{
		if (_primary != null)
		{
			return _primary.dsp();
		}
		return _secondary.VRJKL7WwE0Ham0N5MMFejE();
	}

	public int GetKind()
	{
		if (_primary != null)
		{
			return _primary.dqj();
		}
		if (_tertiary != null)
		{
			return _tertiary.MH0F2QH86pJGpQgsWaM();
		}
		return _secondary.ySFY3aXGJC0WM8p1use();
	}

	public Cursor2 GetOptions()
	{
		if (_primary != null)
		{
			return _primary.dqn();
		}
		return _secondary.pumvL1No9Pc3();
	}

	public Buffer3 GetSnapshot()
	{
		if (_primary != null)
		{
			return _primary.drk();
		}
		return _secondary.XP8PknWuhuPb();
	}

	/// <summary>
	/// Returns null when neither a primary nor a secondary record is wrapped.
	/// </summary>
	public Encoding GetEncoding()
	{
		if (_primary != null)
		{
			return _primary.drr();
		}
		if (_secondary != null)
		{
			return _secondary.X5bFXUYcN5v3tMPeViMJiRpnQu();
		}
		return null;
	}

	/// <summary>
	/// Calls static members of the matching record type, so only the kind of object wrapped
	/// matters, not its state.
	/// </summary>
	public Encoding GetDefaultEncoding()
	{
		if (_primary != null)
		{
			return PrimaryRecord.drv();
		}
		if (_secondary != null)
		{
			return SecondaryRecord.jsh();
		}
		return null;
	}

	/// <summary>
	/// For a tertiary record the result is default(Kind).
	/// </summary>
	public Kind GetMetadata()
	{
		if (_primary != null)
		{
			return _primary.drt();
		}
		if (_secondary != null)
		{
			return _secondary.dbLPf6HirraWjspDpN();
		}
		return default(Kind);
	}

	/// <summary>
	/// Only the primary and tertiary records provide a stream here.
	/// </summary>
	public Stream GetContentStream()
	{
		if (_primary != null)
		{
			return _primary.dtf();
		}
		return _tertiary.ngg();
	}
}
#pragma warning restore 1591
#pragma warning restore CS3021, CA2243
