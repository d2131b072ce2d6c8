using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using BRINEMEX.Infrastructure.Keywords;
using BRINEMEX.Keywords.Binary;

namespace BRINEMEX.Keywords.TXT
{
    /// <summary>
    /// Generates text output as a depiction of a tax data structure
    /// </summary>
    public class TXTWriter : ITaxDataWriter
    {
        /// <summary>
        /// Initializes the writer for writing to the specified output
        /// </summary>
        /// <param name="writer">The target output</param>
        /// <param name="dictionary">A keyword dictionary to use (optional)</param>
        /// <param name="settings">Writer settings</param>
        public TXTWriter(TextWriter writer, IKeywordDictionary dictionary = null, TXTWriterSettings settings = null)
        {
            if (writer == null)
            {
                throw new ArgumentNullException();
            }
            // All output goes through the indenting wrapper, so nesting depth is tracked here
            // rather than by the caller.
            this.Writer = new IndentedTextWriter(writer);
            // A null settings argument falls back to the shared default instance, so Settings is
            // never null afterwards.
            this.Settings = settings ?? TXTWriterSettings.Default;
            this.KeywordDictionary = dictionary;
        }

        #region Class Methods

        /// <summary>
        /// Writes the specified tax data structure to a text writer
        /// </summary>
        /// <param name="writer">The text writer</param>
        /// <param name="data">The data to write</param>
        /// <param name="dictionary">A keyword dictionary to use (optional)</param>
        /// <param name="settings">Writer settings</param>
        public static void Write(TextWriter writer, ITaxDataItem data, IKeywordDictionary dictionary = null, TXTWriterSettings settings = null)
        {
            // A fresh writer per call, so indentation starts at zero each time.
            new TXTWriter(writer, dictionary, settings).Write(data);
        }

		/// <summary>
		/// Writes a sequence of binary records to a text writer
		/// </summary>
		public static void WriteRecords(TextWriter writer, IEnumerable<IBinaryRecord> records)
		{
			// A null writer or record sequence writes nothing instead of throwing.
			if (writer != null && records != null)
			{
				foreach (var record in records)
				{
					StringBuilder sb = new StringBuilder();
					// One record per line: ID, then each present field after a single space, e.g.
					// ID 12 with Field1 "A" gives "12 A".
					sb.Append(record.ID);
					if (record.Field1 != null) sb.Append(' ').Append(record.Field1);
					if (record.Field2 != null) sb.Append(' ').Append(record.Field2);
					// Other text uses the binary separator instead of a space, so it stays
					// distinct from the two fields.
					if (record.OtherText != null) sb.Append(BinaryHelper.SEP_OTHER).Append(record.OtherText);

					writer.WriteLine(sb.ToString());
				}
			}
		}

		#endregion

		#region Properties
		private IKeywordDictionary KeywordDictionary { get; set; }
        private IndentedTextWriter Writer { get; set; }
        private TXTWriterSettings Settings { get; set; }
        #endregion

        #region Write Logic
        /// <summary>
        /// Writes the output for a tax data item
        /// </summary>
        /// <param name="data">The tax data item</param>
        /// <returns>False to halt processing, otherwise true</returns>
        public bool Write(ITaxDataItem data)
        {
            if (data != null)
            {
                // Indentation is added only when an instance header was written, and this flag
                // makes the matching unindent conditional.
                bool instanceSeen = false;
                if (data.Instance != null)
                {
                    Writer.WriteLine(string.Concat("[", data.Instance.ToString(), "]"));
                    Writer.Indent();
                    instanceSeen = true;
                }

                foreach (var child in data.Children)
                {
                    // The dynamic cast picks the overload from the child's runtime type, so
                    // groups, keywords and enumerated values each get their own layout.
                    if (!Write((dynamic)child))
                    {
                        // Returning early skips the unindent, so a halted write leaves the indent
                        // level raised.
                        return false;
                    }
                }

                if (instanceSeen)
                {
                    Writer.Unindent();
                }
            }
            return true;
        }

        /// <summary>
        /// Writes the output for a group
        /// </summary>
        /// <param name="data">The group</param>
        /// <returns>False to halt processing, otherwise true</returns>
        private bool Write(IGroupData data)
        {
            if (data != null)
            {
                // Type and group ID are concatenated without a separator, e.g. type "G" and ID 5
                // give "G5".
                string line = string.Format("{0}{1}", data.Type, data.GroupID);
                if (data.Instance != null) line += " [" + data.Instance.ToString() + "]";
                Writer.WriteLine(line);

                foreach (var child in data.Children)
                {
                    // Indentation is applied around each child, so every child sits one level
                    // below the group line.
                    Writer.Indent();
                    if (!Write((dynamic)child))
                    {
                        return false;
                    }
                    Writer.Unindent();                   
                }
            }
            return true;
        }

        /// <summary>
        /// Writes the output for a keyword
        /// </summary>
        /// <param name="data">The keyword</param>
        /// <returns>False to halt processing, otherwise true</returns>
        private bool Write(IKeywordData data)
        {
            if (data != null)
            {
                StringBuilder line = new StringBuilder();
                // Names are looked up only when a dictionary exists and the setting asks for them.
                if (KeywordDictionary != null && Settings.ShowKeywordName)
                {
                   var keyword = KeywordDictionary.GetKeyword(data.KeywordID);
                   if (keyword != null) line.Append(keyword.Name);
                }

                // An empty line here means no name was found, so the ID form such as "K42" is used
                // instead.
                if (line.Length == 0) line.AppendFormat ("K{0}", data.KeywordID);
                // Field1 is always written, quoted, even when null, giving empty quotes.
                line.AppendFormat(" \"{0}\"", data.Field1);

                if (data.Field2 != null) line.AppendFormat(" \"{0}\"", data.Field2);
                if (data.OtherText != null) line.AppendFormat(" other: \"{0}\"", data.OtherText);
                if (data.Instance != null) line.AppendFormat(" [{0}]", data.Instance);
                Writer.WriteLine(line.ToString());

                // Only enumerated alphanumeric children are written; other child types under a
                // keyword are skipped.
                foreach (var childEnum in data.Children.OfType<IAltJData>())
                {
                    Writer.Indent();
                    if (!Write((dynamic)childEnum))
                    {
                        return false;
                    }
                    Writer.Unindent();
                }
            }
            return true;
        }

        /// <summary>
        /// Writes the output for an enumerated alphanumeric value
        /// </summary>
        /// <param name="data">The enumerated alphanumeric value</param>
        /// <returns>False to halt processing, otherwise true</returns>
        private bool Write(IAltJData data)
        {
            if (data != null)
            {
                StringBuilder line = new StringBuilder();

                // Type and enumeration ID are joined directly, followed by the quoted value.
                line.AppendFormat("{0}{1} \"{2}\"", data.Type, data.EnumID, data.Value);
                Writer.WriteLine(line.ToString());
            }
            return true;
        }

        #endregion
    }
}
