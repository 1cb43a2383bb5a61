/*
 * Wraps a signed 64-bit value, for example the seek displacement in IStream, which may be
 * negative.
 */
namespace Microsoft.DebugAPI {
    
    [System.Runtime.InteropServices.StructLayoutAttribute(
        System.Runtime.InteropServices.LayoutKind.Sequential, 
        Pack=8)]
    public struct _LARGE_INTEGER {
        
        public long QuadPart;
    }
}
