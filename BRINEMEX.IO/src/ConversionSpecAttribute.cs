using System;

using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.IO
{
    /// <summary>
    /// Specifies the year range that conversion code entry point is designed for.  Normally this should be applied to ConvertXXXXX method.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true, AllowMultiple = true)]
    public class ConversionSpecAttribute : Attribute
    {
        #region Fields
        private static readonly Version V0 = new Version();

        private Version _ToVersion;
        private Version _FromVersion = V0; // by default, 0.0.
        #endregion

        #region Constructors
        /// <summary>
        /// Init.
        /// </summary>
        /// <param name="taxType">The tax system that this conversion supports.</param>
        /// <param name="fromYear">The minimum year this conversion supports.</param>
        public ConversionSpecAttribute(TaxTypeEnum taxType, short fromYear)
        {
            TaxType = taxType;
            FromYear = fromYear;

            if (!ValidateSpec())
            {
                throw new ArgumentException(fromYear.ToString());
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// The tax system that this conversion supports.
        /// </summary>
        public TaxTypeEnum TaxType { get; private set; }

        /// <summary>
        /// The minimum year this conversion supports.
        /// </summary>
        public short FromYear { get; set; }

        /// <summary>
        /// The maximum year this conversion supports.
        /// </summary>
        public short toYear { get { return ToYear.GetValueOrDefault(); } set { ToYear = value; } }

        /// <summary>
        /// The maximum year this conversion supports.
        /// </summary>
        public short? ToYear { get; set; }

        /// <summary>
        /// Validate version information if the source had them.
        /// </summary>
        public string FromVersion
        {
            get { return _FromVersion.ToString(); }
            set { _FromVersion = Version.Parse(value); }
        }

        /// <summary>
        /// Validate version information if the source had them.
        /// </summary>
        public string ToVersion
        {
            get { return _ToVersion?.ToString(); }
            set { _ToVersion = value != null ? Version.Parse(value) : null; }
        }

        /// <summary>
        /// Some note about what the specific segment supports.
        /// </summary>
        /// <remarks>This is just here for human readibility.</remarks>
        public string Description { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// Determines whether something has a variant that supports import/export/conversion for the specific query above.
        /// </summary>
        /// <param name="taxType">The tax system.</param>
        /// <returns>True if the support is found, false otherwise.</returns>
        public bool IsSupported(TaxTypeEnum taxType)
        {
            return TaxType == taxType;
        }

        /// <summary>
        /// Determines whether something has a variant that supports for the specific query above.
        /// </summary>
        /// <param name="year">The tax date.</param>
        /// <returns>True if the support is found, false otherwise.</returns>
        public bool IsSupported(short year)
        {
            return (FromYear <= year) && (ToYear == null || year <= ToYear.Value);
        }

        /// <summary>
        /// Determines whether something has a variant that supports for the specific query above.
        /// </summary>
        /// <param name="version">The version.</param>
        /// <returns>True if the support is found, false otherwise.</returns>
        public bool IsSupported(string version)
        {
            // a mismatch here means that the set of conditions we need to support isn't solvable.
            if (!ValidateSpec())
            {
                throw new System.InvalidOperationException();
            }

            // clarifying conditionals:
            var value = false;
            Version targetVersion;

            // parse:
            if (Version.TryParse(version, out targetVersion))
            {
                // if we can't support the minimum version, the default state of the conditional (false) is kept.
                if (_FromVersion <= targetVersion)
                {
                    // if _ToVersion is not set, there is no upper boundary.
                    value = (_ToVersion == null) || (targetVersion <= _ToVersion);
                }
            }

            return value;
        }

        /// <summary>
        /// Makes sure that the spec defines a reasonable range.
        /// </summary>
        /// <returns>True if the spec validates, false otherwise.</returns>
        /// <remarks>The intent is to minimize typo-introduced errors from the original launch.  Applied for both ToVersion and ToYear.</remarks>
        protected bool ValidateSpec()
        {
            // normal range check.  ToYear must be null or FromYear <= ToYear.
            if (ToYear == null || FromYear <= ToYear.GetValueOrDefault())
            {
                // if the high boundary isn't set, we're good to go.
                if ((_ToVersion == null) || (_FromVersion <= _ToVersion))
                {
                    return true;
                }
            }

            return false;
        }
        #endregion
    }
}
