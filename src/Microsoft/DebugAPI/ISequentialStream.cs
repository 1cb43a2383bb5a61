namespace Microsoft.DebugAPI {
    
    /// <summary>
    /// The COM base of IStream; its two slots come first in every stream's vtable, right after
    /// IUnknown's.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(
                        System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    [System.Runtime.InteropServices.GuidAttribute("0C733A30-2A1C-11CE-ADE5-00AA0044773D")]
    public interface ISequentialStream {
        
        /// <summary>
        /// The vtable order is fixed: this is slot one after IUnknown's three, and RemoteWrite is
        /// slot two. Reordering or inserting members calls the wrong native entry.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void RemoteRead(
                        out byte pv, 
                        [System.Runtime.InteropServices.InAttribute()]
                        uint cb, 
                        out uint pcbRead);
        
        /// <summary>
        /// Keep this second. cb is the byte count to take from pv, and pcbWritten receives how many
        /// were taken.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void RemoteWrite(
                        [System.Runtime.InteropServices.InAttribute()]
                        ref byte pv, 
                        [System.Runtime.InteropServices.InAttribute()]
                        uint cb, 
                        out uint pcbWritten);
    }
}
