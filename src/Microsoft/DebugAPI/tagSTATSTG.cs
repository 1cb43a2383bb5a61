namespace Microsoft.DebugAPI {
    
    /// <summary>
    /// The statistics that IStream.Stat fills; the name is a native wide string that the caller
    /// receives as its own copy.
    /// </summary>
    [System.Runtime.InteropServices.StructLayoutAttribute(
        System.Runtime.InteropServices.LayoutKind.Sequential, 
        Pack=8)]
    public struct tagSTATSTG {
        
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
        public string pwcsName;
        
        public uint type;
        
        public _ULARGE_INTEGER cbSize;
        
        public _FILETIME mtime;
        
        public _FILETIME ctime;
        
        public _FILETIME atime;
        
        public uint grfMode;
        
        public uint grfLocksSupported;
        
        public System.Guid clsid;
        
        public uint grfStateBits;
        
        public uint reserved;
    }
}
