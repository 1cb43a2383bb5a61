using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using com.dortario.debug;
using Xunit;

namespace Tests
{
	public class DebuggerTests
	{
		static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;
		static readonly string Sample = Path.Combine(Folder, "Sample.exe");
		/// <summary>
		/// CallerFilePath bakes in this file's compile-time path. The debugger must report exactly
		/// this path for the sample's source (see the check in Where).
		/// </summary>
		static readonly string Source = Path.Combine(Path.GetDirectoryName(ThisFile()), "Sample", "Program.cs");
		const string Usage = "debugger.exe (connect|server) host port program [args...]";

		static string ThisFile([CallerFilePath] string path = "")
		{
			return path;
		}

		static Process Start(params string[] args)
		{
			// The arguments are joined unquoted, so any callers with paths containing spaces must
			// quote them themselves, as Connect does.
			ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + Path.Combine(Folder, "debugger.exe") + "\" " + String.Join(" ", args));
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			return Process.Start(info);
		}

		static string Run(int exitCode, params string[] args)
		{
			Process debugger = Start(args);
			// Drain the output before WaitForExit; waiting first can block the debugger on a full
			// pipe.
			string output = debugger.StandardOutput.ReadToEnd();
			debugger.WaitForExit();
			Assert.Equal(exitCode, debugger.ExitCode);
			return output;
		}

		/// <summary>
		/// Starts debugger.exe on the sample program against a listener here, as the IDE does,
		/// and answers its handshake with the given bytes.
		/// </summary>
		static Process Connect(string handshake, out NetworkStream socket)
		{
			// Port 0 lets the system pick a free port, which is read back from LocalEndpoint.
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			Process debugger = Start("connect", "127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port.ToString(), "\"" + Sample + "\"", "a", "b");
			TcpClient client = listener.AcceptTcpClient();
			// The 30 s timeout makes a silent debugger fail the test instead of hanging it.
			client.ReceiveTimeout = 30000;
			socket = client.GetStream();
			// The debugger sends 14 ASCII bytes first and expects the same text back. The
			// comparison is case-sensitive, because "XDWP-HANDSHAKE" is rejected.
			byte[] handshakeIn = new byte[14];
			new DataStream(socket).ReadCompletely(handshakeIn, 0, 14);
			Assert.Equal("XDWP-Handshake", Encoding.ASCII.GetString(handshakeIn));
			socket.Write(Encoding.ASCII.GetBytes(handshake), 0, 14);
			return debugger;
		}

		static int ReadByte(DataStream data)
		{
			byte[] one = new byte[1];
			data.ReadCompletely(one, 0, 1);
			return one[0];
		}

		/// <summary>
		/// Reads a value as the IDE shows it: its text, after the ID for an object or array,
		/// before the dimension lengths for an array.
		/// </summary>
		static string Value(DataStream data)
		{
			// Tag 0 is plain text. Other tags add a long ID and a type name, and tag 2 (arrays)
			// adds a count and then each length, e.g. "#7 System.Int32[,] 2 3".
			int tag = ReadByte(data);
			if (tag == 0)
				return data.ReadJavaString();
			string text = "#" + data.ReadJavaLong() + " " + data.ReadJavaString();
			for (int n = tag == 2 ? data.ReadJavaInt() : 0; n > 0; n--)
				text += " " + data.ReadJavaInt();
			return text;
		}

		static void Send(PacketChannel channel, int id, Command command, params object[] args)
		{
			DebuggerPacket packet = new DebuggerPacket(PacketType.COMMAND, id);
			packet.DataStream.WriteJavaInt((int)command);
			// The CLR type picks the encoding: object IDs must be boxed as long. Anything that
			// isn't a string or long is cast to int and throws if it isn't one.
			foreach (object arg in args)
				if (arg is string)
					packet.DataStream.WriteJavaString((string)arg);
				else if (arg is long)
					packet.DataStream.WriteJavaLong((long)arg);
				else
					packet.DataStream.WriteJavaInt((int)arg);
			channel.send(packet);
		}

		static DataStream Receive(DataStream ide, PacketType type, int id)
		{
			// The header is payload length, packet ID and type byte; the length counts only the
			// payload read afterwards.
			int length = ide.ReadJavaInt();
			Assert.Equal(id, ide.ReadJavaInt());
			Assert.Equal(type, (PacketType)ReadByte(ide));
			byte[] data = new byte[length];
			ide.ReadCompletely(data, 0, length);
			return new DataStream(new MemoryStream(data));
		}

		static long IdOf(string value)
		{
			// "#123 Sample.Box" gives 123.
			return long.Parse(value.Substring(1, value.IndexOf(' ') - 1));
		}

		[Fact]
		public async Task ServesTheIdeOnTheRunningProgram()
		{
			NetworkStream socket;
			Process debugger = Connect("XDWP-Handshake", out socket);
			// Read stdout concurrently from the start so the debugger never stalls on a full pipe
			// during the session.
			Task<string> output = debugger.StandardOutput.ReadToEndAsync();
			PacketChannel channel = new PacketChannel(socket);
			DataStream ide = new DataStream(socket);
			int id = 0, events = 0, thread = 0, frame = 0;
			DataStream Request(Command command, params object[] args)
			{
				// Command IDs rise by one per send, and a response must echo its command's ID.
				Send(channel, ++id, command, args);
				return Receive(ide, PacketType.RESPONSE, id);
			}
			void Stop(int kind, Command command, params object[] args)
			{
				Send(channel, ++id, command, args);
				// Events use their own sequence 0, 1, 2…, independent of command IDs. Kind 2
				// carries no thread, and every other kind carries the thread and an empty string.
				DataStream stop = Receive(ide, PacketType.EVENT, events++);
				Assert.Equal(kind, stop.ReadJavaInt());
				if (kind != 2)
				{
					thread = stop.ReadJavaInt();
					Assert.Equal("", stop.ReadJavaString());
				}
			}
			// The frame count and the top frame's method and line; frame becomes that frame's ID.
			string Where()
			{
				DataStream trace = Request(Command.GET_TRACE, thread);
				int count = trace.ReadJavaInt();
				frame = trace.ReadJavaInt();
				string method = trace.ReadJavaString() + "." + trace.ReadJavaString();
				DataStream position = Request(Command.GET_POSITION, frame);
				Assert.Equal(Source, position.ReadJavaString());
				return count + " " + method + ":" + position.ReadJavaInt();
			}
			string Field(DataStream data)
			{
				return data.ReadJavaString() + " " + data.ReadJavaString() + " " + ReadByte(data) + " " + Value(data);
			}

			// SET_BREAKPOINTS and RESUME get no reply, so the next packet read must be the
			// breakpoint event.
			Send(channel, ++id, Command.SET_BREAKPOINTS, 1, Source, 28);
			Stop(1, Command.RESUME);
			DataStream threads = Request(Command.GET_THREADS);
			Assert.Equal(1, threads.ReadJavaInt());
			Assert.Equal(thread, threads.ReadJavaInt());
			Assert.Equal("1 Sample.Program.Main:28", Where());

			// Locals arrive in declaration order; result is still 0 because it has not been
			// assigned yet.
			DataStream locals = Request(Command.GET_LOCAL_VARIABLES, frame);
			Assert.Equal(4, locals.ReadJavaInt());
			string[] names = { "args", "box", "grid", "result" }, values = new string[4];
			for (int i = 0; i < values.Length; i++)
			{
				Assert.Equal(names[i], locals.ReadJavaString());
				values[i] = Value(locals);
			}
			Assert.Matches(@"^#\d+ System\.String\[\] 2$", values[0]);
			Assert.Matches(@"^#\d+ Sample\.Box$", values[1]);
			Assert.Matches(@"^#\d+ System\.Int32\[,\] 2 3$", values[2]);
			Assert.Equal("0", values[3]);
			DataStream fields = Request(Command.GET_INSTANCE_FIELDS, IdOf(values[1]));
			Assert.Equal(2, fields.ReadJavaInt());
			Assert.Equal("label Sample.Box 0 box", Field(fields));
			Assert.Equal("sides Sample.Shape 1 4", Field(fields));
			DataStream elements = Request(Command.GET_ARRAY_ELEMENTS, IdOf(values[2]), 2, 2, 3, 2, 2);
			Assert.Equal("3 4", Value(elements) + " " + Value(elements));
			// An unknown frame, and more dimensions than the runtime allows, have no data.
			Send(channel, ++id, Command.GET_POSITION, frame + 100);
			Assert.Equal((int)ErrorCode.NO_DATA_AVAILABLE, Receive(ide, PacketType.ERROR_RESPONSE, id).ReadJavaInt());
			Send(channel, ++id, Command.GET_ARRAY_ELEMENTS, IdOf(values[2]), 33);
			Assert.Equal((int)ErrorCode.NO_DATA_AVAILABLE, Receive(ide, PacketType.ERROR_RESPONSE, id).ReadJavaInt());

			// Stepping stops arrive as kind 0 and breakpoints as kind 1; the leading number from
			// Where is the stack depth.
			Stop(0, Command.STEP_INTO, thread);
			Assert.Equal("2 Sample.Program.Twice:20", Where());
			Stop(0, Command.STEP_OUT, thread);
			Assert.Equal("1 Sample.Program.Main:28", Where());
			Stop(0, Command.STEP_OVER, thread);
			Assert.Equal("1 Sample.Program.Main:29", Where());
			Stop(1, Command.RUN_TO_CURSOR, Source, 30);
			Assert.Equal("1 Sample.Program.Main:30", Where());

			// The program sleeps on that line: running, it has no trace, until SUSPEND stops it.
			Send(channel, ++id, Command.RESUME);
			Send(channel, ++id, Command.GET_TRACE, thread);
			Assert.Equal((int)ErrorCode.NO_DATA_AVAILABLE, Receive(ide, PacketType.ERROR_RESPONSE, id).ReadJavaInt());
			Stop(2, Command.SUSPEND);
			Send(channel, ++id, Command.RESUME);
			debugger.WaitForExit();
			Assert.Equal(0, debugger.ExitCode);
			// The sample's own output, including the arguments a and b given in Connect, passes
			// through the debugger's stdout.
			Assert.Contains("12 a b", await output);
		}

		[Fact]
		public void BadStartsEndWithOneAndTheirMessage()
		{
			// Too few arguments, an unknown mode or a non-numeric port all print usage. Modes
			// match case-insensitively, so "SERVER" reaches the server message.
			Assert.Contains(Usage, Run(1, "connect", "127.0.0.1", "1"));
			Assert.Contains(Usage, Run(1, "listen", "127.0.0.1", "1", "p"));
			Assert.Contains(Usage, Run(1, "connect", "127.0.0.1", "port", "p"));
			Assert.Equal("ERROR: Server mode not implemented", Run(1, "SERVER", "127.0.0.1", "1", "p").Trim());
			Assert.Contains("ERROR: Could not connect to 127.0.0.1:1.", Run(1, "connect", "127.0.0.1", "1", "p"));
			NetworkStream socket;
			Process debugger = Connect("XDWP-HANDSHAKE", out socket);
			Assert.Equal("ERROR: XDWP handshake expected.", debugger.StandardOutput.ReadToEnd().Trim());
			debugger.WaitForExit();
			Assert.Equal(1, debugger.ExitCode);
		}

		[Fact]
		public void DataStreamUsesJavasEncodings()
		{
			MemoryStream bytes = new MemoryStream();
			DataStream stream = new DataStream(bytes);
			stream.WriteJavaString("\u00e9\0\u20acx");
			stream.WriteJavaInt(-2);
			stream.WriteJavaLong(0x0102030405060708);
			stream.WriteJavaBoolean(true);
			// Strings use Java's modified UTF-8: a 2-byte big-endian byte count (8 here, not 4
			// chars), and U+0000 becomes C0 80. Numbers are big-endian, and true is one byte.
			Assert.Equal(new byte[] { 0, 8, 0xC3, 0xA9, 0xC0, 0x80, 0xE2, 0x82, 0xAC, 0x78, 0xFF, 0xFF, 0xFF, 0xFE, 1, 2, 3, 4, 5, 6, 7, 8, 1 }, bytes.ToArray());
			bytes.Position = 0;
			Assert.Equal("\u00e9\0\u20acx", stream.ReadJavaString());
			Assert.Equal(-2, stream.ReadJavaInt());
			Assert.Equal(0x0102030405060708, stream.ReadJavaLong());
			// Only the boolean's single byte remains, so a 4-byte read hits the end.
			Assert.Throws<EndOfStreamException>(() => stream.ReadJavaInt());
		}

		[Fact]
		public void IndexAdvancesWithTheLastDimensionFastest()
		{
			Index index = new Index(new[] { 2, 3 }, 2);
			index++;
			Assert.Equal(new[] { 1, 0 }, index.Indices);
			index = new Index(new[] { 2, 2, 2 }, 3);
			index++;
			Assert.Equal(new[] { 1, 0, 0 }, index.Indices);
		}
	}
}
