/*
 * Describes one service under a jurisdiction, with a name, active and unlimited flags and an
 * optional date range, all fixed at construction, and builds text identifiers from the
 * jurisdiction and name.
 */
using System;
using BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.Infrastructure.Objects
{
    public class TaxService : ITaxService
    {
        private readonly FilingService jurisdiction;
        private readonly String name;
        private readonly Boolean active;
        private readonly Boolean unlimited;
        private readonly Nullable<DateTime> effective;
        private readonly Nullable<DateTime> ending;

        /// <summary>
        /// No check relates effective to ending, and either or both may be null.
        /// </summary>
        public TaxService(FilingService jur, String name, Boolean active = true, Boolean unlimited = false, Nullable<DateTime> effective = null, Nullable<DateTime> ending = null)
        {
            this.jurisdiction = jur;
            this.name = name;
            this.active = active;
            this.unlimited = unlimited;
            this.effective = effective;
            this.ending = ending;
        }
        public FilingService Jurisdiction { get { return jurisdiction; } }

        public String Name { get { return name; } }

        public Boolean Active { get { return active; } }

        public Boolean Unlimited { get { return unlimited; } }

        public Nullable<DateTime> Effective { get { return effective; } }

        public Nullable<DateTime> Ending { get { return ending; } }

        public String ID
        {
            get
            {
                // Example: jurisdiction text J and name "X" give "J_X"; a null or empty name gives
                // just "J".
                String id = this.Jurisdiction.ToString();

                if (!String.IsNullOrEmpty(this.Name))
                {
                    id = id + "_" + this.Name;
                }

                return id;
            }
        }

        public String ShortID
        {
            get
            {
                var id = this.Jurisdiction.ToString();

                if (!String.IsNullOrEmpty(this.Name))
                {
                    id = id + "_" + this.Name;
                }

                // These two names replace the joined form entirely, so their ShortID drops the
                // jurisdiction: name "T1013" gives "T1013" whatever the jurisdiction.
                if (this.Name == "T1013") id = "T1013";
                if (this.Name == "T1135") id = "T1135";

                return id;
            }
        }
    }
}
