/*
 * Writes generated pages as XML files into a scratch folder tree, and builds escaped per-language
 * label and tooltip fragments. The store-taking constructor empties the configured temp folder.
 * AddNode and CloseNode move a relative folder cursor down and up, and AddPage writes at that
 * cursor, so nodes must be closed in the reverse order they were opened. OpenGroup and CloseGroup
 * keep a separate identifier stack whose top is Current.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Factory.Helpers
{
    public class PagesSource
    {
        private readonly ILibraryStore store;
        private string rootPath;

        readonly Dictionary<string, string> en = new Dictionary<string, string>();
        readonly Dictionary<string, string> fr = new Dictionary<string, string>();
        readonly Dictionary<string, string> pages = new Dictionary<string, string>();


        /// <summary>
        /// Folder cursor below rootPath; after AddNode it ends with a backslash, e.g. "\a\b\".
        /// </summary>
        private string relativePath = "\\";
        private List<Identifier> path = new List<Identifier>();

        private StringBuilder ruleBuilder = new StringBuilder();


        public PagesSource()
        {
        }

        public PagesSource(ILibraryStore store)
        {
            this.store = store;
            // Any earlier contents of the temp folder are deleted recursively so each run starts
            // from an empty tree.
            rootPath = ConfigValues.Instance.TempPath;
            if (Directory.Exists(rootPath))
                Directory.Delete(rootPath, true);
            Thread.Sleep(10);
            Directory.CreateDirectory(rootPath);
        }

        public ILibraryStore Store
        {
            get { return store; }
        }

        public Identifier Current
        {
            get { return path.LastOrDefault(); }
        }

        public void OpenGroup(Identifier id)
        {
            if (id == null)
                return;
            path.Add(id);
        }

        /// <summary>
        /// Pops the innermost group; the argument is only checked for null and is not matched
        /// against the top. On an empty stack, Last() throws.
        /// </summary>
        public void CloseGroup(Identifier id)
        {
            if (id == null)
                return;
            path.Remove(path.Last());
        }

        public void AddRule(Identifier id, string rule)
        {
            // The rule text is appended unescaped inside the kw element, unlike label text, which
            // goes through FormatValue.
            ruleBuilder.Append(string.Format("<kw id=\"{0}\">", IDT.PrintSource(id)));
            ruleBuilder.Append(rule);
            ruleBuilder.Append("</kw>\r\n");
        }

        public bool AddPage(string id, string output)
        {
            // StreamWriter creates or overwrites the file, and IO failures propagate, so the true
            // result only means no exception occurred.
            using (var file = new StreamWriter(rootPath + relativePath + id + ".xml"))
            {
                file.Write(output);
            }
            return true;
        }

        public bool AddLabel(StringBuilder build, string key, IDictionary<LanguageEnum, string> values)
        {
            // When all languages share one text, a single EN element is written. A null shared
            // value still yields an empty Label, whereas AddTooltip returns false in that case.
            if (StringsEqual(values))
            {
                build.Append(string.Format("<Label lang=\"{0}\">", LanguageEnum.EN));
                build.Append(FormatValue(values.First().Value));
                build.Append("</Label>\r\n");
            }
            else
                foreach (LanguageEnum lang in Enum.GetValues(typeof(LanguageEnum)))
                {
                    // Every enum language must be a key here, since the indexer is used without a
                    // ContainsKey check; null or empty entries are skipped.
                    if (!string.IsNullOrEmpty(values[lang]))
                    {
                        build.Append(string.Format("<Label lang=\"{0}\">", lang));
                        build.Append(FormatValue(values[lang]));
                        build.Append("</Label>\r\n");
                    }
                }
            return true;
        }

        public bool AddTooltip(StringBuilder build, string key, IDictionary<LanguageEnum, string> values)
        {
            if (StringsEqual(values))
            {
                if (values.First().Value == null)
                    return false;
                build.Append(string.Format("<Tooltip lang=\"{0}\">", LanguageEnum.EN));
                build.Append(FormatValue(values.First().Value));
                build.Append("</Tooltip>\r\n");
            }
            else
                foreach (LanguageEnum lang in Enum.GetValues(typeof(LanguageEnum)))
                {
                    if (!string.IsNullOrEmpty(values[lang]))
                    {
                        build.Append(string.Format("<Tooltip lang=\"{0}\">", lang));
                        build.Append(FormatValue(values[lang]));
                        build.Append("</Tooltip>\r\n");
                    }
                }
            return true;
        }

        public void AddNode(string id)
        {
            Directory.CreateDirectory(rootPath + relativePath + id);
            // Example: from "\", adding "a" creates the folder and gives "\a\".
            relativePath += id + "\\";
        }

        public void CloseNode()
        {
            // Trims the trailing separator and cuts back to the previous one: "\a\b\" becomes
            // "\a\b", then "\a\".
            relativePath = relativePath.TrimEnd('\\');
            var index = relativePath.LastIndexOf('\\');
            if (index < 0)
                return;

            relativePath = relativePath.Substring(0, index + 1);
        }

        /// <summary>
        /// Compares each present language's text with the previous present one in enum order, using
        /// case-sensitive ordinal ==. Absent languages are skipped, so zero or one entry gives
        /// true.
        /// </summary>
        private bool StringsEqual(IDictionary<LanguageEnum, string> values)
        {
            var result = true;
            LanguageEnum? previous = null;
            foreach (LanguageEnum lang in Enum.GetValues(typeof(LanguageEnum)))
            {
                if (!values.ContainsKey(lang))
                    continue;

                if (previous != null)
                {
                    result = result && values[previous.Value] == values[lang];
                }

                previous = lang;
            }

            return result;
        }


        public string FormatValue(string value)
        {
            if (string.IsNullOrEmpty(value))
                return "";

            // Ampersands are escaped first so the entities added below are not escaped again; e.g.
            // "a<b & 'c'" becomes "a&lt;b &amp; &#39;c&#39;".
            if (value.Contains("&"))
                value = value.Replace("&", "&amp;");

            if (value.Contains("<") || value.Contains(">"))
                value = value.Replace("<", "&lt;").Replace(">", "&gt;");

            if (value.Contains("'"))
                value = value.Replace("'", "&#39;");

            return value;
        }
    }
}
