using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.DDM;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Utilities;
using BRINEMEX.Utilities.Tools;

namespace BRINEMEX.DDM.Report
{
    /// <summary>
    /// Represents a displayable version of a diagnostic.
    /// </summary>
    internal class DisplayableDiagnostic : IDisplayableDiagnostic
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly string[] _DescriptorTags;
        private const string _CurrencyNumericFormatRegex = @"{\d+:(C|N)[^}]*?}";
        private const string _OtherFormatArgumentRegex = @"{\d+(?!(:(C|N)))[^}]*?}";
        private const string _FormatArgumentRegex = @"{\d+[^}]*?}";
        private const string _FixLinkFormat = @" {{fixlink path='{0}'}}{1}{{/fixlink}}";
        private const string _GenericFixLinkRegex = @"(?<=fixlink\spath\s*=\s*')(~@[^']+)";
        private const string _AssignedFixLinkFormat = "{0}|{1}|{2}";

        /// <summary>
        /// Creates a displayable version of the diagnostic.
        /// </summary>
        /// <param name="diagnostic">The diagnostic to display.</param>
        protected DisplayableDiagnostic(IDiagnostic diagnostic, IDiagnosticDescriptor descriptor,
            LanguageEnum language, bool includeMessageID, bool mustIncludeDefaultSummary, bool mustExpandFixLink)
        {
            if (diagnostic == null)
            {
                throw new ArgumentNullException();
            }

            UnderlyingDiagnostic = diagnostic;
            // The descriptor can be null here, so DescriptorNull.Null stands in for it. Create
            // already swaps null for it before this constructor runs.
            Type = (descriptor ?? DescriptorNull.Null).Type;
            DescriptorID = diagnostic.DescriptorId;
            _DescriptorTags = (descriptor ?? DescriptorNull.Null).Tags.ToArray();

            // This uses descriptor.Titles directly, which requires a non-null descriptor. Create
            // guarantees one.
            var title = BuildParametrizedString(diagnostic.Arguments, descriptor.Titles, language);

            // When there is no title, the bracketed descriptor id becomes the whole title, so
            // Title is never empty.
            if (title == null || includeMessageID)
            {
                title = $"[{DescriptorID}] " + title;
            }

            // Fix links are assigned after the id prefix is added, so the prefix never passes
            // through the fix-link regex.
            Title = AssignEmbeddedFixLinks(title, diagnostic);

            var summary = BuildParametrizedString(diagnostic.Arguments, descriptor.Summaries, language);

            // A default summary is used only when the descriptor gives none and the caller asks
            // for it.
            if (summary == null && mustIncludeDefaultSummary)
            {
                summary = BuildDefaultSummary(Type, language);
            }

            if (mustExpandFixLink)
            {
                // Location comes from the underlying diagnostic, so UnderlyingDiagnostic must be
                // set before this line. A null location appends nothing.
                summary += ExpandFixLink(Location, Type, language);
            }

            Summary = AssignEmbeddedFixLinks(summary, diagnostic);
        }

        internal static IDisplayableDiagnostic Create(IDiagnostic diagnostic, IDiagnosticDescriptor descriptor,
            LanguageEnum language, bool includeMessageID, bool mustIncludeDefaultSummary, bool mustExpandFixLink)
        {
            IDisplayableDiagnostic result = null;

            if (diagnostic != null)
            {
                result = new DisplayableDiagnostic(diagnostic, descriptor ?? DescriptorNull.Null, language,
                    includeMessageID, mustIncludeDefaultSummary, mustExpandFixLink);
            }

            return result;
        }

        /// <summary>
        /// The diagnostic from which this one was copied.
        /// </summary>
        protected IDiagnostic UnderlyingDiagnostic { get; private set; }

        /// <summary>
        /// See <see cref="IDiagnostic.ApplicantId"/>.<br/>
        /// </summary>
        public int ApplicantID => UnderlyingDiagnostic.ApplicantID;

        /// <summary>
        /// See <see cref="IDiagnostic.Type"/>.<br/>
        /// </summary>
        public DiagnosticType Type { get; private set; }

        /// <summary>
        /// See <see cref="IDiagnostic.Jurisdiction"/>.<br/>
        /// </summary>
        public TaxJurisdiction? Jurisdiction => UnderlyingDiagnostic.Jurisdiction;

        /// <summary>
        /// See <see cref="IDiagnostic.DescriptorId"/>.<br/>
        /// </summary>
        public string DescriptorID { get; private set; }

        /// <summary>
        /// Gets the descriptor tags of the current diagnostic.
        /// </summary>
        public IEnumerable<string> DescriptorTags => _DescriptorTags ?? Enumerable.Empty<string>();

        /// <summary>
        /// See <see cref="IDiagnostic.FetchLocalizedTitle"/>.<br/>
        /// May not be <b>null</b> or empty.
        /// </summary>
        public string Title { get; private set; }

        /// <summary>
        /// See <see cref="IDiagnostic.FetchLocalizedSummary"/>.<br/>
        /// May not be <b>null</b> or empty.
        /// </summary>
        public string Summary { get; private set; }

        /// <summary>
        /// See <see cref="IDiagnostic.Details"/>.<br/>
        /// </summary>
        public string Details { get; private set; }

        /// <summary>
        /// See <see cref="IDiagnostic.GetLocation"/>.<br/>
        /// May not be <b>null</b>.
        /// </summary>
        public ILocation Location => UnderlyingDiagnostic.GetLocation;

        /// <summary>
		/// Builds a localized <see cref="string"/> based on the inputted <see cref="LanguageEnum">Language</see>.<br/>
		/// If a translation does not exit for the active <see cref="LanguageEnum">Language</see>, default to the one specified in <see cref="ConfigValues">Config Values.</see>
        /// </summary>
        /// <returns>The localized string</returns>
        /// <param name="dictionary">The strings by language.</param>
        /// <param name="language">The active output <see cref="LanguageEnum">Language</see></param>
        protected static string GetLocalizedString(IDictionary<LanguageEnum, string> dictionary, LanguageEnum language)
        {
            string result = null;

            // Falls back to the configured default language only when the requested language has
            // no entry. An empty-string entry is not replaced by the default and comes back as
            // null.
            if ((dictionary != null) && (!dictionary.TryGetValue(language, out result)) && language != DefaultLanguage)
            {
                dictionary.TryGetValue(DefaultLanguage, out result);
            }

            // Global values are substituted with an empty item set before the empty check, so a
            // null or empty result becomes null.
            result = ContentFormatter.SubstituteGlobalValues(result, Enumerable.Empty<IGlobalItem>());

            if (string.IsNullOrEmpty(result))
            {
                return null;
            }

            return result;
        }

        /// <summary>
        /// Populates the parameter values into the occurences in the string.
        /// </summary>
        /// <returns>The parametrized string.</returns>
        /// <param name="args">The parameters.</param>
        /// <param name="dictionary">The dictionary of strings.</param>
        /// <param name="language">the output language.</param>
        protected static string BuildParametrizedString(
            object[] args,
            IDictionary<LanguageEnum, string> dictionary, 
            LanguageEnum language)
        {
            string result = null;
            string str = GetLocalizedString(dictionary, language);

            // With no arguments the localized string is returned as is, so literal braces are
            // never passed to string.Format.
            if (str != null && args != null && args.Length > 0)
            {
                try
                {
                    // Pass one formats only the C and N placeholders, such as "{0:C2}". It uses
                    // fr-CA for French and en-CA for every other language.
                    result = Regex.Replace(str, _CurrencyNumericFormatRegex, match =>
                    {
                        // Each match formats against its own copy of the arguments, so a string
                        // converted to decimal here never changes args for other matches or for
                        // pass two.
                        var currentArgs = new object[args.Length];
                        Array.Copy(args, currentArgs, args.Length);

                        var value = match.Value;
                        var index = value.IndexOf(':');
                        int paramIndex = 0;

                        // Only a string argument that parses as a number becomes a decimal. For
                        // example, "1234.5" with {0:N2} gives "1,234.50" in en-CA. An index out of
                        // range leaves the arguments unchanged, and string.Format then throws.
                        if (index > 1 && int.TryParse(value.Substring(1, index - 1), out paramIndex) && paramIndex < currentArgs.Length)
                        {
                            var argText = currentArgs[paramIndex] as string;

                            if (argText != null)
                            {
                                var number = language == LanguageEnum.French && decimal.TryParse(argText, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.GetCultureInfo("fr-CA"), out decimal frenchNumber)
                                    ? frenchNumber
                                    : TryConvertToDecimal(argText);

                                if (number.HasValue)
                                {
                                    currentArgs[paramIndex] = number.Value;
                                }
                            }
                        }

                        if (language == LanguageEnum.French)
                        {
                            return string.Format(System.Globalization.CultureInfo.GetCultureInfo("fr-CA"), value, currentArgs);
                        }

                        return string.Format(System.Globalization.CultureInfo.GetCultureInfo("en-CA"), value, currentArgs);
                    });

                    // numeric formatting substitution above can fail if the arguments
                    // aren't in the proper order in the string, for example: "{2} {1} {0}".
                    // This condition is intended to catch that and substitute the formattable
                    // arguments in-order first, so that the in-order/sequental substitution
                    // performed above will build the correct string rather than combining
                    // incorrect matches into weird words like "tloGaxT". Note that this is an
                    // edge case that probably shouldn't be encouraged, since the overall order of the
                    // parameters doesn't really matter; e.g. "Dependant {1} income {2} {0}"

                    if (result == null)
                    {
                        // Pass two formats the remaining placeholders with the current culture.
                        // The lookahead excludes C and N specifiers, so the placeholders from pass
                        // one are not matched again.
                        result = Regex.Replace(str, _OtherFormatArgumentRegex, match=> string.Format(match.Value, args));
                    }
                    else
                    {
                        result = Regex.Replace(result, _OtherFormatArgumentRegex, match => string.Format(match.Value, args));
                    }
                }
                finally
                {
                    // If an exception is thrown before any result is set, the finally block still
                    // sets the raw localized string as the result, but the exception still
                    // propagates.
                    if (result == null)
                    {
                        result = str;
                    }
                }
            }

            return result ?? str;
        }

        /// <summary>
        /// Tries to parse a number in <em>String</em> format and returns a <see cref="Nullable"/>
        /// instance containning the parsed <see cref="Decimal"/> Number.<br/>
        /// Returns <b>null</b> if parsing fails.<br/>
        /// Parsing aborts if any character is a letter, in which case, parsing is known to be impossible.
        /// </summary>
        /// <returns>An instance containing the parsed <see cref="Decimal"/> or <b>null</b> if parsing failed.</returns>
        /// <param name="source">The string representation of a number.</param>
        private static decimal? TryConvertToDecimal(string source)
        {
            decimal? result = null;

            if (!string.IsNullOrEmpty(source))
            {
                //if no letters in value
                if (!source.Any(c => char.IsLetter(c)))
                {
                    try
                    {
                        //parse using en-CA
                        if (decimal.TryParse(source, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.GetCultureInfo("en-CA"), out decimal number))
                        {
                            result = number;
                        }
                        //parse using fr-CA
                        else if (decimal.TryParse(source, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.GetCultureInfo("fr-CA"), out number))
                        {
                            result = number;
                        }
                        //parse using the current culture
                        else if (decimal.TryParse(source, out number))
                        {
                            result = number;
                        }
                    }
                    catch
                    {
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Builds the default summary for the specified <see cref="DiagnosticType">type</see>.
        /// </summary>
        /// <returns>The default summary for the specified <see cref="DiagnosticType">type</see>.</returns>
        /// <param name="type">The <see cref="DiagnosticType"/></param>
        /// <param name="language">Language.</param>
        protected static string BuildDefaultSummary(DiagnosticType type, LanguageEnum language)
        {
            string result = null;
            // When a type has more than one blocking kind, blocking calculation takes priority
            // over filing, and filing over electronic filing.
            if (type.IsDiagnosticBlockingCalc())
            {
                result = Resolver.Get("DDMStrings.DefaultSummary_BlocksCalc", language);
            }
            else if (type.IsDiagnosticBlockingFiling())
            {
                result = Resolver.Get("DDMStrings.DefaultSummary_BlocksFiling", language);
            }
            else if (type.IsDiagnosticBlockingElectronicFiling())
            {
                result = Resolver.Get("DDMStrings.DefaultSummary_BlocksElectronicFiling", language);
            }

            // Falls back to the generic default summary when the type blocks nothing or the
            // specific string resolves to null.
            return result ?? Resolver.Get("DDMStrings.DefaultSummary", language);
        }

        /// <summary>
        /// Expands the fixLink.
        /// </summary>
        /// <returns>The fix link.</returns>
        /// <param name="location">The location the link points to.</param>
        /// <param name="type">The <see cref="DiagnosticType"/> which determines whether the fix link is a review link or a fix link.</param>
        /// <param name="language">The <see cref="LanguageEnum">output language</see>.</param>
        private static string ExpandFixLink(ILocation location, DiagnosticType type, LanguageEnum language)
        {
            string result = null;

            if (location != null)
            {
                // Errors get a "fix" label and every other type gets a "review" label. The link
                // path is the printed location.
                var text = Resolver.Get(type.IsError() ? "DDMStrings.ClickHereToFix" : "DDMStrings.ClickHereToReview", language);
                // The format starts with a space, so the link is separated from the summary text
                // it is appended to.
                result = string.Format(_FixLinkFormat, IDT.PrintLocation(location), text);
            }

            return result;
        }

        /// <summary>
        /// Assigns the correct Applicant ID and DisplayType on all embedded fix links, via Regex.Replace.
        /// </summary>
        /// <param name="text">The text containing the span tags; text could be <b>null</b>.</param>
        /// <param name="diagnostic">The diagnostic being processed; if <b>null</b> parameter is unchanged.</param>
        /// <returns>The corrected text.</returns>
        private static string AssignEmbeddedFixLinks(string text, IDiagnostic diagnostic)
        {
            var spannedText = text;

            if (!string.IsNullOrEmpty(text) && diagnostic != null)
            {
                // Rewrites each fixlink path that begins with "~@" as "applicantID|1|path". Paths
                // without that prefix are left alone.
                spannedText = Regex.Replace(text, _GenericFixLinkRegex, match =>
                {
                    return string.Format(_AssignedFixLinkFormat, diagnostic.ApplicantID, 1, match.Value);
                });
            }

            return spannedText;
        }

        /// <summary>
        /// The default language.
        /// </summary>
        /// <value>The default language.</value>
        protected static LanguageEnum DefaultLanguage
        {
            get { return ConfigValues.Instance.Language; }
        }
    }

    internal class FilingErrorReportSection : ReportSection
    {
        protected readonly IDictionary<int, FilingErrorTemplateReportItem> Templates = new Dictionary<int, FilingErrorTemplateReportItem>();

        internal FilingErrorReportSection(string sectionId, string itemId, IDDMReportContext ddmContext) : base(sectionId, null, null)
        {
            // An item id is required because every template id starts with it.
            if(string.IsNullOrWhiteSpace(itemId))
            {
                throw new ArgumentNullException();
            }

            ItemId = itemId;
            DDMContext = ddmContext;
        }

        protected string ItemId { get; private set; }
        protected IDDMReportContext DDMContext { get; private set; }

        internal override void AddDiagnostic(IDisplayableDiagnostic diagnostic)
        {
            if (diagnostic != null)
            {
                var key = FilingErrorTemplateReportItem.GenerateHashCode(diagnostic);

                if (!Templates.TryGetValue(key, out var template))
                {
                    template = new FilingErrorTemplateReportItem(ItemId, diagnostic, DDMContext);
                    Templates.Add(key, template);
                }

                // Every diagnostic is added as a clone of the template for its key. The template
                // itself is stored only the first time the key appears.
                AddReportItem(template.Clone(diagnostic));
            }
        }

        protected override void BuildStepOrganizeParts()
        {
            // Groups the non-template items by the same key that AddDiagnostic uses for Templates,
            // so each template lines up with the items cloned from it.
            var itemsByTemplate = _ReportItems.Where(x => !x.Template).ToLookup(x => FilingErrorTemplateReportItem.GenerateHashCode(x));

            if (itemsByTemplate.Any())
            {
                foreach (var applicantTemplates in Templates.GroupBy(x=>x.Value.ApplicantID).OrderBy(x=>x.Key))
                {
                    // This cast truncates IDs that do not fit in a short. GenerateHashCode has
                    // already rejected such IDs with Convert.ToInt16.
                    var appId = (short)applicantTemplates.Key;

                    // An applicant element with id 0 is added ahead of each applicant's own
                    // section, one per distinct ApplicantID.
                    _Children.Add(new ReportSectionElement("Applicant", (short)0));

                    var applicantSection = new ReportSectionElement("Applicant", appId,
                        new ReportSectionElement("Name", null, new ReportSectionValue(1, ApplicantSelector(appId))));

                    foreach (var keyValuePair in applicantTemplates)
                    {
                        // Indexing an ILookup with a key it does not hold gives an empty sequence,
                        // not an exception. The Any check below then skips templates that have no
                        // items.
                        var result = itemsByTemplate[keyValuePair.Key];

                        if (result.Any())
                        {
                            applicantSection.AddChild(keyValuePair.Value);

                            result.ToList().ForEach(x =>
                            {
                                applicantSection.AddChild(x);
                            });
                        }
                    }

                    _Children.Add(applicantSection);
                }
            }
        }

        private static FilingServiceType? FindService(IDisplayableDiagnostic diagnostic)
        {
            FilingServiceType? result = null;

            // Tags are checked in order and a later match overwrites an earlier one, so the last
            // matching tag wins. Tags that are not FilingServiceType names are ignored.
            foreach (var tag in diagnostic.DescriptorTags)
            {
                if (System.Enum.TryParse(tag, out FilingServiceType type))
                {
                    switch (type)
                    {
                        // AT1 counts only for Alberta. TP1General and CO17 count only for Quebec.
                        // The continue statements skip the CRA check below.
                        case FilingServiceType.AT1:
                            if (diagnostic.Jurisdiction != TaxJurisdiction.AB)
                            {
                                continue;
                            }

                            result = type;
                            continue;
                        case FilingServiceType.TP1General:
                        case FilingServiceType.CO17:
                            if (diagnostic.Jurisdiction != TaxJurisdiction.QC)
                            {
                                continue;
                            }

                            result = type;
                            continue;
                    }

                    // Every other service counts only when the jurisdiction is CRA or has no
                    // value.
                    if (diagnostic.Jurisdiction.HasValue && diagnostic.Jurisdiction.Value != TaxJurisdiction.CRA)
                    {
                        continue;
                    }

                    result = type;
                }
            }

            return result;
        }

        protected enum FilingServiceType : byte
        {
            T1General = 0x0,
            T1013 = 0x1,
            T1135 = 0x2,
            TP1General = 0x3,
            T2General = 0x4,
            RetrieveT2WAC = 0x5,
            CO17 = 0x6,
            AT1 = 0x7
        }

        protected class FilingErrorTemplateReportItem : TemplateReportItem, IEquatable<FilingErrorTemplateReportItem>
        {
            internal FilingErrorTemplateReportItem(string prefix, IDisplayableDiagnostic template,
                IDDMReportContext ddmContext) : base(BuildSpecificItemId(prefix, template, ddmContext))
            {
                ApplicantID = template.ApplicantID;
                Jurisdiction = template.Jurisdiction ?? TaxJurisdiction.CRA;
                DDMContext = ddmContext;
            }

            private static string BuildSpecificItemId(string prefix, IDisplayableDiagnostic diagnostic, IDDMReportContext ddmContext)
            {
                var builder = new StringBuilder();
                builder.Append(prefix);

                // From tax year 2017 on, the item id is the prefix plus the filing service name. A
                // diagnostic with no service gets the bare prefix. Earlier years use FED, T1135 or
                // the provincial jurisdiction name.
                if(diagnostic != null && ddmContext.TaxYear > 2016)
                {
                    var service = FindService(diagnostic);

                    if(service != null)
                    {
                        builder.Append(service.ToString());
                    }
                }
                else if(diagnostic != null)
                {
                    var name = "FED";

                    // Before 2017, a CRA diagnostic or one with no jurisdiction is filed under FED
                    // unless it is tagged T1135.
                    if((diagnostic.Jurisdiction ?? TaxJurisdiction.CRA) == TaxJurisdiction.CRA)
                    {
                         if(diagnostic.DescriptorTags.Contains("T1135"))
                        {
                            name = "T1135";
                        }
                    }
                    else
                    {
                        name = diagnostic.Jurisdiction.ToString();
                    }

                    builder.Append(name);
                }

                return builder.ToString();
            }

            //I did not call base.Equals for performance sake
            public override bool Equals(object obj)
            {
                return Equals(obj as FilingErrorTemplateReportItem);
            }

            public override int GetHashCode()
            {
                return GenerateHashCode(this);
            }

            public static int GenerateHashCode(IDisplayableDiagnostic diagnostic)
            {
                var result = 0;

                if (diagnostic != null)
                {
                    var applicantBytes = Convert.ToInt16(diagnostic.ApplicantID);
                    var jurisdictionByte = Convert.ToByte(diagnostic.Jurisdiction ?? TaxJurisdiction.CRA);
                    // A diagnostic with no matching filing service falls back to 0, the same byte
                    // as T1General, so both share one key.
                    var serviceByte = (byte)FindService(diagnostic).GetValueOrDefault();
                    // Packs the key into four bytes: two for the applicant, then jurisdiction,
                    // then service. ApplicantID must fit in a short, or Convert.ToInt16 throws
                    // OverflowException. With BitConverter on a little-endian machine, applicant
                    // 3, jurisdiction byte 2 and service 7 give 0x07020003.
                    var unit = BitConverter.GetBytes(applicantBytes).Concat(new[] { jurisdictionByte, serviceByte }).ToArray();
                    result = BitConverter.ToInt32(unit, 0);
                }

                return result;
            }

            /// <summary>
            /// The filing that this report will target.
            /// </summary>
            /// <value>The DDM context.</value>
            public IDDMReportContext DDMContext { get; protected set; }

            /// <summary>
            /// Two templates are equal when their packed keys match, so equality follows
            /// GenerateHashCode.
            /// </summary>
            public bool Equals(FilingErrorTemplateReportItem other)
            {
                return other != null && other.GetHashCode() == GetHashCode();
            }
        }
    }
}
