// Stand-in for ConvWrapperLibrary, the outside converter of the legacy product (its flat files,
// TurboTax files, help and the CRA/MRQ download formats) that 014's LegacyProvider calls (it is not
// in the codebase). Compiled into the library with part 014. Here a legacy or TurboTax file is a
// filing the library exported (xFiling as DataContract XML); help is searched in the keyword
// dictionary of the configured tax type and year; the download conversion tables can't be had,
// so those conversions refuse.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using BRINEMEX.Factory;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Keywords;
using BRINEMEX.Portable;
using BRINEMEX.Portable.Domain;

namespace ConvWrapperLibrary
{
    public static class LegacyHelp
    {
        /// <summary>
        /// The ID of the one keyword whose name is the text, or else the only one whose name holds
        /// it; null when none or several do.
        /// </summary>
        public static string SearchHelp(string stringToFind)
        {
            var config = ConfigValues.Instance;
            var keywords = ((IKeywordDictionary)StoreFactory.GetStore(config.TaxType, config.TaxYear).KeywordDictionary).Keywords
                .Where(k => k.Name != null && k.Name.IndexOf(stringToFind ?? "", StringComparison.OrdinalIgnoreCase) >= 0).ToList();
            var exact = keywords.Where(k => string.Equals(k.Name, stringToFind, StringComparison.OrdinalIgnoreCase)).ToList();
            var found = exact.Count == 1 ? exact : keywords;
            return found.Count == 1 ? found[0].KeywordID.ToString() : null;
        }
    }

    public static class Conversion
    {
        /// <summary>
        /// The old file as it is: its year, applicants and data. The cache file holds the copy read.
        /// </summary>
        public static IFilingData OpenLastYearFile(TaxTypeEnum taxType, short taxYear, string oldFileName, string cacheFile, string forwardFile, string oldPassword)
            => Open(taxType, oldFileName, cacheFile);

        private static xFiling Open(TaxTypeEnum taxType, string oldFileName, string cacheFile)
        {
            File.Copy(oldFileName, cacheFile, true);
            var old = Read(cacheFile);
            if (old.TaxType != taxType) throw new InvalidDataException(oldFileName);
            return old;
        }

        /// <summary>
        /// A new filing of taxYear that follows the old one (PrevFilingID), with its applicants and
        /// plans and their data; removed ones stay behind. Written to the forward file and read back.
        /// </summary>
        public static IFilingData CarryForward(TaxTypeEnum taxType, short taxYear, string oldFileName, string cacheFile, string forwardFile, string oldPassword)
        {
            var old = Open(taxType, oldFileName, cacheFile);
            if (old.TaxYear >= taxYear) throw new InvalidDataException(oldFileName);

            var filing = DomainPort.CreateNewFiling(taxType, taxYear, ConfigValues.Instance.Version);
            filing.PrevFilingID = old.FilingID;
            foreach (var applicant in old.Applicants.Where(a => !a.IsRemoved))
            {
                var copy = applicant.SetupApplicant();
                foreach (var plan in applicant.Plans.Where(p => !p.IsRemoved))
                {
                    var planCopy = plan.SetupPlan();
                    planCopy.Data = plan.Data ?? planCopy.Data;
                    copy.Plans.Add(planCopy);
                }
                filing.Applicants.Add(copy);
            }
            Write(filing, forwardFile);
            return Read(forwardFile);
        }

        /// <summary>
        /// As CarryForward, into newFileName. The stand-in's files hold one family and no language.
        /// </summary>
        public static IFilingData CarryForwardTT(TaxTypeEnum taxType, short taxYear, string oldFileName, string newFileName, char cLang, int famIndx, string oldPassword)
        {
            var cache = newFileName + ".cftmp";
            try { return CarryForward(taxType, taxYear, oldFileName, cache, newFileName, oldPassword); }
            finally { File.Delete(cache); }
        }

        private static xFiling Read(string fileName)
        {
            using (var stream = File.OpenRead(fileName))
                return (xFiling)new DataContractSerializer(typeof(xFiling)).ReadObject(stream);
        }

        private static void Write(xFiling filing, string fileName)
        {
            using (var stream = File.Create(fileName))
                new DataContractSerializer(typeof(xFiling)).WriteObject(stream, filing);
        }
    }

    public static class TddConverter
    {
        public static string ConvertCraToWigl(string craXml) => throw new NotSupportedException("CRA download conversion");

        public static string ConvertMrqToWigl(string mrqXml) => throw new NotSupportedException("MRQ download conversion");

        public static IEnumerable<IStructureData> ConvertWiglToStructureData(TaxTypeEnum taxType, short taxYear, int applicantID, string wiglBuffer) => throw new NotSupportedException("WIGL conversion");

        public static IEnumerable<IStructureData> ExtractMessagesFromMrqFENVALIN(TaxTypeEnum taxType, short taxYear, LanguageEnum language, string mrqXml) => throw new NotSupportedException("MRQ download conversion");
    }
}
