using System;

namespace com.dortario.debug
{
	/**
	 * This structure is used to represent indices for multi dimensional arrays.
	 *
	 * The constructor that takes a straight value will create a valid index
	 * that is within the bounds defined by dims for any straight value between 0
	 * and (dims[0] * dims[1] * ... * dims[dims.Length - 1]) - 1.
	 */
	public struct Index
	{
		private readonly int[] dims;
		private readonly int[] currentIndex;

		public int[] Dims
		{
			get
			{
				return dims;
			}
		}

		public int[] Indices
		{
			get
			{
				return currentIndex;
			}
		}

		/// <summary>
		/// Splits a flat position into per-dimension indices, with the last dimension varying
		/// fastest. For example, dims {2,3} with straight value 4 gives 4%3=1 and 4/3=1, then
		/// 1%2=1, so the indices are [1,1].
		/// </summary>
		public Index(int[] dims, int straightValue)
		{
			this.dims = dims;
			this.currentIndex = new int[dims.Length];
			for (int i = dims.Length - 1; i >= 0; i--)
			{
				int currentDim = dims[i];
				// On a zero-length dimension the split stops, and the remaining leading indices
				// stay 0.
				if (currentDim == 0)
					return;
				currentIndex[i] = straightValue % currentDim;
				straightValue /= currentDim;
			}
		}

		private Index(int[] dims, int[] indices)
		{
			this.dims = dims;
			this.currentIndex = indices;
		}

		/// <summary>
		/// Gives the next position, with the last dimension varying fastest. For example, dims
		/// {2,3} take [0,2] to [1,0]. Past the last position the first index runs out of bounds.
		/// </summary>
		public static Index operator ++(Index index)
		{
			int[] next = (int[])index.currentIndex.Clone();
			for (int i = next.Length - 1; i >= 0; i--)
			{
				if (++next[i] < index.dims[i] || i == 0)
					break;
				next[i] = 0;
			}
			return new Index(index.dims, next);
		}
	}
}
