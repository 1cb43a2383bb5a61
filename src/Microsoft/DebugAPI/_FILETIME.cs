/*
 * Holds the two 32-bit halves of a Win32 file time. The full value is (dwHighDateTime << 32) |
 * dwLowDateTime.
 */
namespace Microsoft.DebugAPI {
    
    [System.Runtime.InteropServices.StructLayoutAttribute(
        System.Runtime.InteropServices.LayoutKind.Sequential, 
        Pack=4)]
    public struct _FILETIME {
        
        public uint dwLowDateTime;
        
        public uint dwHighDateTime;
    }
}
