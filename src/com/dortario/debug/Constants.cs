namespace com.dortario.debug
{
	/// <summary>
	/// These numbers are the command codes read from incoming packets. Both ends must agree on
	/// them.
	/// </summary>
	public enum Command
	{
		RESUME = 0,
		SUSPEND = 1,
		SET_BREAKPOINTS = 2,
		GET_THREADS = 3,
		GET_TRACE = 4,
		GET_POSITION = 5,
		STEP_OVER = 6,
		STEP_INTO = 7,
		STEP_OUT = 8,
		GET_LOCAL_VARIABLES = 9,
		GET_INSTANCE_FIELDS = 10,
		RUN_TO_CURSOR = 11,
		GET_ARRAY_ELEMENTS = 12
	}

	public enum DotNetDebuggerCreateProcessFlags
	{
		/// <summary>
		/// 16 is the Win32 CREATE_NEW_CONSOLE process creation flag.
		/// </summary>
		CREATE_NEW_CONSOLE = 16
	}

	/// <summary>
	/// Used only inside the bridge to tag queued events. These values are never written to the
	/// socket.
	/// </summary>
	public enum EventType
	{
		EXIT = 0,
		STEP_STOP = 1,
		BREAKPOINT_STOP = 2,
		SUSPEND_STOP = 3,
		INTERNAL_ERROR = 4
	}

	/// <summary>
	/// Written into error packets, so the values are part of the wire protocol.
	/// </summary>
	public enum ErrorCode
	{
		INTERNAL_ERROR = 0,
		NO_DATA_AVAILABLE = 1
	}

	/// <summary>
	/// The type byte of every packet header, so the values are part of the wire protocol.
	/// </summary>
	public enum PacketType
	{
		COMMAND = 0,
		RESPONSE = 1,
		ERROR_RESPONSE = 2,
		EVENT = 3,
		ERROR_EVENT = 4
	}

	public delegate void DotNetDebuggerEvent();

	public delegate void PacketReceiveEvent(CommandPacket packet);
}
