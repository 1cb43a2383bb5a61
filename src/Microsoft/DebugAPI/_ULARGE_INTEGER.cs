/*
 * Wraps an unsigned 64-bit value for the stream sizes, offsets and byte counts that IStream
 * passes.
 */
namespace Microsoft.DebugAPI {
    
    [System.Runtime.InteropServices.StructLayoutAttribute(
        System.Runtime.InteropServices.LayoutKind.Sequential, 
        Pack=8)]
    public struct _ULARGE_INTEGER {
        
        public ulong QuadPart;
    }
}
