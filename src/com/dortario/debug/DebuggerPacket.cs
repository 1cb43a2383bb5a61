using System;
using System.IO;

namespace com.dortario.debug
{
	/// <summary>
	/// A packet to the IDE. Its data is written into DataStream; PacketChannel sends it whole.
	/// </summary>
	public class DebuggerPacket
	{
		public DebuggerPacket(PacketType packetType, int id)
		{
			this.packetType = packetType;
			this.id = id;
			this.dataStream = new DataStream(data);
		}

		public DataStream DataStream
		{
			get
			{
				return dataStream;
			}
		}

		/// <summary>
		/// The header (data length, ID, type byte) followed by the data.
		/// </summary>
		internal byte[] ToBytes()
		{
			MemoryStream packet = new MemoryStream();
			DataStream packetStream = new DataStream(packet);
			packetStream.WriteJavaInt((int)data.Length);
			packetStream.WriteJavaInt(id);
			packetStream.WriteJavaByte((int)packetType);
			data.WriteTo(packet);
			return packet.ToArray();
		}

		private readonly PacketType packetType;
		private readonly int id;
		private readonly MemoryStream data = new MemoryStream();
		private readonly DataStream dataStream;
	}
}
