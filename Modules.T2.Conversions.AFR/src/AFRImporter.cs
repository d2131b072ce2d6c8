/*
 * Turns an AFR XML file into CoreFormat binary records in three stages. First, a year-specific
 * XSLT, loaded once in the constructor, renders the XML as JSON text, which is parsed into a
 * JObject. Next, the AFR field healer cleans that object, and ConvertFieldsToRecords maps named
 * fields onto keyword groups through a BinaryRecordFactoryEx. Last, HealRecords rewrites
 * jurisdiction and state records. The same read and heal steps also back the IConvertTo entry
 * points, which can return the healed JObject or one value picked out of it by the context's
 * JSONPATH.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Xsl;
using Modules.T2.Conversions.AFR.Helpers;
using Newtonsoft.Json.Linq;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.Infrastructure.Keywords;
using BRINEMEX.IO;
using BRINEMEX.IO.Conversions;
using BRINEMEX.IO.Tools;
using BRINEMEX.Keywords.Binary;
using BRINEMEX.Utilities.Tools;
using static BRINEMEX.IO.Extensions.IImportContextExtensions;

namespace Modules.T2.Conversions.AFR
{
    /// <summary>
    /// Imports T2 AFR data through a JSON structured intermediate format and converts
    /// it to CoreFormat.
    /// <para>Contains methods exposed to a converter factory.</para>
    /// </summary>
    [DebuggerDisplay("{_DebuggerDisplay,nq}")]
    public class AFRImporter :
        BinaryRecordImporter,
        IConvertTo<IEnumerable<IBinaryRecord>>,
        IConvertTo<JObject>,
        IConvertTo<string>
    {
        /// <summary>
        /// The transform stream for the given year is requested once here and compiled into XSL, so
        /// every file read by this instance reuses the same XSLT. YearNamespace is left null unless
        /// one of the Create factories sets it.
        /// </summary>
        public AFRImporter(string name, short year, Func<short, Stream> getTransform) : base(name)
        {
            this.TaxYear = year;
            var xslStream = getTransform(year);
            this.XSL = new XTransform(xslStream, new XsltSettings(), Configure.EmbeddedResolver.Value);
        }

        /// <summary>
        /// Sets both TaxYear and the namespace AFRSpec derives from the year, so IsSupported can
        /// later match a provider on either value.
        /// </summary>
        public static IPartialImporter Create(string name, short year, Func<short, Stream> getTransform)
        {
            return new AFRImporter(name, year, getTransform)
            {
                YearNamespace = AFRSpec.GetNamespace(year),
            };
        }

        /// <summary>
        /// Returns null when AFRSpec.GetYear cannot map the namespace to a year, so callers must
        /// check the result. In that case no transform is requested at all.
        /// </summary>
        public static IPartialImporter Create(string name, string ns, Func<short, Stream> getTransform)
        {
            IPartialImporter obj = null;
            var year = AFRSpec.GetYear(ns);
            if (year != null)
            {
                obj = new AFRImporter(name, year.Value, getTransform)
                {
                    YearNamespace = ns,
                };
            }
            return obj;
        }

        #region Importer

        /// <summary>
        /// The tax year.
        /// </summary>
        public short TaxYear { get; private set; }

        /// <summary>
        /// Only assigned through the Create object initializers, so an instance built with the
        /// constructor alone keeps it null.
        /// </summary>
        public string YearNamespace { get; private set; }

        private XTransform XSL { get; set; }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _DebuggerDisplay
        {
            // Shows the importer name followed by the year, for example a name of "x" with year
            // 2021 displays as "x 2021".
            get { return $"{Name} {TaxYear}"; }
        }

        /// <summary>
        /// A provider qualifies only if the base check passes and it is an AFRFileProvider. Its
        /// year or its namespace then has to match this importer, and one match is enough, so a
        /// provider whose namespace matches is accepted even when its TaxYear differs.
        /// </summary>
        public override bool IsSupported(IFileProviderEx provider)
        {
            var supported = base.IsSupported(provider) && provider is AFRFileProvider;
            if (supported)
            {
                var afrprovider = provider as AFRFileProvider;
                supported &= provider.TaxYear == TaxYear || afrprovider.YearNamespace == YearNamespace;
            }
            return supported;
        }

        /// <summary>
        /// Throws UnsupportedFile before touching the stream when IsSupported fails. The whole XML
        /// document is loaded inside the StreamBookmark scope, and the XSLT text output must be one
        /// JSON object, otherwise JObject.Parse throws.
        /// </summary>
        protected JObject ReadFields(IFileProviderEx provider, IImportContext context)
        {
            if (!IsSupported(provider))
            {
                throw new ConversionException(ConversionErrorCode.UnsupportedFile);
            }
            JObject fields = null;
            using (StreamBookmark.Rewind(provider.UnderlyingStream))
            {
                var xml = XDocument.Load(provider.UnderlyingStream);
                fields = JObject.Parse(XSL.TransformToText(xml));
            }

            return fields;
        }

        /// <summary>
        /// Fields are healed before they are mapped, so every keyword built below sees cleaned
        /// values; swapping these two steps would feed raw transform output to the record factory.
        /// </summary>
        protected override IEnumerable<IBinaryRecord> ReadRecords(IFileProviderEx provider, IImportContext context)
        {
            var fields = ReadFields(provider, context);

            // Clean the fields using the healer (not a tax data healer similar to what
            // we see in other areas of the converters.
            fields = HealFields(fields, context);

            // Create binary records from the cleaned fields.
            return ConvertFieldsToRecords(fields, context);
        }

        /// <summary>
        /// Heals the fields read from the file.
        /// </summary>
        /// <param name="fields"></param>
        /// <param name="context"></param>
        protected JObject HealFields(JObject fields, IImportContext context)
        {
            // A new healer is created for each call, so no healing state carries over from one
            // import to the next.
            var healer = new DataHealerT2.AFRFieldsHealer();
            return healer.HealFields(fields, context);
        }

        /// <summary>
        /// ConvertFieldsToRecords 
        /// </summary>
        /// <param name="fields"></param>
        /// <param name="context"></param>
        protected IEnumerable<IBinaryRecord> ConvertFieldsToRecords(JObject fields, IImportContext context)
        {

            // Builds the groups in a fixed order and appends each group's built records to one
            // list. A JObject indexer returns null for a property the transform did not emit, so a
            // missing field reaches AddKeyword as null rather than throwing here.
            List<IBinaryRecord> records = new List<IBinaryRecord>();

            // Both the keyword dictionary and the formatter come from the context. The formatter
            // is null when the context carries none, and it is passed to the factory as is.
            var dictionary = KeywordDictionaryStore.GetDictionary(context);
            var formatter = GetFieldFormatter(context);
            var factory = new BinaryRecordFactoryEx(dictionary, formatter);

            records.AddRange(factory.StartGroup(BRINEMEX_TX.CIPC_NAME)
                .SetGroupHeader(BRINEMEX_TX.CIPC_NAME_EFF_DATE, 1)
                .AddKeyword(BRINEMEX_TX.CIPC_NUM, fields["XACCOUNT"])
                .Build());

            records.AddRange(factory.StartGroup(BRINEMEX_TX.FED_TAX_TRACK)
                .SetGroupHeader(BRINEMEX_TX.FED_DIV_REFUND_TRACK_YEAR, 2)
                .AddKeyword(BRINEMEX_TX.FED_DIV_REFUND_TRACK_YEAR_END, fields["XYEAREND"])
                .AddKeyword(BRINEMEX_TX.FED_RDTOH_FOR_YEAR, fields["XRDTOH_CF"])
                .AddKeyword(BRINEMEX_TX.FED_PART_IV_TAX_REFUNDABLE_YEAR, fields["DIVREFUND"])
                .AddKeyword(BRINEMEX_TX.FED_ERDTOH_FOR_YEAR, fields["ERDTOH_CF"])
                .AddKeyword(BRINEMEX_TX.FED_ERDTOH_REFUND_FOR_YEAR, fields["ELIGDIVREFUND"])
                .AddKeyword(BRINEMEX_TX.FED_NERDTOH_FOR_YEAR, fields["NERDTOH_CF"])
                .AddKeyword(BRINEMEX_TX.FED_NERDTOH_REFUND_FOR_YEAR, fields["NONELIGDIVREFUND"])
                .Build());

            // The three ADDRESS groups use headers 1, 2 and 3 for the head office, mailing and
            // location fields. The same three numbers are reused for the ADDRESS_DATE_TIME
            // branches at the end of this method, which pairs each address with its dates.
            records.AddRange(factory.StartGroup(BRINEMEX_TX.ADDRESS)
                .SetGroupHeader(BRINEMEX_TX.ADDRESS_EFF_DATE, 1)
                .AddKeyword(BRINEMEX_TX.ADDRESS_LINE_1, fields["XHEAD_OFF_ADDR1"])
                .AddKeyword(BRINEMEX_TX.ADDRESS_CITY, fields["XHEAD_OFF_CITY"])
                .AddKeyword(BRINEMEX_TX.ADDRESS_JURIS_CODE, fields["XHEAD_OFF_PROV"])
                .AddKeyword(BRINEMEX_TX.ADDRESS_STATE, fields["XHEAD_OFF_STATE"])
                .AddKeyword(BRINEMEX_TX.ADDRESS_POST_CODE, fields["XHEAD_OFF_POSTCODE"])
                .AddKeyword(BRINEMEX_TX.ADDRESS_ZIP_CODE, fields["XHEAD_OFF_ZIPCODE"])
                .Build());

            records.AddRange(factory.StartGroup(BRINEMEX_TX.ADDRESS)
                .SetGroupHeader(BRINEMEX_TX.ADDRESS_EFF_DATE, 2)
                .AddKeyword(BRINEMEX_TX.ADDRESS_LINE_1, fields["XMAIL_ADDR01"])
                .AddKeyword(BRINEMEX_TX.ADDRESS_CITY, fields["XMAIL_CITY"])
                .AddKeyword(BRINEMEX_TX.ADDRESS_JURIS_CODE, fields["XMAIL_PROV"])
                .AddKeyword(BRINEMEX_TX.ADDRESS_STATE, fields["XMAIL_STATE"])
                .AddKeyword(BRINEMEX_TX.ADDRESS_POST_CODE, fields["XMAIL_POSTCODE"])
                .AddKeyword(BRINEMEX_TX.ADDRESS_ZIP_CODE, fields["XMAIL_ZIPCODE"])
                .AddKeyword(BRINEMEX_TX.ADDRESS_CO, fields["XMAIL_CO"])
                .Build());

            records.AddRange(factory.StartGroup(BRINEMEX_TX.ADDRESS)
                .SetGroupHeader(BRINEMEX_TX.ADDRESS_EFF_DATE, 3)
                .AddKeyword(BRINEMEX_TX.ADDRESS_LINE_1, fields["XLOCATION_ADDR01"])
                .AddKeyword(BRINEMEX_TX.ADDRESS_CITY, fields["XLOCATION_CITY"])
                .AddKeyword(BRINEMEX_TX.ADDRESS_JURIS_CODE, fields["XLOCATION_PROV"])
                .AddKeyword(BRINEMEX_TX.ADDRESS_STATE, fields["XLOCATION_STATE"])
                .AddKeyword(BRINEMEX_TX.ADDRESS_POST_CODE, fields["XLOCATION_POSTCODE"])
                .AddKeyword(BRINEMEX_TX.ADDRESS_ZIP_CODE, fields["XLOCATION_ZIPCODE"])
                .Build());

            // Unlike the other groups, the GRIP header value comes from the GRIP_CF field rather
            // than a constant. Both eligible-dividend amounts share one keyword and are told apart
            // by the transaction-type argument.
            records.AddRange(factory.StartGroup(BRINEMEX_TX.GRIP)
                .SetGroupHeader(BRINEMEX_TX.GRIP_CORP_LOST, fields["GRIP_CF"])
                .AddKeyword(BRINEMEX_TX.GRIP_ACT_ELIG, fields["GRIP_ELIG_DIV_PAID"], BRINEMEX_TX.GRIP_TRANS_TYPE_ELIG_DIV_PAID)
                .AddKeyword(BRINEMEX_TX.GRIP_ACT_ELIG, fields["GRIP_EXCESS_DIV_DESIG"], BRINEMEX_TX.GRIP_TRANS_TYPE_EXCESS_DIV_DESIGNATION)
                .Build());

            // The loss-carry builder is kept in a variable because many sub-groups are attached to
            // it below, and it is built only once at the end. The global value is looked up under
            // "K" followed by the keyword constant, so a constant of 100 would be read from key
            // "K100".
            var grpLossBldr = factory.StartGroup(BRINEMEX_TX.LOSS_CARRY)
                .SetGroupHeader(BRINEMEX_TX.LOSS_CARRYF_INCOMPLETE_YEAR, 1)
                .AddKeyword(BRINEMEX_TX.LOSS_CARRYF_NON_CAPITAL, fields["NONCAPLOSS"], 1)
                .AddKeyword(BRINEMEX_TX.LOSS_CARRYF_CAPITAL, fields["CAPLOSS"], 32)
                .OnThis(context.GetGlobalValue<string>($"K{BRINEMEX_TX.LOSS_CARRYF_CAPITAL_MAX}"), (builder, kwvalue) =>
                {
                    builder.AddKeyword(BRINEMEX_TX.LOSS_CARRYF_CAPITAL_MAX, kwvalue);
                });
            // Adds one CAPITAL_GAINS_LOSS_ADJUST branch per element of the CGLA field, keyed by
            // that element's year end. Each amount goes into the same CGLA_ABIL keyword with a
            // different transaction code.
            grpLossBldr.ForEach(fields["CGLA"], (groupBuilder, f) =>
            {
                groupBuilder.AddSubGroupBranch(BRINEMEX_TX.CAPITAL_GAINS_LOSS_ADJUST, BRINEMEX_TX.CGLA_YEAR_END, f["CGLA_YEAR_END"])
                    .AddKeyword(BRINEMEX_TX.CGLA_YEAR_END_TIME, f["CGLA_YEAR_END_TIME"])
                    .AddKeyword(BRINEMEX_TX.CGLA_ABIL, f["CGL_ABIL"], BRINEMEX_TX.CGLA_ABIL_TRANS_CODE_GAIN_RESERVE_ABIL)
                    .AddKeyword(BRINEMEX_TX.CGLA_ABIL, f["CGL_EXCL_ABIL"], BRINEMEX_TX.CGLA_ABIL_TRANS_CODE_EXCLUDABLE)
                    .AddKeyword(BRINEMEX_TX.CGLA_ABIL, f["CGL_GAIN_RIGHT_OTHER_DONATION"], BRINEMEX_TX.CGLA_ABIL_TRANS_CODE_OTHER_DONATION)
                    .AddKeyword(BRINEMEX_TX.CGLA_ABIL, f["CGL_GAIN_DONATION_ECOSENS_LAND"], BRINEMEX_TX.CGLA_ABIL_TRANS_CODE_DONATION_ECO_SENSE_LAND)
                    .AddKeyword(BRINEMEX_TX.CGLA_ABIL, f["CGL_EXEMPT_THRESH_TIME_DISP"], BRINEMEX_TX.CGLA_ABIL_TRANS_CODE_TIMING_DISPOSITION)
                    .AddKeyword(BRINEMEX_TX.CGLA_ABIL, f["CGL_TOTAL_CG_DISP_PROP"], BRINEMEX_TX.CGLA_ABIL_TRANS_CODE_TOTAL_CG_PROPORTION)
                    .EndSubGroup();
            });
            // One branch per ACCTBAL element, keyed by its account type. The two amount keywords
            // take a second value, the matching CRDR field, alongside the balance.
            grpLossBldr.ForEach(fields["ACCTBAL"], (groupBuilder, f) =>
            {
                groupBuilder.AddSubGroupBranch(276, BRINEMEX_TX.ACCTBAL_DESIG_ACCT_TYPE, f["ACCTBAL_TYPE"])
                    .AddKeyword(BRINEMEX_TX.ACCTBAL_BALANCE_ASSESSED_DATE, f["ACCTBAL_ASSESSED_YE"])
                    .AddKeyword(BRINEMEX_TX.ACCTBAL_BALANCE_ASSESSED_TIME_END, f["ACCTBAL_ASSESSED_YE_TIME"])
                    .AddKeyword(BRINEMEX_TX.ACCTBAL_BALANCE_INTERIM_AMOUNT,
                        f["ACCTBAL_INTERIM_BAL"],
                        f["ACCTBAL_INTERIM_CRDR"])
                    .AddKeyword(BRINEMEX_TX.ACCTBAL_BALANCE_COLLECTIBLE_AMOUNT,
                        f["ACCTBAL_COLLECTIBLE_BAL"],
                        f["ACCTBAL_COLLECTIBLE_CRDR"])
                    .EndSubGroup();
            });
            grpLossBldr.ForEach(fields["EMAIL"], (groupBuilder, f) =>
            {
                // The branch value is computed from the sequence number. A field of "1" converts
                // to 1 and yields 29, while a missing or non-numeric value gives null.
                groupBuilder.AddSubGroupBranch(BRINEMEX_TX.EMAIL, 28852, () =>
                {
                    int? num = BRINEMEX.Infrastructure.Conversion.ConvertToInteger(BRINEMEX.Infrastructure.Conversion.ConvertToString(f["EMAIL_SEQNUM"]));
                    return num.HasValue ? (object)(num.Value + 28) : null;
                })
                .AddKeyword(BRINEMEX_TX.EMAIL_ADDRESS, f["EMAIL_ADDRESS"])
                .EndSubGroup();
            });
            // A single CDA branch with header 1. EditBranch runs after the CDA keywords have been
            // offered, so its HasRecords test chooses the actual-amount transaction type when any
            // were added and the processed-indicator type when none were.
            grpLossBldr.AddSubGroupBranch(BRINEMEX_TX.CIPC_DIV_ACCT, BRINEMEX_TX.CDA_T2054_DATE_TIME, 1)
                .OnThis(fields["CDA"], (builder, f) =>
                {
                    builder.AddKeyword(BRINEMEX_TX.CDA_DATE_TIME, f["CDA_T2054_DATE_PAYABLE"])
                        .AddKeyword(BRINEMEX_TX.CDA_DATA, f["CDA_NON_TAXABLE_CG"], BRINEMEX_TX.CDA_TRANS_CODE_NON_TAXABLE_CG)
                        .AddKeyword(BRINEMEX_TX.CDA_DATA, f["CDA_CAPITAL_DIVIDEND_RECEIVED"], BRINEMEX_TX.CDA_TRANS_CODE_CAPITAL_DIVIDEND_RECEIVED)
                        .AddKeyword(BRINEMEX_TX.CDA_DATA, f["CDA_ELIGIBLE_CAPITALPROP"], BRINEMEX_TX.CDA_TRANS_CODE_ELIGIBLE_CAPITAL_PROP)
                        .AddKeyword(BRINEMEX_TX.CDA_DATA, f["CDA_LIFE_INSUR_PROCEEDS"], BRINEMEX_TX.CDA_TRANS_CODE_LIFE_INSUR_CDA_PROCEEEDS_RECEIVED)
                        .AddKeyword(BRINEMEX_TX.CDA_DATA, f["CDA_LIFE_INSUR_CDA"], BRINEMEX_TX.CDA_TRANS_CODE_LIFE_INSURANCE_CAPITAL_DIVIDEND)
                        .AddKeyword(BRINEMEX_TX.CDA_DATA, f["CDA_NONTAX_TRUST"], BRINEMEX_TX.CDA_TRANS_CODE_NON_TAXABLE_TRUST)
                        .AddKeyword(BRINEMEX_TX.CDA_DATA, f["CDA_CD_TRUST"], BRINEMEX_TX.CDA_TRANS_CODE_CAPITAL_DIVIDEND_TRUST)
                        .AddKeyword(BRINEMEX_TX.CDA_DATA, f["CDA_PREDECESSOR_CORP_WOUNDUP_SUBS"], BRINEMEX_TX.CDA_TRANS_CODE_PRE_CORP_WOUND_UP_SUB)
                        .AddKeyword(BRINEMEX_TX.CDA_DATA, f["CDA_PREVIOUSLY_BECAME_PAYABLE"], BRINEMEX_TX.CDA_TRANS_CODE_PREVIOUSLY_BECAME_PAYABLE)
                        .AddKeyword(BRINEMEX_TX.CDA_DATA, f["CDA_BAL_AVAIL_PAYMNT_CDA"], BRINEMEX_TX.CDA_TRANS_CODE_BALANCE_AVAIL_CDAPAYMENT)
                        .AddKeyword(BRINEMEX_TX.CDA_DATA, f["CDA_BAL_MINUS_DIV_SUBTTL"], BRINEMEX_TX.CDA_TRANS_CODE_BALANCE_MINUS_DIV_SUBTTL)
                        .AddKeyword(BRINEMEX_TX.CDA_DIV_PAYABLE_DATE, f["CDA_DIV_PAYABLE_DATE"], f["CDA_DIV_PAYABLE"])
                        .AddKeyword(BRINEMEX_TX.CDA_OTHER_DATA, f["CDA_PARTIII_TAX"], BRINEMEX_TX.CDA_TRANS_CODE_PART_III_PAYMENT)
                        .AddKeyword(BRINEMEX_TX.CDA_OTHER_DATA, f["CDA_PURSUANT184_3"], BRINEMEX_TX.CDA_TRANS_CODE_PURSUANT_184_3)
                        .AddKeyword(BRINEMEX_TX.CDA_BALANCE_ACT_PROCESS_AMOUNT, f["CDA_BALANCE"], f["CDA_BAL_PROCESSED"]);
                })
                .EditBranch(branch => { return branch.HasRecords ? BRINEMEX_TX.CDA_TRANS_TYPE_ACTUAL_AMOUNT : BRINEMEX_TX.CDA_TRANS_TYPE_CDA_PROCESSED_INDICATOR; })
                .EndSubGroup();
            // Head-office date branch, number 1, matching the first ADDRESS group above.
            grpLossBldr.OnThis(fields["XHEAD_OFF_DATE"], (builder, item) =>
            {
                builder.AddSubGroupBranch(BRINEMEX_TX.ADDRESS_DATE_TIME, 28849, 1)
                    .AddKeyword(BRINEMEX_TX.ADDRESS_DATE_TIME_DATE, item)
                    .EndSubGroup();
            });
            // The mailing branch, number 2, takes the date and the RMI value together: items[0]
            // becomes the date keyword and items[1] the time keyword.
            grpLossBldr.OnThese(new[] { fields["XMAIL_OFF_DATE"], fields["XMAIL_OFF_RMI"] }, (builder, items) =>
            {
                builder.AddSubGroupBranch(BRINEMEX_TX.ADDRESS_DATE_TIME, 28849, 2)
                    .AddKeyword(BRINEMEX_TX.ADDRESS_DATE_TIME_DATE, items[0])
                    .AddKeyword(BRINEMEX_TX.ADDRESS_DATE_TIME_TIME, items[1])
                    .EndSubGroup();
            });
            // Location date branch, number 3, matching the third ADDRESS group.
            grpLossBldr.OnThis(fields["XLOCATION_OFF_DATE"], (builder, item) =>
            {
                builder.AddSubGroupBranch(BRINEMEX_TX.ADDRESS_DATE_TIME, 28849, 3)
                    .AddKeyword(BRINEMEX_TX.ADDRESS_DATE_TIME_DATE, item)
                    .EndSubGroup();
            });

            // Building only after every sub-group is attached keeps all loss-carry, CGLA, account
            // balance, email, CDA and address-date branches in this one group's output.
            records.AddRange(grpLossBldr.Build());

            return records;
        }

        /// <summary>
        /// Heals the CoreFormat records.
        /// </summary>
        /// <param name="records"></param>
        /// <param name="context"></param>
        protected override IEnumerable<IBinaryRecord> HealRecords(IEnumerable<IBinaryRecord> records,
            IImportContext context)
        {
            // Jurisdiction and state records are replaced by whatever DataHealerT2 returns for
            // them, which may be any number of records. All other records pass through unchanged,
            // and the input order is kept.
            List<IBinaryRecord> destinationRecords = new List<IBinaryRecord>();
            foreach (IBinaryRecord record in records)
            {
                switch (record.ID)
                {
                    case BRINEMEX_TX.ADDRESS_JURIS_CODE:
                        destinationRecords.AddRange(DataHealerT2.ConvertJurisdictionToE1(record, context));
                        break;

                    case BRINEMEX_TX.ADDRESS_STATE:
                        destinationRecords.AddRange(DataHealerT2.ConvertStateToE192(record, context));
                        break;

                    default:
                        destinationRecords.Add(record);
                        break;
                }
            }

            return destinationRecords;
        }

        #endregion Importer

        #region IConvertTo

        /// <summary>
        /// Always checks with IFileProviderEx as the source type, the only source this importer
        /// reads.
        /// </summary>
        public bool CanConvertTo(Type destinationType, IConversionContext context)
        {
            return CanConvert(typeof(IFileProviderEx), destinationType, context);
        }

        public bool CanConvert(Type sourceType, Type destinationType, IConversionContext context)
        {
            // A string destination also needs a non-blank JSONPATH in the context, because the
            // string result is a token selected by that path.
            var supportsConversion = DataConverterHelper.ImplementsConversion(this, sourceType, destinationType);

            if (supportsConversion && TypeHelper.Matches<string>(destinationType))
            {
                string path = context["JSONPATH"];
                supportsConversion &= !string.IsNullOrWhiteSpace(path);
            }

            return supportsConversion;
        }

        /// <summary>
        /// One import context is derived from the conversion context and shared by the read and
        /// heal steps. The destination argument is ignored and a new list is returned.
        /// </summary>
        public IEnumerable<IBinaryRecord> Convert(IFileProviderEx source, IEnumerable<IBinaryRecord> destination, IConversionContext context)
        {
            var ctx = context.ConvertToImportContext();
            var records = ReadRecords(source, ctx);

            // Clean the records using the healer for CoreFormat.
            return HealRecords(records, ctx);
        }

        /// <summary>
        /// Dispatches on the requested types, and the typed null argument only selects the matching
        /// overload. A source that is not a file provider yields null, while an unknown destination
        /// type throws NotImplementedException.
        /// </summary>
        public object Convert(Type sourceType, object source, Type destinationType, IConversionContext context)
        {
            object destination = null;

            if (TypeHelper.Matches<IFileProviderEx>(sourceType))
            {
                if (TypeHelper.Matches<IEnumerable<IBinaryRecord>>(destinationType))
                {
                    destination = Convert(source as IFileProviderEx,
                        Null.As<IEnumerable<IBinaryRecord>>(), context);
                }
                else if (TypeHelper.Matches<string>(destinationType))
                {
                    destination = Convert(source as IFileProviderEx, Null.As<string>(), context);
                }
                else if (TypeHelper.Matches<JObject>(destinationType))
                {
                    destination = Convert(source as IFileProviderEx, Null.As<JObject>(), context);
                }
                else
                {
                    throw new NotImplementedException();
                }
            }

            return destination;
        }

        /// <summary>
        /// Looks the formatter up under the key "ITaxDataFieldFormatter". It returns null for a
        /// null context, a missing key, or a stored value of another type.
        /// </summary>
        private ITaxDataFieldFormatter GetFieldFormatter(IImportContext context)
        {
            object val = null;
            if (context == null || !context.GlobalValues.TryGetValue(nameof(ITaxDataFieldFormatter), out val))
                return null;
            return val as ITaxDataFieldFormatter;
        }

        #endregion IConvertTo

        #region IConvertTo<string>

        /// <summary>
        /// Returns null when the source is null, the conversion is unsupported, or the path is
        /// empty. Any failure while reading, healing or selecting, including an UnsupportedFile
        /// error from ReadFields, is rethrown as a ParsingError.
        /// </summary>
        public string Convert(IFileProviderEx source, string destination, IConversionContext context)
        {
            string temp = null;

            if (source != null && CanConvertTo(typeof(string), context))
            {
                string path = context["JSONPATH"];

                if (!string.IsNullOrEmpty(path))
                {
                    try
                    {
                        var fields = Convert(source, Null.As<JObject>(), context);
                        // SelectToken returns null when nothing matches the path, so a path that
                        // finds nothing yields null instead of throwing. A scalar token gives its
                        // plain text, while an object or array gives its JSON text.
                        temp = fields?.SelectToken(path)?.ToString();
                    }
                    catch (Exception err)
                    {
                        throw new ConversionException(ConversionErrorCode.ParsingError, err);
                    }
                }
            }

            return temp;
        }

        #endregion IConvertTo<string>

        #region IConvertTo<JObject>

        /// <summary>
        /// Convert from the AFR format to the healed JSON fields.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="destination"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public JObject Convert(IFileProviderEx source, JObject destination, IConversionContext context)
        {
            // Returns the healed fields only. No records are built and HealRecords is not applied,
            // and whatever was passed as destination is replaced.
            var ctx = context.ConvertToImportContext();

            // Get our fields from the file.
            var fields = ReadFields(source, ctx);

            // Clean the fields using the healer (not a tax data healer similar to what
            // we see in other areas of the converters.
            destination = HealFields(fields, ctx);

            return destination;
        }

        #endregion IConvertTo<JObject>
    }
}
