/*
 * Turns raw notice-of-assessment XML into HTML, a print queue or keyword binary records, and
 * merges those keywords with print-queue line values. For T1, an embedded accounts.xml merged with
 * the caller's account XML is offered to XSLT through a URL resolver. The raw XML goes through
 * notice-replace.xsl, then a second stylesheet renders HTML or an intermediate form XML, which
 * ConvertXmlFormToCalcData reads into pages, tables and fields for PrintQueuePort. For T2,
 * ConversionCore parses the XML under the "[NOAT2]" provider name, a converter runs, and the
 * parsed file is unloaded in a finally block. Most entry points catch exceptions and return null
 * or what was collected so far, while the two dispatchers throw NotImplementedException for any
 * other tax mode.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Xsl;

using CommonServiceLocator;

using BRINEMEX;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Enums.Shared;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Modules;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.IO;
using BRINEMEX.IO.Tools;
using BRINEMEX.Keywords.Binary;
using BRINEMEX.Portable;
using BRINEMEX.Portable.Calc;

using BRINEMEXWrapperLibrary.Configuration;
using BRINEMEXWrapperLibrary.Extensions;

using Modules.T2.Conversions.NOA;

namespace BRINEMEXWrapperLibrary
{
	/// <summary>
	/// All members are static; the static constructor sets OutputEncoding and runs its initializer
	/// check before any member is first used.
	/// </summary>
	public class NOA
	{
		#region Public Fields

		/// <summary>
		/// Set once by the static constructor from a fixed code page; the T2 branch of GenerateNOA
		/// uses it to re-encode the raw XML.
		/// </summary>
		public static readonly Encoding OutputEncoding;

		#endregion // Public Fields

		#region NOA - GENERATION

		/// <summary>
		/// Routes by taxContext.TaxMode to the T1 stylesheet path or the T2 converter path and
		/// returns that path's HTML, or null if the path failed internally.
		/// </summary>
		public static string GenerateNOA(ITaxContext taxContext, string rawNoaXml, string accountXml)
		{
			string Result = null;

			switch (taxContext.TaxMode)
			{
				case TaxTypeEnum.T1: Result = GenerateNOA_T1Impl(taxContext, rawNoaXml, accountXml); break;
				// The raw string is encoded to bytes with OutputEncoding, and those bytes are
				// decoded as UTF-8 before T2 parsing sees the text.
				case TaxTypeEnum.T2: rawNoaXml = Encoding.UTF8.GetString(OutputEncoding.GetBytes(rawNoaXml)); Result = GenerateNOA_T2Impl(taxContext, rawNoaXml, accountXml); break;

				// Only T1 and T2 are handled; any other mode throws here, while the two
				// implementations swallow their own errors.
				default: throw new NotImplementedException(string.Format("{0}({1})", nameof(GenerateNOA), taxContext.TaxMode));
			}

			return Result;
		}

		/// <summary>
		/// Builds the T1 HTML notice in two XSLT passes over the raw XML, with the account data
		/// reachable from the first pass.
		/// </summary>
		private static string GenerateNOA_T1Impl(ITaxContext taxContext, string rawNoaXml, string accountXml)
		{
			string htmlNOA = null;

			try
			{
				var resourceResolver = _GetEmbeddedResourceResolver(taxContext);

				// The caller's account document is appended as the last child of the embedded
				// accounts.xml root, so both sets of accounts sit in one tree.
				var accountData = resourceResolver.LoadXDocument(@"accounts.xml");
				var filingAccounts = XDocument.Parse(accountXml);
				accountData.Root.Add(filingAccounts.Root);

				// The merged document is registered in memory under the name accounts.xml, and the
				// embedded resolver is aggregated with it for the stylesheets' other references.
				var urlResolver = new AggregatedXmlUrlResolver(
					new MemoryUrlResolver().AddResource("accounts.xml", accountData),
					resourceResolver);

				// XsltSettings(true, true) lets the stylesheets use document() and script blocks;
				// the resolver passed to Transform serves the document() loads of the replace
				// pass.
				var noaXml = XDocument.Parse(rawNoaXml);

				// transform notice-replace
				var noXml = resourceResolver
					.LoadXTransform("notice-replace.xsl", new XsltSettings(true, true))
					.Transform(noaXml, null, urlResolver);

				// transform notice-html
				var noaTransformFilename = (((short)taxContext.Year) >= 2019) ? @"xnoa-html-transform.xsl" : @"notice-html.xsl";

				// Year 2019 and later render with xnoa-html-transform.xsl and earlier years with
				// notice-html.xsl, both read from the resource root chosen for that same year.
				// This pass gets no URL resolver.
				htmlNOA = resourceResolver
					.LoadXTransform(noaTransformFilename, new XsltSettings(true, true))
					.TransformToText(noXml);
			}
			catch (Exception ex) {
				// Any failure in loading, parsing or transforming is traced, and the caller
				// receives null.
				System.Diagnostics.Trace.WriteLine(ex);
				htmlNOA = null;
			}

			return htmlNOA;
		}

		/// <summary>
		/// Parses the raw XML into a file provider, converts it to NoticeOfAssessmentHtml and
		/// returns its Content, or null on any exception.
		/// </summary>
		private static string GenerateNOA_T2Impl(ITaxContext taxContext, string rawNoaXml, string accountXml)
		{
			string Result = null;

			// A new id is made for each call and passed to ParseExact together with the provider
			// name.
			Guid processingId = Guid.NewGuid();
			IFileProviderEx uftFile = null;

			try
			{
				// The same bracketed name selects the parser in ConversionCore.ParseExact and the
				// IDataConverterFactory resolved by name from the service locator.
				var dataProviderName = "[NOAT2]";
				uftFile = ConversionCore.ParseExact(dataProviderName, processingId, rawNoaXml);
				var converter = ServiceLocator.Current.GetInstance<IDataConverterFactory>(dataProviderName);

				// The import context set up for the parsed file is wrapped as a ConversionContext,
				// so extra entries such as the field formatter can be attached by key.
				var importContext = BRINEMEX.IO.Conversions.ConversionContext.FromImportContext(ConversionCore.SetupNewImportContext(uftFile));

				// Set addition params
				importContext["ITaxDataFieldFormatter"] = new CRAFieldUnformatter();

				// The account XML is attached only when the wrapped context really is a
				// ConversionContext; otherwise conversion runs without it.
				var duplicatedImportContext = importContext as BRINEMEX.IO.Conversions.ConversionContext;
				if (duplicatedImportContext != null) {
					duplicatedImportContext.AddXmlParams(accountXml);
				}

				// The converter is fetched for the IFileProviderEx to NoticeOfAssessmentHtml pair
				// and given the same context that configured it.
				Result = converter
				.GetConverter<IFileProviderEx, NoticeOfAssessmentHtml>(importContext)
				.Convert(uftFile, null, importContext)
				.Content;
			}
			catch (Exception ex) {
				System.Diagnostics.Trace.WriteLine(ex);
			}
			finally {
				// Runs on success and on failure, including when ParseExact threw and uftFile is
				// still null.
				ConversionCore.UnloadFile(uftFile);
			}

			return Result;
		}

		/// <summary>
		/// Reads the form XML forward-only and builds pages, tables and fields in document order.
		/// Each field goes to the last page added, or into the open table while a TH, TL or TF
		/// element is in effect, so a PAGE must come before any field or table. Malformed numbers
		/// in ids or values throw out of this method.
		/// </summary>
		public static BRINEMEX.Portable.Calc.xReturnData ConvertXmlFormToCalcData(string xmlForm)
        {

            TextReader formReader = new StringReader(xmlForm);
            BRINEMEX.Portable.Calc.xReturnData formData = new BRINEMEX.Portable.Calc.xReturnData();
            // Pages default to instance 1, and the print reason stays 0 for every page.
            byte pageInstance = Convert.ToByte("1");
            byte pagePrintReason = Convert.ToByte("0");
            string fieldPageId = string.Empty;
            string fieldPageInstance = string.Empty;
            string fieldValue = string.Empty;
            ushort fieldId;
            ushort fieldInstance;
            bool fieldIsTable = false;
            string attributeValue;

            using (XmlReader xmlReader = System.Xml.XmlReader.Create(formReader))
            {
                while (xmlReader.Read())
                {
                    // Only element names matter, compared without regard to case; text and other
                    // nodes match no case and are passed over.
                    switch (xmlReader.Name.ToUpper())
                    {
                        case "PAGE":
                            // A page needs exactly two attributes, and end tags carry none, so
                            // they are skipped here. Example: <page id="A" inst="2"> adds page A
                            // with instance 2, while an empty or absent inst gives instance 1.
                            if (!xmlReader.HasAttributes || xmlReader.AttributeCount != 2)
                                continue;

                            // Page Fields
                            fieldPageId = xmlReader.GetAttribute("id");
                            fieldPageInstance = xmlReader.GetAttribute("inst");

                            if (string.IsNullOrEmpty(fieldPageId))
                                continue;

                            if (!string.IsNullOrEmpty(fieldPageInstance))
                                pageInstance = Convert.ToByte(fieldPageInstance);
                            else
                                pageInstance = Convert.ToByte("1");

                            AddPage(formData, fieldPageId, pageInstance, pagePrintReason);
                            // Starting a page also closes routing into any table left open.
                            fieldIsTable = false;

                            break;
                        case "TH":
                        case "TL":
                        case "TF":
                            // A start tag with an id appends a table field to the current page and
                            // sends the following fields into its children; an end tag of any of
                            // the three names sends fields back to the page.
                            if (xmlReader.HasAttributes && xmlReader.NodeType == XmlNodeType.Element)
                            {
                                // Table Fields
                                attributeValue = xmlReader.GetAttribute("id");
                                xmlReader.GetAttribute("inst");

                                if (string.IsNullOrEmpty(attributeValue))
                                    continue;

                                // Convert.ToUInt16 throws for non-numeric text or values above
                                // 65535.
                                fieldId = Convert.ToUInt16(attributeValue);

                                AddTable(formData, fieldId);
                                fieldIsTable = true;
                            }
                            else if (xmlReader.NodeType == XmlNodeType.EndElement)
                            {
                                fieldIsTable = false;
                            }

                            break;

                        case "FIELD":
                            if (!xmlReader.HasAttributes || xmlReader.NodeType != XmlNodeType.Element)
                                continue;

                            // TITLE wraps table text at 95 characters and adds a single-space
                            // field after the text; PARA adds that space field after wrapped table
                            // text; other string types wrap at 145.
                            int lineMaxLength = 145;
                            bool addExtraSpace = false;
                            bool textAsPara = false;

                            attributeValue = xmlReader.GetAttribute("id");
                            xmlReader.GetAttribute("inst");

                            var valType = BRINEMEX.Infrastructure.Enums.ValType.Empty;
                            var calcCode = BRINEMEX.Infrastructure.Enums.Shared.CalcValueCode.Unknown;

                            // Each FIELD element must carry a type attribute, since the attribute
                            // value is upper-cased before matching.
                            switch (xmlReader.GetAttribute("type").ToUpper())
                            {
                                // STRING, TITLE and PARA all become string values coded Numeric,
                                // the code whose branch below handles wrapping and spacing.
                                case "STRING":
									valType = BRINEMEX.Infrastructure.Enums.ValType.Str;
									calcCode = BRINEMEX.Infrastructure.Enums.Shared.CalcValueCode.Numeric;
									break;
                                case "TITLE":
                                    addExtraSpace = true;
                                    lineMaxLength = 95;
									valType = BRINEMEX.Infrastructure.Enums.ValType.Str;
									calcCode = BRINEMEX.Infrastructure.Enums.Shared.CalcValueCode.Numeric;
									break;
                                case "PARA":
                                    textAsPara = true;
									valType = BRINEMEX.Infrastructure.Enums.ValType.Str;
									calcCode = BRINEMEX.Infrastructure.Enums.Shared.CalcValueCode.Numeric;
									break;
                                case "FORMFEED":
									valType = BRINEMEX.Infrastructure.Enums.ValType.Empty;
									calcCode = BRINEMEX.Infrastructure.Enums.Shared.CalcValueCode.FormFeed;
									break;
                                case "DOLLARDS":
									valType = BRINEMEX.Infrastructure.Enums.ValType.Int32;
									calcCode = BRINEMEX.Infrastructure.Enums.Shared.CalcValueCode.Dollar;
									break;
                                case "CENTS":
									valType = BRINEMEX.Infrastructure.Enums.ValType.Int32;
									calcCode = BRINEMEX.Infrastructure.Enums.Shared.CalcValueCode.Cents;
									break;
                                case "DOLLARDS64":
									valType = BRINEMEX.Infrastructure.Enums.ValType.INSURABLE_EARNINGS;
									calcCode = BRINEMEX.Infrastructure.Enums.Shared.CalcValueCode.MoneyAmounts;
									break;
                                case "CENTS64":
									valType = BRINEMEX.Infrastructure.Enums.ValType.INSURABLE_EARNINGS;
									calcCode = BRINEMEX.Infrastructure.Enums.Shared.CalcValueCode.Cents64;
									break;
                                case "NEWLINE":
									valType = BRINEMEX.Infrastructure.Enums.ValType.Empty;
									calcCode = BRINEMEX.Infrastructure.Enums.Shared.CalcValueCode.NewLine;
									break;
                                case "TICK":
									valType = BRINEMEX.Infrastructure.Enums.ValType.Bool;
									calcCode = BRINEMEX.Infrastructure.Enums.Shared.CalcValueCode.Bool;
									break;
                                case "ENUMTOKEN":
									valType = BRINEMEX.Infrastructure.Enums.ValType.Int32;
									calcCode = BRINEMEX.Infrastructure.Enums.Shared.CalcValueCode.SPLIT_STRINT_TOKENS;
									break;
                                case "ENUMTOKENNISA":
									valType = BRINEMEX.Infrastructure.Enums.ValType.Int32;
									calcCode = BRINEMEX.Infrastructure.Enums.Shared.CalcValueCode.SPLIT_NISA_ENUM_TOKENS;
									break;
                                case "EFILEONLY":
									valType = BRINEMEX.Infrastructure.Enums.ValType.Empty;
									calcCode = BRINEMEX.Infrastructure.Enums.Shared.CalcValueCode.EfileOnly;
									break;
                                // Unrecognized types are coded Unknown, and the field is then
                                // skipped without being added.
                                default:
									valType = BRINEMEX.Infrastructure.Enums.ValType.Empty;
									calcCode = BRINEMEX.Infrastructure.Enums.Shared.CalcValueCode.Unknown;
									break;

                            }

                            // A form feed needs no id or text and is added at once with id 0 and a
                            // null value. Every other type advances the reader to the element's
                            // content and continues only when the id and that content are both
                            // non-empty, so NEWLINE and EFILEONLY fields also need text to be
                            // added.
                            if (calcCode == CalcValueCode.FormFeed)
                                AddField(formData, 0, valType, calcCode, null, fieldIsTable);
                            else if (xmlReader.Read() && !string.IsNullOrEmpty(attributeValue) && !string.IsNullOrEmpty(xmlReader.Value))
                            {
                                bool useOneEmpty = false;

                                fieldValue = xmlReader.Value;
                                fieldId = Convert.ToUInt16(attributeValue);

                                switch (calcCode)
                                {
                                    case CalcValueCode.DoNothingIfNull:
										break;
                                    case CalcValueCode.Continuing:
										break;
                                    case CalcValueCode.FormFeed:
                                        useOneEmpty = true; break;
                                    case CalcValueCode.EfileOnly:
                                        // The parsed id and text are ignored here; the marker
                                        // field is added with id 0 and a null value.
                                        AddField(formData, 0, valType, calcCode, null, fieldIsTable);
                                        break;
                                    case CalcValueCode.Dollar:
                                    case CalcValueCode.Cents:
                                        // The text must be plain integer digits, so a value such
                                        // as 1,500 throws out of the method.
                                        int intAmount = Convert.ToInt32(fieldValue);
                                        AddField(formData, fieldId, valType, calcCode, intAmount, fieldIsTable);
                                        break;
                                    case CalcValueCode.Numeric:
                                        // Inside a table, text is split on single spaces and
                                        // packed into lines, each added as its own field with the
                                        // same id.
                                        if (fieldIsTable)
                                        {
                                            string[] splitValue = fieldValue.Split(' ');
                                            var lineValue = string.Empty;
                                            string separator = string.Empty;

                                            foreach (string word in splitValue)
                                            {
                                                // The joining space is not counted in the check.
                                                // Example with limit 95: a 90-character line plus a
                                                // 4-letter word gives 94 < 95, so the word joins and
                                                // the line reaches 95; a 5-letter word gives 95 and
                                                // is not joined.
                                                if ((lineValue.Length + word.Length) < lineMaxLength)
                                                {
                                                    separator = lineValue.Length == 0 ? string.Empty : Space;
                                                    lineValue += separator + word;
                                                }
                                                else
                                                {
                                                    // The finished line is emitted, and the word that
                                                    // did not fit starts the next line.
                                                    AddField(formData, fieldId, valType, calcCode, lineValue, fieldIsTable);
                                                    lineValue = string.Empty;
                                                    lineValue += word;
                                                }
                                            }

                                            // Emits the last partial line; PARA then adds its
                                            // trailing single-space field only when some text was
                                            // emitted.
                                            if (!string.IsNullOrEmpty(lineValue))
                                            {
                                                AddField(formData, fieldId, valType, calcCode, lineValue, fieldIsTable);
                                                if (textAsPara)
                                                    AddField(formData, fieldId, valType, calcCode, Space, fieldIsTable);
                                            }

                                            if (addExtraSpace)
                                                AddField(formData, fieldId, valType, calcCode, Space, fieldIsTable);
                                        }
                                        else
                                        {
                                            // Outside tables, text is added whole, without
                                            // wrapping.
                                            AddField(formData, fieldId, valType, calcCode, fieldValue, fieldIsTable);

                                            if (addExtraSpace)
                                                AddField(formData, fieldId, valType, calcCode, Space, fieldIsTable);
                                        }

                                        break;
                                    case CalcValueCode.Bool:
                                        // Convert.ToBoolean accepts True or False in any case and
                                        // throws for other text.
                                        bool boolAmount = Convert.ToBoolean(fieldValue);
                                        AddField(formData, fieldId, valType, calcCode, boolAmount, fieldIsTable);
                                        break;
                                    case CalcValueCode.MoneyAmounts:
                                    case CalcValueCode.Cents64:
                                        // Both 64-bit money codes store the text as a long.
                                        long longAmount = Convert.ToInt64(fieldValue);
                                        AddField(formData, fieldId, valType, calcCode, longAmount, fieldIsTable);
                                        break;
                                    case CalcValueCode.SPLIT_STRINT_TOKENS:
                                        {
                                            // Example: "12;300" splits into 12 and 300, which
                                            // become the two children of one composite field.
                                            var filingTokens = fieldValue.Split(';');

                                            // This continue restarts the outer read loop, so a
                                            // value without exactly two tokens adds nothing.
                                            if (filingTokens.Count() != 2)
                                                continue;

                                            // Either token above 65535 or non-numeric throws.
                                            UInt16 fieldValueDocId = Convert.ToUInt16(filingTokens[0]);
                                            UInt16 fieldValueAmount = Convert.ToUInt16(filingTokens[1]);
                                            var intEnumValues = new Tuple<UInt16, UInt16>(fieldValueDocId, fieldValueAmount);

                                            AddEnumTokenField(formData, fieldId, intEnumValues, fieldIsTable);
                                            break;
                                        }
                                    case CalcValueCode.SPLIT_NISA_ENUM_TOKENS:
                                        {
                                            var nisaTokens = fieldValue.Split(';');

                                            if (nisaTokens.Count() != 2)
                                                continue;

                                            UInt16 fieldValueDocId = Convert.ToUInt16(nisaTokens[0]);
                                            // Unlike the plain token case, the second token may
                                            // exceed 65535 because it is parsed as UInt32.
                                            UInt32 fieldValueAmount = Convert.ToUInt32(nisaTokens[1]);
                                            var intEnumValues = new Tuple<UInt16, UInt32>(fieldValueDocId, fieldValueAmount);

                                            AddEnumTokenNisaField(formData, fieldId, intEnumValues, fieldIsTable);
                                            break;
                                        }
                                    case CalcValueCode.NewLine:
                                        // A new line is added through the shared marker below,
                                        // with id 0 and a null value.
                                        useOneEmpty = true; break;
                                    case CalcValueCode.Unknown:
                                        // The outer loop moves on, so Unknown fields add nothing.
                                        continue;
                                }

                                // The marker field has the same shape as a form feed: id 0, null
                                // value, placed on the page or in the open table.
                                if (useOneEmpty)
                                    AddField(formData, 0, valType, calcCode, null, fieldIsTable);
                            }
                            break;
                    }
                }
            }

            return formData;
        }

        /// <summary>
        /// Runs the same account merge and notice-replace steps as the T1 HTML path, renders
        /// notice-Form.xsl to form XML, reads it into calc data and packs it as a T1 print queue
        /// whatever taxContext.TaxMode is. Returns null if any step throws.
        /// </summary>
        public static byte[] GenerateNOAForm(ITaxContext taxContext, string rawNoaXml, string accountXml)
        {
            byte[] PrintQueue = null;
            try
            {
                var resourceResolver = _GetEmbeddedResourceResolver(taxContext);

                var accountData = resourceResolver.LoadXDocument(@"accounts.xml");
                var filingAccounts = XDocument.Parse(accountXml);
                accountData.Root.Add(filingAccounts.Root);

                var urlResolver = new AggregatedXmlUrlResolver(
                    new MemoryUrlResolver().AddResource("accounts.xml", accountData),
                    resourceResolver);

                var noaXml = XDocument.Parse(rawNoaXml);

                // transform notice-replace
                var noXml = resourceResolver
                    .LoadXTransform("notice-replace.xsl", new XsltSettings(true, true))
                    .Transform(noaXml, null, urlResolver);

                var xmlForm = resourceResolver
                    .LoadXTransform("notice-Form.xsl", new XsltSettings(true, true))
                    .TransformToText(noXml);

                // Exceptions from malformed form values inside ConvertXmlFormToCalcData land in
                // the catch below.
                var fieldData = ConvertXmlFormToCalcData(xmlForm);
                PrintQueue = PrintQueuePort.ConvertToPrintQueue(fieldData, TaxTypeEnum.T1);
            }
            catch(Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex);
            }
            return PrintQueue;
        }

        /// <summary>
        /// For T1 in year 2019 or later, copies every embedded css and images resource under
        /// directory, keeping its group name as a subfolder.
        /// </summary>
        public static bool SaveResources(ITaxContext taxContext, string directory)
		{
			// current - only css and images supported (2019+)
			if (taxContext.TaxMode == TaxTypeEnum.T1 && ((short)taxContext.Year >= 2019))
			{
				// Replaces the shared ConfigValues temp path with the system temp folder for every
				// later user of ConfigValues.
				ConfigValues.Instance.TempPath = Path.GetTempPath();

				var resourceResolver = _GetEmbeddedResourceResolver(taxContext);
				var groupedResources = new[] { @"css", @"images" };

				foreach (var resourceName in resourceResolver.EnumerateResourceNames())
				{
					// Skip the resource prefix
					var content = resourceName.Substring(resourceResolver.ResourcePrefix.Length + 1);

					// 0: resource name
					// 1: file name
					// 2: extension
					var tokensContent = content.Split('.');
					// Example: BRINEMEXWrapperLibrary.NOA._2020.css.site.min.css leaves
					// css.site.min.css after the prefix and its dot, splits into css, site, min
					// and css, and is written to directory/css/site.min.css. Names with fewer than
					// three parts or another first part are skipped, and the group name matches
					// without regard to case.
					if (tokensContent.Length >= 3 && groupedResources.Contains(tokensContent[0], StringComparer.InvariantCultureIgnoreCase))
					{
						// resource's filename
						var filename = Path.Combine(
							directory,
							tokensContent[0],
							string.Join(@".", tokensContent.Skip(1).ToArray()));

						// The resource is first written to a temporary file, then copied over any
						// file already at the target.
						using (var resource = resourceResolver.GetResource(resourceName))
						using (var tempFile = BRINEMEX.IO.Tools.TemporaryFile.WriteToTemporaryFile(resource))
						{
							try
							{
								// ensure existing directory path
								var directoryPath = Path.GetDirectoryName(filename);
								Directory.CreateDirectory(directoryPath);

								// write to filename (overwrite)
								File.Copy(tempFile.FilePath, filename, true);
							}
							catch (Exception ex)
							{
								// A failure for one file is traced, and the loop goes on with the
								// next resource.
								System.Diagnostics.Trace.WriteLine(ex);
							}
						}
					}
				}
			}

			// Returns true in every case, including modes and years that write nothing.
			return true;
		}

		#endregion // NOA - GENERATION

		#region NOA - KEYWORDS

		/// <summary>
		/// Routes by tax mode and returns the records as a new list; only T1 and T2 are handled.
		/// </summary>
		public static IEnumerable<IBinaryRecord> GetKeywords(ITaxContext taxContext, string rawNoaXml, string noaParams)
		{
			var returnRecords = new List<IBinaryRecord>();

			switch (taxContext.TaxMode)
			{
				case TaxTypeEnum.T1: returnRecords.AddRange(GetKeywords_T1Impl(taxContext, rawNoaXml, noaParams)); break;
				case TaxTypeEnum.T2: returnRecords.AddRange(GetKeywords_T2Impl(taxContext, rawNoaXml, noaParams)); break;

				default: throw new NotImplementedException(string.Format("{0}({1})", nameof(GetKeywords), taxContext.TaxMode));
			}

			return returnRecords;
		}

		/// <summary>
		/// Turns the raw XML into text lines with a per-year stylesheet, then builds one binary
		/// record per line that starts with a numeric id.
		/// </summary>
		public static IEnumerable<IBinaryRecord> GetKeywords_T1Impl(ITaxContext taxContext, string rawNoaXml, string noaParams)
		{
			var returnRecords = new List<IBinaryRecord>();

			try
			{
				var noaData = XDocument.Parse(rawNoaXml);
				// Today's date in yyyy-MM-dd form and the context language reach the stylesheet as
				// the current-date and lang parameters.
				var argsCurrentDate = DateTime.Today.ToString(@"yyyy-MM-dd");
				var argsLang = taxContext.Language.ToString();

				var arguments = new XsltArgumentList();
				arguments.AddParam("current-date", string.Empty, argsCurrentDate);
				arguments.AddParam("lang", string.Empty, argsLang);

				// noaParams
				if (!string.IsNullOrEmpty(noaParams))
				{
					try
					{
						// Each child element of the noaParams root becomes another parameter named
						// by its local name. Example: <p><mode>A</mode></p> adds mode = "A".
						// Malformed XML or a repeated name stops this step, and any parameters
						// added before that point stay.
						XDocument.Parse(noaParams).Root.Elements()
							.ToList()
							.ForEach(e => { arguments.AddParam(e.Name.LocalName, string.Empty, e.Value); });
					}
					catch { }
				}

				var resourceResolver = _GetEmbeddedResourceResolver(taxContext);

				// Year Y loads noatokwY.xsl; default XsltSettings leave document() and script
				// disabled.
				var stringKeywords = resourceResolver
					.LoadXTransform(string.Format("noatokw{0}.xsl", taxContext.Year), new XsltSettings())
					.TransformToText(noaData, arguments);

				// Example: "300 A B" gives id 300 and values "A B"; "300" alone gives an empty
				// values string; lines not starting with a digit are skipped, as are ids too large
				// for int.
				var lineRegex = @"^(\d+)(?:\s(\S.*))?";
				var keywordDictionary = KeywordDictionaryStore.GetDictionary(taxContext);

				using (var reader = new StringReader(stringKeywords))
				{
					var currentLine = default(string);

					while ((currentLine = reader.ReadLine()) != null)
					{
						var match = Regex.Match(currentLine, lineRegex);
						if (match.Success)
						{
							var recordIdGroup = match.Groups[1]?.Value;
							var recordValuesGroup = match.Groups[2]?.Value;

							if (int.TryParse(recordIdGroup, out int recordId))
							{
								// Each line gets its own builder, using the keyword dictionary for
								// this context and a CRAFieldUnformatter for the raw values.
								var recordBuilder = new BinaryRecordBuilder(keywordDictionary, new CRAFieldUnformatter(), recordId);
								recordBuilder.AddRawValues(recordValuesGroup);

								returnRecords.Add(recordBuilder.GetRecord());
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
			}

			// Any exception ends the walk, and the records built before it are returned.
			return returnRecords;
		}

		/// <summary>
		/// Parses the XML with the "[NOAT2]" provider, imports it into structure data and converts
		/// that into binary records, always unloading the parsed file.
		/// </summary>
		private static IEnumerable<IBinaryRecord> GetKeywords_T2Impl(ITaxContext taxContext, string rawNoaXml, string noaParams)
		{
			var returnRecords = new List<IBinaryRecord>();
			Guid processingId = Guid.NewGuid();
			IFileProviderEx uftFile = null;

			try
			{
				// STEP 1: Parse the data
				var dataProviderName = "[NOAT2]";
				uftFile = ConversionCore.ParseExact(dataProviderName, processingId, rawNoaXml);

				// STEP 2(a): Setup a new import context
				var importContext = ConversionCore.SetupNewImportContext(uftFile);

				// STEP 2(b): Get the structure data
				var importer = ConversionCore.GetPartialImporter(uftFile);
				// The partial importer is chosen for the parsed file, and the import context from
				// the step above is used for both importing and converting.
				var structureData = importer.Import(uftFile, importContext);

				// STEP 3: Finally - Generate the Binary Records
				var csvConverter = new BRINEMEX.IO.Conversions.Converters.StructureDataConverter();

				// The same import context is wrapped as a ConversionContext for the converter, so
				// settings made while importing carry over.
				returnRecords.AddRange(
					csvConverter.Convert(structureData, null, BRINEMEX.IO.Conversions.ConversionContext.FromImportContext(importContext)));
			}
			catch (Exception ex)
			{
			}
			finally
			{
				// Runs even when parsing threw and uftFile is still null.
				ConversionCore.UnloadFile(uftFile);
			}

			return returnRecords;
		}

		// handling 113 NOTICE OF ASSESSMENT ISSUED - keyword merging
		public static IEnumerable<IBinaryRecord> MergeNOAKeywordsWithPrintQ(IEnumerable<IBinaryRecord> noaKw, string szPrintQLines)
        {
            // Walks noaKw once in order. A 16293 record whose Field1 matches a PrintQ key arms a
            // comparison for the next 16294 record: equal amounts drop both records, while
            // different amounts keep the 16294 and add a 16295 holding the PrintQ value. Input
            // 16295 records are always dropped and all other records are copied. Any exception,
            // including a null argument, returns the records built so far.
            List<IBinaryRecord> outputKW = new List<IBinaryRecord>();
            try
            {
                if(noaKw == null)
                    throw new ArgumentNullException(nameof(noaKw));

                // szPrintQLines has the form "KW value;KW value". An entry counts only if it
                // splits on single spaces into exactly two parts with a non-empty value. A
                // repeated KW keeps its last value.
                Dictionary<string, string> PrintqKW = new Dictionary<string, string>();

                //Prepare the table by breaking the parameter
                foreach (string line in szPrintQLines.Split(';'))
                {
                    //separate the entry
                    string[] splKW = line.Split(' ');

                    // Example: "A 1234,56;B 7 x;C " keeps A = 1234,56; "B 7 x" has three parts and
                    // "C " has an empty value, so both are ignored. PrintQ values therefore never
                    // contain spaces.
                    if (splKW.Length == 2 &&
                        !string.IsNullOrEmpty(splKW[1]))
                    {
                        string KW = splKW[0];
                        string LValue = splKW[1];

                        PrintqKW[KW] = LValue;
                    }
                }

                //Notice of Assessment Has KW 16293 before each amount
                bool bReplaceLineValue = false;             
                string szLValue = string.Empty;
                // Index in outputKW of the armed 16293 record; it stays valid because later
                // records are only appended until the removal.
                int Kw_listSpot = -1;
                
                foreach (IBinaryRecord kw in noaKw)
                {
                    //1. identify the line & make sure an existing line value in printq
                    if (kw.ID == NOA_LINE_NUMBER)
                    {                    
                       outputKW.Add(kw);
                       // Reset on every 16293, so only a line with a PrintQ match arms the next
                       // amount.
                       bReplaceLineValue = false;

                       if (PrintqKW.TryGetValue(kw.Field1, out szLValue))
                        {
                            Kw_listSpot = outputKW.IndexOf(kw);
                            bReplaceLineValue = true;
                        }
                    }
                    //2. is the KW16294 line with 16293 - Amount -and if so check if
                    //need to change the amount.
                    else if ((kw.ID == NOA_AMOUNT) && bReplaceLineValue)
                    {
                        //2.a First convert the value to double using right cultures and see if they are equals
                        string tmpKwValue = kw.Field1;
                        CultureInfo culture;
                       
                        // Picks the culture from the last comma. Example: "1,234" leaves ",234"
                        // with length 4, so en-US reads 1234; "1234,56" leaves ",56" with length
                        // 3, so fr-CA reads 1234.56; no comma means en-US.
                        int lastCommaIndex = tmpKwValue.LastIndexOf(@",");
                        if(lastCommaIndex == -1)
                            culture = CultureInfo.CreateSpecificCulture("en-US");
                        else if (tmpKwValue.Substring(lastCommaIndex).Length > 3) //assumes no cents
                             culture = CultureInfo.CreateSpecificCulture("en-US");
                        else                            
                            culture = CultureInfo.CreateSpecificCulture("fr-CA");
                        
                        double value1;
                        // TryParse leaves 0 when parsing fails, so an unparseable amount compares
                        // as 0.
                        double.TryParse(kw.Field1, NumberStyles.Any, culture, out value1);   

                        //lets do the other amount
                        lastCommaIndex = szLValue.LastIndexOf(@",");
                        if (lastCommaIndex == -1)
                            culture = CultureInfo.CreateSpecificCulture("en-US");
                        else if (szLValue.Substring(lastCommaIndex).Length > 3)
                            culture = CultureInfo.CreateSpecificCulture("en-US"); 
                        else
                            culture = CultureInfo.CreateSpecificCulture("fr-CA");

                        double value2;
                        double.TryParse(szLValue, NumberStyles.Any, culture, out value2);

                        // Amounts are compared as exact doubles after each side is parsed with its
                        // own culture.
                        if (value1 == value2)
                        { //we remove the 16293
                           // The armed 16293 is removed by its stored index, and the 16294 is
                           // never added, so both leave the output.
                           outputKW.RemoveAt(Kw_listSpot);                          
                        }
                        else
                        { 
                            //add the added line in a 16295
                            IBinaryRecord lv = BinaryRecordBuilder.CreateSimple(T1_AMOUNT, szLValue, null, null, null );
                            // The NOA amount stays, followed by a new 16295 carrying the PrintQ
                            // text as given.
                            outputKW.Add(kw);                            
                            outputKW.Add(lv);
                        }
                        // Disarms after the first amount, so later 16294 records are copied
                        // unchanged.
                        bReplaceLineValue = false;
                    }
                    //4. got to 16295 we remove it since our code has put it in 16293,16294
                    else if (kw.ID == T1_AMOUNT)
                    {
                        //drop it as we don't want it
                    }
                    else
                    { 
                     //copy the kw to the out data
                     outputKW.Add(kw);
                    }
                }
            }
            catch(Exception ex)
            {
                // The output collected up to the failure is still returned.
                System.Diagnostics.Trace.WriteLine(ex.ToString());
            }
            return outputKW;
        }

		#endregion // NOA - KEYWORDS

		#region Private Fields

		/// <summary>
		/// Record ids the merge recognizes: 16293 precedes each amount and carries the line key in
		/// Field1, 16294 carries the NOA amount, and 16295 carries the PrintQ amount.
		/// </summary>
		private const int NOA_LINE_NUMBER = 16293;
		private const int NOA_AMOUNT = 16294;
		private const int T1_AMOUNT = 16295;
		private const int NOA_DETAILS = 16296;

		/// <summary>
		/// Resource root for years before 2019; _GetEmbeddedResourceResolver adds a year suffix
		/// from 2019 on.
		/// </summary>
		private const string ResourcePrefix = @"BRINEMEXWrapperLibrary.NOA";

		/// <summary>
		/// Serves as both the word separator in wrapped table text and the value of the extra
		/// spacing fields.
		/// </summary>
		private const string Space = " ";

		#endregion // Private Fields

		#region Constructor

		static NOA()
		{
			OutputEncoding = Encoding.GetEncoding(1252);

			// If this throws, the type initializer fails, and every later use of NOA throws
			// TypeInitializationException.
			Initializer.ThrowIfIncomplete();
		}

		#endregion Constructor

		#region Private Methods

		private static EmbeddedResourceResolver _GetEmbeddedResourceResolver(ITaxContext context)
		{
			var resourceName = new StringBuilder();
			resourceName.Append(ResourcePrefix);

			// From 2019 on, each year has its own resource root. For example, year 2020 gives
			// "BRINEMEXWrapperLibrary.NOA._2020", while every earlier year shares
			// "BRINEMEXWrapperLibrary.NOA".
			if ((short)context.Year >= 2019)
				resourceName.Append(string.Format("._{0}", context.Year));

			// Resources are read from the assembly that contains NOA.
			return new EmbeddedResourceResolver(Assembly.GetExecutingAssembly(), resourceName.ToString());
		}

		/// <summary>
		/// Appends a new page, which becomes the target of every later table and field until the
		/// next page.
		/// </summary>
		private static void AddPage(BRINEMEX.Portable.Calc.xReturnData applicantData, string pageId, byte instance, byte printReason)
		{
			BRINEMEX.Portable.Calc.xPage formPage = new BRINEMEX.Portable.Calc.xPage();
			formPage.ID = pageId;
			formPage.Instance = instance;
			formPage.PrintReason = printReason;
			applicantData.Pages.Add(formPage);
		}

		/// <summary>
		/// Needs at least one page, since Last() throws on an empty page list. The table is
		/// appended as the page's last field with an empty child list, so table-mode fields can
		/// find it.
		/// </summary>
		private static void AddTable(BRINEMEX.Portable.Calc.xReturnData applicantData, ushort tableId)
		{
			BRINEMEX.Portable.Calc.xField tableField = new BRINEMEX.Portable.Calc.xField();
			tableField.ID = tableId;
			tableField.Type = ValType.Table;
			tableField.Code = CalcValueCode.Table;

			var subFields = new List<xField>();
			tableField.Children = subFields;

			applicantData.Pages.Last().Fields.Add(tableField);
		}

		/// <summary>
		/// With isTableField set, the field goes into the children of the last field on the last
		/// page, which is the table AddTable appended as long as routing was on since then.
		/// </summary>
		private static void AddField(xReturnData applicantData, ushort fieldId, ValType valueType, CalcValueCode calcCode, object value, bool isTableField, short? instance = null)
		{
			BRINEMEX.Portable.Calc.xField pageField = new BRINEMEX.Portable.Calc.xField();
			pageField.ID = fieldId;
			pageField.Instance = instance;
			pageField.Type = valueType;
			pageField.Code = calcCode;
			pageField.Value = value;

			if (isTableField)
				applicantData.Pages.Last().Fields.Last().Children.Add(pageField);
			else
				applicantData.Pages.Last().Fields.Add(pageField);
		}

		/// <summary>
		/// Stores a token pair as one Table-typed parent holding two Uint16 children, the first
		/// token then the second, all three with the same id and the SPLIT_STRINT_TOKENS code.
		/// </summary>
		private static void AddEnumTokenField(xReturnData applicantData, ushort fieldId, Tuple<ushort, ushort> enumValues, bool isTableField, short? instance = null)
		{
			// Process the 2 generic Field's value as a single Field with children
			BRINEMEX.Portable.Calc.xField formFieldDoc = new BRINEMEX.Portable.Calc.xField();
			formFieldDoc.ID = fieldId;
			formFieldDoc.Instance = instance;
			formFieldDoc.Type = ValType.Uint16;
			formFieldDoc.Code = CalcValueCode.SPLIT_STRINT_TOKENS;
			formFieldDoc.Value = enumValues.Item1;

			BRINEMEX.Portable.Calc.xField formFieldAmount = new BRINEMEX.Portable.Calc.xField();
			formFieldAmount.ID = fieldId;
			formFieldAmount.Instance = instance;
			formFieldAmount.Type = ValType.Uint16;
			formFieldAmount.Code = CalcValueCode.SPLIT_STRINT_TOKENS;
			formFieldAmount.Value = enumValues.Item2;

			var composedFields = new List<xField> { formFieldDoc, formFieldAmount };

			BRINEMEX.Portable.Calc.xField pageField = new BRINEMEX.Portable.Calc.xField();
			pageField.ID = fieldId;
			pageField.Instance = instance;
			pageField.Type = ValType.Table;
			pageField.Code = CalcValueCode.SPLIT_STRINT_TOKENS;
			pageField.Children = composedFields;

			if (isTableField)
				applicantData.Pages.Last().Fields.Last().Children.Add(pageField);
			else
				applicantData.Pages.Last().Fields.Add(pageField);
		}

		/// <summary>
		/// Same composite shape as AddEnumTokenField, but the second child is typed INT24 and holds
		/// the uint token, with the SPLIT_NISA_ENUM_TOKENS code on all three fields.
		/// </summary>
		private static void AddEnumTokenNisaField(xReturnData applicantData, ushort fieldId, Tuple<ushort, uint> enumValues, bool isTableField, short? instance = null)
		{
			// Process the 2 generic Field's value as a single Field with children
			BRINEMEX.Portable.Calc.xField formFieldDoc = new BRINEMEX.Portable.Calc.xField();
			formFieldDoc.ID = fieldId;
			formFieldDoc.Instance = instance;
			formFieldDoc.Type = ValType.Uint16;
			formFieldDoc.Code = CalcValueCode.SPLIT_NISA_ENUM_TOKENS;
			formFieldDoc.Value = enumValues.Item1;

			BRINEMEX.Portable.Calc.xField formFieldAmount = new BRINEMEX.Portable.Calc.xField();
			formFieldAmount.ID = fieldId;
			formFieldAmount.Instance = instance;
			formFieldAmount.Type = ValType.INT24;
			formFieldAmount.Code = CalcValueCode.SPLIT_NISA_ENUM_TOKENS;
			formFieldAmount.Value = enumValues.Item2;

			var composedFields = new List<xField> { formFieldDoc, formFieldAmount };

			BRINEMEX.Portable.Calc.xField pageField = new BRINEMEX.Portable.Calc.xField();
			pageField.ID = fieldId;
			pageField.Instance = instance;
			pageField.Type = ValType.Table;
			pageField.Code = CalcValueCode.SPLIT_NISA_ENUM_TOKENS;
			pageField.Children = composedFields;

			if (isTableField)
				applicantData.Pages.Last().Fields.Last().Children.Add(pageField);
			else
				applicantData.Pages.Last().Fields.Add(pageField);
        }

		#endregion // Private Methods
	}
}
