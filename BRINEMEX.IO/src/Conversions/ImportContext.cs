using System;
using System.Collections.Generic;
using System.Text;

using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces.Misc;
using BRINEMEX.Infrastructure.Interfaces.Providers;

namespace BRINEMEX.IO.Conversions {

    ///<summary>
    /// Record conversion scratchpad. May optionally extended
    /// to hold additional values and artifacts. returns in, during, and
    /// out-of processor conversions.
    ///</summary>
    internal class ImportContext : IImportContext {

        /// <summary>
        /// Starts at 1, and the getter pre-increments, so the first read returns 2.
        /// </summary>
        private Int32 _NextAvailableInstance = 1; 
        #region Constructors
        ///<summary>
        /// Standard class constructor
        ///</summary>
        internal ImportContext() {

        }

        /// <summary>
        /// The instance counter is not copied, so a clone starts again from its own initial value.
        /// </summary>
        protected ImportContext(IImportContext other) : this() {

            this.StreamEncoding = other.StreamEncoding;
            this.TaxType = other.TaxType;
            this.TaxYear = other.TaxYear;
            this.UserID = other.UserID;
            this.Version = other.Version;

            foreach (var kvp in other.GlobalValues) {
                // Entries are copied into a new dictionary, but values are shared references with
                // the source context.
                this.GlobalValues.Add(kvp);
            }
        }
        #endregion

        public IDictionary<String, Object> GlobalValues { get; } = new Dictionary<String, Object>();

        ///<summary>
        /// Get the specifier used to identify input text formatting
        ///</summary>
        public Encoding StreamEncoding { get; set; } = Encoding.UTF8;

        ///<summary>
        /// Get the source data TaxType. Included for status feedback and or verification.
        ///</summary>
        public TaxTypeEnum TaxType { get; set; } = ConfigValues.Instance.TaxType;

        ///<summary>
        /// Get the source data TaxYear. Included for status feedback and or verification.
        ///</summary>
        public Int16 TaxYear { get; set; } = ConfigValues.Instance.TaxYear;

        ///<summary>
        /// Get a pointer to the next available instance chain for incoming, outgoing,
        /// and inbetween data records.
        ///</summary>
        public Int32 NextAvailableInstance {
            // Reading advances the counter: each get returns a new number, e.g. 2, then 3.
            get { return ++_NextAvailableInstance; }
            // Setting a lower value is ignored; e.g. with the counter at 5, setting 3 leaves 5,
            // while setting 9 makes the next read 10.
            set { _NextAvailableInstance = Math.Max(_NextAvailableInstance, value); }
        }

        ///<summary>
        /// Get the user identification reference.
        ///</summary>
        public Guid UserID { get; set; } = Guid.Empty;

        ///<summary>
        /// Get the source data Version. Included for status feedback and or verification.
        ///</summary>
        public String Version { get; set; } = ConfigValues.Instance.Version;

        public IImportContext Clone() {
            return new ImportContext(this);
        }
    }
}
