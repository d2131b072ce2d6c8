/*
 * Runs a fixed list of healing rules over a sequence in rule order: every item passes through the
 * first rule, the combined output passes through the second, and so on. Each rule returns a list
 * per item, so one input can end up as zero, one or many outputs.
 */
using System.Collections.Generic;
using System.Linq;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Providers;

namespace BRINEMEX.IO.Healers
{
    public class DataHealer<T> : IDataHealer<T>
    {
        public DataHealer(IEnumerable<IDataHealerRule<T>> rules)
        {
            // ToArray snapshots the rules, so later changes to the passed collection, such as a
            // builder's list, do not affect this healer.
            _Rules = rules.ToArray();
        }

        public virtual IEnumerable<T> Heal(IEnumerable<T> source, IDataHealerContext context)
        {
            var results = source.ToList();
            foreach (var rule in _Rules)
            {
                // Example: for [a, b], if the first rule splits a into a1 and a2 the list becomes
                // [a1, a2, b], and the second rule then sees all three items.
                results = _ApplyRuleImpl(rule, results, context);                
            }
            return results;
        }

        public virtual IEnumerable<T> Heal(T source, IDataHealerContext context)
        {
            return Heal(new T[] { source }, context);
        }

        public IEnumerable<IDataHealerRule<T>> Rules => _Rules;

        readonly IDataHealerRule<T>[] _Rules;
        
        static List<T> _ApplyRuleImpl(IDataHealerRule<T> rule, List<T> source, IDataHealerContext context)
        {
            var results = new List<T>();
            foreach (var instance in source)
            {
                results.AddRange(rule.Apply(instance, context));
            }
            return results;
        }
    }    
}
