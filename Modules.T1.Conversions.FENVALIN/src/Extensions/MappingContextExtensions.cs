/*
 * Adds global parameters to a mapping context only when no parameter of that name exists yet, and
 * checks for existing ones either by plain string name or by namespaced XName. Every method
 * returns the context it was given, so calls can be chained. A null context or null input is
 * passed through with nothing added.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

using BRINEMEX.IO.Mapping;

namespace Modules.T1.Conversions.FENVALIN.Extensions
{
    public static class MappingContextExtensions
    {
        #region Methods

        public static Boolean HasGlobalParameter(this MappingContext context, String name)
        {
            var result = false;
            
            if (context != null && !String.IsNullOrEmpty(name))
            {
                // A plain string name is looked up with an empty namespace, unlike the XName
                // overload, which passes the name's own namespace.
                result = context?.GlobalParameters.GetParam(name, String.Empty) != null;
            }

            return result;
        }

        public static Boolean HasGlobalParameter(this MappingContext context, XName name)
        {
            var result = false;

            if (context != null && name != null)
            {
                result = context.GlobalParameters.GetParam(name.LocalName, name.NamespaceName) != null;
            }

            return result;
        }

        public static MappingContext TryAddParameter(this MappingContext context, String key, Object value)
        {
            // Existing parameters are never overwritten, and any exception from adding is
            // swallowed, so callers cannot tell whether the value was actually added.
            if (context != null && !context.HasGlobalParameter(key))
            {
                try
                {
                    context.AddGlobalParameter(key, value);
                }
                catch (Exception)
                {
                    //non-critical error.
                }
            }

            return context;
        }

        public static MappingContext TryAddParameter(this MappingContext context, KeyValuePair<string,Object>pair)
        {
            return TryAddParameter(context, pair.Key, pair.Value);
        }

        public static MappingContext TryAddParameters(this MappingContext context, IEnumerable<KeyValuePair<string, Object>>parameters)
        {
            if(context != null && parameters != null)
            {
                // Pairs are added in enumeration order, so with duplicate keys the first one wins,
                // because later ones find the name already present.
                foreach (var pair in parameters)
                {
                    TryAddParameter(context, pair);
                }
            }
            return context;
        }

        public static MappingContext TryAddParameter(this MappingContext context, XName name, Object value)
        {
            // Same guard as the string overload, but the existence check uses the XName's local
            // and namespace names.
            if (context != null && !context.HasGlobalParameter(name))
            {
                try
                {
                    context.AddGlobalParameter(name, value);
                }
                catch (Exception)
                {
                    //non-critical error.
                }
            }
            return context;
        }

        public static MappingContext TryAddParameter(this MappingContext context, KeyValuePair<XName, Object> pair)
        {
            return TryAddParameter(context, pair.Key, pair.Value);
        }

        public static MappingContext TryAddParameters(this MappingContext context,IEnumerable<KeyValuePair<XName, Object>> parameters)
        {
            if (context != null && parameters != null)
            {
                foreach (var pair in parameters)
                {
                    TryAddParameter(context, pair);
                }
            }
            return context;
        }

        #endregion
    }
}
