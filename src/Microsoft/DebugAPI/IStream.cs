/*
 * Declares the COM IStream interface, identified by its standard interface ID, so managed code can
 * call a native stream through its vtable. Calls go straight to the native object in declaration
 * order after the IUnknown slots. Positions, sizes and byte counts cross as 64-bit wrapper
 * structs, and the stream's seek pointer is state that reads, writes, seeks and copies all share
 * and move.
 */
namespace Microsoft.DebugAPI {
    using Microsoft.DebugAPI;

    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(
                        System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    [System.Runtime.InteropServices.GuidAttribute("0000000C-0000-0000-C000-000000000046")]
    public interface IStream : ISequentialStream{
        /// <summary>
        /// Redeclares the ISequentialStream read slot because the interop vtable is built only from
        /// this interface's own declarations. pv receives the first of up to cb bytes, and pcbRead
        /// can come back smaller than cb at the end of the stream.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void RemoteRead(
                        out byte pv, 
                        [System.Runtime.InteropServices.InAttribute()]
                        uint cb, 
                        out uint pcbRead);

        /// <summary>
        /// Writes cb bytes starting at pv at the current seek pointer and then advances the
        /// pointer. pcbWritten reports how many bytes were actually stored.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void RemoteWrite(
                        [System.Runtime.InteropServices.InAttribute()]
                        ref byte pv, 
                        [System.Runtime.InteropServices.InAttribute()]
                        uint cb, 
                        out uint pcbWritten);

        /// <summary>
        /// dwOrigin uses the COM seek values 0 (start), 1 (current) and 2 (end). For example, a
        /// move of 0 from origin 2 returns the stream size in plibNewPosition.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void RemoteSeek(
                        [System.Runtime.InteropServices.InAttribute()]
                        _LARGE_INTEGER dlibMove, 
                        [System.Runtime.InteropServices.InAttribute()]
                        uint dwOrigin, 
                        out _ULARGE_INTEGER plibNewPosition);
        
        /// <summary>
        /// Changes the stream size to libNewSize bytes without moving the seek pointer.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SetSize(
                        [System.Runtime.InteropServices.InAttribute()]
                        _ULARGE_INTEGER libNewSize);
        
        /// <summary>
        /// Copies up to cb bytes from this stream's seek pointer into pstm at its seek pointer,
        /// advancing both pointers. The two counts can differ if the target accepts fewer bytes
        /// than were read.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void RemoteCopyTo(
                        [System.Runtime.InteropServices.InAttribute()]
                        [System.Runtime.InteropServices.MarshalAs(
                            System.Runtime.InteropServices.UnmanagedType.Interface, 
                            SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_EMPTY)]
                        IStream pstm, 
                        [System.Runtime.InteropServices.InAttribute()]
                        _ULARGE_INTEGER cb, 
                        out _ULARGE_INTEGER pcbRead, 
                        out _ULARGE_INTEGER pcbWritten);
        
        /// <summary>
        /// grfCommitFlags takes the COM STGC values, and 0 is the default behaviour.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Commit(
                        [System.Runtime.InteropServices.InAttribute()]
                        uint grfCommitFlags);
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Revert();
        
        /// <summary>
        /// dwLockType is one of the COM lock kinds (1 write, 2 exclusive, 4 only once).
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void LockRegion(
                        [System.Runtime.InteropServices.InAttribute()]
                        _ULARGE_INTEGER libOffset, 
                        [System.Runtime.InteropServices.InAttribute()]
                        _ULARGE_INTEGER cb, 
                        [System.Runtime.InteropServices.InAttribute()]
                        uint dwLockType);
        
        /// <summary>
        /// Must get the same offset, length and lock type as the matching LockRegion call.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void UnlockRegion(
                        [System.Runtime.InteropServices.InAttribute()]
                        _ULARGE_INTEGER libOffset, 
                        [System.Runtime.InteropServices.InAttribute()]
                        _ULARGE_INTEGER cb, 
                        [System.Runtime.InteropServices.InAttribute()]
                        uint dwLockType);
        
        /// <summary>
        /// grfStatFlag controls whether the name in pstatstg is filled in, and 1 skips the name.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Stat(out tagSTATSTG pstatstg, 
                        [System.Runtime.InteropServices.InAttribute()]
                        uint grfStatFlag);
        
        /// <summary>
        /// Returns a second stream over the same bytes that starts at the same seek pointer but
        /// then moves independently.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Clone(
                        [System.Runtime.InteropServices.MarshalAs(
                            System.Runtime.InteropServices.UnmanagedType.Interface, 
                            SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_EMPTY)]
                        out IStream ppstm);
    }
}
