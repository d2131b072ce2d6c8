/*
 * Structs for fixed binary records: dictionary entries, index and manual entries, sub-group domain
 * items, enumeration items and sets, and value limits. Most use Pack = 2, so fields sit on 2-byte
 * boundaries.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace BRINEMEX.Keywords.KLinq.Internals
{
#pragma warning disable 0649
	#region KeywordTableStructures.h
	/// <summary>
	/// Without StructLayout, this struct takes the C# default sequential layout; its fields already
	/// fall on natural boundaries, giving 18 bytes.
	/// </summary>
	internal struct KWDICT_raw
	{
		public Int16 data_id;
		public UInt16 nCompulsorynSparegroup;
		public UInt16 list;
		public UInt16 GrpEnum;
		public Byte group;
		public Byte lim;
		public Byte listOLD;
		public Byte YearSwitch;
		public Byte Jur;
		public Byte pad;
		public UInt16 D1TypenFlags;
		public UInt16 D2TypenFlags;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 2)]
	public struct KeyIndex_raw
	{
		public Int32 FileOffset;
		public UInt16 Key;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 2)]
	public struct ManualIdx_raw
	{
		public Int32 FileOffset;
		public UInt16 TextLength;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 2)]
    public struct SubGroupDomainItem
    {
        public Int16 BranchKwIs;
        public Int16 SubGroupKwIs;
        public Byte SubSet;
    }

	[StructLayout(LayoutKind.Sequential, Pack = 2)]
	public struct enumItemStruct_raw
	{
		public UInt32 Handle;
		public Byte YearSwitch;
		public Byte AccelCol;
		public UInt16 TextIdx;
		public Byte StringLen;
		public Byte bFlags;
		public UInt16 Jurisdiction;
		public UInt16 SubSetMembership;
		/// <summary>
		/// The two private spare fields bring the struct to 22 bytes.
		/// </summary>
		private UInt32 spare1;
		private UInt32 spare2;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 2)]
	[DebuggerDisplay("ItemStartIdx = {ItemStartIdx}, ItemCount = {ItemCount}, MaxLen = {MaxLen}, OtherTextHandle = {OtherTextHandle}")]
	public struct enumSet_raw
	{
		public UInt16 ItemStartIdx;
		public UInt16 ItemCount;
		public UInt16 MaxLen;
		public UInt16 OtherTextHandle;
	}

	/// <summary>
	/// With Pack = 2, the two doubles and two bytes take 18 bytes instead of the 24 that default
	/// 8-byte alignment would give.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 2)]
	internal struct valulim
	{
		public double lolim;
		public double hilim;
		public Byte maxentry;
		public Byte maxchar;
	}
	#endregion
#pragma warning restore 0649
}
