using System.Collections;
using System.Collections.Generic;
using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Infrastructure.Interfaces {

#if OLD_TAX_SERVICE // another version of BRINEMEX.Infrastructure.ITaxService, which is built
    /// <summary>
    /// A filing service, identified by name and filing type.
    /// </summary>
    public interface ITaxService {
        string GetName { get; }

        /// <summary>
        /// This hides object.GetType() on the interface type, so it returns the FilingType.
        /// </summary>
        FilingType GetType { get; }
    }
#endif

    /// <summary>
    /// Currently Canada and US Only
    /// </summary>
    public interface IFilingSummary {
        /// <summary>
        /// Gets the results of current transmission return results
        /// </summary>
        /// <value>Get results.</value>
        IEnumerable<IFilingResult> GetResults { get; }

        /// <summary>
        /// Gets the successes of the current transmission results.
        /// </summary>
        /// <value>Get successes.</value>
        IDictionary<ITaxService, IFilingResult> GetSuccesses { get; }

        /// <summary>
        /// Gets the type of the transaction (that was just performed)
        /// </summary>
        /// <value>The type of the current.</value>
        FilingType CurrentType { get; }

        /// <summary>
        /// Gets the current services for the Type
        /// </summary>
        /// <value>Get current services.</value>
        IEnumerable<ITaxService> CurrentServices { get; }
    }
}
