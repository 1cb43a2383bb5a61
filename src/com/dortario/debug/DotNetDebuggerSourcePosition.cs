namespace com.dortario.debug
{
	/// <summary>
	/// Where a frame stands in its source file.
	/// </summary>
	public class DotNetDebuggerSourcePosition
	{
		/// <summary>
		/// Set once here and read-only afterwards, so a position can be shared between frames.
		/// </summary>
		public DotNetDebuggerSourcePosition(string filePath, int line, int column)
		{
			this.filePath = filePath;
			this.line = line;
			this.column = column;
		}

		public string FilePath
		{
			get
			{
				return filePath;
			}
		}

		public int Line
		{
			get
			{
				return line;
			}
		}

		public int Column
		{
			get
			{
				return column;
			}
		}

		private readonly string filePath;
		private readonly int line;
		private readonly int column;
	}
}
