/*
 * Supplies keyword records through the IBinaryRecordReader cursor from three sources: a
 * BinaryReader over binary data, a chain of readers, and an in-memory array. Peek shows the next
 * record, and MoveToNextRecord makes it Current, returning false once none remain. While parsing,
 * the stream reader splits text as the dictionary's keyword definition directs, strips a trailing
 * note mark, formats values, and puts group IDs in place of the text of two fixed record IDs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Keywords;

namespace BRINEMEX.Keywords.Binary
{
	internal class CFRecordReader : IBinaryRecordReader, IDisposable
	{
		protected const String CFMark = "^";
		protected readonly ITaxDataFieldFormatter _Formatter = new BinaryFieldFormatter();
		private IBinaryRecord _Current = null;
		private IBinaryRecord _Peeked = null;
		private Boolean _SignatureSkipped = false;
		/// <summary>
		/// Holds the last sub-group branch keyword seen; any record with text whose ID the
		/// dictionary knows sets or clears it, and a 0x2704 record with text uses it and then
		/// clears it.
		/// </summary>
		private IKeywordDefinition _PreviousSubGroupBranch = null;

		internal CFRecordReader(IKeywordDictionary dictionary, BinaryReader reader)
		{
			if (dictionary == null || reader == null)
			{
				throw new ArgumentNullException();
			}
			KeywordDictionary = dictionary;
			Reader = reader;
		}

		protected BinaryReader Reader { get; private set; }
		public IBinaryRecord Current
		{
			get { return _Current; }
		}
		public Boolean MoveToNextRecord()
		{
			_Current = Peek();
			_Peeked = null;
			return _Current != null;
		}
		public IBinaryRecord Peek()
		{
			// The signature is skipped once, before the first record is read.
			if (!_SignatureSkipped && SignatureLength > 0)
			{
				_SignatureSkipped = true;
				Reader.ReadBytes(SignatureLength);
			}
			// Each record is an Int16 ID followed by text that ends at a zero byte. The zero is
			// consumed so the next ID is read from the right place, and the loop runs at most once
			// per call because it sets _Peeked.
			while (_Peeked == null && Reader != null && Reader.PeekChar() != BinaryHelper.EOF)
			{
				Int16 id = Reader.ReadInt16();
				StringBuilder sb = new StringBuilder();
				while (Reader.PeekChar() > 0)
				{
					sb.Append(Reader.ReadChar());
				}
				if (Reader.PeekChar() == 0) { Reader.ReadByte(); }
				String field = null;
				String field2 = null;
				String otherText = null;
				String note = null;
				// A record with no text keeps all four strings null and skips every rewrite, so it
				// leaves _PreviousSubGroupBranch unchanged.
				if (sb.Length > 0)
				{
					field = sb.ToString();
					// The text becomes the GroupID of the remembered branch keyword's sub-group
					// when there is one; otherwise it stays.
					if (id == 0x2704)
					{
						if (_PreviousSubGroupBranch != null && _PreviousSubGroupBranch.SubGroup != null)
						{ field = _PreviousSubGroupBranch.SubGroup.GroupID.ToString(); }
						_PreviousSubGroupBranch = null;
					}
					else if (id == 0x270E)
					{
						Int32 keywordID;
						// Here the text is a keyword ID and becomes that keyword's group ID; it is
						// left as it is if it does not parse or the keyword has no group.
						if (Int32.TryParse(field, out keywordID))
						{
							IKeywordDefinition groupKeyword = KeywordDictionary.GetKeyword(keywordID);
							if (groupKeyword != null && groupKeyword.Group != null)
							{
								field = groupKeyword.Group.GroupID.ToString();
							}
						}
					}
					else
					{
						IKeywordDefinition keyword = KeywordDictionary.GetKeyword(id);
						if (keyword != null)
						{
							// With a second field type, the text is divided at a space into field
							// and field2, and then field2 is divided at SEP_OTHER when other text
							// is defined; with other text only, field itself is divided.
							if (keyword.TypeField2.HasValue)
							{
								field = BinaryHelper.DivideString(' ', field, out field2);
								if (keyword.OtherTextEnum.HasValue) { field2 = BinaryHelper.DivideString(BinaryHelper.SEP_OTHER, field2, out otherText); }
							}
							else if (keyword.OtherTextEnum.HasValue) { field = BinaryHelper.DivideString(BinaryHelper.SEP_OTHER, field, out otherText); }
							if (keyword.IsSubGroupBranch) { _PreviousSubGroupBranch = keyword; }
							else { _PreviousSubGroupBranch = null; }
						}
						else if (id == 9990)
						{
							field = BinaryHelper.DivideString(' ', field, out field2);
							field2 = BinaryHelper.DivideString(BinaryHelper.SEP_OTHER, field2, out otherText);
						}

						// Field is checked first, and field2 only if field had no mark, so at most
						// one mark moves to note.
						UpdateNote(ref field, ref note);
						UpdateNote(ref field2, ref note);

						if (keyword != null)
						{
							field = _Formatter.Format(field, keyword.TypeField1);
							if (keyword.TypeField2.HasValue)
							{
								field2 = _Formatter.Format(field2, keyword.TypeField2.Value);
							}
						}
					}
				}
				_Peeked = new BinaryRecord(id, field, field2, otherText, note);
			}
			return _Peeked;
		}
		public IKeywordDictionary KeywordDictionary { get; private set; }

		/// <summary>
		/// This only drops the reference, so that Peek's loop stops; the BinaryReader itself is not
		/// disposed here.
		/// </summary>
		public void Dispose()
		{
			Reader = null;
		}

		/// <summary>
		/// Example: field "12.5^" becomes "12.5" with note "^"; after note is set, later calls
		/// leave their field's mark in place.
		/// </summary>
		private static void UpdateNote(ref String field, ref String note)
		{
			if (note == null && field != null && field.EndsWith(CFMark))
			{
				note = CFMark;
				field = field.Remove(field.Length - 1);
			}
		}

		/// <summary>
		/// 20 bytes in CD_Multiple mode, otherwise 0.
		/// </summary>
		protected Int32 SignatureLength
		{
			get
			{
				return KeywordDictionary?.TaxMode == TaxTypeEnum.CD_Multiple ? 20 : 0;
			}
		}

		protected String _DebuggerDisplay => $"{Current}";
	}

	/// <summary>
	/// Presents its readers as one sequence, in order. Current, Peek and KeywordDictionary come
	/// from the reader at _CurrentReader and are null once the index passes the last reader.
	/// </summary>
	public class CompositeBinaryRecordReader : IBinaryRecordReader
	{
		protected int _CurrentReader;

		public CompositeBinaryRecordReader() : this(null)
		{

		}

		public CompositeBinaryRecordReader(params IBinaryRecordReader[] readers)
		{
			Readers = readers ?? new IBinaryRecordReader[0];
			_CurrentReader = 0;
		}

		public IBinaryRecord Current => CurrentReader?.Current;

		public IKeywordDictionary KeywordDictionary => CurrentReader?.KeywordDictionary;

		public bool MoveToNextRecord()
		{
			// When a reader runs out, the index moves on, and a next reader that already has a
			// Current is used as it stands. Past the last reader, ElementAtOrDefault yields null
			// and the loop returns false.
			while (CurrentReader != null)
			{
				if (CurrentReader.MoveToNextRecord())
				{
					return true;
				}
				_CurrentReader++;
				if (CurrentReader?.Current != null)
				{
					return true;
				}
			}
			return false;
		}

		public IBinaryRecord Peek()
		{
			return CurrentReader?.Peek();
		}

		public IBinaryRecordReader CurrentReader => Readers.ElementAtOrDefault(_CurrentReader);

		protected IBinaryRecordReader[] Readers { get; }
	}

	public class MemoryBinaryRecordReader : IBinaryRecordReader
	{
		private readonly IBinaryRecord[] _Records;
		private int _Current = -1;

		private MemoryBinaryRecordReader()
		{

		}

		public MemoryBinaryRecordReader(IKeywordDictionary keywordDictionary, IEnumerable<IBinaryRecord> records)
			: this(keywordDictionary, records == null ? null : records.ToArray())
		{

		}

		/// <summary>
		/// A null array gives an empty reader; ToArray copies the input, so later changes to the
		/// caller's array do not reach this reader.
		/// </summary>
		public MemoryBinaryRecordReader(IKeywordDictionary keywordDictionary, params IBinaryRecord[] records)
		{
			_Records = records == null
			? null
			: records.ToArray();
			if (_Records == null)
			{
				_Records = new IBinaryRecord[0];
			}
			KeywordDictionary = keywordDictionary;
		}

		public static MemoryBinaryRecordReader Create(IKeywordDictionary keywordDictionary, IEnumerable<IBinaryRecord> records)
		{
			return new MemoryBinaryRecordReader(keywordDictionary, records);
		}

		public IBinaryRecord Current
		{
			get
			{
				if (_Current >= 0 && _Current < _Records.Length)
				{
					return _Records[_Current];
				}
				return null;
			}
		}

		/// <summary>
		/// The index stops at Length, so calls after the end keep returning false; with two
		/// records, successive calls give true, true, false, false.
		/// </summary>
		public Boolean MoveToNextRecord()
		{
			if (_Current < _Records.Length)
			{
				return (++_Current) < _Records.Length;
			}
			return false;
		}

		public IBinaryRecord Peek()
		{
			var next = _Current + 1;
			if (next >= 0 && next < _Records.Length)
			{
				return _Records[next];
			}
			return null;
		}

		public IKeywordDictionary KeywordDictionary { get; private set; }
	}
}
