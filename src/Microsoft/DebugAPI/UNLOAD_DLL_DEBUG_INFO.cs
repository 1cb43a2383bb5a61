/*
 * Mirrors the Win32 payload for a DLL being unloaded, identified by its base address.
 */
namespace Microsoft.DebugAPI {
    
    public struct UNLOAD_DLL_DEBUG_INFO {
        
        public System.IntPtr lpBaseOfDll;
    }
}
