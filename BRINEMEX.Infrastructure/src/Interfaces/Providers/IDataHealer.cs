using System;
using System.Collections.Generic;

namespace BRINEMEX.Infrastructure.Interfaces.Providers
{
    /// <summary>
    /// Interface of the data healing component.
    /// </summary>
    /// <typeparam name="T">Type of the data instance to heal</typeparam>
    public interface IDataHealer<T>
    {
        /// <summary>
        /// Transforms the source data, where applicable, and returns the healed data.
        /// </summary>
        IEnumerable<T> Heal(T source, IDataHealerContext context);

        /// <summary>
        /// Transforms the source data collection and returns the healed data, with an option to
        /// observe other records in the collection.
        /// </summary>
        IEnumerable<T> Heal(IEnumerable<T> source, IDataHealerContext context);

        /// <summary>
        /// Retrieves the rules that were defined for the healer
        /// </summary>
        IEnumerable<IDataHealerRule<T>> Rules { get; }
    }
}
