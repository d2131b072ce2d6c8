/*
 * Builds a sub-group item by pulling records from an IBinaryRecordReader and reading each usable
 * keyword record into an item. Reading stops at the sub-group sentinel, at any other header or
 * sentinel, or at an unusable ID, and the stopping record stays as the reader's Current.
 */
using System;
using System.Diagnostics;
using BRINEMEX.Infrastructure.Keywords;

namespace BRINEMEX.Keywords.Binary
{
	[DebuggerDisplay("{_DebuggerDisplay,nq}")]
	internal class BinarySubGroupData : BinaryGroupData, ISubGroupData
	{
		internal BinarySubGroupData(IBinaryRecordReader reader)
			: base(reader)
		{
		}

		internal static ITaxDataItem Read(IBinaryRecordReader reader)
		{
			return new BinarySubGroupData(reader).Read();
		}

		public override ITaxDataItem Read()
		{
			if (Reader != null)
			{
				while (Reader.MoveToNextRecord())
				{
					switch (Reader.Current.ID)
					{
						// These IDs leave the switch and reach the error trace below, so a group
						// boundary inside an open sub-group ends it.
						case ReservedKeywordID.SUB_GROUP_HEADER:
						case ReservedKeywordID.GROUP_HEADER:
						case ReservedKeywordID.GROUP_SENTINEL:
							break;
						case ReservedKeywordID.SUB_GROUP_SENTINEL:
							return this;
						default:
							if (!BinaryKeywordData.IsValidKeywordID(Reader.Current.ID) || BinaryAltJData.IsAltJ(Reader.Current.ID))
							{
								_TraceError(String.Format("Unexpected record '{0}' in unclosed S{1}", Reader.Current, GroupID));
								return this;
							}
							AddItem(BinaryKeywordData.Read(Reader));
							continue;
					}
					_TraceError(String.Format("Unexpected record '{0}' in unclosed S{1}", Reader.Current, GroupID));
					return this;
				}
			}
			return this;
		}

		/// <summary>
		/// Without the TRACE symbol, calls to this method are removed along with their
		/// String.Format arguments.
		/// </summary>
		[Conditional("TRACE")]
		static void _TraceError(string message)
		{
			var trace = new TraceSource("BRINEMEX.IO");
			trace.TraceEvent(TraceEventType.Error, System.Threading.Thread.CurrentThread.ManagedThreadId, message);
		}

		public IKeywordData BranchKeyword { get; internal set; }
	}
}
