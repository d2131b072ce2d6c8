/*
 * Adapts a calculation structure item into a report item by copying its values, taking the title
 * from the first message value and deriving the diagnostic type from the item's identifier.
 */
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.DDM;

namespace BRINEMEX.DDM.Report
{
    class CalcReportItem : BaseReportItem
    {
        protected CalcReportItem(IStructureItem item) : base(item.ID)
        {
            if (item == null) throw new System.ArgumentNullException();
            foreach (var value in item.Values)
            {
                AddValue(value);
                // Only the first value whose input is the message input sets Title. Later message
                // values are still copied but leave Title unchanged.
                if (Title == null && value.Input == MessageValueItem.MessageInput)
                    Title = value.ObjectString;
            }
            Type = GetDiagnosticType(item);
        }

        internal static IReportItem Create(IStructureItem item)
        {
            IReportItem rpti = null;
            if (item != null)
                rpti = (item as IReportItem ?? new CalcReportItem(item));
            return rpti;
        }

        private static DiagnosticType GetDiagnosticType(IStructureItem item)
        {
            DiagnosticType type = DiagnosticType.Note;
            if (item != null)
            {
                // The value stored in the identifier is matched by its text. Any text other than
                // the four names, or no value at all, leaves the type as Note.
                var messageTypeStr = IDT.GetVal(item.ID, PartKey.none);
                if (messageTypeStr != null)
                    switch (messageTypeStr.ToString())
                    {
                        case "Error": type = DiagnosticType.Error; break;
                        case "Warning": type = DiagnosticType.Warning; break;
                        case "Optimization": type = DiagnosticType.Optimization; break;
                        case "Note": type = DiagnosticType.Note; break;
                    }
            }
            return type;
        }
    }
}
