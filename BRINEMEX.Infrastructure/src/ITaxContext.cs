using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Infrastructure
{
    /// <summary>
    /// Represents a tax context.
    /// </summary>
    public interface ITaxContext
    {
        /// <summary>
        /// Gets the tax mode.
        /// </summary>
        TaxTypeEnum TaxMode { get; }

        /// <summary>
        /// Gets the tax year.
        /// </summary>
        TaxYear Year { get; }

        /// <summary>
        /// Gets the language.
        /// </summary>
        LanguageEnum Language { get; }
    }
}
