/*
 * Collects healing rules in insertion order through chained calls and hands them to a new healer
 * on Build, which applies them in that same order.
 */
using System;
using System.Collections.Generic;
using BRINEMEX.Infrastructure.Interfaces.Providers;

namespace BRINEMEX.IO.Healers
{
    public class DataHealerBuilder<T> : IDataHealerBuilder<T>
    {
        readonly List<IDataHealerRule<T>> _Rules
            = new List<IDataHealerRule<T>>();

        public IDataHealerBuilder<T> AddRule(string label, 
            Func<T, IDataHealerContext, bool> condition, 
            Func<T, IDataHealerContext, T> transformation)
        {
            // The rule wraps this single-result transformation as a projection that yields a
            // one-item array.
            _Rules.Add(new DataHealerRule<T>(label, condition, transformation));
            return this;
        }

        public IDataHealerBuilder<T> AddRule(string label, 
            Func<T, IDataHealerContext, bool> condition, 
            Func<T, IDataHealerContext, IEnumerable<T>> projection)
        {
            _Rules.Add(new DataHealerRule<T>(label, condition, projection));
            return this;
        }

        public IDataHealerBuilder<T> AddRules(IEnumerable<IDataHealerRule<T>> rules)
        {
            _Rules.AddRange(rules);
            return this;
        }

        public IDataHealerBuilder<T> RemoveRule(string label)
        {
            // Labels need not be unique: only the first rule with an equal label is removed, and
            // an unknown label changes nothing.
            var rule = _Rules.Find(r => r.Label == label);
            if (rule != null)
                _Rules.Remove(rule);
            return this;
        }

        public IDataHealer<T> Build()
        {
            // The healer copies this list, so the builder can keep changing or build again without
            // affecting healers already built.
            return new DataHealer<T>(_Rules);
        }
    }
}
