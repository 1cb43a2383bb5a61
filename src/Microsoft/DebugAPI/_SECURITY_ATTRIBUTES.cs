/*
 * Mirrors Win32 SECURITY_ATTRIBUTES. nLength must hold the struct's byte size. A null
 * lpSecurityDescriptor gives default security, and a nonzero bInheritHandle lets child processes
 * inherit the handle.
 */
namespace Microsoft.DebugAPI {
    
    [System.Runtime.InteropServices.StructLayoutAttribute(
        System.Runtime.InteropServices.LayoutKind.Sequential, 
        Pack=4)]
    [System.Runtime.InteropServices.ComConversionLossAttribute()]
    public struct _SECURITY_ATTRIBUTES {
        
        public uint nLength;
        
        [System.Runtime.InteropServices.ComConversionLossAttribute()]
        public System.IntPtr lpSecurityDescriptor;
        
        public int bInheritHandle;
    }
}
