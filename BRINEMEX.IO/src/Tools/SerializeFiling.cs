/*
 * Converts filings, their applicants and their plans between domain objects and XML elements, and
 * the Serialize overloads write the same attribute names that the readers parse back. Reading runs
 * down a chain: DeserializeFiling calls DeserializeApplicant for each Applicant element, that
 * calls DeserializePlan for each Plan, and that hands the plan's Data child to KeywordFactory and
 * DataPort. Writing nests the other way, through the matching Serialize overloads. Only
 * DeserializeFiling catches exceptions, so a failure at any depth during a full read becomes a
 * trace line and a null filing. Direct calls to the lower readers let their exceptions propagate.
 */
using System;
using System.Linq;
using System.Xml.Linq;

using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Portable;
using BRINEMEX.Portable.Data;
using BRINEMEX.Portable.Domain;
using BRINEMEX.Utilities;
using BRINEMEX.Factory;

using static System.Diagnostics.Trace;

namespace BRINEMEX.IO.Tools
{
    public static class SerializeFiling
    {
        /// <summary>
        /// Reads the Filing element given as source, or as a child of source.
        /// </summary>
        public static xFiling DeserializeFiling(XElement source)
        {
            xFiling retVal = null;
            if (source != null)
            {
                try
                {
                    retVal = new xFiling();

                    // The string converts to an XName with no namespace, so an element named
                    // Filing in some namespace does not match. If neither the source nor a child
                    // matches, filing is null and the next line throws, which the catch below
                    // handles.
                    XElement filing = source.Name == "Filing" ? source : source.Element("Filing");

                    // Missing or malformed id, type or year throws; the error is only traced and
                    // null is returned.
                    retVal.FilingID = Guid.Parse(filing.Attribute("id").Value);
                    // Serialize writes the enum's name, so a round trip parses by name; Enum.Parse
                    // here is case-sensitive.
                    retVal.TaxType = (TaxTypeEnum)Enum.Parse(typeof(TaxTypeEnum), filing.Attribute("type").Value);
                    retVal.TaxYear = Int16.Parse(filing.Attribute("year").Value);

                    retVal.Version = XmlFormatter.StringValue(filing.Attribute("version"));
                    retVal.NextFilingID = XmlFormatter.GuidValue(filing.Attribute("next"));
                    retVal.PrevFilingID = XmlFormatter.GuidValue(filing.Attribute("prev"));
                    // The fallback is the UTC time at the moment of reading, so reading the same
                    // XML twice can give different created dates.
                    retVal.DateCreated = XmlFormatter.DateValue(filing.Attribute("date")) ?? DateTime.UtcNow;
                    // Missing modified date falls back to the created date, which itself falls
                    // back to now.
                    retVal.DateModified = XmlFormatter.DateValue(filing.Attribute("mfD")) ?? retVal.DateCreated;

                    // Descendants finds Applicant elements at any depth below Filing.
                    retVal.Applicants = filing.Descendants("Applicant").Select(x => DeserializeApplicant(x)).ToList();
                }
                catch (Exception ex)
                {
                    // This is System.Diagnostics.Trace.WriteLine through the static using, so the
                    // full exception text reaches only the trace listeners.
                    WriteLine(ex.ToString());
                    retVal = null;
                }


            }
            return retVal;
        }

        public static XElement Serialize(xFiling source)
        {
            XElement retVal = null;
            if (source != null)
            {
                // Writes the attributes that DeserializeFiling reads and the applicants, and
                // drops removed applicants.
                retVal = new XElement("Filing",
                        new XAttribute("id", source.FilingID),
                        new XAttribute("type", source.TaxType),
                        new XAttribute("year", source.TaxYear),
                        source.Version == null ? null : new XAttribute("version", source.Version),
                        source.NextFilingID == null ? null : new XAttribute("next", source.NextFilingID),
                        source.PrevFilingID == null ? null : new XAttribute("prev", source.PrevFilingID),
                        new XAttribute("date", Conversion.ConvertToString(source.DateCreated)),
                        new XAttribute("mfD", Conversion.ConvertToString(source.DateModified)),
                        from a in source.Applicants where a.IsRemoved == false select Serialize(a));
            }

            return retVal;
        }

        public static XElement Serialize(xApplicant source)
        {
            XElement retVal = null;
            if (source != null)
            {
                // The XElement constructor skips null content, so absent optional values leave no
                // attribute. Unlike applicants in the filing, every plan is written, whatever its
                // removed flag.
                retVal = new XElement("Applicant",
                        new XAttribute("global", source.GlobalID),
                        new XAttribute("id", source.ApplicantID),
                        source.Name == null ? null : new XAttribute("name", source.Name),
                        source.Ident == null ? null : new XAttribute("ident", source.Ident),
                        source.Date == null ? null : new XAttribute("date", source.Date),
                        new XAttribute("crD", Conversion.ConvertToString(source.DateCreated)),
                        new XAttribute("mfD", Conversion.ConvertToString(source.DateModified)),
                        from p in source.Plans select Serialize(p));
            }

            return retVal;
        }

        public static xApplicant DeserializeApplicant(XElement source)
        {
            xApplicant retVal = null;

            if (source != null)
            {
                retVal = new xApplicant();

                // A missing or unparsable global attribute becomes Guid.Empty, not an error.
                retVal.GlobalID = XmlFormatter.GuidValue(source.Attribute("global")) ?? Guid.Empty;
                // Throws InvalidOperationException when the id attribute is missing or not a
                // short.
                retVal.ApplicantID = XmlFormatter.ShortValue(source.Attribute("id")).Value;
                retVal.Name = XmlFormatter.StringValue(source.Attribute("name"));
                retVal.Ident = XmlFormatter.StringValue(source.Attribute("ident"));
                retVal.Date = XmlFormatter.StringValue(source.Attribute("date"));
                // The removed flag is not stored in XML, so everything read starts as not removed.
                retVal.IsRemoved = false;
                retVal.DateCreated = XmlFormatter.DateValue(source.Attribute("crD")) ?? DateTime.UtcNow;
                retVal.DateModified = XmlFormatter.DateValue(source.Attribute("mfD")) ?? retVal.DateCreated;

                // Elements reads only direct Plan children, unlike the Descendants search used for
                // applicants.
                retVal.Plans = source.Elements("Plan").Select(x => DeserializePlan(x)).ToList();
                // Plans take the applicant's id, since plan XML does not carry it.
                retVal.Plans.ForEach(p => { p.ApplicantID = retVal.ApplicantID; });
            }
            return retVal;
        }

        public static XElement Serialize(xPlan source)
        {
            XElement retVal = null;
            if (source != null)
            {
                // The date attribute holds DateModified, which DeserializePlan reads back into the
                // same property.
                retVal = new XElement("Plan",
                     new XAttribute("id", source.PlanID),
                     new XAttribute("date", Conversion.ConvertToString(source.DateModified)),
                     Serialize(source.Data));
            }

            return retVal;
        }

        public static xPlan DeserializePlan(XElement source)
        {
            xPlan retVal = null;
            if (source != null)
            {
                retVal = new xPlan();

                // Throws InvalidOperationException when id is missing or not a short, as the
                // applicant id does.
                retVal.PlanID = XmlFormatter.ShortValue(source.Attribute("id")).Value;
                retVal.IsRemoved = false;
                // A missing date becomes DateTime.MaxValue rather than now.
                retVal.DateModified = XmlFormatter.DateValue(source.Attribute("date")) ?? DateTime.MaxValue;
                // Receives the Plan element itself, and DeserializeData looks for its Data child.
                retVal.Data = DeserializeData(source).ToList();
            }
            return retVal;
        }

        public static XElement Serialize(System.Collections.Generic.IEnumerable<IStructureData> source)
        {
            XElement retVal = null;
            if (source != null)
            {
                retVal = KeywordFactory.SerializeData(source);
            }
            return retVal;
        }

        public static System.Collections.Generic.IEnumerable<xData> DeserializeData(XElement source)
        {
            if (source != null)
            {
                // Reads the Data child of the Plan element; no Data child passes null to
                // ReadDataXml.
                return DataPort.CopyDatas(KeywordFactory.ReadDataXml(source.Element("Data")));
            }
            // A null source yields an empty sequence, so DeserializePlan's ToList still produces a
            // list.
            return Enumerable.Empty<xData>();
        }
    }
}
