/*
 * Sequential structs packed to 2-byte alignment: an alias entry, plus two manual index entries
 * that hold a file offset and counts.
 */
using System.Runtime.InteropServices;

namespace BRINEMEX.Keywords.KLinq.Internals
{
#pragma warning disable 0649
	#region KeySearchMethods.h
	[StructLayout(LayoutKind.Sequential, Pack = 2)]
	public struct Alias
	{
		/// <summary>
		/// ByValTStr marshals this as an inline 19-character buffer that includes a terminator, so
		/// at most 18 characters survive.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 19)]
		public string AliasName;
		public short KwIs;
		public short EnumItem;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 2)]
	public struct EnumItemManualIdx_raw
	{
		public int FileOffset;
		public ushort TextLength;
		public ushort Item;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 2)]
	public struct EnumSetManualIdx_raw
	{
		public int FileOffset;
		public ushort nItems;
	}
	#endregion
#pragma warning restore 0649
}
