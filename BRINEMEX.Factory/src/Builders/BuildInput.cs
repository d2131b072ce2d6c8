/*
 * Collects the settings for one form input and turns them into a list of validation entries.
 * SetInputType picks the input kind and fills in width, hint content, mask, regex or range for the
 * kinds it knows. It then derives ValueType from that kind. SetValidation replaces entries of one
 * validation type directly, converting the value by category. Complete then adds entries from the
 * Min, Max, Mask, Regex, Required and Value fields for any type not yet present, and sets
 * Completed. So an entry added through SetValidation before Complete wins over the matching field.
 */
using System.Collections.Generic;
using System.Linq;
using BRINEMEX.Factory.Objects;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Factory.Builders
{
    public class BuildInput : BuildItem
    {
        /// <summary>
        /// Filled by SetValidation and by Complete; Complete adds an entry for a type only when no
        /// entry of that type is present yet.
        /// </summary>
        public List<IValidationProperty> Validation = new List<IValidationProperty>();
        public List<IOption> Options = new List<IOption>();
        public override bool IsInput => true;
        public bool IsEnabled = true;
        public bool IsVisible = true;
        /// <summary>
        /// Set at the end of SetInputType from the chosen kind. It converts each stored validation
        /// value except those forced to integer, string or boolean.
        /// </summary>
        public ValType ValueType { get; set; }
        public object Value;
        /// <summary>
        /// Min and Max hold raw values. Complete converts them to integer for Check inputs and to
        /// ValueType otherwise, so a Check input with Max 1 stores integer 1.
        /// </summary>
        public object Min;
        public object Max;
        public string Regex;
        public string Mask;
        /// <summary>
        /// Nullable so that leaving it unset adds no Required entry, while an explicit false still
        /// adds an entry holding false.
        /// </summary>
        public bool? Required;

        public bool Completed;

        /// <summary>
        /// Should be called at the end of every input definition.
        /// Adds validation entries from the values that were set,
        /// unless an entry of the same type already exists,
        /// and marks the input as completed.
        /// </summary>
        public void Complete()
        {
            // Each check looks for any entry of the type, whatever its relevance, so a Maximum
            // added earlier through SetValidation stays and Max is ignored. Example: after
            // SetInputType(Percent), Max holds 100.0; with no Maximum entry yet, it becomes one
            // converted to the ValueType derived for Percent.
            if (Max != null && !Validation.Any(q => q.Type == ValueValidationType.Maximum))
                Validation.Add(new ValidationProperty(ValueValidationType.Maximum,
                    (ValueType == ValType.Check
                        ? Conversion.ConvertToInteger(Max)
                        : Conversion.ConvertTo(ValueType, Max))));
            if (Min != null && !Validation.Any(q => q.Type == ValueValidationType.Minimum))
                Validation.Add(new ValidationProperty(ValueValidationType.Minimum,
                    (ValueType == ValType.Check
                        ? Conversion.ConvertToInteger(Min)
                        : Conversion.ConvertTo(ValueType, Min))));
            if (Mask != null && !Validation.Any(q => q.Type == ValueValidationType.Mask))
                Validation.Add(new ValidationProperty(ValueValidationType.Mask, Mask));
            if (Regex != null && !Validation.Any(q => q.Type == ValueValidationType.Regex))
                Validation.Add(new ValidationProperty(ValueValidationType.Regex, Regex));
            if (Required.HasValue && !Validation.Any(q => q.Type == ValueValidationType.Required))
                Validation.Add(new ValidationProperty(ValueValidationType.Required, Required));
            // The default value is converted with ValueType even for Check inputs, unlike Min and
            // Max.
            if (Value != null && !Validation.Any(q => q.Type == ValueValidationType.Default))
                Validation.Add(new ValidationProperty(ValueValidationType.Default,
                    Conversion.ConvertTo(ValueType, Value)));
            Completed = true;
        }

        public void SetValidation(ValueValidationType type, object value, string desc = null, string param = null)
        {
            // Only entries of this type whose Relevance reports Null are removed. Entries of the
            // same type carrying a relevance stay, and the new entry is added beside them.
            Validation.RemoveAll(q => q.Type == type && q.Relevance.Null);
            switch (type)
            {
                case ValueValidationType.Minimum:
                case ValueValidationType.Maximum:
                case ValueValidationType.Equal:
                case ValueValidationType.LessOrEqual:
                case ValueValidationType.Shortest:
                case ValueValidationType.Longest:
                    // Range and length limits follow the same rule as Complete: integer for Check
                    // inputs, ValueType otherwise.
                    Validation.Add(new ValidationProperty(type,
                        ValueType == ValType.Check
                            ? Conversion.ConvertToInteger(value)
                            : Conversion.ConvertTo(ValueType, value), desc, null, param));
                    break;
                case ValueValidationType.Regex:
                case ValueValidationType.Mask:
                    Validation.Add(new ValidationProperty(type, Conversion.ConvertToString(value), desc, null, param));
                    break;
                case ValueValidationType.Required:
                case ValueValidationType.Disable:
                case ValueValidationType.Hide:
                case ValueValidationType.Uncheck:
                    // These flag-like types store the boolean returned by ConvertToBooleanSafe.
                    Validation.Add(new ValidationProperty(type, Conversion.ConvertToBooleanSafe(value), desc, null,
                        param));
                    break;
                case ValueValidationType.Default:
                    Validation.Add(new ValidationProperty(type, Conversion.ConvertTo(ValueType, value), desc, null,
                        param));
                    break;
                case ValueValidationType.EqualDate:
                    Validation.Add(new ValidationProperty(type, Conversion.ConvertTo(ValueType, value), desc, null,
                        param));
                    break;
                case ValueValidationType.EqualTime:
                    Validation.Add(new ValidationProperty(type, Conversion.ConvertTo(ValueType, value), desc, null,
                        param));
                    break;
                case ValueValidationType.LongestDecimal:
                case ValueValidationType.ShortestDecimal:
                case ValueValidationType.ClearParent:
                case ValueValidationType.SkipsToRow:
                    // These types store a count or index, so the value becomes an integer whatever
                    // ValueType is.
                    Validation.Add(new ValidationProperty(type, Conversion.ConvertToInteger(value), desc, null, param));
                    break;
                default:
                    // Any type not listed is converted with ValueType, the same as Default,
                    // EqualDate and EqualTime.
                    Validation.Add(new ValidationProperty(type, Conversion.ConvertTo(ValueType, value), desc, null,
                        param));
                    break;
            }
        }

        /// <summary>
        /// Kinds not listed in the switch keep whatever Width, Mask, Content, Min, Max and Regex
        /// they already had. Listed kinds overwrite only the fields they name.
        /// </summary>
        public void SetInputType(InputType type)
        {
            Type = type;

            switch (type)
            {
                case InputType.Text:
                    Width = 250;
                    break;
                case InputType.Country:
                    Width = 40;
                    break;
                case InputType.TaxAmount:
                    // The mask depends on the tax type in the shared ConfigValues instance, read
                    // at the time of this call.
                    Mask = ConfigValues.Instance.TaxType == TaxTypeEnum.SelfAssessed ? "#10.2" : "#12.0";
                    Width = 140;
                    break;
                case InputType.TaxPercent:
                    Width = 100;
                    break;
                case InputType.AmountPercent:
                    Width = 120;
                    break;
                case InputType.IdentifierPercent:
                    Mask = ConfigValues.Instance.TaxType == TaxTypeEnum.SelfAssessed ? "8" : "8";
                    Width = 80;
                    break;
                case InputType.Identifier:
                    Width = 180;
                    break;
                case InputType.Check:
                    Width = 80;
                    break;
                case InputType.Percent:
                    Content = "%";
                    // Sets a 0 to 100 range as doubles, which Complete later turns into Minimum
                    // and Maximum entries unless such entries already exist.
                    Min = double.Parse("0");
                    Max = double.Parse("100");
                    Mask = ConfigValues.Instance.TaxType == TaxTypeEnum.SelfAssessed ? "4" : "3";
                    Width = 80;
                    break;
                case InputType.Verify:
                    Width = 30;
                    break;
                case InputType.TextArea:
                    Width = 500;
                    break;
                case InputType.Email:
                    // Mask becomes an empty string rather than null, so Complete still adds a Mask
                    // entry holding the empty string.
                    Mask = "";
                    Regex = "^[a-zA-Z0-9_.+-]+@[a-zA-Z0-9-]+\\.[a-zA-Z0-9-.]+$";
                    Content = "example@host.com";
                    Width = 180;
                    break;
                case InputType.Url:
                    Mask = "";
                    // The pattern matches a host name ending in one of the listed domains, with
                    // an optional scheme prefix, port and path, so the hint itself passes it.
                    Regex = "^(https?://)?[a-zA-Z0-9\\-\\.]+\\.(com|org|net|mil|edu|COM|ORG|NET|MIL|EDU)(:\\d+)?(/\\S*)?$";
                    Content = "http://www.example.com";
                    Width = 180;
                    break;
                case InputType.File:
                    Mask = "";
                    Content = "/path/to/file.ext";
                    Width = 180;
                    break;
                case InputType.Phone:
                    Mask = "(###) ###-####";
                    Content = "(000) 000-0000";
                    Width = 180;
                    break;
                case InputType.PostalCode:
                    Mask = ">l1#>l1 #>l1#";
                    Content = "H2T 2T4";
                    Width = 120;
                    break;
                case InputType.SocialInsuranceNumber:
                    // Dashes are optional in the pattern, so both 123456789 and 123-456-789 match.
                    Regex = "^\\d{3}-?\\d{3}-?\\d{3}$";
                    Mask = "###-###-###";
                    Content = "000-000-000";
                    Width = 80;
                    break;
                case InputType.Integer:
                    Mask = "#10";
                    Content = "";
                    Width = 120;
                    break;
            }

            // ValueType is read from Type after the switch. The switch never uses it, but Complete
            // and SetValidation rely on it being set here.
            ValueType = Type.ValueEnum();
        }

        public void SetInputType(KeywordDataType keywordDataType)
        {
            // Maps the keyword data type to an input kind through InputLegacy and applies the same
            // defaults.
            SetInputType(keywordDataType.InputLegacy());
        }
    }
}
