namespace com.dortario.debug
{
	/// <summary>
	/// A parameter or local variable of a frame, with its value.
	/// </summary>
	public class DotNetDebuggerVariable
	{
		public DotNetDebuggerVariable(string name, DotNetDebuggerValue value)
		{
			this.name = name;
			this.value = value;
		}

		public string Name
		{
			get
			{
				return name;
			}
		}

		public DotNetDebuggerValue Value
		{
			get
			{
				return value;
			}
		}

		private readonly string name;
		private readonly DotNetDebuggerValue value;
	}
}
