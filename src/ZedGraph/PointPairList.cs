using System;
using System.Collections.Generic;

namespace ZedGraph
{
	/// <summary>
	/// A collection class containing a <see cref="ChannelPoint"/> list, with helpers for sorting,
	/// interpolation, VSWR conversion and line fitting.
	/// </summary>
	/// <remarks>
	/// Individual points can be added or removed by index
	/// with the standard <see cref="List{T}.Add(T)"/>, <see cref="List{T}.RemoveAt(int)"/>,
	/// <see cref="List{T}.RemoveRange(int, int)"/>, and other methods.
	/// The collection can also be easily loaded from simple arrays of doubles.
	/// </remarks>
	[Serializable]
	internal sealed class PointPairList : List<ChannelPoint>, IItemList, System.ICloneable, IItemCollection
	{
		/// <summary>
		/// Set once ApplyVSWRLimit has converted the Y values, so a second call leaves them alone.
		/// Only ClearPoints resets it.
		/// </summary>
		private bool m_bVSWRValues;
		/// <summary>
		/// Set once ScaleXAxisTime has multiplied the X values, so later calls do not scale them
		/// again. ClearPoints does not reset it.
		/// </summary>
		private bool m_bXAxisTimeValues;
		/// <summary>
		/// Identifies the sorted state of the data.
		/// True if data is sorted on the X Axis
		/// </summary>
		protected bool m_bSorted = true;
		#region constructors




		/// <summary>
		/// Default constructor which creates a new empty <see cref="PointPairList"/>
		/// </summary>
		public PointPairList()
		{
			// An empty list still reports unsorted, so the first EnsureSorted call sorts.
			m_bSorted = false;
			m_bVSWRValues = false;
			m_bXAxisTimeValues = false;
		}

		/// <summary>
		/// Constructor which loads the X and Y data arrays.
		/// </summary>
		/// <remarks>
		/// If the arrays differ in length, the missing values are filled with <see cref="double.MaxValue"/>.
		/// </remarks>
		/// <param name="xvals">An array of doubles representing the X values for this <see cref="PointPairList"/></param>
		/// <param name="yvals">An array of doubles representing the Y values for this <see cref="PointPairList"/></param>
		public PointPairList(double[] xvals, double[] yvals)
		{
			Add(xvals, yvals);
			m_bSorted = false;
			m_bVSWRValues = false;
			m_bXAxisTimeValues = false;
		}

		/// <summary>
		/// Points are added through Add(ChannelPoint), so the list stores each point's Clone()
		/// result rather than the caller's reference.
		/// </summary>
		public PointPairList(IItemList pointlist)
		{
			m_bVSWRValues = false;
			m_bXAxisTimeValues = false;
			int count = pointlist.Count;

			for (int i = 0; i < count; i++)
			{
				Add(pointlist[i]);
			}

			m_bSorted = false;
		}

		/// <summary>
		/// Constructor which loads the X, Y, and Z data arrays.
		/// </summary>
		/// <remarks>
		/// If the arrays differ in length, the missing values are filled with <see cref="double.MaxValue"/>.
		/// </remarks>
		/// <param name="xvals">An array of doubles representing the X values for this <see cref="PointPairList"/></param>
		/// <param name="yvals">An array of doubles representing the Y values for this <see cref="PointPairList"/></param>
		/// <param name="zvals">An array of doubles representing the Z values for this <see cref="PointPairList"/></param>
		public PointPairList(double[] xvals, double[] yvals, double[] zvals)
		{
			m_bVSWRValues = false;
			m_bXAxisTimeValues = false;
			Add(xvals, yvals, zvals);
			m_bSorted = false;
		}

		/// <summary>
		/// The Copy Constructor
		/// </summary>
		/// <param name="rhs">The <see cref="PointPairList"/> object from which to copy</param>
		public PointPairList(PointPairList rhs)
		{
			// Points are added through Add(ChannelPoint), which stores clones. Both conversion
			// flags follow rhs, but the sorted flag is always reset.
			Add(rhs);
			m_bVSWRValues = rhs.m_bVSWRValues;
			m_bXAxisTimeValues = rhs.m_bXAxisTimeValues;
			m_bSorted = false;
		}

		public bool IsSorted()
		{
			return m_bSorted;
		}
		#endregion

		#region ICloneable Members

		/// <summary>
		/// Implement the <see cref="ICloneable"/> interface in a typesafe manner by just
		/// calling the typed version of <see cref="Clone"/>
		/// </summary>
		/// <returns></returns>
		object System.ICloneable.Clone()
		{
			return Clone();
		}

		/// <summary>
		/// Typesafe, deep-copy clone method.
		/// </summary>
		/// <returns>A new, independent copy of this class</returns>
		public PointPairList Clone()
		{
			// Goes through the copy constructor, so the clone keeps both conversion flags but
			// reports unsorted.
			return new PointPairList(this);
		}
		#endregion

		#region Methods
		/// <summary>
		/// Add a copy of the specified <see cref="ChannelPoint"/> to the <see cref="PointPairList"/>.
		/// </summary>
		/// <param name="item">A <see cref="ChannelPoint"/> object to be added to this list</param>
		public new void Add(ChannelPoint item)
		{
			// The list stores item.Clone(), not the caller's reference.
			m_bSorted = false;
			base.Add(item.Clone());
		}
		#endregion

		public bool IsVSWRValues()
		{
			return m_bVSWRValues;
		}

		/// <summary>
		/// Converts each Y, read as a dB value that should be negative, to VSWR =
		/// (10^(-y/20)+1)/(10^(-y/20)-1). For example, -20 gives 11/9, about 1.22. A min above 1
		/// caps the result.
		/// </summary>
		public void ApplyVSWRLimit(double min)
		{
			if (m_bVSWRValues)
			{
				return;
			}
			try
			{
				// The flag is set before the loop, and the catch discards any exception, so the
				// list counts as converted from here on.
				m_bVSWRValues = true;
				for (int i = 0; i < Count; i++)
				{
					double level = base[i].y;
					// Values above -0.01 dB are pulled down to -0.01. At 0 dB the denominator
					// would be zero; at -0.01 the VSWR is about 1737.
					if (level > -0.01)
					{
						level = -0.01;
					}
					double vswr = (Math.Pow(10.0, -level / 20.0) + 1.0) / (Math.Pow(10.0, -level / 20.0) - 1.0);
					// A min of 1 or less turns the cap off.
					if (min > 1.0 && vswr > min)
					{
						vswr = min;
					}
					base[i].y = vswr;
				}
			}
			catch
			{
			}
		}

		public bool IsXAxisTimeValues()
		{
			return m_bXAxisTimeValues;
		}

		/// <summary>
		/// Multiplies every X by div once per list. The sorted flag is left as it was.
		/// </summary>
		public void ScaleXAxisTime(double div)
		{
			if (m_bXAxisTimeValues)
			{
				return;
			}
			try
			{
				m_bXAxisTimeValues = true;
				for (int i = 0; i < Count; i++)
				{
					double x = base[i].x * div;
					base[i].x = x;
				}
			}
			catch
			{
			}
		}

		#region Public methods

		/// <summary>
		/// Removes all points and clears the VSWR state
		/// </summary>
		public void ClearPoints()
		{
			// Only the VSWR flag is cleared, so new dB data can be converted again. The
			// time-scaling and sorted flags keep their values.
			m_bVSWRValues = false;
			Clear();
		}

		/// <summary>
		/// Add a set of points from another <see cref="PointPairList"/> into this <see cref="PointPairList"/>
		/// </summary>
		/// <param name="rhs">The <see cref="PointPairList"/> data that will be added to this <see cref="PointPairList"/></param>
		public void Add(PointPairList rhs)
		{
			foreach (ChannelPoint item in rhs)
			{
				Add(item);
			}

			m_bSorted = false;
		}

		/// <summary>
		/// Add a set of X and Y values to the <see cref="PointPairList"/>. All values are
		/// added+appended to the end of the list.
		/// </summary>
		/// <remarks>
		/// If the specified arrays differ in length, the missing values are filled with
		/// <see cref="double.MaxValue"/>.  If either array is null, then the respective values of the
		/// <see cref="ChannelPoint"/> are filled with the index+1 value.
		/// </remarks>
		/// <param name="xvals">An array of doubles representing the X values for this <see cref="PointPairList"/></param>
		/// <param name="yvals">An array of doubles representing the Y values for this <see cref="PointPairList"/></param>
		public void Add(double[] xvals, double[] yvals)
		{
			// The longest array sets the point count. A null array gives 1-based index values, and
			// a shorter array is padded with double.MaxValue. For example, x of length 3 with null
			// y gives y = 1, 2, 3. Two null arrays add nothing.
			int pointCount = 0;
			if (xvals != null)
			{
				pointCount = xvals.Length;
			}

			if (yvals != null && yvals.Length > pointCount)
			{
				pointCount = yvals.Length;
			}

			for (int i = 0; i < pointCount; i++)
			{
				// Z is left at 0. These points go in through base.Add, so they are not cloned.
				ChannelPoint pointPair = new ChannelPoint(0.0, 0.0, 0.0);
				if (xvals == null)
				{
					pointPair.x = i + 1.0;
				}
				else if (i < xvals.Length)
				{
					pointPair.x = xvals[i];
				}
				else
				{
					pointPair.x = ChannelPoint.Missing;
				}

				if (yvals == null)
				{
					pointPair.y = i + 1.0;
				}
				else if (i < yvals.Length)
				{
					pointPair.y = yvals[i];
				}
				else
				{
					pointPair.y = ChannelPoint.Missing;
				}

				base.Add(pointPair);
			}

			m_bSorted = false;
		}

		/// <summary>
		/// Add X, Y and Z data arrays to the <see cref="PointPairList"/>.  All values are
		/// added+appended to the end of the list.
		/// </summary>
		/// <remarks>
		/// If the specified arrays differ in length, the missing values are filled with
		/// <see cref="double.MaxValue"/>.  If any array is null, then the respective values of the
		/// <see cref="ChannelPoint"/> are filled with the index+1 value.
		/// </remarks>
		/// <param name="xvals">An array of doubles representing the X values for this <see cref="PointPairList"/></param>
		/// <param name="yvals">An array of doubles representing the Y values for this <see cref="PointPairList"/></param>
		/// <param name="zvals">An array of doubles representing the Z values for this <see cref="PointPairList"/></param>
		public void Add(double[] xvals, double[] yvals, double[] zvals)
		{
			// Same rules as the X/Y overload, applied to Z as well.
			int count = 0;
			if (xvals != null)
			{
				count = xvals.Length;
			}

			if (yvals != null && yvals.Length > count)
			{
				count = yvals.Length;
			}

			if (zvals != null && zvals.Length > count)
			{
				count = zvals.Length;
			}

			for (int i = 0; i < count; i++)
			{
				ChannelPoint pointPair = new ChannelPoint();
				if (xvals == null)
				{
					pointPair.x = i + 1.0;
				}
				else if (i < xvals.Length)
				{
					pointPair.x = xvals[i];
				}
				else
				{
					pointPair.x = ChannelPoint.Missing;
				}

				if (yvals == null)
				{
					pointPair.y = i + 1.0;
				}
				else if (i < yvals.Length)
				{
					pointPair.y = yvals[i];
				}
				else
				{
					pointPair.y = ChannelPoint.Missing;
				}

				if (zvals == null)
				{
					pointPair.z = i + 1.0;
				}
				else if (i < zvals.Length)
				{
					pointPair.z = zvals[i];
				}
				else
				{
					pointPair.z = ChannelPoint.Missing;
				}

				base.Add(pointPair);
			}

			m_bSorted = false;
		}

		/// <summary>
		/// Add a single X and Y double value to the end of the <see cref="PointPairList"/>.
		/// </summary>
		/// <param name="x">A double value representing the X value to be added</param>
		/// <param name="y">A double value representing the Y value to be added</param>
		public void Add(double x, double y)
		{
			m_bSorted = false;
			ChannelPoint pointPair = new ChannelPoint(x, y);
			base.Add(pointPair);
		}

		/// <summary>
		/// Add a single X and Y double value, plus a text label to the end of the <see cref="PointPairList"/>.
		/// </summary>
		/// <param name="x">A double value representing the X value to be added</param>
		/// <param name="y">A double value representing the Y value to be added</param>
		/// <param name="tag">A string label value for the point</param>
		public void Add(double x, double y, string tag)
		{
			m_bSorted = false;
			ChannelPoint pointPair = new ChannelPoint(x, y, tag);
			base.Add(pointPair);
		}

		/// <summary>
		/// Add a single X, Y and Z ordinal values to the end of the <see cref="PointPairList"/>.
		/// </summary>
		/// <param name="x">A double value representing the X value to be added</param>
		/// <param name="y">A double value representing the Y value to be added</param>
		/// <param name="z">A double value representing the Z value to be added</param>
		public void Add(double x, double y, double z)
		{
			m_bSorted = false;
			ChannelPoint pointPair = new ChannelPoint(x, y, z);
			base.Add(pointPair);
		}

		/// <summary>
		/// Add a single X, Y and Z ordinal values, plus a text label to the end of the <see cref="PointPairList"/>.
		/// </summary>
		/// <param name="x">A double value representing the X value to be added</param>
		/// <param name="y">A double value representing the Y value to be added</param>
		/// <param name="z">A double value representing the Z value to be added</param>
		/// <param name="tag">A string label value for the point</param>
		public void Add(double x, double y, double z, string tag)
		{
			m_bSorted = false;
			ChannelPoint pointPair = new ChannelPoint(x, y, z, tag);
			base.Add(pointPair);
		}

		/// <summary>
		/// Insert a single <see cref="ChannelPoint"/> value into the specified position within the <see cref="PointPairList"/>
		/// </summary>
		/// <param name="i">The array index at which to insert the new value</param>
		/// <param name="value">A <see cref="ChannelPoint"/> type value representing the X and Y values to be inserted</param>
		public void InsertPoint(int i, ChannelPoint value)
		{
			m_bSorted = false;
			Insert(i, value);
		}

		/// <summary>
		/// Insert a single set of X and Y values into the specified position within the <see cref="PointPairList"/>
		/// </summary>
		/// <param name="i">The array index at which to insert the new values</param>
		/// <param name="x">A double value representing the X value to be inserted</param>
		/// <param name="y">A double value representing the Y value to be inserted</param>
		public void InsertXY(int i, double x, double y)
		{
			m_bSorted = false;
			Insert(i, new ChannelPoint(x, y));
		}

		/// <summary>
		/// Insert a single set of X, Y and Z values into the specified position within the <see cref="PointPairList"/>
		/// </summary>
		/// <param name="i">The array index at which to insert the new values</param>
		/// <param name="x">A double value representing the X value to be inserted</param>
		/// <param name="y">A double value representing the Y value to be inserted</param>
		/// <param name="z">A double value representing the Z value to be inserted</param>
		public void InsertXYZ(int i, double x, double y, double z)
		{
			m_bSorted = false;
			InsertPoint(i, new ChannelPoint(x, y, z));
		}

		/// <summary>
		/// Retrieve the Index value that corresponds to the specified Tag
		/// </summary>
		/// <param name="tag">The tag value to search for</param>
		/// <returns>The array index corresponding the specified tag value, or
		/// -1 if not found</returns>
		public int FindLabelIndex(string tag)
		{
			// Returns the first match, comparing case-insensitively. Points whose Tag is not a
			// string are skipped.
			int index = 0;
			foreach (ChannelPoint item in this)
			{
				if (item.Tag is string && string.Compare((string)item.Tag, tag, ignoreCase: true) == 0)
				{
					return index;
				}
				index++;
			}

			return -1;
		}

		/// <summary>
		/// Test two <see cref="PointPairList"/> objects for equality.  The two objects
		/// are considered equal if they hold the same number of points and each pair of points is equal.
		/// </summary>
		/// <param name="obj">An object reference to the target list for the equality</param>
		/// <returns>True if the object is a <see cref="PointPairList"/> with equal points, false otherwise</returns>
		public override bool Equals(object obj)
		{
			// Order matters: both lists must hold equal points at the same indexes.
			PointPairList pointPairList = obj as PointPairList;
			if (pointPairList == null)
			{
				return false;
			}

			if (Count != pointPairList.Count)
			{
				return false;
			}

			for (int i = 0; i < Count; i++)
			{
				if (!base[i].Equals(pointPairList[i]))
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Returns the hash code of the underlying list object
		/// </summary>
		/// <returns>The base hash code</returns>
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		/// <summary>
		/// Sort the <see cref="PointPairList"/> arrays based on the current X-Axis values.
		/// </summary>
		/// <remarks>This simply calls the <see cref="List{T}.Sort()"/> method.</remarks>
		/// <returns>
		/// true if the values were already sorted, false otherwise
		/// </returns>
		public bool EnsureSorted()
		{
			if (m_bSorted)
			{
				return true;
			}

			// The return value reports the flag as it stood before sorting.
			Sort(new ChannelPoint.PointComparer(SortMode.XValues));
			return false;
		}

		/// <summary>
		/// Sort the <see cref="PointPairList" /> arrays based on the current values of the
		/// dimension defined by the <see cref="SortMode"/> argument.
		/// </summary>
		/// <remarks>
		/// This simply performs a call to <see cref="List{T}.Sort()"/> with a specialized
		/// <see cref="ChannelPoint"/> comparer.
		/// </remarks>
		/// <param name="type">A <see cref="SortMode" /> enum value defining the sort on (which dimension
		/// the list should be sorted on).
		/// </param>
		/// <returns>
		/// true if the values were already sorted, false otherwise
		/// </returns>
		/// 
		/// <seealso cref="List{T}.Sort()"/>
		public bool EnsureSortedBy(SortMode type)
		{
			if (m_bSorted)
			{
				return true;
			}

			Sort(new ChannelPoint.PointComparer(type));
			return false;
		}

		/// <summary>
		/// Load X values into this <see cref="PointPairList"/>.
		/// </summary>
		/// <remarks>
		/// X values are loaded by index up to the specified length
		/// of the array, or as many values are available in the <see cref="PointPairList"/>,
		/// whichever is smaller.
		/// </remarks>
		/// <param name="values">
		/// An array of doubles representing the X values to be loaded into the
		/// <see cref="PointPairList" />
		/// </param>
		public void SetXValues(double[] values)
		{
			for (int i = 0; i < values.Length; i++)
			{
				if (i < Count)
				{
					base[i].x = values[i];
				}
			}

			m_bSorted = false;
		}

		/// <summary>
		/// Load Y values into this <see cref="PointPairList"/>.
		/// </summary>
		/// <remarks>
		/// Y values are loaded by index up to the specified length
		/// of the array, or as many values are available in the <see cref="PointPairList"/>,
		/// whichever is smaller.
		/// </remarks>
		/// <param name="values">
		/// An array of doubles representing the Y values to be loaded into the
		/// <see cref="PointPairList" />
		/// </param>
		public void SetYValues(double[] values)
		{
			for (int i = 0; i < values.Length; i++)
			{
				if (i < Count)
				{
					base[i].y = values[i];
				}
			}

			m_bSorted = false;
		}

		/// <summary>
		/// Load Z values into this <see cref="PointPairList"/>.
		/// </summary>
		/// <remarks>
		/// Z values are loaded by index up to the specified length
		/// of the array, or as many values are available in the <see cref="PointPairList"/>,
		/// whichever is smaller.
		/// </remarks>
		/// <param name="values">
		/// An array of doubles representing the Z values to be loaded into the
		/// <see cref="PointPairList" />
		/// </param>
		public void SetZValues(double[] values)
		{
			for (int i = 0; i < values.Length; i++)
			{
				if (i < Count)
				{
					base[i].z = values[i];
				}
			}

			m_bSorted = false;
		}

		/// <summary>
		/// Add Y values to the <see cref="PointPairList" />.
		/// </summary>
		/// <remarks>
		/// Y values are added by index up to the smaller of Count or y.Count.
		/// Existing Y values are incremented by the specified amount.
		/// </remarks>
		/// <param name="y">A list of points whose Y values are added to the existing Y
		/// values in this <see cref="PointPairList" />
		/// </param>
		public void AddYValues(PointPairList y)
		{
			for (int i = 0; i < Count; i++)
			{
				if (i < y.Count)
				{
					base[i].y += y[i].y;
				}
			}
		}

		/// <summary>
		/// Add X values to the given <see cref="PointPairList" />.
		/// </summary>
		/// <remarks>
		/// X values are added by index up to the smaller of Count or x.Count.
		/// Existing X values are incremented by the specified amount.
		/// </remarks>
		/// <param name="x">A list of points whose X values are added to the existing X
		/// values in this <see cref="PointPairList" />
		/// </param>
		public void AddXValues(PointPairList x)
		{
			for (int i = 0; i < Count; i++)
			{
				if (i < x.Count)
				{
					base[i].x += x[i].x;
				}
			}

			m_bSorted = false;
		}

		/// <summary>
		/// Interpolate the Y value corresponding to the specified X value
		/// </summary>
		/// <remarks>
		/// This method performs a simple linear interpolation between the two nearest data points
		/// to estimate the Y value at the desired X value.  For most applications, it is important
		/// to ensure that the data have been correctly sorted on the X axis before using this method
		/// (see <see cref="EnsureSorted()"/>).
		/// </remarks>
		/// <param name="x">The X value for which the Y value (or the closest Y value) will be found.
		/// </param>
		/// <returns>The Y value found by interpolation</returns>
		public double InterpolateY(double x)
		{
			if (Count < 2)
			{
				throw new Exception(StringTable.Lookup(1231844068));
			}

			int lo;
			int hi;
			// An x outside the data extrapolates from the first two points or the last two. With
			// (8,4) and (10,5) as the last two, x = 12 gives 6.
			if (x <= base[0].x)
			{
				lo = 0;
				hi = 1;
			}
			else if (x >= base[Count - 1].x)
			{
				lo = Count - 2;
				hi = Count - 1;
			}
			else
			{
				lo = 0;
				hi = Count - 1;
				int iterations = 0;
				// Bisection keeps x[lo] < x <= x[hi], which holds only while X is ascending.
				while (iterations < 1000 && hi > lo + 1)
				{
					int mid = (hi + lo) / 2;
					if (x > base[mid].x)
					{
						lo = mid;
					}
					else
					{
						hi = mid;
					}

					iterations++;
				}

				if (iterations >= 1000)
				{
					throw new Exception(StringTable.Lookup(1231844159));
				}
			}

			// Linear interpolation: with (0,0) and (10,5), x = 4 gives 4/10*5 = 2. If the two
			// bracketing points share an X, the double division yields infinity or NaN instead of
			// throwing.
			return (x - base[lo].x) / (base[hi].x - base[lo].x) * (base[hi].y - base[lo].y) + base[lo].y;
		}

		/// <summary>
		/// Find the index to the point with the highest Y value,
		/// in the scope of the entire PointPairList
		/// </summary>
		/// <returns>The array index to the specified point</returns>
		public int IndexOfMaxY()
		{
			// Returns -1 when empty. On ties the first index wins, because the comparison is
			// strict.
			int result = -1;
			if (Count > 0)
			{
				result = 0;
				ChannelPoint pointPair = base[0];
				for (int i = 1; i < Count; i++)
				{
					if (base[i].y > pointPair.y)
					{
						result = i;
						pointPair = base[i];
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Find the index to the point with the lowest Y value,
		/// in the scope of the entire PointPairList
		/// </summary>
		/// <returns>The array index to the specified point</returns>
		public int IndexOfMinY()
		{
			int result = -1;
			if (Count > 0)
			{
				result = 0;
				ChannelPoint pointPair = base[0];
				for (int i = 1; i < Count; i++)
				{
					if (base[i].y < pointPair.y)
					{
						result = i;
						pointPair = base[i];
					}
				}
			}

			return result;
		}

		/// <summary>
		/// find location and values of arrays minimum and maximum
		/// </summary>
		/// <param name="min"></param>
		/// <param name="max"></param>
		/// <param name="min_x"></param>
		/// <param name="max_x"></param>
		public void FindExtremes(ref double min, ref double max, out int min_x, out int max_x)
		{
			// min and max come in as seeds. An index stays -1 unless some Y beats its seed, so
			// seeding min with double.MaxValue and max with double.MinValue lets any finite Y
			// count.
			min_x = -1;
			max_x = -1;
			if (Count > 0)
			{
				for (int i = 0; i < Count; i++)
				{
					if (base[i].y > max)
					{
						max_x = i;
						max = base[i].y;
					}

					if (base[i].y < min)
					{
						min_x = i;
						min = base[i].y;
					}
				}
			}
		}

		/// <summary>
		/// Interpolate the Y value at the specified X value along a Bezier curve drawn through
		/// the neighbouring data points
		/// </summary>
		/// <param name="x">The X value for which the Y value will be found</param>
		/// <param name="pf">The tension of the curve</param>
		/// <returns>The interpolated Y value, or <see cref="double.MaxValue"/> if x lies outside the data range</returns>
		public double SplineInterpolate(double x, double pf)
		{
			// The tension is divided by 3 before use. pf = 1 moves each Bezier control point by a
			// third of the chord between the neighbouring points.
			pf /= 3.0;
			if (Count < 2)
			{
				throw new Exception(StringTable.Lookup(1231844068));
			}

			// Unlike InterpolateY, this does not extrapolate: an x at or beyond either end returns
			// ChannelPoint.Missing.
			if (x <= base[0].x || x >= base[Count - 1].x)
			{
				return ChannelPoint.Missing;
			}

			int lo = 0;
			int hi = Count - 1;
			int iterations = 0;
			while (iterations < 1000 && hi > lo + 1)
			{
				int mid = (hi + lo) / 2;
				if (x > base[mid].x)
				{
					lo = mid;
				}
				else
				{
					hi = mid;
				}

				iterations++;
			}

			if (iterations >= 1000)
			{
				throw new Exception(StringTable.Lookup(1231844159));
			}

			double x1 = base[lo].x;
			double x2 = base[hi].x;
			double y1 = base[lo].y;
			double y2 = base[hi].y;

			double x0;
			double y0;
			// The first segment has no left neighbour, so a phantom point is placed a third of a
			// segment before x1 along the same chord.
			if (lo == 0)
			{
				x0 = x1 - (x2 - x1) / 3.0;
				y0 = y1 - (y2 - y1) / 3.0;
			}
			else
			{
				x0 = base[lo - 1].x;
				y0 = base[lo - 1].y;
			}

			double x3;
			double y3;
			// The last segment gets a phantom point a third of a segment past x2.
			if (hi == Count - 1)
			{
				x3 = x2 + (x2 - x1) / 3.0;
				y3 = y2 + (y2 - y1) / 3.0;
			}
			else
			{
				x3 = base[hi + 1].x;
				y3 = base[hi + 1].y;
			}

			double lastX = x1;
			double lastY = y1;
			// The cubic Bezier from (x1,y1) to (x2,y2) is sampled in 0.01 steps of t. The search
			// assumes the sampled x rises with t.
			for (double t = 0.01; t <= 1.0; t += 0.01)
			{
				double b0 = (1.0 - t) * (1.0 - t) * (1.0 - t);
				double b1 = 3.0 * t * (1.0 - t) * (1.0 - t);
				double b2 = 3.0 * t * t * (1.0 - t);
				double b3 = t * t * t;
				double xt = x1 * b0 + (x1 + (x2 - x0) * pf) * b1 + (x2 - (x3 - x1) * pf) * b2 + x2 * b3;
				double yt = y1 * b0 + (y1 + (y2 - y0) * pf) * b1 + (y2 - (y3 - y1) * pf) * b2 + y2 * b3;
				if (xt >= x)
				{
					// Linear interpolation between the previous sample and the first sample whose
					// x reaches the target.
					return (x - lastX) / (xt - lastX) * (yt - lastY) + lastY;
				}

				lastX = xt;
				lastY = yt;
			}

			// Reached when the target lies past the last sample. Because 0.01 is not exact in
			// binary, t may stop short of exactly 1.0.
			return y2;
		}

		/// <summary>
		/// Interpolate the X value corresponding to the specified Y value
		/// </summary>
		/// <remarks>
		/// This method performs a simple linear interpolation between the two nearest data points
		/// to estimate the X value at the desired Y value.  For most curves, it is important
		/// to ensure that the data have been correctly sorted on the Y axis before using this method
		/// (see <see cref="EnsureSortedBy(SortMode)"/>).
		/// </remarks>
		/// <param name="y">The Y value for which the X value (or the closest X value) will be found.
		/// </param>
		/// <returns>The X value found by interpolation</returns>
		public double InterpolateX(double y)
		{
			if (Count < 2)
			{
				throw new Exception(StringTable.Lookup(1231844068));
			}

			int lo;
			int hi;
			// The search runs on Y, so Y must be ascending. Out-of-range y values extrapolate from
			// the end pairs.
			if (y <= base[0].y)
			{
				lo = 0;
				hi = 1;
			}
			else if (y >= base[Count - 1].y)
			{
				lo = Count - 2;
				hi = Count - 1;
			}
			else
			{
				lo = 0;
				hi = Count - 1;
				int iterations = 0;
				while (iterations < 1000 && hi > lo + 1)
				{
					int mid = (hi + lo) / 2;
					if (y > base[mid].y)
					{
						lo = mid;
					}
					else
					{
						hi = mid;
					}

					iterations++;
				}

				if (iterations >= 1000)
				{
					throw new Exception(StringTable.Lookup(1231844159));
				}
			}

			return (y - base[lo].y) / (base[hi].y - base[lo].y) * (base[hi].x - base[lo].x) + base[lo].x;
		}

		/// <summary>
		/// The X range covers only valid points. With none, the range is inverted, and
		/// FitLineInRange returns null because fewer than two points are counted.
		/// </summary>
		public PointPairList FitLine(IItemList data, int nPts)
		{
			double xMin = double.MaxValue;
			double xMax = double.MinValue;
			for (int i = 0; i < data.Count; i++)
			{
				ChannelPoint pointPair = data[i];
				if (!pointPair.IsInvalid())
				{
					xMin = pointPair.x < xMin ? pointPair.x : xMin;
					xMax = pointPair.x > xMax ? pointPair.x : xMax;
				}
			}

			return FitLineInRange(data, nPts, xMin, xMax);
		}

		public PointPairList FitLineInRange(IItemList data, int nPts, double xMin, double xMax)
		{
			double sumX = 0.0;
			double sumY = 0.0;
			double sumXX = 0.0;
			double sumXY = 0.0;
			double lineX = 0.0;
			double count = 0.0;
			for (int i = 0; i < data.Count; i++)
			{
				// Every valid point goes into the fit, including points outside xMin..xMax.
				if (!data[i].IsInvalid())
				{
					sumX += data[i].x;
					sumY += data[i].y;
					sumXX += data[i].x * data[i].x;
					sumXY += data[i].x * data[i].y;
					count += 1.0;
				}
			}

			// Null for fewer than two valid points or a range below 1e-20.
			if (count < 2.0 || xMax - xMin < 1E-20)
			{
				return null;
			}

			// Least-squares slope and intercept. For (0,1), (1,3), (2,5): n = 3, Σx = 3, Σy = 9,
			// Σx² = 5, Σxy = 13, so slope = (39-27)/(15-9) = 2 and intercept = (9-6)/3 = 1. If
			// every valid X is equal, the denominator is zero.
			double slope = (count * sumXY - sumX * sumY) / (count * sumXX - sumX * sumX);
			double intercept = (sumY - slope * sumX) / count;
			PointPairList pointPairList = new PointPairList();
			// xMin = 0, xMax = 10, nPts = 5 gives x = 0, 2, 4, 6, 8; xMax itself is never emitted.
			// An nPts of zero or less gives an empty list.
			double step = (xMax - xMin) / nPts;
			lineX = xMin;
			for (int j = 0; j < nPts; j++)
			{
				pointPairList.Add(new ChannelPoint(lineX, lineX * slope + intercept));
				lineX += step;
			}

			return pointPairList;
		}

		/// <summary>
		/// Find the point with maximum +Y value within a scaling range.
		/// </summary>
		/// <param name="minX">The minimum X scaling range value</param>
		/// <param name="maxX">The maximum X scaling range value</param>
		/// <returns>The ChannelPoint instance in the range that has maximum
		/// Y value, or <c>null</c> if there is no point in the range.</returns>
		public ChannelPoint MaxYInRange(double minX, double maxX)
		{
			RangeFilter filter = new RangeFilter();
			filter.MinX = minX;
			filter.MaxX = maxX;
			ChannelPoint result = null;
			// Both searches assume X ascending. FindIndex and FindLastIndex return -1 when nothing
			// matches, which ends in null.
			int firstIndex = FindIndex(new Predicate<ChannelPoint>(filter.IsAtOrAboveMin));
			int lastIndex = FindLastIndex(new Predicate<ChannelPoint>(filter.IsAtOrBelowMax));
			if (firstIndex > lastIndex)
			{
				return null;
			}

			if (firstIndex >= 0 && lastIndex >= 0 && firstIndex <= lastIndex)
			{
				for (int i = firstIndex; i <= lastIndex; i++)
				{
					// On ties the first maximum is kept. The stored point itself is returned, not
					// a clone.
					if (result == null || base[i].y > result.y)
					{
						result = base[i];
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Find the point closest in X value.
		/// </summary>
		/// <param name="x">The X value desired</param>
		/// <returns>The requested ChannelPoint item</returns>
		public ChannelPoint NearestPoint(double x)
		{
			// Assumes X ascending. An empty list throws ArgumentOutOfRangeException from the List
			// indexer.
			PointPairList list = this;
			int lo = 0;
			int hi = list.Count - 1;
			if (x <= list[lo].x)
			{
				return list[lo];
			}

			if (x >= list[hi].x)
			{
				return list[hi];
			}

			while (lo <= hi)
			{
				int mid = (lo + hi) / 2;
				double midX = list[mid].x;
				if (midX == x)
				{
					return list[mid];
				}

				if (midX < x)
				{
					lo = mid + 1;
				}
				else
				{
					hi = mid - 1;
				}
			}

			// After the loop, hi = lo - 1 and the two points bracket x. On an equal distance
			// the higher index wins: with x = 0, 10 and target 5, the point at 10 is returned.
			double loX = list[hi].x;
			double hiX = list[lo].x;
			if (Math.Abs(x - loX) < Math.Abs(x - hiX))
			{
				return list[hi];
			}

			return list[lo];
		}
		#endregion

		/// <summary>
		/// Instance methods hold the range so they can be passed as Predicate delegates. Both
		/// bounds are inclusive.
		/// </summary>
		private sealed class RangeFilter
		{
			public double MinX;

			public double MaxX;

			public RangeFilter()
			{
			}

			internal bool IsAtOrAboveMin(ChannelPoint point)
			{
				return point.x >= MinX;
			}

			internal bool IsAtOrBelowMax(ChannelPoint point)
			{
				return point.x <= MaxX;
			}
		}
	}
}
