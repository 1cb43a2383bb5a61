/*
 * Mirrors the Win32 payload that a debugger receives when a DLL is loaded into the debugged
 * process.
 */
namespace Microsoft.DebugAPI {
    
    public struct LOAD_DLL_DEBUG_INFO {
        
        public System.IntPtr hFile;
        
        public System.IntPtr lpBaseOfDll;
        
        public uint dwDebugInfoFileOffset;
        
        public uint nDebugInfoSize;
        
        public System.IntPtr lpImageName;
        
        public ushort fUnicode;
    }
}
