/*
 * Declares the debugger back end that the main loop drives: lifecycle events, process launch,
 * breakpoints, execution control and inspection queries. Query results of null are answered by the
 * caller with a NO_DATA_AVAILABLE error, and thread, frame and value IDs returned here are passed
 * back in later calls.
 */
using System;
using System.Collections;

namespace com.dortario.debug
{
	public interface IDotNetDebugger
	{
		event DotNetDebuggerEvent Suspended;
		event DotNetDebuggerEvent BreakPointHit;
		event DotNetDebuggerEvent Step;
		event DotNetDebuggerEvent Exit;
		event DotNetDebuggerEvent InternalError;

		//Create a process.
		void CreateProcess(String applicationName, String commandLine);
		void CreateProcess(String applicationName, String commandLine, String currentDirectory);
		void CreateProcess(String applicationName, String commandLine, String currentDirectory,
			DotNetDebuggerCreateProcessFlags flags);
		
		void SetBreakpoints(IList breakpoints); 
		void Continue();
		void Suspend();
		void ContinueToBreakpoint(DotNetDebuggerLineBreakpoint br);
		void StepOver(uint threadID);
		void StepIn(uint threadID);
		void StepOut(uint threadID);
		/// <summary>
		/// The caller reads this for both step and breakpoint stops.
		/// </summary>
		uint GetBreakpointThreadID();
		IList GetThreadIDs();  
		String GetThreadName(uint threadID);
		IList GetStackTrace(uint threadID);
		DotNetDebuggerSourcePosition GetSourcePosition(uint frameID);
		IList GetLocalVariables(uint frameID);
		IList GetFields(ulong valueID);
		/// <summary>
		/// A null result makes the caller drop the whole array request.
		/// </summary>
		DotNetDebuggerValue getArrayElement(ulong arrayID, int[] indices);
	}
}
