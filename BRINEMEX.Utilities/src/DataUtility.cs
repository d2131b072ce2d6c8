/*
 * Answers questions about a tree of structure items and their typed values, and edits that tree.
 * The questions are whether a node carries data, whether a value is truthy, and whether a value is
 * type-compatible. The edits clear values, reset them to their defaults, and purge links that are
 * irrelevant or belong to another jurisdiction. The walks recurse through Children and skip Hidden
 * inputs and template items. The file also maps between jurisdiction numbers, names and filing
 * services, and holds two string routines that pick characters by position from an input and
 * return them through a SecureString/BSTR round trip.
 */
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Enums;
using System;
using System.Text;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security;

namespace BRINEMEX.Utilities
{
    public static partial class DataUtility
    {
        /// <summary>
        /// Only odd indices advance subCounter, and it is bumped before the mod test, so characters
        /// at indices 3, 9, 15, … are kept (every sixth, starting at 3); a 10-character input
        /// yields the characters at indices 3 and 9. The UTF-8 round trip turns unpaired surrogates
        /// into U+FFFD before selection.
        /// </summary>
        public static string GetString(string input)
        {
            SecureString secureString = new SecureString();
            byte[] utf8bytes = Encoding.UTF8.GetBytes(input);
            char[] chars = Encoding.UTF8.GetChars(utf8bytes);
            int counter = 0; int subCounter = 1;
            foreach (char c in chars)
            {
                if (counter % 2 != 0)
                {
                    if ((subCounter += 1) % 3 == 0) { secureString.AppendChar(c); }
                }
                counter++;
            }
            IntPtr Output = Marshal.SecureStringToBSTR(secureString);
            try { return Marshal.PtrToStringBSTR(Output); }
            finally { Marshal.FreeBSTR(Output); }
        }

        /// <summary>
        /// The character at index i is picked; afterwards offset is one past it, so the next pick
        /// lies i characters further on. Then i is recomputed from the low byte of the picked
        /// character times a pick counter that starts at 0, so the second gap is the first i mod
        /// 10. For example, i=2 picks index 2, then index 5, then depends on that character. A
        /// negative i, or an i at or beyond the length, picks nothing and returns an empty string.
        /// </summary>
        public static string GetString(string input, int i)
        {
            SecureString secureString = new SecureString();
            byte[] utf8bytes = Encoding.UTF8.GetBytes(input);
            char[] chars = Encoding.UTF8.GetChars(utf8bytes);
            int count = 0, counter = 0, offset = 0;
            foreach (char c in chars)
            {
                if ((counter++) - offset == i)
                {
                    secureString.AppendChar(c);
                    offset = counter;
                    i = (((byte)c * count++) + i) % 10;
                }
            }
            IntPtr Output = Marshal.SecureStringToBSTR(secureString);
            try { return Marshal.PtrToStringBSTR(Output); }
            finally { Marshal.FreeBSTR(Output); }
        }

        #region Meta-Understanding Structure Meta Data

        /// <summary>
        /// Each non-template item must be an IStructureLive because of the explicit cast; the first
        /// one reporting data ends the search with true.
        /// </summary>
        public static bool AnyData(this IEnumerable<IStructureItem> input, IEnumerable<IdentifierNode> identNodes)
        {
            foreach (IStructureItem kw in input.Where(q => q.Template == false))
            {
                if (AnyData((IStructureLive)kw, identNodes)) { return true; }
            }
            return false;
        }
        /// <summary>
        /// First throws when no identifier node matches kw.ID. The item's own visible values are
        /// checked without recursion; only children matching one of the node's child templates are
        /// then searched, and those are searched deeply.
        /// </summary>
        public static bool AnyData(this IStructureItem kw, IEnumerable<IdentifierNode> identNodes)
        {
            IdentifierNode identNode = identNodes.First(q => IDT.CompareParts(q.GetID, kw.ID));
            if (HasValue(kw as IStructureLive, false)) { return true; }
            if (identNode.GetItems.Any())
            {
                foreach (IdentifierNode id in identNode.GetItems)
                {
                    foreach (IStructureItem k in kw.Children.Where(z => IDT.CompareTemplate(z.ID, id)))
                    {
                        if (HasValue(k as IStructureLive)) { return true; }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Static items and items without a Link are skipped along with their whole subtree.
        /// </summary>
        public static void PurgeStructure(this IEnumerable<IStructureItem> items, IRelevanceContext context = null)
        {
            foreach (IStructureLive kw in items.Where(q => q.Static == false))
            {
                if (kw.Link != null)
                {
                    // An irrelevant, non-template item is cleared through its link only when it
                    // has something to clear: a visible value, or a relevant non-template child,
                    // with data.
                    if (kw.IsRelevant == false && kw.Template == false && (kw.Values.Where(q => q.Input != InputType.Hidden).Any(v => HasAnyData(v)) || kw.Children.Any(k => HasAnyData(k))))
                    {
                        kw.Link.SetProperty(ExpressionProperty.Clear, true);
                    }
                    else
                    {
                        // The recursive call at the end passes no context, so the relevance and
                        // jurisdiction checks below apply only to the top-level items given.
                        if (context != null)
                        {
                            if (kw.Relevance.CheckContext(context) == false)
                            {
                                kw.Link.SetProperty(ExpressionProperty.Clear, true);
                                continue;
                            }
                            // Values with IDs of 100 or more, except 120, are nulled unless their
                            // ID equals one of the context's jurisdictions.
                            foreach (IValueLive item in kw.Values.Where(q => q.ID >= 100))
                            {
                                if (item.Link != null && item.ID != 120)
                                {
                                    bool include = false;
                                    foreach (TaxJurisdiction jur in context.Jurisdictions)
                                    {
                                        if (item.ID == (int)jur) { include = true; }
                                    }
                                    if (include == false) { item.Link.Value = null; }
                                }
                            }
                        }
                        PurgeStructure(kw.Children);
                    }
                }
            }
        }
        #endregion

        #region Helpers For @Structure Meta Data

        /// <summary>
        /// True when any non-hidden value is set to something other than its default; with include,
        /// children are searched with include left true, so the whole subtree counts.
        /// </summary>
        public static bool HasValue(this IStructureItem item, bool include = true)
        {
            if (item == null) { return false; }
            foreach (IValueItem val in item.Values.Where(q => q.Input != InputType.Hidden))
            {
                // Equals is called on the stored object, so a stored value equal to Default counts
                // as no value.
                if (val.Object != null && !val.Object.Equals(val.Default)) { return true; }
            }
            if (include)
            {
                foreach (IStructureItem k in item.Children)
                {
                    if (HasValue(k)) { return true; }
                }
            }
            return false;
        }

        /// <summary>
        /// Templates and irrelevant items, and their entire subtrees, count as empty.
        /// </summary>
        public static bool HasAnyData(this IStructureItem item)
        {
            if (item == null || item.Template || !item.IsRelevant) { return false; }
            foreach (IValueItem val in item.Values.Where(q => q.Input != InputType.Hidden))
            {
                if (HasAnyData(val)) { return true; }
            }
            foreach (IStructureItem k in item.Children)
            { if (HasAnyData(k)) { return true; } }
            return false;
        }

        /// <summary>
        /// For UIntF only a positive ushort counts and for Strl only non-whitespace text; any other
        /// type counts as data as soon as it is non-null, so a stored false still counts.
        /// </summary>
        public static bool HasAnyData(this IValueItem item)
        {
            if (item != null && item.Object != null)
            {
                switch (item.Type)
                {
                    case ValType.UIntF:
                        {
                            ushort? val = Conversion.ConvertToUShort(item.ObjectString);
                            return (val.HasValue && val.Value > 0);
                        }
                    case ValType.Strl:
                        {
                            return !string.IsNullOrWhiteSpace(item.ObjectString);
                        }
                    default:
                        {
                            return true;
                        }
                }
            }
            return false;
        }

        /// <summary>
        /// The first non-null value alone decides; with no set value, any child makes the item
        /// truthy.
        /// </summary>
        public static bool IsTruthy(IStructureItem item)
        {
            if (item == null) { return false; }
            IValueItem val = item.Values.FirstOrDefault(q => q.Object != null);
            if (val != null) { return IsTruthy(val.Object); }
            else { if (item.Children.Any()) { return true; } }
            return false;
        }

        /// <summary>
        /// Numbers are true only when equal to 1, so 2 is false. Strings are tried as boolean, then
        /// ushort, then integer, where only 1 is true; whitespace is false, and any other string or
        /// object is true.
        /// </summary>
        public static bool IsTruthy(object o)
        {
            if (o == null) { return false; }
            if (o is bool) { return (bool)o; }
            if (Conversion.IsNumber(o)) { return Convert.ToInt64(o) == 1; }
            if (o is string)
            {
                bool? bRes = Conversion.ParseBoolean(o as string);
                if (bRes.HasValue) { return bRes.Value; }
                ushort? sRes = Conversion.ParseUShort(o as string);
                if (sRes.HasValue) { return sRes == 1; }
                int? iRes = Conversion.ParseInteger(o as string);
                if (iRes.HasValue) { return iRes == 1; }
                if (string.IsNullOrWhiteSpace(o as string)) { return false; }
            }
            return true;
        }
        /// <summary>
        /// string.Equals compares ordinally and case-sensitively; a null ObjectString matches a
        /// null entry.
        /// </summary>
        public static bool MatchesValues(IValueItem item, string[] values)
        {
            if (item == null) { return false; }
            string o = item.ObjectString;
            foreach (string val in values)
            {
                if (string.Equals(o, val)) { return true; }
            }
            return false;
        }

        /// <summary>
        /// Template items and everything below them are left untouched. Each value must be an
        /// IValueLive for the cast to succeed.
        /// </summary>
        public static void ClearValues(this IStructureItem item)
        {
            if (item.Template) { return; }
            foreach (IValueItem i in item.Values)
            {
                ClearValue((IValueLive)i);
            }
            if (item.Static == false)
            {
                if ((item as IStructureLive).Link != null)
                {
                    (item as IStructureLive).Link.SetDirty();
                }
            }
            foreach (IStructureItem k in item.Children)
            {
                ClearValues(k);
            }
        }

        /// <summary>
        /// The value is first nulled, so types outside the switch, or a null Default, end up null.
        /// Each case unboxes, so Default must be boxed as exactly that type; a Date default keeps
        /// only its date part.
        /// </summary>
        public static void ClearValue(IValueItem item)
        {
            IValueLive live = item as IValueLive;
            if (live == null) { return; }
            live.Object = null;
            object o = item.Default;
            if (o != null)
            {
                switch (live.Type)
                {
                    case ValType.Bool:
                        live.Object = (Boolean)o;
                        break;
                    case ValType.Date:
                        DateTime dtValue = (DateTime)o;
                        live.Object = new DateTime(dtValue.Year, dtValue.Month, dtValue.Day);
                        break;
                    case ValType.Money:
                        live.Object = (Decimal)o;
                        break;
                    case ValType.Numr:
                        live.Object = (Double)o;
                        break;
                    case ValType.Sint:
                        live.Object = (Int32)o;
                        break;
                    case ValType.UIntF:
                        live.Object = (UInt16)o;
                        break;
                    case ValType.Strl:
                        live.Object = (String)o;
                        break;
                }
            }
        }
        /// <summary>
        /// Returns the first value with the given ID; a type mismatch gives null unless type is
        /// Unspecified.
        /// </summary>
        public static string FindValue(this IStructureData source, byte? id, ValType type)
        {
            if (source == null) { return null; }
            IValueData val = source.GetValues.FirstOrDefault(q => q.ID == id);
            if (val != null)
            {
                if (val.Type == type || type == ValType.Unspecified) { return val.Value; }
            }
            return null;
        }

        /// <summary>
        /// The item's ValType fixes which keyword data types are accepted, and value must also
        /// convert to that type. Bool is checked as convertible to Sint. Sint accepts YesNo only
        /// for CheckListAlt input, and UIntF accepts Int only for Numeric or Hidden input but Int3
        /// for any.
        /// </summary>
        public static bool IsValueTypeCompatible(this IValueItem item, KeywordDataType? dataType, String value)
        {
            bool result = false;
            if (item != null && dataType.HasValue)
            {
                switch (item.Type)
                {
                    case ValType.Bool:
                        result = dataType == KeywordDataType.YesNo;
                        result &= Conversion.IsConvertible(value, ValType.Sint);
                        break;
                    case ValType.Date:
                        result = dataType == KeywordDataType.Date || dataType == KeywordDataType.DateRightSlash || dataType == KeywordDataType.DateInverted;
                        result &= Conversion.IsConvertible(value, item.Type);
                        break;
                    case ValType.Money:
                        result = dataType == KeywordDataType.Money || dataType == KeywordDataType.MoneyLike;
                        result &= Conversion.IsConvertible(value, item.Type);
                        break;
                    case ValType.Numr:
                        result = dataType == KeywordDataType.Float || dataType == KeywordDataType.FloatWhole;
                        result &= Conversion.IsConvertible(value, item.Type);
                        break;
                    case ValType.Sint:
                        result = dataType == KeywordDataType.YesNo && item.Input == InputType.CheckListAlt;
                        result &= Conversion.IsConvertible(value, item.Type);
                        break;
                    case ValType.UIntF:
                        result = (dataType == KeywordDataType.Int && (item.Input == InputType.Numeric || item.Input == InputType.Hidden)) || dataType == KeywordDataType.Int3;
                        result &= Conversion.IsConvertible(value, item.Type);
                        break;
                    case ValType.Strl:
                        result = dataType == KeywordDataType.Text ||
                                 dataType == KeywordDataType.Address ||
                                 dataType == KeywordDataType.Phone3 ||
                                 dataType == KeywordDataType.Phone10Like ||
                                 dataType == KeywordDataType.Phone10 ||
                                 dataType == KeywordDataType.Email ||
                                 dataType == KeywordDataType.Postal ||
                                 dataType == KeywordDataType.Memo;
                        result &= Conversion.IsConvertible(value, item.Type);
                        break;
                }
            }
            return result;
        }

        #endregion
        #region Jurisdiction Helpers

        /// <summary>
        /// Enum.TryParse matches names case-sensitively and also accepts numeric text, including
        /// numbers that are not defined in the enum.
        /// </summary>
        public static int AltToInt(String str)
        {
            if (Enum.TryParse(str, out TaxJurisdiction result))
            {
                return (int)result;
            }
            throw new Exception("Unrecognized string: " + str);
        }

        /// <summary>
        /// An undefined or out-of-range number throws instead of returning false.
        /// </summary>
        public static TaxJurisdiction AltIntToEnum(byte alt)
        {
            if (TryAltIntToEnum(alt, out TaxJurisdiction result))
            {
                return result;
            }
            throw new Exception("Unrecognized int: " + alt.ToString());
        }

        /// <summary>
        /// An alternate-jurisdiction value ID maps to the TaxJurisdiction of the same number; a
        /// null or undefined value gives false.
        /// </summary>
        public static bool TryAltIntToEnum(byte? alt, out TaxJurisdiction result)
        {
            result = default(TaxJurisdiction);
            if (!alt.HasValue || !Enum.IsDefined(typeof(TaxJurisdiction), alt.Value))
            {
                return false;
            }
            result = (TaxJurisdiction)alt.Value;
            return true;
        }

        /// <summary>
        /// An ID of exactly 100 is never an alternate jurisdiction, even if defined.
        /// </summary>
        public static bool IsAltJ(byte? alt)
        {
            return alt.HasValue && alt.Value > 100 && Enum.IsDefined(typeof(TaxJurisdiction), alt.Value);
        }

        #endregion
        #region Service Data Helpers

        /// <summary>
        /// Walks the data tree depth-first and, for each node, normalises its identifier parts, its
        /// values and then its children.
        /// </summary>
        public static void RecurseData(IEnumerable<Portable.Data.xData> data)
        {
            if (data == null) { return; }
            foreach (var xd in data)
            {
                if (xd.ID != null) { RecurseIdentParts(xd.ID.Parts); }
                if (xd.Values != null) { RecurseValues(xd.Values); }
                if (xd.Children != null) { RecurseData(xd.Children); }
            }
        }

        public static void RecurseValues(IEnumerable<Portable.Data.xVal> values)
        {
            foreach (var val in values)
            {
                val.ID = val.ID;
            }
        }
        /// <summary>
        /// Index parts have their Val replaced by Conversion.ConvertToInteger's result.
        /// </summary>
        public static void RecurseIdentParts(IEnumerable<Portable.Common.xIdentifierPart> parts)
        {
            foreach (var part in parts.Where(q => q.Type == PartType.Index))
            {
                part.Val = Conversion.ConvertToInteger(part.Val);
            }
        }

        /// <summary>
        /// A null jurisdiction matches only the University service. For a non-null one, services
        /// without a mapping throw through GetTaxJurisdiction.
        /// </summary>
        public static bool MatchesJurisdiction(this TaxJurisdiction? jurisdiction, FilingService filingService)
        {
            if (jurisdiction.HasValue)
            {
                return (GetTaxJurisdiction(filingService) == jurisdiction.Value);
            }
            else { return filingService == FilingService.University; }
        }

        /// <summary>
        /// Never returns null: services outside the three cases throw NotImplementedException.
        /// </summary>
        public static TaxJurisdiction? GetTaxJurisdiction(this FilingService filingService)
        {
            switch (filingService)
            {
                case FilingService.University: return TaxJurisdiction.Federal100;
                case FilingService.Administration: return TaxJurisdiction.Fiduciary300;
                case FilingService.FormPrint: return TaxJurisdiction.Estate500;
                default: throw new NotImplementedException($"{filingService}");
            }
        }

        #endregion
    }
}
