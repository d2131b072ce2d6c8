/*
 * Moves a TDFT1 file's Releve18 slips into a separate CSV file when there are too many of them or
 * the document is too large, then rebuilds a smaller provider from the remaining XML. Apply gets
 * the XML by converting the source through the converter factory, and the same factory and
 * conversion context produce the CSV. The fetch-structure keys are added to that context only
 * after the XML conversion. Any exception inside Apply is traced and the source is returned
 * unchanged. Names read from the file go into the shared healer context for GenerateFileName.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.IO;
using BRINEMEX.IO.Healers;
using BRINEMEX.IO.Tools;
using BRINEMEX.Utilities;
using BRINEMEX.Utilities.Tools;
using BRINEMEXWrapperLibrary.Extensions;

namespace BRINEMEXWrapperLibrary.Healers {
	public class TDFT1_RL18Rule : IDataHealerRule<BRINEMEX.Infrastructure.Interfaces.Providers.IFileProviderEx> {
		/// <summary>
		/// Default limit when MaxReleve18 is absent; Apply also compares against this constant so
		/// that exactly 500 slips trigger extraction.
		/// </summary>
		private const int RQMaxRL18 = 500;

		/// <summary>
		/// Returns null for other sources or for tax years before 2024;
		/// DataHealerFactory.CreateFileHealer drops null rules.
		/// </summary>
		public static TDFT1_RL18Rule CreateIfApplicable(string sourceIdentifier, IDataHealerContext context) {
			TDFT1_RL18Rule result = null;

			if (sourceIdentifier == "[TDFT1]") {
				// see also AFRT1_T5008Rule
				if (context["TaxYear"] >= 2024) { // RL18 XML data in TDFT1 file did not appear until 2024
					result = new TDFT1_RL18Rule();
				}
			}

			return result;
		}

		/// <inheritdoc />
		public bool IsApplicable(IFileProviderEx source, IDataHealerContext context) {
			// Unlike CreateIfApplicable, this also checks the provider's own tax year.
			return source?.SourceIdentifier == "[TDFT1]" && !(source.TaxYear < 2024);
		}

		/// <inheritdoc />
		public IEnumerable<IFileProviderEx> Apply(IFileProviderEx source, IDataHealerContext context) {
			List<IFileProviderEx> result = new List<IFileProviderEx>();
			var replaced = false;

			// Covers the whole rule, so a missing MaxBufferSize, a provider that is not a FENVALIN
			// one or a failed conversion each end with the original source.
			try {
				var convFactory = ServiceLocator.Current.GetInstance<IDataConverterFactory>(source.SourceIdentifier);
				if (convFactory != null) {
					// The XML conversion below sees this context unmodified; the CSV keys are
					// written into the same object only when slips are extracted.
					var convContext = context.ToConversionContext();

					// The FENVALIN source is converted to XML first; a null result throws and leaves
					// the source unchanged.
					XDocument doc = GetMainDocument(source, convFactory, convContext);
					// Only a FENVALIN file provider supplies the root name used to place DownloadInfo;
					// any other provider aborts the rule.
					var fullRootName = source is Modules.T1.Conversions.FENVALIN.FENVALINFileProvider provider ? provider.FullRootName : throw new InvalidOperationException(nameof(provider.FullRootName));

					if (!context.TryGetValue("MaxBufferSize", out int sizeMax)) throw new ArgumentNullException("MaxBufferSize");

					int docSize;
					if (context.TryGetValue("DocumentSize", out int documentSize))
						docSize = documentSize;
					else
						docSize = doc.ToString().Length;

					int maxRQSlips;
					if (context.TryGetValue(nameof(ConfigValues.MaxReleve18), out maxRQSlips) == false)
						maxRQSlips = RQMaxRL18; // RQ servers limit have a limit of 500 RL18 forms which are no longer processed after exceeding this limit

					List<XElement> removedRL18Slips = doc.Descendants().Where(x => x.Name.LocalName == "Releve18").ToList();
					// With the default limit, 500 slips trigger extraction; with a configured
					// MaxReleve18 of 600, 600 slips do not but 601 do. Any slip also triggers once
					// docSize reaches MaxBufferSize.
					if (removedRL18Slips.Count > maxRQSlips || maxRQSlips == RQMaxRL18 && removedRL18Slips.Count >= maxRQSlips || removedRL18Slips.Count > 0 && docSize >= sizeMax) {
						const string recType = "Releve18_CSV";
						convContext["FetchStructurePath"] = $"#G*268:K*16177;ID*{recType}";
						convContext["FetchStructureID"] = recType;
						convContext[nameof(ConfigValues.MaxReleve18)] = 0;

						PortableFile rl18 = convFactory.ConvertDirectly<IFileProviderEx, PortableFile>(source: source, destination: null, context: convContext);
						if (rl18 != null) {
							// Populate destination filename inputs
							XElement donInd = doc.Descendants().FirstOrDefault(x => x.Name.LocalName == "DonneesIndividuelles");
							// Only a non-empty DonneesIndividuelles sets the names; Nom and Prenom
							// are read in its namespace and become null when absent.
							if (donInd != null && !donInd.IsEmpty) {
								context["LastNameInFile"] = donInd.Elements(XName.Get("Nom", donInd.Name.NamespaceName)).FirstOrDefault()?.Value;
								context["GivenNameInFile"] = donInd.Elements(XName.Get("Prenom", donInd.Name.NamespaceName)).FirstOrDefault()?.Value;
							}

							FileInfo fileFullName = GenerateFilePath(context);
							// Because overwrite is on, a rerun for the same client on the same
							// local date replaces the earlier CSV.
							if (rl18.WriteTo(fileFullName, overwrite: true)) {
								XElement downInfo = AppendDownloadInfo(doc, fullRootName);
								if (downInfo == null) throw new InvalidOperationException("DownloadInfo");

								downInfo.Add(new XElement(downInfo.Name.Namespace + recType, fileFullName.FullName));
							} else {
								Trace.WriteLine($"Failed to write to '{fileFullName.FullName}'");
							}
						}

						// Runs even when no CSV was produced or written. The list keeps the
						// detached elements, so the traced Count is the number removed.
						removedRL18Slips.Remove();
						Trace.WriteLine($"Extracted {removedRL18Slips.Count} RL18 slips");
						replaced = true;
					}

					// A document at or above MaxBufferSize is reserialized without formatting even
					// when no slips were removed. The rebuilt provider is kept only if it has the
					// same identifier and is strictly smaller than both the original stream and
					// MaxBufferSize.
					if (replaced || docSize >= sizeMax) {
						var xml = doc.ToString(SaveOptions.DisableFormatting);
						var replacement = ConversionCore.ParseExact(source.SourceIdentifier, source.ID, xml, null);

						if (replacement?.SourceIdentifier == source.SourceIdentifier && replacement.UnderlyingStream.Length < source.UnderlyingStream.Length && replacement.UnderlyingStream.Length < sizeMax)
							result.Add(replacement);
					}
				}
			} catch (Exception ex) {
				Trace.WriteLine(ex);
			}

			// If no replacement was accepted, or an exception was caught, the original source is
			// the single result.
			if (result.Count == 0) {
				result.Add(source);
			}

			return result;
		}

		/// <summary>
		/// A null XML result throws, and Apply's catch then returns the source unchanged.
		/// </summary>
		private static XDocument GetMainDocument(IFileProviderEx provider, IDataConverterFactory convFactory, IConversionContext convContext) {
			var converterToXml = convFactory.ConvertDirectly<IFileProviderEx, XDocument>(provider, null, convContext);
			if (converterToXml == null) throw new InvalidOperationException("converterToXml");

			return converterToXml;
		}

		private static XElement AppendDownloadInfo(XDocument source, XName rootName) {
			// DownloadInfo takes the root's namespace, or no namespace when rootName is null; the
			// lookup below matches the full name, not just the local name.
			XName downInfoName = XName.Get("DownloadInfo", rootName?.NamespaceName ?? String.Empty);

			// Get or create DownloadInfo element
			XElement downInfo = source.Descendants(downInfoName).FirstOrDefault();
			if (downInfo == null) {
				downInfo = new XElement(downInfoName);
				// The first element named rootName gets DownloadInfo as its first child; First
				// throws when there is no such element, and Apply's catch then returns the source.
				source.Descendants(rootName).First().AddFirst(downInfo);
			}

			return downInfo;
		}

		/// <summary>
		/// In test mode with a source-data-path, the CSV goes beside the source file; otherwise it
		/// goes under data-path\tdd-fenvalin, and a missing data-path throws.
		/// </summary>
		private static FileInfo GenerateFilePath(IDataHealerContext context) {
			string filename = GenerateFileName(context);
			string dir = null;

			// If in test mode, use the original source file's path
			if (ConfigValues.Instance.EfileTestMode && context.TryGetValue("source-data-path", out string mockPath))
				dir = Path.GetDirectoryName(mockPath);
			else
				dir = Path.Combine(context["data-path"] ?? throw new ArgumentNullException("data-path"), "tdd-fenvalin");

			dir = Path.Combine(dir, filename);
			// Collapses doubled backslashes that come from joining paths; a leading UNC prefix
			// (\\server\share) is kept.
			dir = (dir.StartsWith(@"\\") ? @"\" : String.Empty) + dir.Replace(@"\\", @"\");

			return new FileInfo(dir);
		}

		/// <summary>
		/// Hyphen-joins ClientId, LastName_GivenName, the local date and RL18.csv: ClientId C1 with
		/// names A and B gives C1-A_B-yyyyMMdd-RL18.csv, while missing names outside test mode give
		/// C1-yyyyMMdd-RL18.csv.
		/// </summary>
		private static string GenerateFileName(IDataHealerContext context) {
			const string cExtn = ".csv";
			StringBuilder file = new StringBuilder();

			// T1 UIN
			file.Append(context["ClientId"] ?? throw new ArgumentNullException("ClientId"));
			file.Append('-');

			// RE/RQ user first and last names
			string ln = context["LastName"];
			string fn = context["GivenName"];
			if (!String.IsNullOrEmpty(ln) && !String.IsNullOrEmpty(fn)) {
				file.Append(ln + '_' + fn);
				file.Append('-');
			} else {
				// Test mode only: use the names found in the file
				if (ConfigValues.Instance.EfileTestMode && context.TryGetValue("LastNameInFile", out string ln2) && !String.IsNullOrEmpty(ln2)
				   && context.TryGetValue("GivenNameInFile", out string fn2) && !String.IsNullOrEmpty(fn2)) {
					// Clearing drops the ClientId, so file names A and B give
					// A_B-yyyyMMdd-RL18.csv; both names must be non-empty.
					file.Clear();
					file.Append(ln2 + '_' + fn2);
					file.Append('-');
				}
			}

			// Current date
			string cdate = DateTime.Now.ToString("yyyyMMdd");
			file.Append(cdate).Append('-'); // -%Y%m%d-
			file.Append("RL18").Append(cExtn);
			return file.ToString();
		}

		public string Label { get; } = "TDFT1_RL18";
	}
}
