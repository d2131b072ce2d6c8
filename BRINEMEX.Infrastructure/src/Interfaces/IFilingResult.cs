namespace BRINEMEX.Infrastructure.Interfaces {

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using BRINEMEX.Infrastructure.Enums;
    using BRINEMEX.Infrastructure.Interfaces;

    /// <summary>
    /// A service response
    /// </summary>
    /// <remarks>
    /// In essence, a filing response.
    ///
    /// The great thing about this object is that its totally opaque to the application
    /// that is using it. The names Forms and Plans and Applicants are replaced with
    /// neutral terms Type, Name, Identifier.
    ///
    /// The client application can then use these object to speficially determine what
    /// the aspect is ie: a Form or other identifies the Type, Type would be form and
    /// service would be CRA, the Name could be the software name and the Calculator has an AppVersion, and Identifier
    /// has the form number.
    /// </remarks>
    public interface IFilingResult {
        /// <summary>
        /// Result of one submission to a service, described in neutral terms so that one type
        /// serves forms, filings and transmissions.
        /// </summary>
        FilingType Type { get; }
        /// <summary>
        /// The jurisdiction the result applies to.
        /// </summary>
        FilingService Jurisdiction { get; }

        // Service (or Provider) - this identifies where it came from - CRA / RQ / FFE / CRA_ST36 / Transmission Server / etc
        string Service { get; }

        // Display Name
        /*  For CRA / RQ Services - this is the Calculator Type
         *     FFE - xxx
         *     CRAAPPLIED
         *     CRATRANSMIT - xxxxx CRA Transmission
         *     RQEFILE - Quebec Transmission
         */
        string Name { get; }

        // ID/Version: For CRA Services - should be the Application Version
        // For Forms - this would be the Form Number
        string Ident { get; }

        /// <summary>
        /// Kept as a string, unlike Transmitted, so the service's own date text is passed through
        /// as received.
        /// </summary>
        string Date { get; } // Really just for the Confirmation Date (or date of the request to the service - although that will be the same as Transmittal in most cases)

        // success of the service and/or message returned
        bool Success { get; }

        // Transmittal Date
        DateTime Transmitted { get; }

        // Error/Warning/Success message
        string Message { get; }

        // confirmation number
        string Confirmation { get; }

        // Transaction number
        string Transaction { get; }

        // hash value (Quebec only)
        string Hash { get; }
        /// <summary>
        /// Indicator value returned by the service, kept as a plain string.
        /// </summary>
        string CVIndicator { get; }

        // Collection of field IDs that produced an error or warning
        /// <remarks>
        /// The key is the Form number (or IncludeForm's template name).
        /// The value is the collection of errors that were produced.
        /// <code>
        /// //    Each form can have multiple field associated with it
        /// </code>
        /// </remarks>
        IDictionary<string, string> ErrorCodes { get; }

        // Balance after this filing at this service (assessment - in CRA's case - not status). Usually nil is nothing.
        decimal Balance { get; }

        // The Filing Layers data returned (just the IPlanData collection) - in JSON format
        Guid Snapshot { get; }

        // for FFE's XML, NETFILE ARC XML, Quebec REQ_XML
        string Stream { get; }
    }
}
