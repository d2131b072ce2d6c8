/*
 * Holds one lazily created session per provider instance and forwards request and capability calls
 * to it. The first read of Current builds a Session from Authentication's user ID and language,
 * with capabilities for both product types. Later reads return that same object.
 */
using System;
using System.Reflection;
using Ionic.Zip;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Domain;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using ISession = BRINEMEX.Infrastructure.Interfaces.ISession;

namespace Modules.WinContext
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class SessionProvider : ISessionProvider
    {

        public ISession Current
        {
            get
            {
                if (storeClient == null)
                {
                    storeClient = this.CreateNewClient();
                    return storeClient;
                }

                return storeClient;
            }
        }

        public DataRequest GetRequest(Guid filingID)
        {
            DataRequest response = this.Current.ReturnRequest(filingID);

            // A TaxYear of zero means the request has no known year, so the configured tax type
            // and year are filled in.
            if (response.TaxYear == 0)
            {
                response.TaxType = ConfigValues.Instance.TaxType;
                response.TaxYear = ConfigValues.Instance.TaxYear;
            }

            return response;
        }

        public void SetCapabilities(Capabilities capabilities)
        {
            this.Current.SetCapabilities(capabilities);
        }

        private Session CreateNewClient()
        {
            return new Session(Authentication.UserID, Authentication.Language,
                new Capabilities(BRINEMEX.Infrastructure.Enums.ProductType.Both, Authentication.Language,
                    ConfigValues.Instance.ApplicationName));
        }

        /// <summary>
        /// Stays null until Current is first read.
        /// </summary>
        private Session storeClient;
    }
}
