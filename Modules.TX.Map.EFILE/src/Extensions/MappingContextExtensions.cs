/*
 * Null-tolerant helpers for storing and fetching extension objects in a mapping context's global
 * parameters.
 */
using BRINEMEX.IO.Mapping;

namespace Modules.TX.Map.EFILE.Extensions {
    public static class MappingContextExtensions {
        public static MappingContext AddExtensionObject<T>( this MappingContext context, string namespaceUri, T extension ) where T : class {
            // A null extension, context or GlobalParameters is ignored, and the context is
            // returned either way so calls can be chained.
            if( extension != null )
                context?.GlobalParameters?.AddExtensionObject( namespaceUri, extension );
            return context;
        }
        public static MappingContext CopyExtensionObject<T>( this MappingContext context, System.Collections.Generic.KeyValuePair<string, object> pair ) where T : class {
            // The pair's key becomes the namespace URI, and the value is added only if it is a T.
            if( context != null && pair.Value is T extension )
                return context.AddExtensionObject( pair.Key, extension );
            return context;
        }
        public static T GetExtensionObject<T>( this MappingContext context, string namespaceUri ) where T : class {
            // Returns null when the context, its parameters or the entry is missing, or the entry
            // is not a T.
            return context?.GlobalParameters?.GetExtensionObject( namespaceUri ) as T;
        }
    }
}
