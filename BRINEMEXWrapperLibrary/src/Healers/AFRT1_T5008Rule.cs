/*
 * Moves an AFRT1 file's T5008 slips into a separate CSV file when there are too many of them or
 * the document is too large, then rebuilds a smaller provider from the remaining XML. Apply loads
 * the XML and gets a converter from the service locator to turn the source into CSV. It writes the
 * CSV to the path from GenerateFilePath, records that path under DownloadInfo and strips the
 * slips. Apply stores Ident in the shared healer context so GenerateFileName can read it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Xml.XPath;
using CommonServiceLocator;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.IO;
using BRINEMEX.IO.Healers;
using BRINEMEX.IO.Tools;
using BRINEMEX.Utilities.Tools;
using BRINEMEXWrapperLibrary.Extensions;

namespace BRINEMEXWrapperLibrary.Healers {
	public class AFRT1_T5008Rule : BRINEMEX.Infrastructure.Interfaces.Providers.IDataHealerRule<BRINEMEX.Infrastructure.Interfaces.Providers.IFileProviderEx> {
		/// <summary>
		/// Default limit when the context has no MaxT5008; Apply also compares against this
		/// constant so that exactly 500 slips trigger extraction.
		/// </summary>
		private const int CraMaxT5008 = 500;

		/// <summary>
		/// Returns null for other sources or for tax years before 2022;
		/// DataHealerFactory.CreateFileHealer drops null rules.
		/// </summary>
		public static AFRT1_T5008Rule CreateIfApplicable(string sourceIdentifier, BRINEMEX.Infrastructure.Interfaces.Providers.IDataHealerContext context) {
			AFRT1_T5008Rule result = null;

			if (sourceIdentifier == "[AFRT1]") {
				// see also TDFT1_RL18Rule
				if (context["TaxYear"] >= 2022) { // T5008 XML data in AFRT1 file did not appear until 2022
					result = new AFRT1_T5008Rule();
				}
			}

			return result;
		}

		/// <inheritdoc />
		public bool IsApplicable(IFileProviderEx source, IDataHealerContext context) {
			return source?.SourceIdentifier == "[AFRT1]";
		}

		/// <inheritdoc />
		public IEnumerable<IFileProviderEx> Apply(IFileProviderEx source, IDataHealerContext context) {
			List<IFileProviderEx> result = new List<IFileProviderEx>();

			var replaced = false;

			using (StreamBookmark.Rewind(source.UnderlyingStream)) {
				var doc = XDocument.Load(source.UnderlyingStream);

				// This throw is outside the try below, so a missing MaxBufferSize leaves Apply
				// instead of being traced.
				if (!context.TryGetValue("MaxBufferSize", out int sizeMax)) throw new ArgumentNullException("MaxBufferSize");

				int docSize;
				if (context.TryGetValue("DocumentSize", out int documentSize))
					docSize = documentSize;
				else
					docSize = doc.ToString().Length;

				int maxCraSlips;
				if (context.TryGetValue(nameof(ConfigValues.MaxT5008), out maxCraSlips) == false)
					maxCraSlips = CraMaxT5008; // CRA servers limit have a limit of 500 T5008 forms which are no longer processed after exceeding this limit

				List<XElement> removedT5008Slips = doc.Descendants().Where(x => x.Name.LocalName == "T5008Slip").ToList();
				// With the default limit, 500 slips trigger extraction; with a configured MaxT5008
				// of 600, 600 slips do not but 601 do. Any slip at all also triggers once docSize
				// reaches MaxBufferSize.
				if (removedT5008Slips.Count > maxCraSlips || maxCraSlips == CraMaxT5008 && removedT5008Slips.Count >= maxCraSlips
				    || removedT5008Slips.Count > 0 && docSize >= sizeMax) {
					try {
						IDataConverterFactory con = ServiceLocator.Current.GetInstance<IDataConverterFactory>(source.SourceIdentifier);
						if (con != null) {
							IConversionContext conversionContextClone = context.ToConversionContext();
							string fsid = "T5008_CSV";
							conversionContextClone["FetchStructurePath"] = $"#G*354:K*16923;ID*{fsid}";
							conversionContextClone["FetchStructureID"] = fsid;
							conversionContextClone[nameof(ConfigValues.MaxT5008)] = 0;
							IDataConverter<IFileProviderEx, PortableFile> t5008Con = con.GetConverter<IFileProviderEx, PortableFile>(conversionContextClone);

							if (t5008Con != null) {
								PortableFile t5008 = t5008Con.Convert(source: source, destination: null, context: conversionContextClone);

								if (t5008 != null) {
									// Populate destination filename inputs
									context["Ident"] = doc.Descendants().FirstOrDefault(x => x.Name.LocalName == "IndividualTaxpayerIdentifier")?.Value;

									FileInfo fileFullName = GenerateFilePath(context);
									// Because overwrite is on, a rerun for the same client on the
									// same local date replaces the earlier CSV.
									if (t5008.WriteTo(fileFullName, overwrite: true)) {
										XElement downInfo = AppendDownloadInfo(doc);
										if (downInfo == null) throw new InvalidOperationException("DownloadInfo");

										downInfo.Add(new XElement(downInfo.Name.Namespace + fsid, fileFullName.FullName));
									} else {
										System.Diagnostics.Trace.WriteLine($"Failed to write to '{fileFullName.FullName}'");
									}
								}
							}
						}
					} catch (ConversionException ex) {
						System.Diagnostics.Trace.WriteLine(ex);
					}

					// Runs whether or not the CSV was written, since a ConversionException is only
					// traced above. The list keeps the detached elements, so the traced Count is
					// the number removed.
					removedT5008Slips.Remove();
					System.Diagnostics.Trace.WriteLine($"Extracted {removedT5008Slips.Count} T5008 slips");
					replaced = true;
				}

				// A document at or above MaxBufferSize is reserialized without formatting even
				// when no slips were removed.
				if (replaced || docSize >= sizeMax) {
					var xml = doc.ToString(SaveOptions.DisableFormatting);
					// The guard below keeps the rebuilt provider only if it has the same
					// identifier and is strictly smaller than both the original stream and
					// MaxBufferSize; otherwise the source is returned unchanged.
					var replacement = ConversionCore.ParseExact(source.SourceIdentifier, source.ID, xml, null);

					// In the case that the output size is actually larger than the original size for some reason discard it
					if (replacement?.SourceIdentifier == source.SourceIdentifier && replacement.UnderlyingStream.Length < source.UnderlyingStream.Length && replacement.UnderlyingStream.Length < sizeMax)
						result.Add(replacement);
				}
			}

			if (result.Count == 0) {
				result.Add(source);
			}

			return result;
		}

		/// <summary>
		/// Finds the first DownloadInfo anywhere by local name, ignoring its namespace; if there is
		/// none, creates one in the root's namespace as the root's first child.
		/// </summary>
		private static XElement AppendDownloadInfo(XDocument source) {
			// Get or create DownloadInfo element
			XElement downInfo = source.XPathSelectElement("//*[local-name()='DownloadInfo']");
			if (downInfo == null) {
				downInfo = new XElement(source.Root.Name.Namespace + "DownloadInfo");
				source.Root.AddFirst(downInfo);
			}

			return downInfo;
		}

		/// <summary>
		/// In test mode with a source-data-path, the CSV goes beside the source file; otherwise it
		/// goes under data-path\afr-prd, and a missing data-path throws.
		/// </summary>
		private static FileInfo GenerateFilePath(IDataHealerContext context) {
			string filename = GenerateFileName(context);
			string dir = null;

			// If in test mode, use the original source file's path
			if (ConfigValues.Instance.EfileTestMode && context.TryGetValue("source-data-path", out string mockPath))
				dir = Path.GetDirectoryName(mockPath);
			else
				dir = Path.Combine(context["data-path"] ?? throw new ArgumentNullException("data-path"), "afr-prd");

			dir = Path.Combine(dir, filename);
			// Collapses doubled backslashes that come from joining paths; a leading UNC prefix
			// (\\server\share) is kept.
			dir = (dir.StartsWith(@"\\") ? @"\" : String.Empty) + dir.Replace(@"\\", @"\");

			return new FileInfo(dir);
		}

		/// <summary>
		/// Hyphen-joins ClientId, LastName_GivenName, the local date and T5008.csv: ClientId C1
		/// with names A and B gives C1-A_B-yyyyMMdd-T5008.csv, while missing names outside test
		/// mode give C1-yyyyMMdd-T5008.csv.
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
				// Test mode only: use the identifier found in the file
				if (ConfigValues.Instance.EfileTestMode && context.TryGetValue("Ident", out string ident) && !String.IsNullOrEmpty(ident)) {
					// Clearing drops the ClientId, so Ident X gives X-yyyyMMdd-T5008.csv.
					file.Clear();
					file.Append(ident);
					file.Append('-');
				}
			}

			// Current date
			string cdate = DateTime.Now.ToString("yyyyMMdd");
			file.Append(cdate).Append('-'); // -%Y%m%d-
			file.Append("T5008").Append(cExtn);
			return file.ToString();
		}

		public string Label { get; } = "AFRT1_T5008";
	}
}
