using System;
using System.Collections.Generic;
using System.Text;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using System.Linq;
using BRINEMEX.Infrastructure.Keywords;

namespace BRINEMEX.Infrastructure
{
    /// <summary> IDT = Identifier
    /// Multi-part hierarchical identifier. Each Identifier object consists of a general type and zero or more
    /// parts consisting of a key/value pair (i.e. [$ or #] Keyword*012:Group*345:Enum*678).
    /// An object can also specify the instance of a field data value: #Keyword*123:Group*234:I2.
    /// The get the identifier hierarchy data, construct an IdentPath object from a series of Identifiers 
    /// and PartKeys, along with a base type (Parent, GrandParent, Root).
    /// </summary>
    public static class IDT
    {
        /// <summary>
        /// This dictionary is shared by all callers of the static class and must be set before
        /// PrintKeyword or ParseKeyword is used.
        /// </summary>
        private static IGlobalKeywordDictionary vr;

        //Special characters
        private const char global='$';
        private const char toc = '@';
        private const char structure = '#';
        private const char partial = '!';
        private const char root = '~';
        private const char grandparent = '+';
        private const char parent = '-';
        public const char _d1 = '*';
        public const char _d2 = ':';
        public const char _d3 = ';';
        public const char _d4 = '|';

        private const string _k = "K";
        private const string _keyword = "Keyword";
        private const string _g = "G";
        private const string _group = "Group";
        private const string _e = "E";
        private const string _enum = "Enum";
        private const string _i = "I";
        private const string _instance = "Instance";
        private const string _t = "T";
        private const string _type = "Type";
        private const string _v = "V";
        private const string _value = "Value";
        private const string _f = "F";
        private const string _field = "Field";

        private const string _id = "ID";


        /// <summary>
        /// Sets the keyword dictionary for parsing keyword references.
        /// </summary>
        public static void SetKeywordDictionary(IGlobalKeywordDictionary keywords)
        {
            vr = keywords;
        }

        /// <summary>
        /// Determines if all parts of 'a' match 'b'. It does not compare part KeyTypes.
        /// </summary>
        /// <param name="a">The identifier to test against.</param>
        /// <param name="b">The comparator.</param>
        /// <returns>A bool, True if matching; Otherwise, False.</returns>
        public static bool CompareParts(this Identifier a, Identifier b)
        {
            if (a == null || b == null) return false;
            // Counts are compared first so that the one-way loop below gives an exact set match;
            // duplicate keys in b could still pass, since GetVal returns only the first match.
            if (a.GetParts.Count() != b.GetParts.Count()) return false;
            foreach (IdentifierPart part in a.GetParts)
            {
                if (!IDT.ComparePart(part, IDT.GetVal(b, part.Key))) return false;
            }
            return true;
        }

        /// <summary>
        /// Determines if all parts of 'a' match any of the identifiers in 'many'.
        /// </summary>
        /// <param name="a">The identifier.</param>
        /// <param name="many">The list of identifiers.</param>
        /// <returns>A bool, True if matches any; Otherwise, False.</returns>
        public static bool ComparePartsMany(Identifier a, IEnumerable<Identifier> many)
        {
            foreach (Identifier i in many)
            {
                if (IDT.CompareParts(a, i)) return true;
            }
            return false;
        }

        /// <summary>
        /// Determines if two Identifiers match by comparing the Instance and PartKeys of 'a' to 'b'.
        /// </summary>
        /// <param name="a">The identifier to test against.</param>
        /// <param name="b">The comparator.</param>
        /// <returns>A bool, True if matching; Otherwise, False.</returns>
        public static bool Compare(this Identifier a, Identifier b)
        {
            if (a == null || b == null) return false;
            //A partial is POLITE, it can actually be compared with BOTH identifier sets, because we don't know.
            if (a.Type == IdentifierType.Partial)
            {
                if (b.Type != IdentifierType.Partial)
                    return ComparePartial(b, a);
            }
            else if (b.Type == IdentifierType.Partial)
            {
                return ComparePartial(a, b);
            }
            // Comparison is instance-sensitive, so a template with a null instance never matches
            // an instance identifier.
            if (a.Instance != b.Instance) return false;
            if (!IDT.CompareParts(a, b))
                return false;
            return true;
        }

        
        /// <summary>
        /// Determines if all parts of 'b' match 'a', does not match instance ( as a search engine).
        /// </summary>
        /// <param name="a">The identifier.</param>
        /// <param name="b">The partial.</param>
        /// <returns>A bool, True if matching; Otherwise, false.</returns>
        public static bool CompareOnly(Identifier a, Identifier b)
        {
            if (a == null || b == null) return false;

            foreach (var p in b.GetParts)
            {
                if (!ComparePart(p, GetVal(a, p.Key))) return false;
            }
            return true;
        }

        /// <summary>
        /// Determines if all parts of any of the many match 'a', does not match instance ( as a search engine)
        /// </summary>
        /// <param name="a">The identifier.</param>
        /// <param name="many">The partial.</param>
        /// <returns>A bool, True if matching; Otherwise, false.</returns>
        public static bool CompareOnlyMany(Identifier a, IEnumerable<Identifier> many)
        {
            foreach (Identifier i in many)
            {
                if (CompareOnly(a, i)) return true;
            }
            return false;
        }


        /// <summary>
        /// Special comparison function for utilizing Partial identifer + id in a lower or same 
        /// structural hierarchy.
        /// </summary>
        /// <param name="a">Identifier to test against.</param>
        /// <param name="partial">Partial identifier.</param>
        /// <returns></returns>
        public static bool ComparePartial(Identifier a, Identifier partial)
        {
            if (a == null || partial == null) return false;
            if (a.Type == IdentifierType.Partial) return false;
            if (partial.Type != IdentifierType.Partial) return false;

            foreach (IdentifierPart part in partial.GetParts)
            {
                switch (part.Type)
                {
                    case PartType.String:
                        var sp = a.GetParts.FirstOrDefault(x => x.Key == part.Key);
                        if (sp == null || part.Val == null) return false;
                        // Partial string parts match by prefix, for example a partial value "AB"
                        // matches "ABC"; this uses culture-aware StartsWith.
                        if (!Convert.ToString(sp.Val).StartsWith(Convert.ToString(part.Val))) return false;
                        break;
                    case PartType.Integer:
                        var ap = a.GetParts.FirstOrDefault(x => x.Key == part.Key);
                        // Integer parts of a partial must be equal; Convert.ToInt32 throws if the
                        // partial value is not numeric.
                        if (ap == null || !CompareInt(ap, Convert.ToInt32(part.Val))) return false;
                        break;
                }
            }
            return true;
        }

        /// <summary>
        /// Determines if two Identifiers match by comparing the Instance and PartKeys of 'a' to any of the many.
        /// </summary>
        /// <param name="a">The main identifier.</param>
        /// <param name="many">The list of partial identifiers.</param>
        /// <returns>A bool, True if 'a' matches any; Otherwise, False.</returns>
        public static bool CompareMany(this Identifier a, IEnumerable<Identifier> many)
        {
            foreach (Identifier i in many)
            {
                if (IDT.Compare(a, i)) return true;
            }
            return false;
        }

        /// <summary>
        /// Determines if two Identifiers match and share the same template designation. You can request
        /// the template, or instance identifiers to compare against.
        /// </summary>
        /// <param name="a">The identifier where the hull of keys is being inspected.</param>
        /// <param name="b">The comparator</param>
        /// <param name="template">Flag to determine if template or instance identifiers should be compared.</param>
        /// <returns>A bool, True if the identifiers share the same template; Otherwise, False.</returns>
        public static bool CompareTemplate(this Identifier a, Identifier b, bool template = false)
        {
            if (a == null || b == null) return false;
            if (template && a.Instance != 0) return false;
            if (!template && a.Instance == 0) return false;
            if (!IDT.CompareParts(a, b))
                return false;
            return true;
        }

        /// <summary>
        /// Determines if the identifier 'a' shares the same hull of keys as every item in list of the 
        /// many. You can request the template, or instance identifiers to compare against.
        /// </summary>
        /// <param name="a">The main identifier.</param>
        /// <param name="many">The list of identifiers to compare against.</param>
        /// <param name="template">Flag, if True only template identifiers will be compared against; otherwise,
        /// instances will only be compared against.</param>
        /// <returns>A bool, True if 'a' matches any; Otherwise, False.</returns>
        public static bool CompareManyTemplate(Identifier a, IEnumerable<Identifier> many, bool template)
        {
            foreach (Identifier i in many)
            {
                if (IDT.CompareTemplate(a, i, template)) return true;
            }
            return false;
        }

        /// <summary>
        /// Determines if two Identifiers match by comparing the Instance and PartKeys of 'a' to 'b' with the instance specfied.
        /// </summary>
        /// <param name="a">The identifier to test against.</param>
        /// <param name="b">The comparator.</param>
        /// <returns>A bool, True if matching; Otherwise, False.</returns>
        public static bool CompareInstance(Identifier a, Identifier b, short instance)
        {
            if (a == null || b == null) return false;
            if (a.Instance != instance) return false;
            if (!IDT.CompareParts(a, b))
                return false;
            return true;
        }

        /// <summary>
        /// Determines if two Identifiers match by comparing the Instance and PartKeys of 'a' to 'b',skipping one of the key parts.
        /// </summary>
        /// <param name="a">The identifier to test against.</param>
        /// <param name="b">The comparator.</param>
        /// <returns>A bool, True if matching; Otherwise, False.</returns>
        public static bool CompareSkip(Identifier a, Identifier b, PartKey skip)
        {
            if (a == null || b == null) return false;
            // Parts with the skipped key are left out on both sides before counting, so they may
            // differ or be missing.
            if (a.GetParts.Count(q => q.Key != skip) != b.GetParts.Count(q => q.Key != skip)) return false;
            foreach (IdentifierPart part in a.GetParts.Where(q => q.Key != skip))
            {
                if (!IDT.ComparePart(part, IDT.GetVal(b, part.Key))) return false;
            }
            return true;
        }


        /// <summary>
        /// Determines if two Identifiers match by comparing the Instance and PartKeys of 'a' to 'b'. Does not check a enum part.
        /// Basically if a contains no enums, then a matches b with no other enums.
        /// </summary>
        /// <param name="a">The identifier to test against.</param>
        /// <param name="b">The comparator.</param>
        /// <returns>A bool, True if matching; Otherwise, False.</returns>
        public static bool CompareNoEnum(Identifier a, Identifier b)
        {
            if (a == null || b == null) return false;
            // If a holds an enum part the result is always false; otherwise b may hold any enum
            // parts, because they are left out of its count.
            if (a.GetParts.Any(q => q.Key == PartKey.Enum)) return false;
            if (a.GetParts.Count() != b.GetParts.Count(q => q.Key != PartKey.Enum)) return false;
            foreach (IdentifierPart part in a.GetParts)
            {
                if (!IDT.ComparePart(part, IDT.GetVal(b, part.Key))) return false;
            }
            return true;
        }

        /// <summary>
        /// Compares two identifier paths by their identifiers. It does not compare the Expression Start.
        /// </summary>
        /// <param name="a">First path, identifier to test against.</param>
        /// <param name="b">Second path, comparator.</param>
        /// <returns>A bool, True if matching; Otherwise, False.</returns>
        public static bool ComparePath(IdentifierPath a, IdentifierPath b)
        {
            if (a == null && b == null) return true;
            if (a == null || b == null) return false;
            if (a.GetPath.Count() != b.GetPath.Count()) return false;
            for (int i = 0; i < a.GetPath.Count(); i++)
            {
                if (!IDT.Compare(a.GetPath.ElementAt(i), b.GetPath.ElementAt(i))) return false;
            }
            return true;
        }

        /// <summary>
        /// Gets the value of the part identified by key. If it does not exist, null is returned.
        /// </summary>
        /// <param name="id">The identifier</param>
        /// <param name="key">The PartKey to retrieve</param>
        /// <returns>The value; Otherwise, null.</returns>
        public static Object GetVal(this Identifier id, PartKey key)
        {
            if (id == null) return null;
            IdentifierPart part = IDT.GetPart(id, key);
            if (part == null) return null;
            return part.Val;
        }

        /// <summary>
        /// Gets the specified part from an identifier.
        /// </summary>
        /// <param name="id">The identifier to get the part from.</param>
        /// <param name="key">The identifier part to retrive.</param>
        /// <returns>The IdentifierPart specified; Otherwise, null.</returns>
        public static IdentifierPart GetPart(this Identifier id, PartKey key)
        {
            if (id == null) return null;
            return id.GetParts.FirstOrDefault(q => q.Key == key);
        }

        /// <summary>
        /// Determines if the specified identifier has a part with the specified PartKey.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="key">The part.</param>
        /// <returns>A bool, True if the key exists; otherwise, False.</returns>
        public static bool HasPart(this Identifier id, PartKey key)
        {
            if (id == null) return false;
            return id.GetParts.Any(q => q.Key == key);
        }

        public static bool HasPartNotEqualTo(Identifier id, PartKey key,Object value)
        {
            if (!HasPart(id,key)) return false ;
            // The part is known to exist here, so false means its value differs or has a different
            // type.
            return !CompareIdentPart(id, key, value);
        }

        public static bool CompareIdentPart(this Identifier id, PartKey key, Object value)
        {
            return ComparePart(GetPart(id, key), value);
        }

        private static bool ComparePart(IdentifierPart part, Object value)
        {
            if (part == null || value == null) return false;
            switch (part.Type)
            {
                case PartType.String:
                    // A non-string value gives null here, so it does not match a string part.
                    return CompareString(part, value as string);
                case PartType.Integer:
                    return CompareInt(part, Convert.ToInt32(value));
                default:
                    return false;
            }
        }

        private static bool CompareString(IdentifierPart part, string value)
        {
            // Equals with a boxed value is type-strict, so an integer part stored as long or short
            // does not equal the int given here.
            return part.Val.Equals(value);
        }

        private static bool CompareInt(IdentifierPart part,int value)
        {
            return part.Val.Equals(value);
        }

        /// <summary>
        /// Converts a single identifier to a unique string. Each identifier type has a start character for prepending, represented here:
        /// TOC - @; Field -; Structure - #; Result - #; Global - $; See each IdentType for specific character.
        /// The format of the identifer is "C:S", where 'C' is the start character (above) ':' is a delimiter, and 'S' is a 
        /// colon separated list of Identifier parts. Parts begin with a PartKey that is associated with the part key type, see
        /// IdentPartKey for all key types and characters. This is followed by a '*' character, and then followed by the ushort
        /// value. For example: "$G*030:T*003:V*020" equals a global identifier with a group or 30, type value of 3, and value of 20.
        /// </summary>
        /// <param name="id">The identifier to convert to string.</param>
        /// <returns>A string of the identifier; Otherwise, null is returned.</returns>
        public static string Print(this Identifier id)
        {
            if (id == null) return null;
            StringBuilder b = new StringBuilder();
            // Field identifiers keep start as null; appending a null char? adds nothing, so a
            // field string has no type character, and that is how Parse recognises it.
            char? start = null;
            int pcount = 0;
            switch (id.Type)
            {
                case IdentifierType.Global:
                    start = global;
                    break;
                case IdentifierType.Toc:
                    start = toc;
                    break;
                case IdentifierType.Structure:
                case IdentifierType.Result:
                    start = structure;
                    break;
                case IdentifierType.Partial:
                    start = partial;
                    break;
                case IdentifierType.Field:
                    if (id.Instance != null) //prepend instances to keys
                    {
                        pcount++;
                        b.Append(Conversion.ConvertToString(id.Instance));
                    }
                    break;
            }

            //single identifier start char
            b.Append(start);

            //parts
            foreach (IdentifierPart part in id.GetParts)
            {
                // pcount starts at 1 when a field instance was written first, so a separator goes
                // between the instance and the first part, and the type shortcut below only
                // applies when no instance was written.
                if (pcount++ != 0) b.Append(_d2);
                // The first part of a field, when it is a Type part, is written as a single type
                // character with no key; Parse reverses this by reading a one-character first part
                // as a type.
                if (id.Type == IdentifierType.Field && pcount == 1 && part.Key == PartKey.Type)
                {
                    b.Append(EnumFormatter.Char(EnumFormatter.ValueEnum((string)part.Val)));
                    continue;
                }

                switch (part.Key)
                {
                    case PartKey.ID:
                    case PartKey.Keyword:
                    case PartKey.Group:
                    case PartKey.Enum:
                        // The first part of a toc or global identifier is written without its key
                        // when it is an ID part; Parse reads an unkeyed first part as ID.
                        if ((id.Type == IdentifierType.Toc || id.Type == IdentifierType.Global) && pcount == 1 && part.Key == PartKey.ID)
                            b.Append(Conversion.ConvertToString(part.Val));
                        else
                            b.Append(StringFromPartKey(part.Key) + _d1 + Conversion.ConvertToString(part.Val));
                        break;
                    default:
                        b.Append(StringFromPartKey(part.Key) + _d1 + Conversion.ConvertToString(part.Val));
                        break;
                }
            }

            //append instances at the end
            if (id.Instance != null && id.Type != IdentifierType.Field)  //append id instance
                b.Append(_d2 + _i + Conversion.ConvertToString(id.Instance));

            return b.ToString();
        }

        /// <summary>
        /// Converts a structure identifier to a keyword string. The string starts with '~', followed by the keyword name
        /// and the remaining parts, each separated by "++". The instance, if any, is appended last as "++I" and its value.
        /// Requires the keyword dictionary to be set.
        /// </summary>
        /// <param name="id">The identifier to convert to string.</param>
        /// <returns>A string of the identifier; Otherwise, null is returned.</returns>
        public static string PrintKeyword(Identifier id)
        {
            if (id == null) return null;
            if (id.Type != IdentifierType.Structure || vr == null) throw new FormatException();

            StringBuilder b = new StringBuilder();
            b.Append(root);

            int pcount = 0;
            // The keyword comes first and the other parts follow sorted by key; ParseKeyword
            // always reads the first item as the keyword name.
            foreach (IdentifierPart part in id.GetParts.OrderBy(q => q.Key != PartKey.Keyword).ThenBy(q => q.Key))
            {
                // "++" separates parts; ParsePath uses its presence to send a segment to
                // ParseKeyword instead of Parse.
                if (pcount++ != 0) b.Append("++");
                switch (part.Key)
                {
                    case PartKey.Keyword:
                        // The keyword value is cast to int, so this assumes keyword parts hold
                        // integers; an unknown keyword ID makes the whole result null.
                        IKeywordDefinition vd = vr.Keywords.FirstOrDefault(q => q.KeywordID == (int)part.Val);
                        if (vd == null) return null;
                        b.Append(vd.Name);
                        break;
                    case PartKey.ID:
                    case PartKey.Group:
                    case PartKey.Enum:
                        b.Append(StringFromPartKey(part.Key) + Conversion.ConvertToString(part.Val));

                        break;
                    default:
                        b.Append(StringFromPartKey(part.Key) + Conversion.ConvertToString(part.Val));
                        break;
                }
            }

            //append instances at the end
            if (id.Instance != null)  //append id instance
                b.Append("++" + _i + Conversion.ConvertToString(id.Instance));

            return b.ToString();
        }


        /// <summary>
        /// Converts a keyword to a unique string, that excludes any enums and instances.
        /// Intended for keywords, as string to search a structure.
        /// </summary>
        /// <param name="id">The identifier to convert to string.</param>
        /// <returns>A string of the identifier; Otherwise, null is returned.</returns>
        public static string PrintStripSpecials(Identifier id)
        {
            StringBuilder b = new StringBuilder();
            // id must not be null; this method dereferences it before any check.
            if (id.Type != IdentifierType.Structure)
                throw new FormatException("This print function is only designed for keywords to strip enums and instances");
            b.Append(structure);

            int pcount = 0;
            foreach (IdentifierPart part in id.GetParts)
            {
                if (pcount++ != 0) b.Append(_d2);
                switch (part.Key)
                {
                    case PartKey.Keyword:
                    case PartKey.Group:
                        b.Append(StringFromPartKey(part.Key));
                        b.Append(Conversion.ConvertToString(part.Val));
                        break;
                    case PartKey.Enum:
                        // An enum part is written only when a group part is present, so an enum
                        // without a group is dropped; a separator is still added for it, which
                        // leaves an empty segment.
                        if (IDT.HasPart(id, PartKey.Group))
                        {
                            b.Append(StringFromPartKey(part.Key));
                            b.Append(Conversion.ConvertToString(part.Val));
                        }
                        break;
                }
            }

            return b.ToString();
        }

        /// <summary>
        /// Converts a single identifier to a unique string, excluding any enums and instances if this is a structure.
        /// </summary>
        /// <param name="id">The identifier to convert to string.</param>
        /// <returns>A string of the identifier; Otherwise, null is returned.</returns>
        public static string PrintSource(Identifier id)
        {
            if (id == null) return null;
            if (id.Type != IdentifierType.Structure)
                return Print(id);
            else return PrintStripSpecials(id);
        }

        /// <summary>
        /// Converts an IdentifierPath to a unique string. The format of the string: "E;i1;i2;....". E is the ExpressionStart,
        /// each index, i, is an identifier in the path that is separated by the ';' character. Each index is printed using the
        /// Idt.Print method. For example a parent of a subject would be: "-<print of the subject identifier>".
        /// </summary>
        /// <param name="path">The IdentifierPath to convert to string.</param>
        /// <returns>A string of the path. If there are no identifiers in the path, the string will just contain the 'E' character.</returns>
        public static string PrintPath(IdentifierPath path)
        {
            StringBuilder b = new StringBuilder();
            char? start = null;
            switch (path.Start)
            {
                case ExpressionStart.Root:
                    start = root;
                    break;
                case ExpressionStart.GrandParent:
                    start = grandparent;
                    break;
                case ExpressionStart.Parent:
                    start = parent;
                    break;
            }
            // Self has no start character, so null is appended and the path begins directly with
            // the first identifier.
            b.Append(start);
            foreach (Identifier id in path.GetPath)
            {
                // Each identifier is followed by ';', including the last, so a one-identifier path
                // prints as start char plus "...;"; ParsePath skips the empty piece after the
                // final separator.
                b.Append(IDT.Print(id) + _d3);
            }
            return b.ToString();
        }

        /// <summary>
        /// Parses a unique IdentifierPath string, see IdentPath.ToString and PrintPath for format.
        /// </summary>
        /// <param name="str">String to parse ident path from</param>
        /// <returns>IdentifierPath if valid; Otherwise, null is returned.</returns>
        public static IdentifierPath ParsePath(string str)
        {
            if (String.IsNullOrEmpty(str)) return null;

            int pointer = 0;
            ExpressionStart start = ExpressionStart.Self;
            // Only one leading start character is consumed; with none, the start is Self and
            // parsing begins at index 0.
            switch (str[pointer])
            {
                case grandparent:
                    start = ExpressionStart.GrandParent;
                    pointer++;
                    break;
                case parent:
                    start = ExpressionStart.Parent;
                    pointer++;
                    break;
                case root:
                    start = ExpressionStart.Root;
                    pointer++;
                    break;
            }

            List<Identifier> ids = new List<Identifier>();
            foreach (string i in str.Substring(pointer).Split(_d3))
            {
                if (String.IsNullOrEmpty(i)) continue;
                // A segment whose identifier fails to parse or returns null is skipped, not
                // treated as an error, and the path keeps the remaining ones.
                Identifier a = i.Contains("++") ? ParseKeyword(i) : Parse(i);
                if (a != null)
                    ids.Add(a);
            }

            // A path with no parsed identifiers is returned as null rather than as an empty path.
            if (!ids.Any()) return null;
            return new IdentPath(start, ids.ToArray());
        }

        /// <summary>
        /// Parses a unique Identifier string, see Print for format. Global, Toc and Structure characters 'take priority'.
        /// </summary>
        /// <param name="str">String to parse identifier from</param>
        /// <returns>Identifier object if valid; Otherwise, null is returned.</returns>
        public static Identifier Parse(string str,short? instance = null)
        {
            IdentifierType it = IdentifierType.Structure;
            int pointer = 0;

            // str must be non-null and non-empty; an empty string throws on this index before the
            // null-return check below is reached.
            switch (str[pointer])
            {
                case global:
                    it = IdentifierType.Global;
                    pointer++;
                    break;
                case toc:
                    it = IdentifierType.Toc;
                    pointer++;
                    break;
                case structure:
                    it = IdentifierType.Structure;
                    pointer++;
                    break;
                case partial:
                    it = IdentifierType.Partial;
                    pointer++;
                    break;
                default:
                    break;
            }

            if (pointer != 0) str = str.Substring(pointer);
            if (String.IsNullOrEmpty(str))
                return null;

            // Only a trailing ';' triggers the trim, and Trim then strips ';' from both ends, so a
            // path segment ending in the separator still parses as one identifier.
            if (str[str.Length-1] == _d3)
                str = str.Trim(_d3);

            // No leading type character means the string is a field identifier, whatever the
            // switch above assigned; this must run after the prefix check because it relies on
            // pointer still being 0.
            if (pointer == 0)
                it = IdentifierType.Field;
            IdentBuilder b = new IdentBuilder(it);
            b.AddInstance(instance);

            //Parse the string
            string[] st = str.Split(_d2);
            byte count = 0;
            foreach (string s in st)
            {
                if (String.IsNullOrEmpty(s)) continue;
                count++;

                //Look for a special designator of enum value in string or toc.
                string sub = _id;
                string s2 = s;
                // A '*' splits the part into key and value, for example "G*030" gives key "G" and
                // value "030"; only the first two pieces are used, so any text after a second '*'
                // is dropped.
                if (s.Contains(_d1))
                {
                    string[] two = s.Split(_d1);
                    sub = two[0];
                    s2 = two[1];
                }
                //Otherwise, the first character is the designator, or the first item is assumed keyword or id.
                else if (it == IdentifierType.Structure || (it == IdentifierType.Toc && count > 1))
                {
                    sub = s[0].ToString();
                    s2 = s.Substring(1);
                }
                //If it's a field, and the string is a single character, it is an enum type.
                else
                {
                    s2 = s;
                    // In a field string the first part may be the instance that Print put in
                    // front, or a one-character type code; a number that fits a byte is taken as
                    // the instance, so a numeric type code cannot be read here.
                    if (count == 1 && it == IdentifierType.Field)
                    {
                        byte instanceNumber;
                        if (byte.TryParse(s2, out instanceNumber))
                        {
                            sub = _i;
                        }
                        else if (s2.Length == 1)
                        {
                            // ValueEnumSafe is checked first so that an unknown single character
                            // falls through to the ID key instead of making ValueEnum fail.
                            if (EnumFormatter.ValueEnumSafe(s2[0]) != null)
                            {
                                sub = _t;
                                s2 = EnumFormatter.String(EnumFormatter.ValueEnum(s2[0]));
                            }
                        }

                    }
                }

                //Add the part to identifier
                PartKey key = PartKeyFromString(sub);
                switch (key)
                {
                    case PartKey.Keyword:
                    case PartKey.Group:
                    case PartKey.Enum:
                        // Keyword, group and enum values must be integers; int.Parse throws on
                        // anything else, so Parse fails with an exception here rather than
                        // returning null.
                        b.AddPart(key, int.Parse(s2));
                        break;
                    case PartKey.Instance:
                        //special case, instance.
                        b.AddInstance(short.Parse(s2));
                        break;
                    default:
                        // Every other key is stored as a string; the third argument is true only
                        // for field identifiers.
                        b.AddPart(key, s2, it == IdentifierType.Field);
                        break;
                }
            }

            return b.Complete();
        }

        /// <summary>
        /// Parses a unique keyword Identifier string, see PrintKeyword for format.
        /// </summary>
        /// <param name="str">String to parse the keyword identifier from</param>
        /// <returns>Identifier if valid; Otherwise, an XiglParseException is thrown.</returns>
        public static Identifier ParseKeyword(string str, short? instance = null)
        {
            IdentBuilder b = new IdentBuilder(IdentifierType.Structure);
            b.AddInstance(instance);

            string keyword = null;
            int? group = null;
            int? enumer = null;
            int? inst = null;
            string ident = null;

            try {
                // The leading character, written as '~' by PrintKeyword, is skipped without
                // checking it; "++" is turned into ':' so that both separators split the same way.
                string[] items = str.Substring(1).Replace("++", _d2.ToString()).Split(_d2);
                keyword = items[0];
                foreach (string item in items.Skip(1))
                {
                    string trimmed = item.Trim();
                    // Items shorter than two characters have no value after the key letter and are
                    // ignored; F and H items are accepted and discarded. An item starting with "ID"
                    // is the ID part, any other 'I' item the instance.
                    if (trimmed.Length < 2) continue;
                    switch (trimmed[0])
                    {
                        case 'F' : case 'f':
                        case 'H' : case 'h':
                            break;
                        case 'G' : case 'g':
                            group = int.Parse(trimmed.Substring(1));
                            break;
                        case 'E' : case 'e':
                            enumer = int.Parse(trimmed.Substring(1));
                            break;
                        case 'I' : case 'i':
                            if (trimmed.StartsWith(_id)) ident = trimmed.Substring(_id.Length);
                            else inst = int.Parse(trimmed.Substring(1));
                            break;
                        default:
                            break;
                    }
                }
            }
            catch
            {
                throw new XiglParseException("The syntax of the identifier was improperly formatted: " + str);
            }
            // The name match ignores case; the keyword dictionary must be set, or this line
            // throws.
            IKeywordDefinition vditem = vr.Keywords.FirstOrDefault(q => (String.Compare(q.Name, keyword, true) == 0) && q.Name.Length == keyword.Length);
            if (vditem == null) throw new XiglParseException("Keyword not found: " + keyword);
            b.AddPart(PartKey.Keyword, vditem.KeywordID);
            if (group != null)
                b.AddPart(PartKey.Group, group.Value);
            if (enumer != null)
                b.AddPart(PartKey.Enum, enumer.Value);
            if (ident != null)
                b.AddPart(PartKey.ID, ident);
            if (inst != null)
                b.AddInstance((short)inst);
            return b.Complete();
        }

        /// <summary>
        /// Gets the value of the part identified by key and converts it to a string. If it does not exist, an empty string is returned.
        /// </summary>
        /// <param name="id">The identifier</param>
        /// <param name="key">The PartKey to retrieve</param>
        /// <returns>The value as string; Otherwise, an empty string is returned.</returns>
        public static string PrintVal(this Identifier id, PartKey key = PartKey.ID)
        {
            return Conversion.ConvertToString(IDT.GetVal(id, key));
        }

        /// <summary>
        /// Build an IDT object from a single type and val
        /// </summary>
        /// <param name="type"></param>
        /// <param name="key"></param>
        /// <param name="val"></param>
        /// <returns></returns>
        public static Identifier FromSingle(IdentifierType type, PartType t, PartKey key, object val, short? instance = null)
        {
            IdentBuilder b = new IdentBuilder(type);
            b.AddInstance(instance);
            switch (t)
            {
                case PartType.String:
                    b.AddPart(key, (string)val);
                    break;
                case PartType.Integer:
                    b.AddPart(key, (int)val);
                    break;
            }
            return b.Complete();
        }


        public static Identifier FromString(string val, short? instance = null)
        {
            IdentBuilder b = new IdentBuilder(IdentifierType.Structure);
            b.AddInstance(instance);
            b.AddPart(PartKey.ID, val);
            return b.Complete();
        }

        /// <summary>
        /// Build a (new) identifier from an identifier, entirely dependent on the source IDT
        /// source data (e.g. Type)
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static Identifier FromCombine(Identifier source,PartType t, PartKey key, object val, PartKey? skip = null)
        {
            IdentBuilder b = new IdentBuilder(source.Type);
            b.Combine(source);
            // Skip removes the part before the new one is added, so the new value replaces the old
            // one instead of sitting next to it.
            if (skip != null) b.Clean((PartKey)skip);
            switch (t)
            {
                case PartType.String:
                    b.AddPart(key, (string)val);
                    break;
                case PartType.Integer:
                    b.AddPart(key, (int)val);
                    break;
            }
            return b.Complete();
        }


        public static Identifier FromSkipEnum(this Identifier source, short? instance)
        {
            IdentBuilder b = new IdentBuilder(source.Type);
            b.Combine(source);
            b.Clean(PartKey.Enum);
            b.AddInstance(instance);
            return b.Complete();
        }

        /// <summary>
        /// Build a (new) identifier from an identifier, entirely dependent on the source IDT
        /// source data (e.g. Type). Only instance is reference changed.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="instance"></param>
        /// <returns></returns>
        public static Identifier FromCombineInstance(this Identifier source, short? instance)
        {
            IdentBuilder b = new IdentBuilder(source.Type);
            // Reference is used instead of Combine, and the instance set next replaces the source
            // instance.
            b.Reference(source);
            b.AddInstance(instance);
            return b.Complete();
        }

        /// <summary>
        /// Builds an identifier of a field
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        public static Identifier FromField(short field)
        {
            return new Ident(IdentifierType.Field, Enumerable.Empty<IdentifierPart>(),field);
        }

        /// <summary>
        /// Build an identifier that represents a type hierarchy. Some plans use response types in enum
        /// definitions to allow for different responses on a field.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static Identifier FromType(ValType type)
        {
            return new Ident(IdentifierType.Value, new IdentifierPart[] { new StringPart(PartKey.Type, EnumFormatter.String(type)) }, null);
        }

        public static IdentifierPath FromPath(ExpressionStart start, params Identifier[] idents)
        {
            return new IdentPath(start, idents);
        }

        public static string PrintLocation(ILocation location)
        {
            StringBuilder b = new StringBuilder();
            if (location != null)
            {
                b.Append(location.ApplicantID);
                // Fields are always written in the order applicant|plan|toc|field, with empty
                // slots kept, because ParseLocation reads the two numbers by position.
                b.AppendFormat("{0}{1}", _d4, location.PlanID);
                
                b.Append(_d4);
                if (location.GetTocPath != null)
                    b.Append(IDT.PrintPath(location.GetTocPath));
                
                b.Append(_d4);
                if (location.GetFieldPath != null)
                    b.Append(IDT.PrintPath(location.GetFieldPath));
                
            }
            return b.ToString();
        }

        public static ILocation ParseLocation(string s)
        {
            Location l = null;
            if (!String.IsNullOrEmpty(s))
            {
                short? appID = null;
                short planID = 1;
                IdentifierPath tocPath = null;
                IdentifierPath fieldPath = null;
                string[] ss = s.Split(_d4);
                for (int i = 0; i < ss.Length; i++)
                {
                    string item = ss[i];
                    if (String.IsNullOrEmpty(item)) continue;
                    // A path item starting with '~' is only taken when its second character is '#'
                    // or '@'; a root path that starts any other way is ignored, and a
                    // one-character item "~" is ignored.
                    if (item[0] == root && item.Length > 1)
                    {
                        switch (item[1])
                        {
                            case structure:
                                // Only the first field path and the first toc path are kept; later
                                // ones are skipped.
                                fieldPath = fieldPath ?? IDT.ParsePath(item);
                                break;
                            case toc:
                                tocPath = tocPath ?? IDT.ParsePath(item);
                                break;
                        }
                        continue;
                    }
                    else if (char.IsDigit(item[0]))
                    {
                        short j;
                        if (short.TryParse(item, out j))
                        {
                            // Numbers are read by position: item 0 is the applicant and item 1 is
                            // the plan; a number anywhere else, or one too big for a short, is
                            // ignored.
                            if (i == 0)
                            {
                                appID = j;
                            }
                            else if (i == 1)
                            {
                                planID = j;
                            }
                        }
                    }

                }
                // A location is built only when an applicant or a path was found; a missing
                // applicant defaults to 1 and a missing plan to 1, so a string with only a plan
                // number yields null.
                if (appID != null || tocPath != null || fieldPath != null)
                {
                    l = new Location(appID ?? 1, planID, tocPath, fieldPath);
                }
            }
            return l;
        }

        public static ILocation CreateLocation(short ApplicantID,
            short PlanID, IdentifierPath TocPath,IdentifierPath FieldPath)
        {
            return new Location(ApplicantID, PlanID, TocPath, FieldPath);
        }

        public static bool CompareLocation(ILocation x, ILocation y)
        {
            if (x == null) return (y == null);
            if (y == null) return false;
            return x.ApplicantID == y.ApplicantID &&
                x.PlanID == y.PlanID && 
                IDT.ComparePath(x.GetTocPath, y.GetTocPath) && 
                IDT.ComparePath(x.GetFieldPath, y.GetFieldPath);
        }

        /// <summary>
        /// Determines if the identifier matches the conditions of keyword, group, enum, and instance.
        /// Any unspecified value in the matching condition, means that only the specified conditions are matched.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="keywordID"></param>
        /// <param name="groupID"></param>
        /// <param name="enumID"></param>
        /// <param name="instanceID"></param>
        /// <returns></returns>
        public static bool MatchesCondition(Identifier id, int? keywordID = null, int? groupID = null,
            int? enumID = null, short? instanceID = null)
        {
            if (id == null) return false;
            if (keywordID != null && !IDT.CompareIdentPart(id, PartKey.Keyword, keywordID)) return false;
            if (groupID != null && !IDT.CompareIdentPart(id, PartKey.Group, groupID)) return false;
            if (enumID != null && !IDT.CompareIdentPart(id, PartKey.Enum, enumID)) return false;
            // Nullable comparison: a null id.Instance never equals a given instanceID.
            if (instanceID != null && id.Instance != instanceID) return false;
            return true;
        }



        private static string StringFromPartKey(PartKey key)
        {
            switch (key)
            {
                case PartKey.Keyword:
                    return _k;
                case PartKey.Group:
                    return _g;
                case PartKey.Enum:
                    return _e;
                case PartKey.ID:
                    return _id;
                case PartKey.Type:
                    return _t;
                default:
                    return String.Empty;
            }
        }

        private static PartKey PartKeyFromString (string s)
        {
            PartKey key = PartKey.ID;
            switch (s)
            {
                case _keyword:
                case _k:
                    key = PartKey.Keyword;
                    break;
                case _group:
                case _g:
                    key = PartKey.Group;
                    break;
                case _enum:
                case _e:
                    key = PartKey.Enum;
                    break;
                case _instance:
                case _i:
                    key = PartKey.Instance;
                    break;
                case _type:
                case _t:
                    key = PartKey.Type;
                    break;
                case _id:
                    key = PartKey.ID;
                    break;
            }
            return key;
        }
    }
}
