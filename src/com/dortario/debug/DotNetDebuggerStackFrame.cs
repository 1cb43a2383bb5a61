namespace com.dortario.debug
{
	/// <summary>
	/// One frame of a stopped thread. The ID stays valid while the program stays stopped.
	/// </summary>
	public class DotNetDebuggerStackFrame
	{
		public DotNetDebuggerStackFrame(uint id, string className, string methodName)
		{
			this.id = id;
			this.className = className;
			this.methodName = methodName;
		}

		public uint ID
		{
			get
			{
				return id;
			}
		}

		public string ClassName
		{
			get
			{
				return className;
			}
		}

		public string MethodName
		{
			get
			{
				return methodName;
			}
		}

		private readonly uint id;
		private readonly string className;
		private readonly string methodName;
	}
}
