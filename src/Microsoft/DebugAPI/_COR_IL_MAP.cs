/*
 * Pairs an IL offset from the old method body with its new offset. fAccurate is nonzero when the
 * match is exact.
 */
namespace Microsoft.DebugAPI {
    
    [System.Runtime.InteropServices.StructLayoutAttribute(
        System.Runtime.InteropServices.LayoutKind.Sequential, 
        Pack=4)]
    public struct _COR_IL_MAP {
        
        public uint oldOffset;
        
        public uint newOffset;
        
        public int fAccurate;
    }
}
