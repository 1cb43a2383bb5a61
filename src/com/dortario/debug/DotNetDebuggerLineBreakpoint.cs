namespace com.dortario.debug
{
	/// <summary>
	/// A line of a source file, named by its path as the program's debug symbols record it.
	/// </summary>
	public class DotNetDebuggerLineBreakpoint
	{
		public DotNetDebuggerLineBreakpoint(string file, int line)
		{
			this.file = file;
			this.line = line;
		}

		public string File
		{
			get
			{
				return file;
			}
		}

		public int Line
		{
			get
			{
				return line;
			}
		}

		private readonly string file;
		private readonly int line;
	}
}
