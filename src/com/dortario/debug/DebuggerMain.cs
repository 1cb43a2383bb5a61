/*
 * Runs a command-line bridge between an IDE and a .NET debugger: it parses arguments, connects to
 * the IDE over TCP, checks a handshake, launches the target program under an IDotNetDebugger and
 * then serves requests until the program exits. Debugger callbacks and incoming command packets
 * are only enqueued onto one shared MainEventQueue, and MainLoop dequeues them one at a time on
 * the main thread, so every debugger query and every outgoing packet is made from that thread.
 * Replies reuse the ID of the command they answer, while unsolicited event packets are numbered
 * from a separate counter.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Collections;
using System.Text;

namespace com.dortario.debug
{
	/**
	 * This class represents the C# .Net debugger command line interface to the IDE.
	 *
	 * The debugger communicates with the IDE over a TCP/IP socket after an
	 * XDWP handshake.
	 *
	 * The debugger connects to a remote host and port. Server mode is not implemented.
	 *
	 * The first argument to the debugger is either "connect" if it should connect to a
	 * remote host or "server" if it should create a server socket.
	 *
	 * The second and third arguments are the host and port for the remote end point
	 * of the socket.
	 *
	 * The fourth argument is the .Net executable that the debugger acts as a wrapper
	 * around.
	 *
	 * All arguments following are passed to this executable.
	 *
	 * USAGE: debugger.exe (connect|server) host port program [args...]
	 */
	class DebuggerMain
	{
		/// <summary>
		/// Single queue joining debugger notifications and IDE commands; the static post* handlers
		/// are its writers and MainLoop is its only reader.
		/// </summary>
		static MainEventQueue queue = new MainEventQueue();
		const bool DEBUG_EXCEPTIONS = true;

		public static void Main(string[] args)
		{
			// PARSE ARGUMENTS
			if (args.Length < 4)
				ExitUsage();
			bool server = false;
			// The mode word is matched case-insensitively; any other word ends the process with
			// the usage text.
			switch (args[0].ToLower())
			{
				case "connect":
					server = false;
					break;
				case "server":
					server = true;
					break;
				default:
					ExitUsage();
					break;
			}
			string host = args[1];
			int port = 0;
			try
			{
				// A non-numeric or out-of-range port makes Parse throw, which ends the process
				// with the usage text.
				port = Int32.Parse(args[2]);
			}
			catch (Exception e)
			{
				Console.WriteLine(e.Message);
				Console.WriteLine(e.StackTrace);
				ExitUsage();
			}
			string program = args[3];
			// Wraps the program and each later argument in double quotes and joins them with
			// spaces, e.g. app.exe a b becomes "app.exe" "a" "b"; the program name is both passed
			// on its own and repeated as the first token here.
			StringBuilder programArguments = new StringBuilder();
			programArguments.Append('"');
			programArguments.Append(program);
			programArguments.Append('"');
			for (int i = 4; i < args.Length; i++)
			{
				programArguments.Append(' ');
				programArguments.Append('"');
				programArguments.Append(args[i]);
				programArguments.Append('"');
			}

			// Server mode passes the parser but ends the process here, before any socket is
			// opened.
			if (server)
				ExitError("ERROR: Server mode not implemented");

			// CONNECT TO REMOTE HOST
			NetworkStream socket = null;
			try
			{
				TcpClient client = new TcpClient(host, port);
				// Disables Nagle's algorithm so small command and event packets are sent without
				// being held back for batching.
				client.NoDelay = true;
				socket = client.GetStream();
			}
			catch (Exception e)
			{
				Console.WriteLine(e.Message);
				Console.WriteLine(e.StackTrace);
				ExitError(String.Format("ERROR: Could not connect to {0}:{1}.", host, port));
			}

			// PERFORM XDWP HANDSHAKE
			try
			{
				// The IDE must echo the same ASCII bytes back; exactly as many bytes as were sent
				// are read, and any single mismatching byte ends the process.
				DataStream dataSocket = new DataStream(socket);
				byte[] handshakeOut = System.Text.Encoding.ASCII.GetBytes("XDWP-Handshake");
				byte[] handshakeIn = new byte[handshakeOut.Length];
				dataSocket.Write(handshakeOut, 0, handshakeOut.Length);
				dataSocket.ReadCompletely(handshakeIn, 0, handshakeIn.Length);
				for (int i = 0; i < handshakeOut.Length; i++)
					if (handshakeOut[i] != handshakeIn[i])
						ExitError("ERROR: XDWP handshake expected.");
			}
			catch (Exception e)
			{
				Console.WriteLine(e.Message);
				Console.WriteLine(e.StackTrace);
				ExitError("ERROR: XDWP handshake could not be completed.");
			}

			// CREATE .NET DEBUGGER INSTANCE AND REGISTER EVENT HANDLERS
			IDotNetDebugger debugger = new MicrosoftDotNetDebugger();
			// Handlers are attached before CreateProcess so notifications raised while the program
			// starts are queued rather than missed.
			debugger.Exit += new DotNetDebuggerEvent(postExit);
			debugger.Suspended += new DotNetDebuggerEvent(postSuspend);
			debugger.BreakPointHit += new DotNetDebuggerEvent(postBreakpointStop);
			debugger.Step += new DotNetDebuggerEvent(postStepStop);
			debugger.InternalError += new DotNetDebuggerEvent(postError);

			// LAUNCH PROGRAM
			debugger.CreateProcess(program, programArguments.ToString());

			// CREATE PACKET CHANNEL
			PacketChannel packetChannel = new PacketChannel(socket);
			// The receive handler is attached before StartProcessing so every incoming packet
			// reaches the queue.
			packetChannel.onPacketReceive += new PacketReceiveEvent(postPacket);
			packetChannel.StartProcessing();

			// RUN MAIN LOOP
			int debuggerPacketID = 0;
			try
			{
				// MainLoop returns only after an EXIT event; socket I/O failures and other
				// failures both exit with code 1 but print different messages.
				MainLoop(queue, debugger, debuggerPacketID, packetChannel);
			}
			catch (System.IO.IOException e)
			{
				Console.WriteLine(e.Message);
				Console.WriteLine(e.StackTrace);
				Console.WriteLine("I/O error during socket communication");
				System.Environment.Exit(1);
			}
			catch (Exception e)
			{
				Console.WriteLine(e.Message);
				Console.WriteLine(e.StackTrace);
				Console.WriteLine("Internal error in main loop");
				System.Environment.Exit(1);
			}
			
			// Reached only after the debugged program has exited.
			System.Environment.Exit(0);
		}

		/// <summary>
		/// Each post* method only enqueues, so no reply or debugger call is made on the thread that
		/// raised the notification.
		/// </summary>
		private static void postPacket(CommandPacket packet)
		{
			queue.enqueue(packet);
		}

		private static void postError()
		{
			queue.enqueue(new Event(EventType.INTERNAL_ERROR));
		}

		private static void postStepStop()
		{
			queue.enqueue(new Event(EventType.STEP_STOP));
		}

		private static void postBreakpointStop()
		{
			queue.enqueue(new Event(EventType.BREAKPOINT_STOP));
		}

		private static void postSuspend()
		{
			queue.enqueue(new Event(EventType.SUSPEND_STOP));
		}

		private static void postExit()
		{
			queue.enqueue(new Event(EventType.EXIT));
		}

		/// <summary>
		/// Blocks on the queue and handles items strictly in arrival order: a CommandPacket is an
		/// IDE request, an Event is a debugger notification, and any other object is dequeued and
		/// ignored. Since debuggerPacketID is passed by value, the event numbering lives only
		/// inside this loop.
		/// </summary>
		private static void MainLoop(MainEventQueue queue, IDotNetDebugger debugger, int debuggerPacketID, PacketChannel packetChannel)
		{
			bool done = false;
			while (!done)
			{
				Object dequeued = queue.dequeue();
				if (dequeued is CommandPacket)
				{
					CommandPacket packet = dequeued as CommandPacket;
					switch (packet.Command)
					{
						// RESUME and SUSPEND carry no payload and get no reply packet.
						case Command.RESUME:
							debugger.Continue();
							break;

						case Command.SUSPEND:
							debugger.Suspend();
							break;

						case Command.RUN_TO_CURSOR:
							{
								// Payload is a file string then a line int.
								DataStream inStream = packet.DataStream;
								String file = inStream.ReadJavaString();
								int line = inStream.ReadJavaInt();
								debugger.ContinueToBreakpoint(new DotNetDebuggerLineBreakpoint(file, line));
								break;
							}

						case Command.SET_BREAKPOINTS:
							{
								DataStream inStream = packet.DataStream;
								// Payload is a count followed by that many (file, line) pairs,
								// handed to the debugger as one list.
								int breakpointCount = inStream.ReadJavaInt();
								IList breakpoints = new ArrayList();
								for (int i = 0; i < breakpointCount; i++)
								{
									String file = inStream.ReadJavaString();
									int line = inStream.ReadJavaInt();
									breakpoints.Add(new DotNetDebuggerLineBreakpoint(file, line));
								}
								debugger.SetBreakpoints(breakpoints);
								break;
							}

						case Command.GET_THREADS:
							{
								// Reply holds the thread count, then each thread's ID and name; a
								// null list is answered with NO_DATA_AVAILABLE under the same
								// packet ID.
								DebuggerPacket outPacket = new DebuggerPacket(PacketType.RESPONSE, packet.ID);
								DataStream outStream = outPacket.DataStream;
								IList threads = debugger.GetThreadIDs();
								if (threads == null)
									packetChannel.send(new ErrorPacket(PacketType.ERROR_RESPONSE, packet.ID, ErrorCode.NO_DATA_AVAILABLE));
								else
								{
									outStream.WriteJavaInt(threads.Count);
									foreach (uint threadID in threads)
									{
										// The cast keeps the bits, so a thread ID above
										// int.MaxValue appears negative on the wire; reads below
										// cast it back to uint.
										outStream.WriteJavaInt((int)threadID);
										outStream.WriteJavaString(debugger.GetThreadName(threadID));
									}
									packetChannel.send(outPacket);
								}
								break;
							}

						case Command.GET_TRACE:
							{
								DataStream inStream = packet.DataStream;
								uint threadID = (uint)inStream.ReadJavaInt();
								IList stackTrace = debugger.GetStackTrace(threadID);
								if (stackTrace == null)
									packetChannel.send(new ErrorPacket(PacketType.ERROR_RESPONSE, packet.ID, ErrorCode.NO_DATA_AVAILABLE));
								else
								{
									DebuggerPacket outPacket = new DebuggerPacket(PacketType.RESPONSE, packet.ID);
									DataStream outStream = outPacket.DataStream;
									// Reply holds the frame count, then each frame's ID, class
									// name and method name; that frame ID is what GET_POSITION and
									// GET_LOCAL_VARIABLES take.
									outStream.WriteJavaInt(stackTrace.Count);
									foreach (DotNetDebuggerStackFrame stackFrame in stackTrace)
									{
										outStream.WriteJavaInt((int)stackFrame.ID);
										outStream.WriteJavaString(stackFrame.ClassName);
										outStream.WriteJavaString(stackFrame.MethodName);
									}
									packetChannel.send(outPacket);
								}
								break;
							}

						case Command.GET_POSITION:
							{
								DataStream inStream = packet.DataStream;
								uint frameID = (uint)inStream.ReadJavaInt();
								DotNetDebuggerSourcePosition position = debugger.GetSourcePosition(frameID);
								if (position == null)
									packetChannel.send(new ErrorPacket(PacketType.ERROR_RESPONSE, packet.ID, ErrorCode.NO_DATA_AVAILABLE));
								else
								{
									DebuggerPacket outPacket = new DebuggerPacket(PacketType.RESPONSE, packet.ID);
									DataStream outStream = outPacket.DataStream;
									// Reply is the file path, line and column, in that order.
									outStream.WriteJavaString(position.FilePath);
									outStream.WriteJavaInt(position.Line);
									outStream.WriteJavaInt(position.Column);
									packetChannel.send(outPacket);
								}
								break;
							}

						case Command.GET_LOCAL_VARIABLES:
							{
								DataStream inStream = packet.DataStream;
								uint frameID = (uint)inStream.ReadJavaInt();
								IList variables = debugger.GetLocalVariables(frameID);
								if (variables == null)
									packetChannel.send(new ErrorPacket(PacketType.ERROR_RESPONSE, packet.ID, ErrorCode.NO_DATA_AVAILABLE));
								else
								{
									DebuggerPacket outPacket = new DebuggerPacket(PacketType.RESPONSE, packet.ID);
									DataStream outStream = outPacket.DataStream;
									// Reply holds the variable count, then each name followed by
									// its WriteValue encoding.
									outStream.WriteJavaInt(variables.Count);
									foreach (DotNetDebuggerVariable variable in variables)
									{
										outStream.WriteJavaString(variable.Name);
										WriteValue(outStream, variable.Value);
									}
									packetChannel.send(outPacket);
								}
								break;
							}

						case Command.GET_INSTANCE_FIELDS:
							{
								DataStream inStream = packet.DataStream;
								// The 64-bit value ID is the same one WriteValue sends for objects
								// and arrays.
								ulong valueID = (ulong)inStream.ReadJavaLong();
								IList fields = debugger.GetFields(valueID);
								if (fields == null)
									packetChannel.send(new ErrorPacket(PacketType.ERROR_RESPONSE, packet.ID, ErrorCode.NO_DATA_AVAILABLE));
								else
								{
									DebuggerPacket outPacket = new DebuggerPacket(PacketType.RESPONSE, packet.ID);
									DataStream outStream = outPacket.DataStream;
									// Reply holds the field count, then per field its name,
									// declaring class name, inherited flag and value.
									outStream.WriteJavaInt(fields.Count);
									foreach (DotNetDebuggerField field in fields)
									{
										outStream.WriteJavaString(field.Name);
										outStream.WriteJavaString(field.ClassName);
										outStream.WriteJavaBoolean(field.Inherited);
										WriteValue(outStream, field.Value);
									}
									packetChannel.send(outPacket);
								}
								break;
							}

						case Command.GET_ARRAY_ELEMENTS:
							{
								DataStream inStream = packet.DataStream;
								// Payload is the array ID, a count, that many ints, a flat start
								// offset and the number of elements wanted.
								ulong arrayID = (ulong)inStream.ReadJavaLong();
								int dims = inStream.ReadJavaInt();
								// The CLR supports arrays with at most 32 dimensions.
								if (dims < 0 || dims > 32)
								{
									// A negative count or one above 32 is refused before any ints
									// are read into an array.
									packetChannel.send(new ErrorPacket(PacketType.ERROR_RESPONSE, packet.ID, ErrorCode.NO_DATA_AVAILABLE));
									break;
								}
								int[] fromIndices = new int[dims];
								for (int i = 0; i < fromIndices.Length; i++)
									fromIndices[i] = inStream.ReadJavaInt();
								int from = inStream.ReadJavaInt();
								int length = inStream.ReadJavaInt();

								// The ints read above are given to Index as dimension sizes and
								// from as a flat offset, last dimension varying fastest; e.g.
								// sizes {2,3} with from 4 give [1,1], and length 2 then requests
								// [1,1] and [1,2].
								Index index = new Index(fromIndices, from);
								IList elements = new ArrayList();
								bool error = false;
								// A single null element abandons the whole request, so the reply
								// carries either all requested elements or an error.
								for (int i = 0; i < length; i++)
								{
									DotNetDebuggerValue element = debugger.getArrayElement(arrayID, index.Indices);
									if (element == null)
									{
										error = true;
										break;
									}
									elements.Add(element);
									index++;
								}

								if (error)
									packetChannel.send(new ErrorPacket(PacketType.ERROR_RESPONSE, packet.ID, ErrorCode.NO_DATA_AVAILABLE));
								else
								{
									DebuggerPacket outPacket = new DebuggerPacket(PacketType.RESPONSE, packet.ID);
									DataStream outStream = outPacket.DataStream;
									// No count prefix is written; the reply holds exactly length
									// values.
									foreach (DotNetDebuggerValue element in elements)
										WriteValue(outStream, element);
									packetChannel.send(outPacket);
								}
								break;
							}

						case Command.STEP_OVER:
							{
								DataStream inStream = packet.DataStream;
								// Each step command's payload is just the thread ID.
								uint threadID = (uint)inStream.ReadJavaInt();
								debugger.StepOver(threadID);
								break;
							}

						case Command.STEP_INTO:
							{
								DataStream inStream = packet.DataStream;
								uint threadID = (uint)inStream.ReadJavaInt();
								debugger.StepIn(threadID);
								break;
							}

						case Command.STEP_OUT:
							{
								DataStream inStream = packet.DataStream;
								uint threadID = (uint)inStream.ReadJavaInt();
								debugger.StepOut(threadID);
								break;
							}

						default:
							// An unknown command ends the whole process instead of sending an
							// error reply.
							ExitError("ERROR: Unknown command packet - command: " + packet.Command);
							break;
					}
				}
				else if (dequeued is Event)
				{
					Event e = dequeued as Event;
					switch (e.EventType)
					{
						case EventType.EXIT:
							// No packet is sent for EXIT; ending the loop lets Main exit with code
							// 0.
							done = true;
							break;

						case EventType.STEP_STOP:
							{
								// Event packets begin with a kind code that differs from the
								// EventType values: 0 step, 1 breakpoint, 2 suspend; step and
								// breakpoint stops then add the stopped thread's ID and name.
								DebuggerPacket outPacket = new DebuggerPacket(PacketType.EVENT, debuggerPacketID++);
								DataStream outStream = outPacket.DataStream;
								outStream.WriteJavaInt(0);
								// The same GetBreakpointThreadID call supplies the thread for both
								// step and breakpoint stops.
								uint threadID = debugger.GetBreakpointThreadID();
								outStream.WriteJavaInt((int)threadID);
								outStream.WriteJavaString(debugger.GetThreadName(threadID));
								packetChannel.send(outPacket);
								break;
							}

						case EventType.BREAKPOINT_STOP:
							{
								DebuggerPacket outPacket = new DebuggerPacket(PacketType.EVENT, debuggerPacketID++);
								DataStream outStream = outPacket.DataStream;
								outStream.WriteJavaInt(1);
								uint threadID = debugger.GetBreakpointThreadID();
								outStream.WriteJavaInt((int)threadID);
								outStream.WriteJavaString(debugger.GetThreadName(threadID));
								packetChannel.send(outPacket);
								break;
							}

						case EventType.SUSPEND_STOP:
							{
								DebuggerPacket outPacket = new DebuggerPacket(PacketType.EVENT, debuggerPacketID++);
								DataStream outStream = outPacket.DataStream;
								// A suspend event carries only its kind code, with no thread.
								outStream.WriteJavaInt(2);
								packetChannel.send(outPacket);
								break;
							}

						case EventType.INTERNAL_ERROR:
							{
								// Sent as ERROR_EVENT with INTERNAL_ERROR and still uses up an
								// event number.
								packetChannel.send(new ErrorPacket(PacketType.ERROR_EVENT, debuggerPacketID++, ErrorCode.INTERNAL_ERROR));
								break;
							}

						default:
							// An unknown event type ends the process.
							ExitError("ERROR: Unknown event - event type: " + e.EventType);
							break;
					}
				}
			}
		}

		/// <summary>
		/// Environment.Exit does not return, so callers of these helpers never continue past the
		/// call.
		/// </summary>
		private static void ExitUsage()
		{
			Console.WriteLine("debugger.exe (connect|server) host port program [args...]");
			System.Environment.Exit(1);
		}

		private static void ExitError(String message)
		{
			Console.WriteLine(message);
			System.Environment.Exit(1);
		}

		/// <summary>
		/// Writes one value as a tag byte and its data: 1 for an object (ID, text), 2 for an array
		/// (ID, text, dimension count, each length), 0 otherwise (text only). IsObject is tested
		/// first, so a value flagged as both is sent as an object; e.g. a 2 by 3 array is written
		/// as 2, ID, text, 2, 2, 3.
		/// </summary>
		private static void WriteValue(DataStream outStream, DotNetDebuggerValue value)
		{
			if (value.IsObject)
			{
				outStream.WriteJavaByte(1);
				outStream.WriteJavaLong((long)value.ID);
				outStream.WriteJavaString(value.Str);
			}
			else if (value.IsArray)
			{
				outStream.WriteJavaByte(2);
				outStream.WriteJavaLong((long)value.ID);
				outStream.WriteJavaString(value.Str);
				outStream.WriteJavaInt(value.Dims.Length);
				for (int i = 0; i < value.Dims.Length; i++)
				{
					outStream.WriteJavaInt(value.Dims[i]);
				}
			}
			else
			{
				outStream.WriteJavaByte(0);
				outStream.WriteJavaString(value.Str);
			}
		}
	}
}
