/*
 * Online operations. ElectronicSubmission takes a request, filing type, ITaxService, return data,
 * settings and options and returns an IFilingResult. The other two fetch a response, by URL or by
 * service name, for a tax type, year and language.
 */
using System.Collections.Generic;
using System.Reflection;

using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces.Modules;

namespace BRINEMEX.Infrastructure.Interfaces.Providers
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public interface IOnlineProvider
    {
        IFilingResult ElectronicSubmission(IDataRequest request, FilingType type, ITaxService service, IReturnData data, IEnumerable<IGlobalValue> settings, IEnumerable<OnlineOption> options);
        string GetResponseFrom(TaxTypeEnum type, short year, LanguageEnum lang, string url, bool efiletestmode);
        IServiceResponse GetServiceResponse(TaxTypeEnum type, short year, LanguageEnum lang, string serviceName, IEnumerable<IGlobalValue> settings);
    }
}
