/*
 * Fluent builder for IDataHealer. Each add or remove call returns the builder so calls can chain,
 * and Build produces the healer.
 */
using System;
using System.Collections.Generic;

namespace BRINEMEX.Infrastructure.Interfaces.Providers
{
    /// <summary>
    /// Helper interface, used to create a DataHealer
    /// </summary>
    public interface IDataHealerBuilder<T>
    {
        IDataHealerBuilder<T> AddRule(string label, Func<T, IDataHealerContext, bool> healCondition, Func<T, IDataHealerContext, T> healTransformation);
        /// <summary>
        /// Projection variant: the result is a sequence, so one source record may heal into several
        /// records or none.
        /// </summary>
        IDataHealerBuilder<T> AddRule(string label, Func<T, IDataHealerContext, bool> healCondition, Func<T, IDataHealerContext, IEnumerable<T>> healProjection);
        IDataHealerBuilder<T> AddRules(IEnumerable<IDataHealerRule<T>> rules);
        /// <summary>
        /// Rules are addressed by the label given when they were added.
        /// </summary>
        IDataHealerBuilder<T> RemoveRule(string label);
        IDataHealer<T> Build();
    }
}
