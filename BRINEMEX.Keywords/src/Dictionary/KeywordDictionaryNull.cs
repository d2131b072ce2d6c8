/*
 * Provides an empty keyword dictionary for use wherever no real dictionary is available: every
 * group, keyword and enum-set lookup returns null and every listing is empty. One instance is
 * cached per tax context, so callers asking for the same context share it. It also implements
 * ITaxContext, which lets the jurisdiction conversions pass the instance itself as context.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Keywords;
using BRINEMEX.Keywords.KLinq;

namespace BRINEMEX.Keywords.Dictionary
{
    public sealed class KeywordDictionaryNull : IKeywordDictionary, ITaxContext
    {
        private KeywordDictionaryNull(ITaxContext taxContext)
        {
            // Copies mode, year and language so the instance can itself serve as a tax context.
            if (taxContext == null)
                throw new ArgumentNullException();

            this.TaxMode = taxContext.TaxMode;
            this.Year = taxContext.Year;
            this.Language = taxContext.Language;
        }

        /// <summary>
        /// A cache keyed by context; whether two contexts match depends on ITaxContext's own
        /// equality. The Lazy wrapper means only the stored entry ever runs the constructor, even
        /// when concurrent GetOrAdd calls each build a wrapper.
        /// </summary>
        private static readonly ConcurrentDictionary<ITaxContext,Lazy<IKeywordDictionary>> _Instances = new ConcurrentDictionary<ITaxContext, Lazy<IKeywordDictionary>>();

        public static IKeywordDictionary GetNullInstance(ITaxContext taxContext)
        {
            // A null context is replaced by one built from the configured tax type, year and
            // language.
            ITaxContext ctx = taxContext ?? TaxContext.Create(ConfigValues.Instance.TaxType, ConfigValues.Instance.TaxYear, ConfigValues.Instance.Language);

            return _Instances.GetOrAdd(ctx, new Lazy<IKeywordDictionary>(() => { return new KeywordDictionaryNull(ctx); }) ).Value;
        }

        public Infrastructure.Keywords.IGroupDefinition GetGroup(int groupID)
        {
            return null;
        }

        public Infrastructure.Keywords.IKeywordDefinition GetKeyword(int keywordID)
        {
            return null;
        }

        public Infrastructure.Keywords.IEnumSetDefinition GetEnumSet(int id)
        {
            return null;
        }

        public System.Collections.Generic.IEnumerable<Infrastructure.Keywords.IGroupDefinition> Groups
        {
            get { return Enumerable.Empty<IGroupDefinition>(); }
        }

        public System.Collections.Generic.IEnumerable<Infrastructure.Keywords.IKeywordDefinition> Keywords
        {
            get { return Enumerable.Empty<IKeywordDefinition>(); }
        }

        public Infrastructure.Enums.TaxJurisdiction GetJurisdiction(int enumValue)
        {
            // Delegated to the KLinq conversion, with this instance passed as the tax context.
            return KLinqTaxJurisdiction.TaxJurisdictionFromEnum(this, enumValue);
        }

        public int FromJurisdiction(Infrastructure.Enums.TaxJurisdiction jur)
        {
            return KLinqTaxJurisdiction.EnumFromTaxJurisdiction(this, jur);
        }

        public IEnumerable<IKeywordDictionarySection> Sections
        {
            get { return Enumerable.Empty<IKeywordDictionarySection>(); }
        }

        public Char[] SuperSubset
        {
            get { return new Char[] { '0' }; }
        }

        public TaxTypeEnum TaxMode
        {
            get;
            private set;
        }

        public TaxYear Year
        {
            get;
            private set;
        }

        public LanguageEnum Language
        {
            get;
            private set;
        }



    }
}
