using System;
using System.Runtime.InteropServices;
using Microsoft.DebugAPI;

namespace Microsoft.DebugAPI.Example {
    /// <summary>
    /// Builds the structures that a caller of the native debugging API passes in and reads back.
    /// </summary>
    class Program {
        static void Main() {
            _SECURITY_ATTRIBUTES attributes = new _SECURITY_ATTRIBUTES();
            // nLength must carry the marshalled size of the whole structure, taken from the same
            // type so the two never drift apart.
            attributes.nLength = (uint)Marshal.SizeOf(typeof(_SECURITY_ATTRIBUTES));
            attributes.bInheritHandle = 1;
            Console.WriteLine("_SECURITY_ATTRIBUTES: nLength={0} bInheritHandle={1}", attributes.nLength, attributes.bInheritHandle);

            long now = DateTime.UtcNow.ToFileTimeUtc();
            _FILETIME time = new _FILETIME();
            // The uint casts keep the low 32 bits; the shift moves the high half down.
            time.dwLowDateTime = (uint)now;
            time.dwHighDateTime = (uint)(now >> 32);
            // Widen the high half before shifting. The low half is a uint, so OR-ing it adds no
            // sign bits; high 1, low 5 gives 0x100000005.
            long joined = ((long)time.dwHighDateTime << 32) | time.dwLowDateTime;
            Console.WriteLine("_FILETIME: high={0} low={1} time={2:u}", time.dwHighDateTime, time.dwLowDateTime, DateTime.FromFileTimeUtc(joined));
        }
    }
}
