using System.Collections.Generic;

namespace BRINEMEX.Infrastructure.Interfaces.Providers
{
    /// <summary>
    /// Interface of the rule instances used by a DataHealer component.
    /// </summary>
    public interface IDataHealerRule<T>
    {
        /// <summary>
        /// Label of the rule; this should be unique in a healer
        /// </summary>
        string Label { get; }

        /// <summary>
        /// Determines if the data healer component can apply the rule on the supplied data
        /// </summary>
        bool IsApplicable(T source, IDataHealerContext context);

        /// <summary>
        /// Transforms the source data, where applicable, and returns the healed data.
        /// </summary>
        IEnumerable<T> Apply(T source, IDataHealerContext context);
    }
}
