/*
 * Represents a tax type and year with an optional language, where LanguageEnum.none acts as a
 * wildcard that matches any language. The hash is computed once from type and year. Both instance
 * and static equality compare type and year strictly, and compare language only when both sides
 * name one. Contexts that differ only through the wildcard therefore still hash alike.
 */
using System;
using System.Text;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Infrastructure
{
    [System.Diagnostics.DebuggerDisplay("{_DebuggerDisplay,nq}")]
    public class TaxContext : ITaxContext, IEquatable<ITaxContext>, IEquatable<TaxTypeEnum>
    {
        /// <summary>
        /// Personal for 2020, with no language.
        /// </summary>
        static readonly ITaxContext _Default = new TaxContext(TaxTypeEnum.Personal, 2020);

        readonly int _Hash;

        private TaxContext() { }

        public TaxContext(ITaxContext other) : this(other.TaxMode, (short)other.Year, other.Language) { }

        public TaxContext(TaxTypeEnum taxMode, short year, LanguageEnum language = LanguageEnum.none)
        {
            TaxMode = taxMode;
            Year = (TaxYear)year;
            Language = language;
            // The byte value of the tax type times 10000 plus the year: a type with byte value 2
            // and year 2021 gives 22021. Years from 0 to 9999 keep type and year apart in the
            // hash.
            _Hash = ((byte)taxMode) * 10000 + (year);
        }

        public static ITaxContext Create(TaxTypeEnum taxMode, short year, LanguageEnum language = LanguageEnum.none) => new TaxContext(taxMode, year, language);

        public static ITaxContext FromRequest(IDataRequest request) => new TaxContext(request.TaxType, request.TaxYear, request.Language);
        
        public static ITaxContext Copy(ITaxContext other)
        {
            ITaxContext returner = null;
            if (other != null) returner = new TaxContext(other);
            return returner;
        }

        public static ITaxContext Default => _Default;

        public static bool Equals(ITaxContext x, ITaxContext y)
        {
            if (x != null && y != null)
            {
                if (x.TaxMode != y.TaxMode) return false;

                if ((short)x.Year != (short)y.Year) return false;

                // A none language on either side matches whatever the other side has.
                if (x.Language == LanguageEnum.none || y.Language == LanguageEnum.none) return true;
                else return x.Language == y.Language;
            }

            // Two nulls count as equal; a single null does not.
            if (x == null && y == null) return true;

            return false;
        }

        public ITaxContext Copy() => Copy(this);

        public TaxTypeEnum TaxMode {get; private set;}

        public TaxYear Year { get; private set; }

        public LanguageEnum Language { get; private set; }
                
        public bool Equals(ITaxContext other)
        {
            if (other == null) return false;

            // When other is a TaxContext, comparing hashes compares type and year in one step.
            if (GetHashCode() != other.GetHashCode()) return false;

            if (Language != LanguageEnum.none && other.Language != LanguageEnum.none) if (Language != other.Language) return false;
            
            return true;
        }

        public bool Equals(TaxTypeEnum other) => TaxMode == other;

        public override int GetHashCode() => _Hash;
        public override bool Equals(object obj) => Equals(obj as ITaxContext);

        #region Debugging

        string _DebuggerDisplay
        {
            get
            {
                System.Text.StringBuilder buffer = new System.Text.StringBuilder();
                buffer.AppendFormat("{0} {1}", TaxMode, Year);
                if (Language != LanguageEnum.none)
                    buffer.AppendFormat(" [{0}]", Language);

                return buffer.ToString();
            }
        }
        #endregion
    }
}
