/*
 * Turns an XML description of a return's forms into an xTaxReturn object. BuildTaxReturn parses
 * the XML and walks each top-level form element. It reads each form's attributes through small
 * parsing helpers and pairs the form by position with an entry from vectorBuffers. CreateTaxForm
 * then builds the xTaxForm. Each child of the form's "FS" element becomes an xTaxField, and fields
 * with a nonzero table number are grouped under a table node that is looked up or created in the
 * form's field list, so the XML order decides the order of children. All working state is local to
 * one BuildTaxReturn call.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Newtonsoft.Json;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Modules;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Portable.Result;
using BRINEMEX.Portable.Layout;
namespace MelvaBex.CATax.TaxReturn.Helper
{
    public static class ReturnHelper
    {

        /// <summary>
        /// Returns null for a null or empty rawFormInfo. Otherwise it returns one form for each
        /// child of the XML root, in document order. XElement.Parse throws on malformed XML, and
        /// exceptions from CreateTaxForm, GetFormType and GetPrintingDestination are not caught, so
        /// one bad form stops the whole return.
        /// </summary>
        public static ITaxReturn BuildTaxReturn(IDataRequest request, string rawFormInfo, List<string> vectorBuffers)
        {
            if (string.IsNullOrEmpty(rawFormInfo))
            {
                return null;
            }
            var sdkTaxReturn = new xTaxReturn() { ApplicantID = request.ApplicantID, PlanID = request.PlanID, TaxForms = new List<xTaxForm>() };
            // Counts the forms handled so far and is read as the vectorBuffers index before it is
            // incremented, so the third form uses vectorBuffers[2].
            var formNumber = default(int);
            var formElements = XElement.Parse(rawFormInfo).Elements();
            foreach (var form in formElements)
            {
                var pageId = default(string);
                var pageNumber = default(int);
                var pageInstance = default(int);
                var formOrientation = TaxFormOrientation.Portrait;
                var formJurisdictionPrint = TaxFormJurisdiction.NA;
                var formJurisdictionEFile = TaxFormJurisdiction.NA;
                var formJurisdiction = TaxFormJurisdiction.NA;
                var formType = TaxFormType.Access;
                // When vectorBuffers is null or has fewer entries than there are forms, the later
                // forms get null Markup; extra buffers are ignored.
                var vectorBuffer = (vectorBuffers != null && vectorBuffers.Count > formNumber) ? vectorBuffers[formNumber] : null;
                formNumber++;
                // Attribute names not listed below are ignored, and each variable keeps the
                // default set above when its attribute is absent; pageId stays null, which makes
                // CreateTaxForm throw.
                foreach (var attribute in form.Attributes())
                {
                    switch (attribute.Name.ToString())
                    {
                        case "pid":
                            pageId = StringValue(attribute);
                            break;
                        case "pn":
                            // IntValue gives null for text that is not a number, so such a page
                            // number becomes 0.
                            pageNumber = IntValue(attribute) ?? 0;
                            break;
                        case "pi":
                            pageInstance = IntValue(attribute) ?? 0;
                            break;
                        case "o":
                            // Any value other than exactly "P", including lowercase "p" or an
                            // empty string, gives Landscape.
                            formOrientation = (StringValue(attribute) == "P") ? TaxFormOrientation.Portrait : TaxFormOrientation.Landscape;
                            break;
                        case "tp":
                            formJurisdictionPrint = GetFormJurisdiction(StringValue(attribute));
                            break;
                        case "te":
                            formJurisdictionEFile = GetFormJurisdiction(StringValue(attribute));
                            break;
                        case "tv":
                            formJurisdiction = GetFormJurisdiction(StringValue(attribute));
                            break;
                        case "ft":
                            // Enum.Parse accepts a member name or a numeric string, is
                            // case-sensitive, and throws when the text matches neither.
                            formType = GetFormType(StringValue(attribute));
                            break;
                    }
                }
                var printingDestinations = new List<TaxFormDestination>();
                // The "PD" element is optional; when it is missing the form gets an empty
                // destination list rather than null.
                var printingDestElements = form.Element("PD");
                if (printingDestElements != null)
                {
                    foreach (var dest in printingDestElements.Elements())
                    {
                        printingDestinations.Add(GetPrintingDestination(dest?.Value));
                    }
                }
                // The page name is the text of the "N" element, or null when that element is
                // absent.
                var sdkfrm = CreateTaxForm(form.Element("N")?.Value, pageId, pageNumber, pageInstance, formOrientation, formJurisdictionPrint, formJurisdictionEFile, formJurisdiction, formType, printingDestinations, vectorBuffer);
                var formContents = form.Element("FS");
                if (formContents != null)
                {
                    foreach (var field in formContents.Elements())
                    {
                        var fieldNumber = default(int);
                        var fieldType = default(int);
                        var tableNumber = default(int);
                        var tableInstance = default(short);
                        var lineNumber = default(short);
                        var top = default(int);
                        var bottom = default(int);
                        var left = default(int);
                        var right = default(int);
                        foreach (var attribute in field.Attributes())
                        {
                            // Both parsings run for every attribute whatever its name; a value
                            // such as 40000 overflows short, so ti or ln would become 0 while the
                            // int-based cases still get 40000.
                            var intValue = IntValue(attribute) ?? 0;
                            var shortValue = ShortValue(attribute) ?? 0;
                            switch (attribute.Name.ToString())
                            {
                                case "fn":
                                    fieldNumber = intValue;
                                    break;
                                case "ft":
                                    fieldType = intValue;
                                    break;
                                case "tn":
                                    tableNumber = intValue;
                                    break;
                                case "ti":
                                    tableInstance = shortValue;
                                    break;
                                case "ln":
                                    lineNumber = shortValue;
                                    break;
                                case "t":
                                    top = intValue;
                                    break;
                                case "b":
                                    bottom = intValue;
                                    break;
                                case "l":
                                    left = intValue;
                                    break;
                                case "r":
                                    right = intValue;
                                    break;
                            }
                        }
                        var helpLinkElement = field.Element("L");
                        // A missing "L" or "D" element gives an empty string, not null.
                        var helpLink = helpLinkElement != null ? helpLinkElement.Value : string.Empty;
                        var dataElement = field.Element("D");
                        var data = dataElement != null ? dataElement.Value : string.Empty;
                        var position = CreateRect(top, bottom, left, right);
                        // Fields are added to the list of the form just created, so tables are
                        // only grouped within that form.
                        CreateOrModifyTaxField(sdkfrm.Fields, fieldNumber, fieldType, tableNumber, tableInstance, lineNumber, position, helpLink, data);
                    }
                }

                sdkTaxReturn.TaxForms.Add(sdkfrm);
            }
            return sdkTaxReturn;
        }

        /// <summary>
        /// Maps the single-letter codes exactly; lowercase letters, null and any other text all
        /// give NA.
        /// </summary>
        private static TaxFormJurisdiction GetFormJurisdiction(string attribute)
        {
            switch (attribute)
            {
                case "F":
                    return TaxFormJurisdiction.Federal;
                case "Q":
                    return TaxFormJurisdiction.Quebec;
                case "A":
                    return TaxFormJurisdiction.Alberta;
                default:
                    return TaxFormJurisdiction.NA;
            }
        }

        private static TaxFormType GetFormType(string attribute)
        {
            // Case-sensitive; a name that is not a TaxFormType member and not a number throws
            // ArgumentException, and null throws ArgumentNullException.
            return (TaxFormType)System.Enum.Parse(typeof(TaxFormType), attribute);
        }

        private static TaxFormDestination GetPrintingDestination(string value)
        {
            // Each destination element's text must name a TaxFormDestination member or hold a
            // number, otherwise Enum.Parse throws and the whole build stops.
            return (TaxFormDestination)System.Enum.Parse(typeof(TaxFormDestination), value);
        }

        private static xTaxForm CreateTaxForm(string pageName, string pageId, int pageNumber, int pageInstance, TaxFormOrientation orientation,
                TaxFormJurisdiction formJurPrint, TaxFormJurisdiction formJurEFile, TaxFormJurisdiction formJurView,
                TaxFormType formType, List<TaxFormDestination> printDest, string vectorBuffer = null)
        {
            // Count() is the LINQ character count; a null pageId makes it throw
            // ArgumentNullException before this check is reached.
            if (pageId.Count() != 3)
            {
                throw new System.ArgumentException("pageId element must have exactly 3 characters");
            }
            // Page is filled from the "pn" page number and Instance from the "pi" instance value.
            // The page number is cast to ushort, so a negative value wraps around, for example -1
            // becomes 65535.
            return new xTaxForm()
            {
                Name = pageName,
                ID = pageId,
                Page = (ushort)pageNumber,
                Instance = (short)pageInstance,
                Orientation = orientation,
                PageJurPrint = formJurPrint,
                PageJurEFile = formJurEFile,
                PageJur = formJurView,
                FormType = formType,
                PrintingDestinations = printDest,
                Markup = vectorBuffer,
                Fields = new List<xTaxField>()
            };
        }

        private static xTaxField CreateTaxField(int fieldNumber, int fieldType, short lineNumber, xPosition position, string helpLink, string data)
        {
            // A line number of 0, which is also what a missing or non-numeric "ln" gives, is
            // stored as a null Instance. Every leaf field gets Type String whatever its code.
            var field = new xTaxField() { Instance = (lineNumber == 0) ? (short?) null : lineNumber, ID = fieldNumber, Link = helpLink, Value = data, Type = FieldType.String, Position = position, Code = FormFieldCode.no_code };
            // Maps numeric field-type codes to FormFieldCode. Codes not listed, including the 0
            // left by a missing "ft", keep no_code.
            switch(fieldType)
            {
                case 224:
                    field.Code = FormFieldCode.short_text;
                    break;
                case 225:
                    field.Code = FormFieldCode.long_text_200;
                    break;
                case 226:
                    field.Code = FormFieldCode.long_text_1000;
                    break;
                case 227:
                    field.Code = FormFieldCode.long_text_4000;
                    break;
                case 232:
                    field.Code = FormFieldCode.number;
                    break;
                case 234:
                    field.Code = FormFieldCode.money;
                    break;
                case 229:
                    field.Code = FormFieldCode.date;
                    break;
                case 233:
                    field.Code = FormFieldCode.percent;
                    break;
                case 235:
                    field.Code = FormFieldCode.pull_down_list;
                    break;
                case 238:
                    field.Code = FormFieldCode.radio;
                    break;
                case 157:
                    field.Code = FormFieldCode.email_address;
                    break;
                case 21:
                    field.Code = FormFieldCode.ssn;
                    break;
                case 247:
                    field.Code = FormFieldCode.ein;
                    break;
                case 152:
                    field.Code = FormFieldCode.check;
                    break;
            }

            return field;
        }

        /// <summary>
        /// Builds a container node with Type Table10 and no value, link or position. Its Children
        /// list is where CreateOrModifyTaxField puts the table's fields.
        /// </summary>
        private static xTaxField CreateTaxTable(int tableNumber, short tableInstance)
        {
            return new xTaxField()
            {
                Instance = tableInstance,
                ID = tableNumber,
                Link = null,
                Value = null,
                Children = new List<xTaxField>(),
                Type = FieldType.Table10,
                Code = FormFieldCode.no_code,
                Position = null
            };
        }

        /// <summary>
        /// The leaf field is always built first. A tableNumber of 0 means the field goes straight
        /// into the form's list; otherwise it goes under a table node.
        /// </summary>
        private static void CreateOrModifyTaxField(List<xTaxField> fields, int fieldNumber, int fieldType, int tableNumber, short tableInstance, short lineNumber, xPosition position, string helpLink, string data)
        {
            var field = CreateTaxField(fieldNumber, fieldType, lineNumber, position, helpLink, data);

            if (tableNumber != 0)
            {
                // The search covers only top-level entries and matches type, instance and ID. Rows
                // with tn=5 ti=1 and tn=5 ti=2 therefore end up in two separate table nodes, while
                // repeated rows with tn=5 ti=1 share one.
                var table = fields.FirstOrDefault(q => q.Type == FieldType.Table10 && q.Instance == tableInstance && q.ID == tableNumber);
                if (table == null)
                {
                    table = CreateTaxTable(tableNumber, tableInstance);
                    // The new table is placed in the list where the first field that names it
                    // would have gone, so later top-level fields come after it.
                    fields.Add(table);
                }
                table.Children.Add(field);
            }
            else
            {
                fields.Add(field);
            }
        }

        private static xPosition CreateRect(int top, int bottom, int left, int right)
        {
            // Height and Width are derived values, for example top 100 and bottom 130 give Height
            // 30. Nothing checks the order of the coordinates, so a bottom above the top gives a
            // negative height.
            return new xPosition() { Top = top, Bottom = bottom, Left = left, Right = right, Height = bottom - top, Width = right - left };
        }

        /// <summary>
        /// Returns null only for a null attribute; BuildTaxReturn always passes attributes taken
        /// from Attributes(), which are not null.
        /// </summary>
        private static string StringValue(XAttribute x)
        {
            if (x == null)
            {
                return null;
            }
            return x.Value;
        }

        /// <summary>
        /// Returns null for a null attribute or for text int.TryParse rejects, such as "abc" or a
        /// value beyond the int range. Callers turn that null into 0 with ??.
        /// </summary>
        private static int? IntValue(XAttribute x)
        {
            if (x == null)
            {
                return null;
            }
            int value;
            if (int.TryParse(x.Value, out value))
            {
                return value;
            }

            return null;
        }

        /// <summary>
        /// Works the same way as IntValue but with the short range, so "40000" gives null rather
        /// than a wrapped value.
        /// </summary>
        private static short? ShortValue(XAttribute x)
        {
            if (x == null)
            {
                return null;
            }
            short value;
            if (short.TryParse(x.Value, out value))
            {
                return value;
            }

            return null;
        }


    }
}
