/*
 * Turns a displayable diagnostic into a report item. It copies every diagnostic field, builds an
 * identifier from the item id and instance, and stores one message value whose text combines the
 * title and the summary.
 */
using System;
using System.Diagnostics;
using System.Linq;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.DDM;
using BRINEMEX.Infrastructure.Interfaces;
using Enums = BRINEMEX.Infrastructure.Enums;

namespace BRINEMEX.DDM.Report
{
    [DebuggerDisplay("[{DescriptorID,nq}] {ApplicantID,nq} {Title}")]
    class DDMReportItem : BaseReportItem
    {
        /// <summary>
        /// The item carries its template's identifier (TemplateReportItem) with its own instance,
        /// so the report can file it under that template.
        /// </summary>
        protected DDMReportItem(IDisplayableDiagnostic diagnostic, string itemId, short instance) : base(IDT.FromSingle(Enums.IdentifierType.Report, Enums.PartType.Section, Enums.PartKey.Title, itemId, instance: instance))
        {
            if (diagnostic == null) throw new ArgumentNullException();
            ApplicantID = diagnostic.ApplicantID;
            Jurisdiction = diagnostic.Jurisdiction;
            Type = diagnostic.Type;
            DescriptorID = diagnostic.DescriptorID;
            // Copied into an array, so later changes to the source sequence do not reach this
            // item.
            _DescriptorTags = diagnostic.DescriptorTags.ToArray();
            Title = diagnostic.Title;
            Summary = diagnostic.Summary;
            Details = diagnostic.Details;
            Location = diagnostic.Location;
            var sb = new System.Text.StringBuilder();
            // The doubled braces are AppendFormat escapes, so Title "A" with Summary "B" gives
            // "{para}A{/para}{section}B{/section}". With no summary, the text is the title alone.
            if (Summary == null)
                sb.Append(Title);
            else
            {
                sb.AppendFormat("{{para}}{0}{{/para}}", Title);
                sb.AppendFormat("{{section}}{0}{{/section}}", Summary);
            }
            AddValue(new MessageValueItem(sb.ToString(), instance: 1));
        }

        internal static IReportItem Create(IDisplayableDiagnostic diagnostic, string itemId, short instance)
        {
            IReportItem rpti = null;
            // A null diagnostic yields null instead of reaching the constructor's exception.
            if (diagnostic != null)
                rpti = new DDMReportItem(diagnostic, itemId, instance);
            return rpti;
        }
    }
}
