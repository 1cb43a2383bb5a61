using System;
using System.Runtime.InteropServices;
using Microsoft.DebugAPI;
using Xunit;

namespace Tests
{
	public class DebugApiTests
	{
		[Fact]
		public void StructuresMarshalAsTheirCommentsSay()
		{
			// These assert there is no padding: _COR_IL_MAP is three 4-byte fields, and _FILETIME
			// puts its low half first with the high half at 4.
			Assert.Equal(12, Marshal.SizeOf(typeof(_COR_IL_MAP)));
			Assert.Equal(0, (int)Marshal.OffsetOf(typeof(_COR_IL_MAP), "oldOffset"));
			Assert.Equal(4, (int)Marshal.OffsetOf(typeof(_COR_IL_MAP), "newOffset"));
			Assert.Equal(8, (int)Marshal.OffsetOf(typeof(_COR_IL_MAP), "fAccurate"));
			Assert.Equal(8, Marshal.SizeOf(typeof(_LARGE_INTEGER)));
			Assert.Equal(8, Marshal.SizeOf(typeof(_ULARGE_INTEGER)));
			Assert.Equal(8, Marshal.SizeOf(typeof(_FILETIME)));
			Assert.Equal(4, (int)Marshal.OffsetOf(typeof(_FILETIME), "dwHighDateTime"));
		}
	}
}
