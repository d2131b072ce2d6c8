/*
 * A named healing rule: a condition decides whether an item is touched, and a projection turns
 * that item into zero or more items. Any failure in either step leaves the item as it was.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRINEMEX.Infrastructure.Interfaces.Providers;

namespace BRINEMEX.IO.Healers
{
    public class DataHealerRule<T> : IDataHealerRule<T>
    {
        public DataHealerRule(string label, Func<T, IDataHealerContext, bool> condition, 
            Func<T, IDataHealerContext, T> transformation) 
            : this(label, condition, (x, ctx) => new T[] { transformation(x, ctx) }) 
        { }

        public DataHealerRule(string label, Func<T, IDataHealerContext, bool> condition, 
            Func<T, IDataHealerContext, IEnumerable<T>> projection)
        {
            Label = label;
            Condition = condition;
            Projection = projection;
        }

        public string Label { get; }
        Func<T, IDataHealerContext, bool> Condition { get; }
        Func<T, IDataHealerContext, IEnumerable<T>> Projection { get; }

        public bool IsApplicable(T source, IDataHealerContext context)
        {
            var is_applicable = false;
            try 
            {
                is_applicable = Condition(source, context);
            }
            catch 
            {
                // A condition that throws counts as not applicable.
                is_applicable = false;
            }
            return is_applicable;
        }

        public IEnumerable<T> Apply(T source, IDataHealerContext context)
        {
            List<T> result = null;                        
            try 
            {
                if (IsApplicable(source, context))
                {                    
                    // ToList runs the projection fully inside the try, so exceptions raised while
                    // a lazy sequence is enumerated are caught here too.
                    result = Projection(source, context)?.ToList();
                }
            }
            catch (CancelDataHealException) 
            {
                // Swallow
            }
            catch (Exception) 
            {
            }
            // A false condition, a null projection or any exception keeps the source as a single
            // item, while an empty projection removes it.
            return result ?? new List<T> { source };
        }
    }
}
