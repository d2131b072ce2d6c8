using System.Collections.Generic;
using System.Linq;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Portable.Data;
using BRINEMEX.Keywords.Binary;

namespace BRINEMEXWrapperLibrary.Extensions
{
    /// <summary>
    /// Keyword access and record building for a single xData element and its values.
    /// </summary>
    public static class xDataExtensions
    {
        public static string GetKeywordData(this xData source, 
            byte valID = (byte)ValType.Val1)
        {
            string result = null;
            if (source != null)
            {
                // This takes the first value with the requested value ID. If none matches, the
                // null-tolerant xVal extension gives null.
                var value = System.Linq.Enumerable.FirstOrDefault(source.Values,
                    x => x.ID == valID);

                result = value.GetKeywordData();
            }
            return result;
        }

        public static int? GetKeywordDataAsInteger(this xData source,
            byte valID = (byte)ValType.Val1)
        {
            int? result = null;
            if( source != null)
            {
                var value = System.Linq.Enumerable.FirstOrDefault(source.Values,
                    x => x.ID == valID);

                result = value.GetKeywordDataAsInteger();
            }
            return result;
        }

        public static int GetKeywordID(this xData source)
        {
            // This is the integer K part of the ID, or 0 when the source or the part is missing,
            // so 0 cannot be told apart from an absent keyword.
            return source?.ID.GetK() ?? default(int);
        }

        /// <summary>
        /// Enumerate the values for an xData element that have
        /// actual data in them.
        /// </summary>
        /// <param name="source">Source.</param>
        /// <returns>IEnumerable.</returns>
        public static IEnumerable<xVal> GetValuesWithData(this xData source)
        {
            // Removed elements yield nothing. Null values are always skipped.
            if(source != null && !source.IsRemoved)
            {
                foreach (var val in source.Values)
                {
                    if(val.Value != null)
                    {
                        // A Group value that is empty or only whitespace counts as having no data.
                        // Other types count even when empty.
                        if(val.Type != ValType.Group || !string.IsNullOrWhiteSpace(val.Value))
                        {
                            yield return val;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Determines if the element, and its children, has any real data in it
        /// that we need to process. This allows us to ignore elements that have
        /// values but are void of information.
        /// </summary>
        /// <param name="source">Source.</param>
        /// <returns>true if the element has data; otherwise false</returns>
        public static bool HasAnyData(this xData source)
        {
            if(source != null && !source.IsRemoved)
            {
                if(source.GetValuesWithData().Any())
                {
                    // If we have any values with data, this group is good to go
                    // without checking the children. If we don't have any values,
                    // we need to check that we have children (which we may not)
                    return true;
                }
                // The search is recursive over children and stops at the first child that holds
                // data.
                foreach(var child in source.Children)
                {
                    if(child.HasAnyData())
                    {
                        return true;
                    }
                }

            }
            return false;
        }

        /// <summary>
        /// Removed or null elements give an empty array. Elements whose ID has a G part are built
        /// as group records, and the rest as keyword records.
        /// </summary>
        public static IBinaryRecord[] GetKeywordRecords(this xData source, ITaxContext taxContext)
        {
            var results = new List<IBinaryRecord>();
            if (source != null && !source.IsRemoved)
            {
                var builder = new BinaryRecordFactory(taxContext);
                if (IDT.HasPart(source.ID, PartKey.G) == true)
                {
                    results.AddRange(builder.BuildGroupRecords(source));
                }
                else
                {
                    results.AddRange(builder.BuildKeywordRecords(source));
                }
            }
            return results.ToArray();
        }
    }
}
