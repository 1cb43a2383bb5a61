using System;
using System.IO;

namespace com.dortario.debug
{
	/// <summary>
	/// A command from the IDE. Its data starts with the command code; DataStream reads the
	/// arguments that follow.
	/// </summary>
	public class CommandPacket
	{
		public CommandPacket(int id, byte[] data)
		{
			this.id = id;
			this.dataStream = new DataStream(new MemoryStream(data));
			this.command = (Command)dataStream.ReadJavaInt();
		}

		public int ID
		{
			get
			{
				return id;
			}
		}

		public Command Command
		{
			get
			{
				return command;
			}
		}

		public DataStream DataStream
		{
			get
			{
				return dataStream;
			}
		}

		private readonly int id;
		private readonly Command command;
		private readonly DataStream dataStream;
	}
}
