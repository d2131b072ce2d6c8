/*
 * Copy of a filing result with no attributes, filled member by member by ResultPort.CopyResult
 * from an IFilingResult. Unlike xFilingResult it has no CVIndicator. It holds ErrorCodes as a
 * concrete Dictionary, and CopyResult always gives it a new one, so the dictionary is never null
 * after a copy.
 */
namespace BRINEMEX.Portable.Result
{
    using System;
    using System.Collections.Generic;
    using Infrastructure.Enums;

    public class xResult
    {
        public FilingType Type { get; set; }

        public FilingService Jurisdiction { get; set; }

        public String Service { get; set; }

        public String Name { get; set; }

        public String Ident { get; set; }
            
        public String Date { get; set; }

        public Boolean Success { get; set; }

        public DateTime Transmitted { get; set; }

        public String Message { get; set; }

        public String Confirmation { get; set; }

        public String Transaction { get; set; }

        public String Hash { get; set; }

        public Dictionary<String, String> ErrorCodes { get; set; }

        public Decimal Balance { get; set; }

        public Guid Snapshot { get; set; }

        public String Stream { get; set; }
    }
}
