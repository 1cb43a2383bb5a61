namespace com.dortario.debug
{
	/// <summary>
	/// An error reply or event, whose data is the error code alone.
	/// </summary>
	public class ErrorPacket : DebuggerPacket
	{
		public ErrorPacket(PacketType packetType, int id, ErrorCode errorCode) : base(packetType, id)
		{
			DataStream.WriteJavaInt((int)errorCode);
		}
	}
}
