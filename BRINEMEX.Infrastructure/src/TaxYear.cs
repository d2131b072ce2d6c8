/*
 * Wraps a tax year in an Int16 that is 2016 or later whenever it is made through Create, Parse,
 * TryParse or conversion from Int16; two-digit inputs are expanded first. Equality and hashing use
 * only Value, and default(TaxYear) holds 0 because it skips these checks.
 */
using System;

namespace BRINEMEX.Infrastructure
{
    public struct TaxYear
    {
        /// <summary>
        /// Static readonly rather than const, so the value is read at run time.
        /// </summary>
        public static readonly Int16 MinTaxYear = 2016;

        public static Boolean IsSupported(Int16 year)
        {
            return year >= MinTaxYear;
        }

        public static TaxYear Create(Int16 year)
        {
            Int16 value;

            if (!_TryNormalize(year, out value))
            {
                throw new ArgumentException(year.ToString());
            }

            return new TaxYear { Value = value };
        }

        public static TaxYear Parse(String year)
        {
            TaxYear taxYear;

            if (!TryParse(year, out taxYear))
            {
                throw new ArgumentException(year);
            }

            return taxYear;
        }

        public static Boolean TryParse(String year, out TaxYear taxYear)
        {
            taxYear = default(TaxYear);

            Int16 value;

            // Text outside the Int16 range, such as "40000", fails here and returns false.
            if (Int16.TryParse(year, out value))
            {
                if (_TryNormalize(value, out value))
                {
                    // The cast calls Create, which normalizes again; a year that is already 2016
                    // or later passes through unchanged.
                    taxYear = (TaxYear)value;

                    return true;
                }
            }

            return false;
        }

        public static implicit operator TaxYear(Int16 value)
        {
            return TaxYear.Create(value);
        }

        public static implicit operator Int16(TaxYear value)
        {
            return value.Value;
        }


        public Int16 Value { get; private set; }

        public override String ToString()
        {
            return Value.ToString();
        }

        public override Boolean Equals(Object obj)
        {
            if ((obj != null) && (obj is TaxYear))
            {
                return ((TaxYear)obj).Value == this.Value;
            }

            return false;
        }

        public override Int32 GetHashCode()
        {
            return Value;
        }

        private static Boolean _TryNormalize(Int16 value, out Int16 taxYear)
        {
            taxYear = value;

            // Example: 19 becomes 2019 and is accepted; 95 becomes 1995, and negatives such as -5
            // also become 1995, so both are then rejected by the minimum.
            if (taxYear < 90)
            {
                taxYear = (Int16)(taxYear + 2000);
            }
            else if (taxYear < 100)
            {
                taxYear = (Int16)(taxYear + 1900);
            }

            return TaxYear.IsSupported(taxYear);
        }
    }
}
