/*
 * Carries import settings in a string-keyed bag of objects so they can travel as a generic
 * conversion context and later become an ImportContext again. FromImportContext copies six typed
 * settings and then every global value into the bag. ToImportContext sends those six names back to
 * typed properties and all other keys to GlobalValues.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces.Providers;

namespace BRINEMEX.IO.Conversions {

    public class ConversionContext : IConversionContext {

        private readonly IDictionary<String, Object> Items = new Dictionary<String, Object>();

        public static IConversionContext FromImportContext(IImportContext context) {
            // On an ImportContext, reading NextAvailableInstance increments its counter, so
            // building this copy advances the source context by one.
            var container = new ConversionContext {
                    {nameof(IImportContext.TaxType), context.TaxType},
                    {nameof(IImportContext.TaxYear), context.TaxYear},
                    {nameof(IImportContext.NextAvailableInstance), context.NextAvailableInstance},
                    {nameof(IImportContext.StreamEncoding), context.StreamEncoding},
                    {nameof(IImportContext.UserID), context.UserID},
                    {nameof(IImportContext.Version), context.Version}
                };

            // This runs after the typed entries, so a global value whose key matches one of them
            // (for example "TaxYear") replaces it.
            context.GlobalValues.ToList().ForEach( kvp => container[kvp.Key] = kvp.Value );

            return container;
        }

        public static IImportContext ConvertToImportContext(IConversionContext context) {
            
            // Any other IConversionContext implementation, and null, ends in
            // NotSupportedException.
            var target = context as ConversionContext;
            if (target != null) {
                return target.ToImportContext();
            }

            throw new NotSupportedException();
        }
        public IImportContext ToImportContext() {

            var result = new ImportContext();

            // The keys match the nameof strings used in FromImportContext, so a round trip
            // restores the typed properties; a stored value of another type makes its cast throw.
            foreach (var kvp in this.Items) {
                switch (kvp.Key) {

                    case "TaxType":
                        result.TaxType = (TaxTypeEnum)kvp.Value;
                        continue;

                    case "TaxYear":
                        result.TaxYear = (Int16)kvp.Value;
                        continue;

                    case "NextAvailableInstance":
                        // ImportContext keeps the larger of this and its counter: 5 sets it to 5
                        // and the next read returns 6, while 0 leaves it at 1.
                        result.NextAvailableInstance = (Int32)kvp.Value;
                        continue;

                    case "StreamEncoding":
                        result.StreamEncoding = (Encoding)kvp.Value;
                        continue;

                    case "UserID":
                        result.UserID = (Guid)kvp.Value;
                        continue;

                    case "Version":
                        result.Version = (String)kvp.Value;
                        continue;

                    default:
                        result.GlobalValues.Add(kvp);
                        continue;
                }
            }

            return result;
        }

        /// <summary>
        /// Lets the collection initializer work; because it goes through the indexer, a duplicate
        /// key replaces the earlier value instead of throwing.
        /// </summary>
        public void Add(String key, Object value) {
            this[key] = value;
        }

        public Object this[String key] {
            get {
                Object result;
                // A missing key yields null rather than an exception.
                return this.Items.TryGetValue(key, out result) ? result : null;
            }
            set {
                this.Items[key] = value;
            }
        }

        public IEnumerator<KeyValuePair<String, Object>> GetEnumerator() {
            return this.Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return this.Items.GetEnumerator();
        }
    }
}
