/*
 * Mirrors the Win32 debug event payload that carries a string from the debugged process. fUnicode
 * nonzero means UTF-16 text.
 */
namespace Microsoft.DebugAPI {
    
    public struct OUTPUT_DEBUG_STRING_INFO {
        
        public System.IntPtr lpDebugStringData;
        
        public ushort fUnicode;
        
        public ushort nDebugStringLenght;
    }
}
