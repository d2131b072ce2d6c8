/*
 * Packs a library store into a password-protected zip archive and reads it back. SaveContentData
 * serializes each store collection to XML, writes each document into its own memory stream, adds
 * the stream as a named entry, and saves the archive in the build folder under a name from
 * GetFileName. OpenContentData finds the archive for a tax type and year and sets the same
 * password. It then rebuilds the store by handing an XmlReader for each entry to the matching
 * parser. Save and open must use the same entry name for the same collection.
 */
namespace BRINEMEX.Factory.Source
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Xml;
    using System.Xml.Linq;

    using Ionic.Zip;
    using BRINEMEX.Factory.Source.Internal;
    using BRINEMEX.Infrastructure;
    using BRINEMEX.Infrastructure.Enums;
    using BRINEMEX.Infrastructure.Interfaces;
    using BRINEMEX.Utilities;
    using BRINEMEX.Utilities.Parsers;

    public static class ContentData
    {
        /// <summary>
        /// Folder under the configured root path where SaveContentData writes archives;
        /// OpenContentData looks in the root path itself, not in this folder.
        /// </summary>
        public const string strOutput = "build";

        public const string strDrilldownToc = "DRILLDOWN";

        /// <summary>
        /// Entry names inside the archive; each one keys one serialized collection.
        /// </summary>
        private const string strGlobals = "GLOBALS";

        private const string strToc = "TOC";

        private const string strStructure = "STRUCT";

        private const string strIndex = "INDEX";

        private const string strHelp = "HELP";

        private const string strService = "SERVICE";

        private const string strField = "FIELD";

        private const string strRuleSet = "RULESET";

        private const string strResource = "RESOURCES";


        /// <summary>
        /// Returns a streaming reader over the named entry, or null when the entry is absent. It
        /// also returns null when opening fails for a reason other than one whose message mentions
        /// a password; that case is rethrown as AccessViolationException.
        /// </summary>
        private static XmlReader GetReader(ZipFile zip, string str)
        {
            var entry = zip[str];
            if (entry != null)
            {
                try
                {
                    return XmlReader.Create(entry.OpenReader(), new XmlReaderSettings());
                }
                catch (Exception ex)
                {
                    // Password failures are told apart only by text in the exception message, and
                    // any other failure falls through to the null return.
                    if (ex.Message.Contains("password"))
                    {
                        throw new System.AccessViolationException();
                    }
                }
            }

            return null;
        }


        /// <summary>
        /// Loads the whole entry into memory and returns its root element. It returns null when the
        /// entry is missing, when loading fails without a password message, or when the root
        /// element is not named ROOT.
        /// </summary>
        private static XElement GetXml(ZipFile zip, string str)
        {
            var entry = zip[str];
            if (entry != null)
            {
                try
                {
                    using (var read = entry.OpenReader())
                        return XDocument.Load(read).Element("ROOT");
                }
                catch (Exception ex)
                {
                    if (ex.Message.Contains("password"))
                    {
                        throw new System.AccessViolationException();
                    }
                }
            }

            return null;
        }


        /// <summary>
        /// Same lookup and error rule as GetXml, but returns the whole document with its
        /// declaration instead of the ROOT element.
        /// </summary>
        private static XDocument GetXmlDocument(ZipFile zip, string str)
        {
            // encrypted 
            XDocument xml = null;
            var entry = zip[str];
            if (entry != null)
            {
                try
                {
                    using (var read = entry.OpenReader())
                    {
                        xml = XDocument.Load(read);
                    }
                }
                catch (Exception ex)
                {
                    if (ex.Message.Contains("password"))
                    {
                        throw new System.AccessViolationException();
                    }
                }
            }

            return xml;
        }


        /// <summary>
        /// Returns true once the archive is written and false if creating the folder or saving
        /// fails; exceptions from the serializers run before the try block are not caught and reach
        /// the caller.
        /// </summary>
        public static bool SaveContentData(ILibraryStore store)
        {
            var zip = new ZipFile();

            // encrypted it
            zip.Password = DataUtility.GetString(ConfigValues.Instance.ContentString, 3);
            zip.CompressionLevel = Ionic.Zlib.CompressionLevel.BestSpeed;
            // Password, compression level and encryption are set on the ZipFile before any entry
            // is added, so every AddEntry below picks them up.
            zip.Encryption = EncryptionAlgorithm.WinZipAes256;

            var globals = SerializeGlobals.Serialize(store.AllGlobals);
            var toc = SerializeToc.Serialize(store.AllToc);
            var strcuture = SerializeStructure.Serialize(store.AllStructure);
            var index = SerializeIndex.Serialize(store.PageIndex, store.TocIndex);
            var help = HelpParser.SerializeHelp(store.HelpObjects);
            var service = ServiceParser.SerializeService(store.ServiceObjects);
            var ruleset = RuleSetParser.SerializeRuleSets(store.RuleSets.Values);

            var res = ResourceVarsParser.SerializeResources(store.VarsIndex.Values);
            // One declaration object is shared by the last six documents; the globals and TOC
            // documents are saved without one.
            var defn = new XDeclaration("1.0", "utf-8", "yes");

            // All eight streams must stay open until zip.Save runs inside this block, because
            // DotNetZip reads an entry added from a stream only when the archive is saved; saving
            // after the using block would read disposed streams.
            using (var gMS = new MemoryStream())
            using (var tMS = new MemoryStream())
            using (var sMS = new MemoryStream())
            using (var iMS = new MemoryStream())
            using (var hMS = new MemoryStream())
            using (var vMs = new MemoryStream())
            using (var rsMS = new MemoryStream())
            using (var resMs = new MemoryStream())
            {
                var gdoc = new XDocument(globals);
                gdoc.Save(gMS);
                // Rewinds after writing so the entry is read from the first byte; without the seek
                // the saved entry would be empty.
                gMS.Seek(0, SeekOrigin.Begin);
                zip.AddEntry(strGlobals, gMS);

                var tdoc = new XDocument(toc);
                tdoc.Save(tMS);
                tMS.Seek(0, SeekOrigin.Begin);
                zip.AddEntry(strToc, tMS);

                var sdoc = new XDocument(strcuture) { Declaration = defn };
                sdoc.Save(sMS);
                sMS.Seek(0, SeekOrigin.Begin);
                zip.AddEntry(strStructure, sMS);

                var idoc = new XDocument(index) { Declaration = defn };
                idoc.Save(iMS);
                iMS.Seek(0, SeekOrigin.Begin);
                zip.AddEntry(strIndex, iMS);

                var hdoc = new XDocument(help) { Declaration = defn };
                hdoc.Save(hMS);
                hMS.Seek(0, SeekOrigin.Begin);
                zip.AddEntry(strHelp, hMS);

                var vdoc = new XDocument(service) { Declaration = defn };
                vdoc.Save(vMs);
                vMs.Seek(0, SeekOrigin.Begin);
                zip.AddEntry(strService, vMs);

                var reDoc = new XDocument(ruleset) { Declaration = defn };
                reDoc.Save(rsMS);
                rsMS.Seek(0, SeekOrigin.Begin);
                zip.AddEntry(strRuleSet, rsMS);

                var ldoc = new XDocument(res) { Declaration = defn };
                ldoc.Save(resMs);
                resMs.Seek(0, SeekOrigin.Begin);
                zip.AddEntry(strResource, resMs);

                try
                {
                    var outputPath = Path.Combine(ConfigValues.Instance.RootPath, strOutput);

                    if (!Directory.Exists(outputPath))
                    {
                        Directory.CreateDirectory(outputPath);
                    }

                    // The name is type and year joined by a dash, e.g. Personal and year N give
                    // "Personal-N.dt" inside the build folder.
                    outputPath = Path.Combine(outputPath, GetFileName(store.TaxType, store.TaxYear));

                    zip.Save(outputPath);
                    return true;
                }
                catch
                {
                    return false; // no error, don't do anything 
                }
            }
        }


        /// <summary>
        /// Returns null when no archive is found. For Personal only the requested year is tried;
        /// for every other type a missing year N falls back to the file for N-1, and null is
        /// returned if that file is missing too.
        /// </summary>
        public static ILibraryStore OpenContentData(TaxTypeEnum type, short year)
        {
            var path = Path.Combine(ConfigValues.Instance.RootPath, GetFileName(type, year));

            if (!File.Exists(path))
            {
                if (type == TaxTypeEnum.Personal)
                {
                    return null;
                }
                else
                {
                    // for these types of tax, they release a year 1 year ahead actually
                    path = Path.Combine(ConfigValues.Instance.RootPath, GetFileName(type, (short)(year - 1)));
                    if (!File.Exists(path))
                    {
                        return null;
                    }
                }
            }

            // Every entry reader is created inside this using block, before the archive is
            // disposed.
            using (var zip = ZipFile.Read(path))
            {
                // decompressed password
                zip.Password = DataUtility.GetString(ConfigValues.Instance.ContentString, 3);

                var pageIndex = new System.Collections.Generic.Dictionary<string, IPageIndex>();
                var tocIndex = new System.Collections.Generic.Dictionary<string, ITocIndex>();

                // The index entry is parsed first into two dictionaries passed by ref, because
                // LibraryStore takes them as constructor arguments.
                SerializeIndex.IndexReader(GetReader(zip, strIndex), ref pageIndex, ref tocIndex);

                // Identifiers start empty, and the help, service and rule-set collections are set
                // through initializers after construction.
                var store = new LibraryStore(
                    type,
                    year,
                    SerializeGlobals.BuildGlobals(GetReader(zip, strGlobals)),
                    SerializeToc.BuildToc(GetReader(zip, strToc)),
                    SerializeStructure.BuildStructure(GetReader(zip, strStructure)),
                    pageIndex,
                    tocIndex,
                    ResourceVarsParser.BuildResources(GetReader(zip, strResource)),
                    Enumerable.Empty<Identifier>())
                {
                    HelpObjects = HelpParser.BuildHelp(GetReader(zip, strHelp)),
                    ServiceObjects = ServiceParser.BuildService(GetReader(zip, strService)),
                    RuleSets = RuleSetParser.BuildRuleSets(GetReader(zip, strRuleSet))
                };

                return store;
            }
        }

        public static string GetFileName(TaxTypeEnum type, short year)
        {
            return string.Format("{0}-{1}.dt", type, year);
        }

        /// <summary>
        /// Each "?" stands for one year character, so the pattern matches names from GetFileName
        /// when the year has four digits.
        /// </summary>
        public static string GetFilePattern(TaxTypeEnum type)
        {
            return string.Format("{0}-????.dt", type);
        }

        /// <summary>
        /// Takes the four digits at the end of the name without its extension, e.g.
        /// "Personal-2020.dt" gives 2020. It returns 0 when there are no four trailing digits,
        /// because Match.Value is then empty and short.Parse throws inside the swallowed try.
        /// </summary>
        public static short GetYearFromFile(string filePath)
        {
            short res = 0;
            try
            {
                res = short.Parse(Regex.Match(Path.GetFileNameWithoutExtension(Path.GetFileName(filePath)), @"(\d{4}$)").Value);
            }
            catch { }

            return res;
        }
    }
}
