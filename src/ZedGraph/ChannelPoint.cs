using System;
using System.Collections.Generic;

namespace ZedGraph
{
	public enum SortMode
	{
		XValues,
		YValues
	}

	/// <summary>
	/// A read-only list of points.
	/// </summary>
	internal interface IItemList : ICloneable
	{
		int Count { get; }

		ChannelPoint this[int index] { get; }
	}

	/// <summary>
	/// A list of points that can be changed.
	/// </summary>
	internal interface IItemCollection : IItemList
	{
		new ChannelPoint this[int index] { get; set; }

		void Add(ChannelPoint point);

		void RemoveAt(int index);

		void Clear();
	}

	/// <summary>
	/// One chart point: x (frequency), y (level or channel), z (base level), and a tag.
	/// </summary>
	internal sealed class ChannelPoint
	{
		public const double Missing = double.MaxValue;

		public double x;

		public double y;

		public double z;

		public object Tag;

		public ChannelPoint()
		{
		}

		public ChannelPoint(double x, double y)
			: this(x, y, 0.0)
		{
		}

		public ChannelPoint(double x, double y, double z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public ChannelPoint(double x, double y, string tag)
			: this(x, y, 0.0, tag)
		{
		}

		public ChannelPoint(double x, double y, double z, string tag)
			: this(x, y, z)
		{
			Tag = tag;
		}

		public ChannelPoint Clone()
		{
			return new ChannelPoint(x, y, z) { Tag = Tag };
		}

		/// <summary>
		/// True when x or y is missing or not a number.
		/// </summary>
		public bool IsInvalid()
		{
			return x == Missing || y == Missing || double.IsInfinity(x) || double.IsInfinity(y) || double.IsNaN(x) || double.IsNaN(y);
		}

		public override bool Equals(object obj)
		{
			ChannelPoint other = obj as ChannelPoint;
			return other != null && other.x == x && other.y == y && other.z == z;
		}

		public override int GetHashCode()
		{
			return x.GetHashCode() ^ y.GetHashCode() ^ z.GetHashCode();
		}

		public sealed class PointComparer : IComparer<ChannelPoint>
		{
			private readonly SortMode mode;

			public PointComparer(SortMode mode)
			{
				this.mode = mode;
			}

			public int Compare(ChannelPoint left, ChannelPoint right)
			{
				if (mode == SortMode.YValues)
				{
					return left.y.CompareTo(right.y);
				}
				return left.x.CompareTo(right.x);
			}
		}
	}
}
