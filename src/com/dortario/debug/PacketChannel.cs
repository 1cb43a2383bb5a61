using System;
using System.IO;
using System.Threading;

namespace com.dortario.debug
{
	/**
	 * This class reads command packets from the IDE on a background thread and
	 * raises onPacketReceive for each. Packets are sent whole, from any thread.
	 */
	class PacketChannel
	{
		public event PacketReceiveEvent onPacketReceive;

		public PacketChannel(Stream socket)
		{
			this.socket = socket;
		}

		public void StartProcessing()
		{
			Thread thread = new Thread(new ThreadStart(Process));
			thread.IsBackground = true;
			thread.Start();
		}

		public void send(DebuggerPacket packet)
		{
			byte[] bytes = packet.ToBytes();
			lock (this)
				socket.Write(bytes, 0, bytes.Length);
		}

		/**
		 * Packets other than commands are skipped. The thread ends when the IDE
		 * closes the socket.
		 */
		private void Process()
		{
			DataStream inStream = new DataStream(socket);
			try
			{
				while (true)
				{
					int length = inStream.ReadJavaInt();
					int id = inStream.ReadJavaInt();
					byte[] type = new byte[1];
					inStream.ReadCompletely(type, 0, 1);
					byte[] data = new byte[length];
					inStream.ReadCompletely(data, 0, length);
					if (type[0] == (byte)PacketType.COMMAND && onPacketReceive != null)
						onPacketReceive(new CommandPacket(id, data));
				}
			}
			catch (IOException)
			{
			}
		}

		private readonly Stream socket;
	}
}
