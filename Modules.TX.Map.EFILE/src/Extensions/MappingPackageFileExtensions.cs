/*
 * Reads the extra files of a mapping package through reflection and deserializes the ones in the
 * Schemas-Forms folder into xTaxForm objects grouped by a three-character key. GetFormSchemas
 * depends on GetOtherFiles to obtain the file map, and on ParseFormSchemasSafe to turn each file's
 * XML text into a form.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml.Linq;

using BRINEMEX.IO.Mapping;
using BRINEMEX.Portable.Result;

namespace Modules.TX.Map.EFILE.Extensions
{
    public static class MappingPackageFileExtensions {
        /// <summary>
        /// Returns null when the package has no readable file map; otherwise one lookup entry per
        /// form that parses.
        /// </summary>
        public static ILookup<string, xTaxForm> GetFormSchemas( this MappingPackageFile mappingPackageFile ) {
            string schemasFormsFolderPrefix = Configure.SchemasFormsFolderName + "/";
            var otherFiles = mappingPackageFile.GetOtherFiles();
            var serializer = new DataContractSerializer( typeof( xTaxForm ) );
            // Keys are the three characters after the prefix, e.g. "Schemas-Forms/ABC12.xml" gives
            // "ABC"; a name with fewer than three characters after the prefix makes Substring
            // throw.
            return otherFiles?.Where( pair => pair.Key.StartsWith( schemasFormsFolderPrefix ) ).Select( pair => new {
                Key = pair.Key.Substring( schemasFormsFolderPrefix.Length, 3 ),
                Value = ParseFormSchemasSafe( pair.Value, serializer )
            } ).Where( pair => pair.Value != null ).ToLookup( pair => pair.Key, pair => pair.Value );
        }

        /// <summary>
        /// Any parse or deserialization error is written to Trace and yields null instead of
        /// propagating.
        /// </summary>
        private static xTaxForm ParseFormSchemasSafe( string xml, DataContractSerializer serializer ) {
            xTaxForm result = null;
            try {
                using( var reader = XDocument.Parse( xml ).CreateReader() ) {
                    result = serializer.ReadObject( reader ) as xTaxForm;
                }
            } catch( System.Exception xe ) {
                Trace.WriteLine( xe );
            }
            return result;
        }

        public static ConcurrentDictionary<string, string> GetOtherFiles( this MappingPackageFile mappingPackageFile ) {
            ConcurrentDictionary<string, string> otherFiles = null;
            if( mappingPackageFile != null ) {
                // The map is read from the private instance field _OtherFiles.
                var fieldInfo = mappingPackageFile.GetType().GetField( "_OtherFiles", BindingFlags.Instance | BindingFlags.NonPublic );
                if( fieldInfo != null ) {
                    try {
                        // Null is returned if the package is null, the field is absent, or the
                        // value is not a ConcurrentDictionary<string, string>; read errors are
                        // traced.
                        otherFiles = fieldInfo.GetValue( mappingPackageFile ) as ConcurrentDictionary<string, string>;
                    } catch( System.Exception xe ) {
                        Trace.WriteLine( xe );
                    }
                }
            }
            return otherFiles;
        }
    }
}
