/*
 * Builds a tree of article text and renders it as markup. An Article carries an identifier, a list
 * of Meta entries and one root IArticleSection, and its Serialize hands off to that root. Each
 * ArticleSection is either a container or a leaf, and the constructor used fixes which. A
 * container has an optional header and footer and child sections. A leaf holds a single content
 * string.
 */
using System.Collections.Generic;
using System.Text;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Library;

namespace BRINEMEX.Factory.Objects
{
    public class Article : IArticle
    {
        private readonly string id;
        private readonly List<Meta> metadata = new List<Meta>();

        public Article(string id)
        {
            this.id = id;
            // Content stays null until a caller assigns it, and Serialize then returns null rather
            // than an empty string.
            Content = null;
        }

        public string ID => id;

        public IEnumerable<IMeta> MetaData => metadata;

        public IArticleSection Content { get; set; }
        
        public void AddMeta(Meta m)
        {
            metadata.Add(m);
        }

        public string Serialize()
        {
            return Content?.Serialize();
        }
    }

    public class ArticleSection : IArticleSection
    {
        /// <summary>
        /// The leaf constructor sets this to true and the parameterless one sets it to false. On a
        /// leaf, container-only members ignore writes and return null. On a container, Content
        /// returns null.
        /// </summary>
        private readonly bool IsContent;
        private string header;
        private string content;
        private string footer;
        private List<IArticleSection> sections;

        public ArticleSection()
        {
            IsContent = false;
            header = null;
            sections = new List<IArticleSection>();
            footer = null;
        }

        public ArticleSection(string content)
        {
            IsContent = true;
            this.content = content;
        }
        
        /// <summary>
        /// Children added to a leaf are silently dropped.
        /// </summary>
        public void AddSection(IArticleSection s)
        {
            if (!IsContent)
            {
                sections.Add(s);
            }
        }

        public string Header
        {
            get { return IsContent ? null : header; }
            set
            {
                if (!IsContent)
                {
                    header = value;
                }
            }
        }

        public IEnumerable<IArticleSection> Sections => IsContent ? null : sections;

        public string Footer
        {
            get { return IsContent ? null : footer; }
            set
            {
                if (!IsContent)
                {
                    footer = value;
                }
            }
        }

        public string Content => IsContent ? content : null;

        /// <summary>
        /// A leaf returns its trimmed text. A container writes the trimmed header in header tags,
        /// then each child's output in section tags in insertion order, then the trimmed footer.
        /// For example, header " Title " with one leaf "x" gives
        /// &lt;header&gt;Title&lt;/header&gt;&lt;section&gt;x&lt;/section&gt;.
        /// </summary>
        public string Serialize()
        {
            if (IsContent)
                return content.Trim();
            
            var result = new StringBuilder();
            if (header != null)
            {
                result.Append("<header>");
                result.Append(header.Trim());
                result.Append("</header>");
            }

            foreach (var section in sections)
            {
                result.Append("<section>");
                result.Append(section.Serialize());
                result.Append("</section>");
            }

            if (footer != null)
            {
                result.Append("<footer>");
                result.Append(footer.Trim());
                result.Append("</footer>");
            }

            return result.ToString();

        }
        
        
    }
}
