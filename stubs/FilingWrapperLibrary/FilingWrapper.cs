// Stand-in for FilingWrapperLibrary, the outside e-filing client (CRA NETFILE/EFILE, Revenu
// Quebec, CRA Tax Data Download) that 014's FilingProvider calls (it is not in the codebase).
// Compiled into the library with part 014. The tax authorities' servers are replaced by folders
// under ConfigValues.TempPath: a submission is written to "efile/" (its confirmation number is a
// hash of what was sent), downloads are read from "tdd/<year>/<sin>.xml".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Portable.Online;

namespace FilingWrapperLibrary
{
    public static class ElectronicFiling
    {
        public static IFilingResult SubmitT1NetFile(short year, FilingService jurisdiction, string service, xFilingInput input, IEnumerable<OnlineOption> options)
            => Submit(FilingType.Netfile, year, jurisdiction, service, input);

        public static IFilingResult SubmitT1EFile(short year, FilingService jurisdiction, string service, xFilingInput input, IEnumerable<OnlineOption> options)
            => Submit(FilingType.Efile, year, jurisdiction, service, input);

        public static IFilingResult RQRequestFENVALIN(short year, FilingService jurisdiction, string service, xFilingInput input, IEnumerable<OnlineOption> options)
            => Submit(FilingType.CRATransmitRq, year, jurisdiction, service, input);

        /// <summary>
        /// A return that was not calculated is refused, as the server refuses an empty transmission.
        /// </summary>
        private static IFilingResult Submit(FilingType type, short year, FilingService jurisdiction, string service, xFilingInput input)
        {
            var result = new xFilingResult { Type = type, Jurisdiction = jurisdiction, Service = service, Transmitted = DateTime.Now, ErrorCodes = new Dictionary<string, string>() };
            if (input?.ReturnData == null || !input.ReturnData.HasTaxReturn)
            {
                result.Message = "No calculated return to transmit.";
                return result;
            }

            byte[] sent;
            using (var stream = new MemoryStream())
            {
                new DataContractSerializer(typeof(xFilingInput)).WriteObject(stream, input);
                sent = stream.ToArray();
            }
            using (var sha = SHA1.Create())
                result.Confirmation = string.Concat(sha.ComputeHash(sent).Take(5).Select(b => b.ToString("X2")));

            var outbox = Path.Combine(ConfigValues.Instance.TempPath ?? Path.GetTempPath(), "efile");
            Directory.CreateDirectory(outbox);
            result.Transaction = Path.Combine(outbox, $"{type}-{service}-{year}-{result.Confirmation}.xml");
            File.WriteAllBytes(result.Transaction, sent);
            result.Success = true;
            return result;
        }
    }

    public static class ServiceHelper
    {
        public static string CRATerms(FilingType type, LanguageEnum lang) => Resolver.Get("Filing.AgreementCRA", lang);
    }

    public static class CraTddWrapper
    {
        public static string GetCraTddData(string sin, char lang, int year, bool isPro)
            => GetCraTddResponse(GetCraTddUrl(sin, lang, year, isPro), sin, isPro);

        public static string GetCraTddUrl(string sin, char lang, int year, bool isPro)
            => new Uri(Path.Combine(ConfigValues.Instance.TempPath ?? Path.GetTempPath(), "tdd", $"{year}", $"{sin}.xml")).AbsoluteUri;

        /// <summary>
        /// The token is the address the request gave; null when nothing was downloaded for it.
        /// </summary>
        public static string GetCraTddResponse(string token, string sin, bool isPro)
        {
            var path = new Uri(token).LocalPath;
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }
    }
}
