namespace com.dortario.debug
{
	/// <summary>
	/// An instance field of an object. An inherited field is declared by a base class, which
	/// ClassName names.
	/// </summary>
	public class DotNetDebuggerField
	{
		public DotNetDebuggerField(string name, string className, bool inherited, DotNetDebuggerValue value)
		{
			this.name = name;
			this.className = className;
			this.inherited = inherited;
			this.value = value;
		}

		public string Name
		{
			get
			{
				return name;
			}
		}

		public string ClassName
		{
			get
			{
				return className;
			}
		}

		public bool Inherited
		{
			get
			{
				return inherited;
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
		private readonly string className;
		private readonly bool inherited;
		private readonly DotNetDebuggerValue value;
	}
}
