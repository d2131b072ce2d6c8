/*
 * Expands brace tokens in text and splits brace-tagged markup into rows. The static constructor
 * reads the tax year and tax type from ConfigValues once and keeps their string forms, so
 * SubstituteValuesStatic only looks them up. SubstituteGlobalValues fills "{$key}" tokens from a
 * list of global items that the caller passes in. Elements removes line breaks and hands the text
 * to SplitElements, which calls SplitElement again and again to cut it into text rows and tag
 * rows. Attributes then parses the attribute text of a tag row into name/value pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Utilities
{
    public static class ContentFormatter
    {
        /// <summary>
        /// Runs once, before the class is first used, so every cached year string reflects the tax
        /// year configured at that moment; a later change in ConfigValues is not seen here.
        /// </summary>
        static ContentFormatter()
        {
            short year = ConfigValues.Instance.TaxYear;

            taxType = ConfigValues.Instance.TaxType.ToString();
            taxYear = year.ToString();
            previousTaxYear = (year - 1).ToString();
            nextTaxYear = (year + 1).ToString();
            // The two-digit forms are the last two characters of the year string, so the year is
            // expected to have four digits.
            taxYearYY = taxYear.Substring(2, 2);
            previousTaxYearYY = previousTaxYear.Substring(2, 2);
            nextTaxYearYY = nextTaxYear.Substring(2, 2);

            // Fills prevStrings with prevRange + 1 = 21 entries counting down from the tax year.
            // Index n holds the year n years back and index 0 is the tax year itself, so
            // "{yyyy-3}" later reads index 3.
            int v = year;
            List<string> l = new List<string>();
            for (int x = 0; x < prevRange + 1; x++)
                l.Add((v--).ToString());
            prevStrings = l.ToArray();
        }
        /// <summary>
        /// Replaces each "{...}" token by its value. A token is matched whole and case-sensitively
        /// against the constants at the end of the class. Text between tokens is copied unchanged
        /// and an unknown token is kept, so "{yyyy} {foo}" gives the tax year, a space and "{foo}".
        /// Null or empty input gives an empty string, and input with no '{' is returned as it is.
        /// </summary>
        public static string SubstituteValuesStatic(this string input)
        {
            if (string.IsNullOrEmpty(input)) return string.Empty;

            var pos = input.IndexOf('{');
            if (pos < 0) return input;

            StringBuilder sb = new StringBuilder();
            int p = 0;

            int end = 0;
            string value = null;
            string substr = null;

            while (pos >= 0)
            {
                // Copies the literal text from the end of the last token up to this '{'.
                sb.Append(input.Substring(p, pos - p));

                // A '{' with no later '}' is no token: the text from it on is copied as it is.
                end = input.IndexOf('}', pos);
                if (end < 0)
                {
                    p = pos;
                    break;
                }
                // The token runs from this '{' to the first '}' after it, braces included, so
                // "{a{b}" is read as one token.
                value = input.Substring(pos, end - pos + 1);

                switch (value)
                {
                    case strAppName:
                    case strApplication:
                        // Falls back to the configured application name when the resolver returns
                        // null.
                        substr = Resolver.Get("Client.application") ?? ConfigValues.Instance.ApplicationName;
                        break;

                    case strCompany:
                        // There is no fallback here; when the result is null,
                        // StringBuilder.Append(null) adds nothing and the token simply disappears.
                        substr = Resolver.Get("Client.company");
                        break;

                    case strVersion:
                        substr = ConfigValues.Instance.Version;
                        break;

                    case strSerial:
                        substr = ConfigValues.Instance.Serial;
                        break;

                    case strType:
                        substr = taxType;
                        break;

                    case strYear:
                        substr = taxYear;
                        break;

                    case strShortYear:
                        substr = taxYearYY;
                        break;

                    case strLastYear:
                        substr = previousTaxYear;
                        break;

                    case strLastShortYear:
                        substr = previousTaxYearYY;
                        break;

                    case strNextYear:
                        substr = nextTaxYear;
                        break;

                    case strNextShortYEar:
                        substr = nextTaxYearYY;
                        break;

                    default:
                        // Year offsets that no constant names are read from prevStrings, using the
                        // digits after "{yyyy-" as the index; "{yyyy-5}" yields the tax year minus
                        // 5. Only offsets below 21 are looked up.
                        if (value.StartsWith("{yyyy-"))
                        {
                            int offset = 0;  // {yyyy-3}
                            if (int.TryParse(value.Substring(6).TrimEnd('}'), out offset))
                            {
                                if (offset < prevStrings.Length)
                                    substr = prevStrings[offset];
                            }
                        }
                        else
                        {
                            substr = value;
                        }
                        break;
                }

                sb.Append(substr);

                // Moves past the '}' so the next search starts after this token.
                p = end + 1;

                pos = input.IndexOf('{', p);
            }

            // Appends the text after the last token, or everything from an unclosed '{' onward
            // when the loop broke early.
            sb.Append(input.Substring(p));

            return sb.ToString();
        }

        /// <summary>
        /// Replaces each "{$key}" token with the Val of the first global whose Key equals key,
        /// using ordinal string equality. The token stays as written when globals is null, when
        /// nothing matches, or when the match has a null Val. Other brace text is left alone,
        /// because only "{$" starts a search. For example, with a global whose Key is "Rate" and
        /// Val is "5", "at {$Rate}%" becomes "at 5%".
        /// </summary>
        public static string SubstituteGlobalValues(string input, IEnumerable<IGlobalItem> globals)
        {
            if (string.IsNullOrEmpty(input)) return string.Empty;

            var pos = input.IndexOf("{$");
            if (pos < 0) return input;

            StringBuilder sb = new StringBuilder();
            int p = 0;

            int end = 0;
            string value = null;
            string substr = null;

            while (pos >= 0)
            {
                sb.Append(input.Substring(p, pos - p));

                end = input.IndexOf('}', pos);
                // Like SubstituteValuesStatic, a "{$" with no closing brace is copied as it is.
                if (end < 0)
                {
                    p = pos;
                    break;
                }
                value = input.Substring(pos, end - pos + 1);

                if (value[1] == '$')
                {
                    // Drops the leading "{$" and the closing '}' to get the key; "{$Rate}" gives
                    // "Rate".
                    substr = value.Substring(2, value.Length - 3);
                    substr = globals?.FirstOrDefault(q => q.Key == substr)?.Val;

                    if (substr != null)
                    {
                        sb.Append(substr);
                    }
                    else
                    {
                        sb.Append(value);
                    }
                }
                else
                {
                    sb.Append(value);
                }

                p = end + 1;

                pos = input.IndexOf("{$", p);
            }

            sb.Append(input.Substring(p));

            return sb.ToString();
        }
        private static string Replace(this string original, string pattern, string replacement, StringComparison comparisonType)
        {
            if (original == null)
            {
                return null;
            }

            if (string.IsNullOrEmpty(pattern))
            {
                return original;
            }

            int lenPattern = pattern.Length;
            int idx = -1;
            int lastIdx = 0;
            StringBuilder result = new StringBuilder();

            while (true)
            {
                idx = original.IndexOf(pattern, idx + 1, comparisonType);
                if (idx < 0)
                {
                    result.Append(original, lastIdx, original.Length - lastIdx);
                    break;
                }

                result.Append(original, lastIdx, idx - lastIdx);
                result.Append(replacement);

                lastIdx = idx + lenPattern;
            }

            return result.ToString();
        }
        /// <summary>
        /// Returns the part after the last backslash, so "C:\dir\file.txt" gives "file.txt". A path
        /// with no backslash comes back whole, a path ending in a backslash gives an empty string,
        /// and null or whitespace gives null.
        /// </summary>
        public static string DisplayFilePath(string source)
        {
            if (string.IsNullOrWhiteSpace(source))
                return null;

            string filepath = "";
            int intCounter = 0;
            bool isComplete = false;

            string[] arrDoc = source.Split('\\');
            foreach (string item in arrDoc)
            {
                intCounter += 1;

                // isComplete is set only on the last segment, so every earlier segment is skipped.
                if (intCounter == arrDoc.Length)
                    isComplete = true;

                if (isComplete)
                {
                    filepath += item;
                    if (intCounter < arrDoc.Length)
                        filepath += "\\";
                }
            }

            return filepath;
        }


        /// <summary>
        /// Removes CR and LF first, so a tag split across lines still matches. Each row is {tag,
        /// attributes, value}, rows come back in the order they appear, and plain text rows have a
        /// null tag and null attributes.
        /// </summary>
        public static IEnumerable<string[]> Elements(this string str)
        {
            str = str.Replace("\r", "").Replace("\n", "");

            List<string[]> array = new List<string[]>();
            SplitElements(array, str);

            return array;
        }
        /// <summary>
        /// Reads pairs such as ` a="1" b='2'` into {name, value} arrays. A name starts only after a
        /// space, which matches the leading space that SplitElement keeps on its attribute text.
        /// isName is null while waiting for a name, true while collecting it and false while
        /// collecting the value. Null input, or input with no '=', gives an empty list.
        /// </summary>
        public static IEnumerable<string[]> Attributes(this string source)
        {
            List<string[]> array = new List<string[]>();
            if (source != null && source.Contains('='))
            {
                bool? isName = null;

                const char space = ' ';
                const char equal = '=';

                StringBuilder sbName = new StringBuilder();
                StringBuilder sbText = new StringBuilder();

                char qt = '"';
                char value;

                int count = source.Length;

                for (int n = 0; n < count; n++)
                {
                    value = source[n];

                    // A space seen before any name starts one. Later spaces are appended like any
                    // other character, so "a =" gives the name "a ".
                    if (!isName.HasValue && value == space)
                    {
                        isName = true;
                    }
                    else if (value == equal && (isName == true))
                    {
                        isName = false;

                        // Skips the character right after '=' and keeps it as the quote that ends
                        // this value, so single and double quotes both work.
                        n++;
                        qt = source[n];
                    }
                    else if (value == qt)
                    {
                        // A quote character seen while no value is being read is dropped.
                        if (isName == false)
                        {
                            isName = null;

                            array.Add(new string[] { sbName.ToString(), sbText.ToString() });

                            sbName.Clear();
                            sbText.Clear();
                        }
                    }
                    else if (isName.HasValue)
                    {
                        if (isName == true)
                            sbName.Append(value);
                        else
                            sbText.Append(value);
                    }
                }
            }

            return array;
        }

        /// <summary>
        /// Cuts str around its first "{tag attrs}" element. tag is the text up to the first space
        /// and attribs is the rest, leading space included. value is the element's content, and
        /// before and after are the text outside it. For example, "{b}hi{/b}!" gives tag "b", value
        /// "hi", before null and after "!". With no '{', the whole string comes back as value and
        /// everything else is null.
        /// </summary>
        public static void SplitElement(string str, out string tag, out string attribs, out string value, out string before, out string after)
        {
            int start;
            int end;
            int closing;
            bool isSimpleText = false;

            string text;
            string otag;
            string ctag;

            start = str.IndexOf("{");

            if (start < 0)
            {
                tag = null;
                attribs = null;
                value = str;
                before = null;
                after = null;
            }
            else
            {
                end = str.IndexOf("}", start);
                // Trimming '/' makes "{/b}" and "{br/}" yield bare tag names.
                text = str.Substring(start + 1, end - start - 1).Trim('/');

                int x = text.IndexOf(' ');
                if (x > 0)
                {
                    attribs = text.Substring(x);
                    tag = text.Substring(0, x);
                }
                else
                {
                    tag = text;
                    attribs = null;
                }

                otag = "{" + tag + "}";
                ctag = "{/" + tag + "}";

                closing = str.IndexOf(ctag);

                // A '/' just before '}' marks a self-closing tag: value is null, and ctag "/" has
                // length 1, so after starts right past the '}'. For "x{br/}y", end is 5, before is
                // "x" and after is "y".
                if (str[end - 1] == '/')
                {
                    closing = end;
                    ctag = "/";
                    value = null;
                }
                else if (closing < 0)
                {
                    // When there is no "{/tag}", the whole string becomes the value, with each
                    // exact "{tag}" replaced by '*', and before and after are null; "a{b}c" gives
                    // "a*c". An opening tag with attributes is not equal to "{tag}" and stays as
                    // it is.
                    value = str.Replace(otag, "*").Replace(ctag, "*");
                    isSimpleText = true;
                }
                else
                {
                    try
                    {
                        // If "{/tag}" comes before the opening tag ends, the length is negative
                        // and Substring throws; the catch then treats the string as plain text, as
                        // above.
                        value = str.Substring(end + 1, closing - end - 1);
                    }
                    catch
                    {
                        value = str.Replace(otag, "*").Replace(ctag, "*");
                        isSimpleText = true;
                    }
                }
                if (isSimpleText)
                {
                    before = null;
                    after = null;
                }
                else
                {
                    if (start > 0)
                        before = str.Substring(0, start);
                    else
                        before = null;

                    // Adding ctag.Length steps over the closing tag; for "{/b}" at index 5 the
                    // after text starts at 5 + 4 = 9.
                    if (closing + ctag.Length < str.Length)
                        after = str.Substring(closing + ctag.Length);
                    else
                        after = null;
                }
            }
            text = null;
            otag = null;
            ctag = null;
        }
        /// <summary>
        /// Adds a text row for before, then the element row, then recurses on after while it still
        /// holds a '{'; otherwise after becomes a final text row. Before or after text that is only
        /// whitespace is dropped. Only the text after an element is split again, so tags inside an
        /// element's value stay in the value string.
        /// </summary>
        private static void SplitElements(List<string[]> array, string str)
        {
            string tag;
            string aatribs;
            string value;
            string before;
            string after;

            SplitElement(str, out tag, out aatribs, out value, out before, out after);

            if (!string.IsNullOrWhiteSpace(before))
                array.Add(new string[] { null, null, before });

            array.Add(new string[] { tag, aatribs, value });

            if (!string.IsNullOrWhiteSpace(after))
            {
                if (after.Contains('{'))
                    SplitElements(array, after);
                else
                    array.Add(new string[] { null, null, after });
            }
            tag = null;
            aatribs = null;
            value = null;
            before = null;
            after = null;
        }
        /// <summary>
        /// Tokens are compared with their braces, so "{yyyy}" matches but "{YYYY}" does not.
        /// </summary>
        const string strAppName = "{appname}";
        const string strApplication = "{application}";
        const string strCompany = "{company}";
        const string strVersion = "{version}";
        const string strSerial = "{serial}";
        const string strType = "{tt}";
        const string strYear = "{yyyy}";
        const string strShortYear = "{yy}";
        const string strLastYear = "{yyyy-1}";
        const string strLastShortYear = "{yy-1}";
        const string strNextYear = "{yyyy+1}";
        const string strNextShortYEar = "{yy+1}";
        const string strAnyYear = "{yy";
        const string strPrevYear = "{{yyyy-{0}}}";

        /// <summary>
        /// The number of years back that "{yyyy-N}" can reach; prevStrings holds prevRange + 1
        /// entries.
        /// </summary>
        const int prevRange = 20;
        static readonly string taxType;
        static readonly string taxYear;
        static readonly string previousTaxYear;
        static readonly string nextTaxYear;
        static readonly string taxYearYY;
        static readonly string previousTaxYearYY;
        static readonly string nextTaxYearYY;
        static readonly string[] prevStrings;

        static readonly System.Collections.Specialized.StringDictionary Variables = new System.Collections.Specialized.StringDictionary();

        private const System.StringComparison ic = StringComparison.CurrentCultureIgnoreCase;
    }
}
