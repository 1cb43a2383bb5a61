using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using Mono.Debugger.Soft;
using ProgramEvent = Mono.Debugger.Soft.Event;

namespace com.dortario.debug
{
	/**
	 * This class debugs a .NET program through Mono.Debugger.Soft, the debugging
	 * interface of the Mono runtime that runs .NET programs here: the runtime
	 * starts the program with its debugger agent, and this class drives that
	 * agent.
	 *
	 * The program's events are handled on a background thread and raised through
	 * the events of IDotNetDebugger. Frame and value IDs stay valid while the
	 * program stays stopped.
	 */
	public class MicrosoftDotNetDebugger : IDotNetDebugger
	{
		public event DotNetDebuggerEvent Suspended;
		public event DotNetDebuggerEvent BreakPointHit;
		public event DotNetDebuggerEvent Step;
		public event DotNetDebuggerEvent Exit;
		public event DotNetDebuggerEvent InternalError;

		private VirtualMachine vm;
		// True while the program is stopped by this debugger: at its start, at a breakpoint or
		// step, or by Suspend. Each stop holds one suspension that Continue releases.
		private volatile bool stopped = true;
		private ThreadMirror stoppedThread;
		private IList breakpoints = new ArrayList();
		private List<EventRequest> breakpointRequests = new List<EventRequest>();
		private DotNetDebuggerLineBreakpoint cursor;
		private List<EventRequest> cursorRequests = new List<EventRequest>();
		private StepEventRequest stepRequest;
		private List<StackFrame> frames = new List<StackFrame>();
		private List<ObjectMirror> values = new List<ObjectMirror>();

		public void CreateProcess(String applicationName, String commandLine)
		{
			CreateProcess(applicationName, commandLine, null);
		}

		public void CreateProcess(String applicationName, String commandLine, String currentDirectory)
		{
			CreateProcess(applicationName, commandLine, currentDirectory, 0);
		}

		/// <summary>
		/// The command line holds the program followed by its arguments, each in double quotes.
		/// The program shares this console, so the flags change nothing, and it waits at its
		/// start until the first Continue.
		/// </summary>
		public void CreateProcess(String applicationName, String commandLine, String currentDirectory,
			DotNetDebuggerCreateProcessFlags flags)
		{
			System.Diagnostics.ProcessStartInfo info = new System.Diagnostics.ProcessStartInfo("mono", "--debug " + commandLine);
			info.UseShellExecute = false;
			if (currentDirectory != null)
				info.WorkingDirectory = currentDirectory;
			vm = VirtualMachineManager.Launch(info, new LaunchOptions());
			vm.EnableEvents(new Mono.Debugger.Soft.EventType[] { Mono.Debugger.Soft.EventType.TypeLoad }, SuspendPolicy.All);
			Thread thread = new Thread(new ThreadStart(HandleEvents));
			thread.IsBackground = true;
			thread.Start();
		}

		public void SetBreakpoints(IList breakpoints)
		{
			lock (this)
			{
				foreach (EventRequest request in breakpointRequests)
					request.Disable();
				breakpointRequests.Clear();
				this.breakpoints = breakpoints;
				foreach (DotNetDebuggerLineBreakpoint breakpoint in breakpoints)
					foreach (TypeMirror type in vm.GetTypesForSourceFile(breakpoint.File, true))
						Bind(breakpoint, type, breakpointRequests);
			}
		}

		public void Continue()
		{
			if (!stopped)
				return;
			stopped = false;
			frames.Clear();
			values.Clear();
			vm.Resume();
		}

		public void Suspend()
		{
			if (!stopped)
			{
				vm.Suspend();
				stopped = true;
			}
			Raise(Suspended);
		}

		public void ContinueToBreakpoint(DotNetDebuggerLineBreakpoint br)
		{
			lock (this)
			{
				cursor = br;
				foreach (TypeMirror type in vm.GetTypesForSourceFile(br.File, true))
					Bind(br, type, cursorRequests);
			}
			Continue();
		}

		public void StepOver(uint threadID)
		{
			StepThread(threadID, StepDepth.Over);
		}

		public void StepIn(uint threadID)
		{
			StepThread(threadID, StepDepth.Into);
		}

		public void StepOut(uint threadID)
		{
			StepThread(threadID, StepDepth.Out);
		}

		public uint GetBreakpointThreadID()
		{
			return (uint)stoppedThread.Id;
		}

		public IList GetThreadIDs()
		{
			IList threadIDs = new ArrayList();
			foreach (ThreadMirror thread in vm.GetThreads())
				threadIDs.Add((uint)thread.Id);
			return threadIDs;
		}

		public String GetThreadName(uint threadID)
		{
			ThreadMirror thread = FindThread(threadID);
			return thread == null || thread.Name == null ? "" : thread.Name;
		}

		public IList GetStackTrace(uint threadID)
		{
			ThreadMirror thread = stopped ? FindThread(threadID) : null;
			if (thread == null)
				return null;
			IList stackTrace = new ArrayList();
			foreach (StackFrame frame in thread.GetFrames())
			{
				stackTrace.Add(new DotNetDebuggerStackFrame((uint)frames.Count, frame.Method.DeclaringType.FullName, frame.Method.Name));
				frames.Add(frame);
			}
			return stackTrace;
		}

		/// <summary>
		/// A frame without debug symbols has no source position.
		/// </summary>
		public DotNetDebuggerSourcePosition GetSourcePosition(uint frameID)
		{
			StackFrame frame = FindFrame(frameID);
			if (frame == null || frame.FileName == null)
				return null;
			return new DotNetDebuggerSourcePosition(frame.FileName, frame.LineNumber, frame.ColumnNumber);
		}

		public IList GetLocalVariables(uint frameID)
		{
			StackFrame frame = FindFrame(frameID);
			if (frame == null)
				return null;
			IList variables = new ArrayList();
			foreach (ParameterInfoMirror parameter in frame.Method.GetParameters())
				variables.Add(new DotNetDebuggerVariable(parameter.Name, ToValue(frame.GetValue(parameter))));
			foreach (LocalVariable local in frame.GetVisibleVariables())
				if (!local.IsArg)
					variables.Add(new DotNetDebuggerVariable(local.Name, ToValue(frame.GetValue(local))));
			return variables;
		}

		public IList GetFields(ulong valueID)
		{
			ObjectMirror value = FindValue(valueID);
			if (value == null)
				return null;
			IList fields = new ArrayList();
			for (TypeMirror type = value.Type; type != null; type = type.BaseType)
				foreach (FieldInfoMirror field in type.GetFields())
					if (!field.IsStatic)
						fields.Add(new DotNetDebuggerField(field.Name, type.FullName, type != value.Type, ToValue(value.GetValue(field))));
			return fields;
		}

		public DotNetDebuggerValue getArrayElement(ulong arrayID, int[] indices)
		{
			ArrayMirror array = FindValue(arrayID) as ArrayMirror;
			if (array == null || indices.Length != array.Rank)
				return null;
			int position = 0;
			for (int i = 0; i < indices.Length; i++)
			{
				int length = array.GetLength(i);
				if (indices[i] < 0 || indices[i] >= length)
					return null;
				position = position * length + indices[i];
			}
			return ToValue(array[position]);
		}

		/// <summary>
		/// Runs until the program ends. An event set that stops nothing releases the suspension
		/// it brought, except the start, which waits for the first Continue.
		/// </summary>
		private void HandleEvents()
		{
			while (true)
			{
				EventSet events = vm.GetNextEventSet();
				try
				{
					ProgramEvent stop = null;
					bool resume = events.SuspendPolicy != SuspendPolicy.None;
					foreach (ProgramEvent e in events.Events)
					{
						if (e is VMDeathEvent || e is VMDisconnectEvent)
						{
							Raise(Exit);
							return;
						}
						if (e is VMStartEvent)
							resume = false;
						else if (e is TypeLoadEvent)
							BindLoaded(((TypeLoadEvent)e).Type);
						else if (e is BreakpointEvent || e is StepEvent)
							stop = e;
					}
					if (stop != null)
						Stop(stop);
					else if (resume)
						vm.Resume();
				}
				catch (Exception)
				{
					Raise(InternalError);
				}
			}
		}

		/// <summary>
		/// Any stop ends a pending step and run to cursor.
		/// </summary>
		private void Stop(ProgramEvent e)
		{
			lock (this)
			{
				foreach (EventRequest request in cursorRequests)
					request.Disable();
				cursorRequests.Clear();
				cursor = null;
				if (stepRequest != null)
					stepRequest.Disable();
				stepRequest = null;
			}
			stoppedThread = e.Thread;
			stopped = true;
			Raise(e is StepEvent ? Step : BreakPointHit);
		}

		private void BindLoaded(TypeMirror type)
		{
			lock (this)
			{
				if (breakpoints.Count == 0 && cursor == null)
					return;
				foreach (string file in type.GetSourceFiles(true))
				{
					foreach (DotNetDebuggerLineBreakpoint breakpoint in breakpoints)
						if (String.Compare(file, breakpoint.File, true) == 0)
							Bind(breakpoint, type, breakpointRequests);
					if (cursor != null && String.Compare(file, cursor.File, true) == 0)
						Bind(cursor, type, cursorRequests);
				}
			}
		}

		/// <summary>
		/// Places a breakpoint at the first code of that line in each method of the type.
		/// </summary>
		private void Bind(DotNetDebuggerLineBreakpoint breakpoint, TypeMirror type, List<EventRequest> requests)
		{
			foreach (MethodMirror method in type.GetMethods())
				foreach (Location location in method.Locations)
					if (location.LineNumber == breakpoint.Line && String.Compare(location.SourceFile, breakpoint.File, true) == 0)
					{
						BreakpointEventRequest request = vm.CreateBreakpointRequest(location);
						request.Enable();
						requests.Add(request);
						break;
					}
		}

		private void StepThread(uint threadID, StepDepth depth)
		{
			ThreadMirror thread = stopped ? FindThread(threadID) : null;
			if (thread == null)
				return;
			lock (this)
			{
				stepRequest = vm.CreateStepRequest(thread);
				stepRequest.Depth = depth;
				stepRequest.Size = StepSize.Line;
				stepRequest.Enable();
			}
			Continue();
		}

		private ThreadMirror FindThread(uint threadID)
		{
			foreach (ThreadMirror thread in vm.GetThreads())
				if ((uint)thread.Id == threadID)
					return thread;
			return null;
		}

		private StackFrame FindFrame(uint frameID)
		{
			return stopped && frameID < frames.Count ? frames[(int)frameID] : null;
		}

		private ObjectMirror FindValue(ulong valueID)
		{
			return stopped && valueID < (ulong)values.Count ? values[(int)valueID] : null;
		}

		/// <summary>
		/// Objects and arrays are kept so that their fields and elements can be asked for; the
		/// place in that list is their ID.
		/// </summary>
		private DotNetDebuggerValue ToValue(Value value)
		{
			if (value is PrimitiveValue)
			{
				object primitive = ((PrimitiveValue)value).Value;
				return new DotNetDebuggerValue(false, false, 0, primitive == null ? "null" : Convert.ToString(primitive, CultureInfo.InvariantCulture), null);
			}
			if (value is StringMirror)
				return new DotNetDebuggerValue(false, false, 0, ((StringMirror)value).Value, null);
			if (value is StructMirror)
				return new DotNetDebuggerValue(false, false, 0, ((StructMirror)value).Type.FullName, null);
			ObjectMirror obj = (ObjectMirror)value;
			int index = values.IndexOf(obj);
			if (index < 0)
			{
				index = values.Count;
				values.Add(obj);
			}
			ulong id = (ulong)index;
			ArrayMirror array = obj as ArrayMirror;
			if (array == null)
				return new DotNetDebuggerValue(true, false, id, obj.Type.FullName, null);
			int[] dims = new int[array.Rank];
			for (int i = 0; i < dims.Length; i++)
				dims[i] = array.GetLength(i);
			return new DotNetDebuggerValue(false, true, id, array.Type.FullName, dims);
		}

		private static void Raise(DotNetDebuggerEvent handler)
		{
			if (handler != null)
				handler();
		}
	}
}
