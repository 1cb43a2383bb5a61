namespace com.dortario.debug
{
	/// <summary>
	/// A value as the IDE shows it: plain text, or an object or array with an ID and its type
	/// name; an array also has its dimension lengths.
	/// </summary>
	public class DotNetDebuggerValue
	{
		public DotNetDebuggerValue(bool isObject, bool isArray, ulong id, string str, int[] dims)
		{
			this.isObject = isObject;
			this.isArray = isArray;
			this.id = id;
			this.str = str;
			this.dims = dims;
		}

		public bool IsObject
		{
			get
			{
				return isObject;
			}
		}

		public bool IsArray
		{
			get
			{
				return isArray;
			}
		}

		public ulong ID
		{
			get
			{
				return id;
			}
		}

		public string Str
		{
			get
			{
				return str;
			}
		}

		public int[] Dims
		{
			get
			{
				return dims;
			}
		}

		private readonly bool isObject;
		private readonly bool isArray;
		private readonly ulong id;
		private readonly string str;
		private readonly int[] dims;
	}
}
