/*
 * Builds a single Unity container in the static constructor. It registers the cache, library,
 * resource, service and desktop providers and the event and result managers, then lets each
 * conversion module add its own registrations. Only after all registrations does it publish the
 * container as the locator for both CommonServiceLocator and BRINEMEX.Utilities. Configure only
 * writes a trace line, but calling it runs the static constructor first, so that call is what sets
 * up the locator. The constructor runs once per AppDomain.
 */
using System;
using System.Diagnostics;
using DataProvider;
using CommonServiceLocator;
using Unity;
using BRINEMEX.Factory.Source.Internal;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Configuration;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.Infrastructure.Interfaces.Misc;
using BRINEMEX.IO;
using BRINEMEX.IO.Conversions;
using BRINEMEX.IO.Conversions.BRINEMEX;
using BRINEMEXWrapperLibrary.Configuration;
using Modules.TX.Map.EFILE;
using Modules.T1.Conversions.FENVALIN;
using Modules.T2.Conversions.AFR;
using Modules.T2.Conversions.NOA;
using Modules.WinContext;
using Modules.WinContext.Conversions;
using Modules.T1.Conversions.AFR;

namespace BRINEMEXWrapperLibrary
{
    internal static class UnityConfiguration
    {
        static UnityConfiguration()
        {
            var unity = new UnityContainer();
            var locator = new UnityServiceLocator(unity);

            // EfileTestMode is read once, when the container is built, so changing it afterwards
            // doesn't change the cache provider.
            ICacheProvider cacheProvider = ConfigValues.Instance.EfileTestMode
                ? new CacheProviderNull() as ICacheProvider
                : new Modules.WinContext.CacheProvider();

            unity.RegisterInstance(cacheProvider);

            var exeDir = AppDomain.CurrentDomain.BaseDirectory;
            // The wrapper constructor checks this provider with HasResources, and it looks for
            // libraries in the application's base directory.
            unity.RegisterInstance<ILibraryProvider>(new SimpleLibraryProvider(exeDir));

            // What the managers resolve: texts (BRINEMEX.Resources), the local
            // calc/return/filing/legacy providers (ServiceProvider.LOCAL) and the desktop's
            // security, settings and subscriptions (Modules.WinContext).
            unity.RegisterInstance<IResourceProvider>(new BRINEMEX.Resources.ResourceProvider());
            // Each RegisterSingleton creates its instance on the first resolve and then reuses it.
            unity.RegisterSingleton<ICalcProvider, ServiceProvider.LOCAL.CalcProvider>();
            unity.RegisterSingleton<IReturnProvider, ServiceProvider.LOCAL.ReturnProvider>();
            unity.RegisterSingleton<IOnlineProvider, ServiceProvider.LOCAL.FilingProvider>();
            // One instance is registered under two interfaces, so both resolve to the same object.
            var legacy = new ServiceProvider.LOCAL.LegacyProvider();
            unity.RegisterInstance<IConversionProvider>(legacy);
            unity.RegisterInstance<ILegacyProvider>(legacy);
            unity.RegisterSingleton<ISecurityProvider, SecurityProvider>();
            unity.RegisterSingleton<ISettingsProvider, SettingsProvider>();
            unity.RegisterSingleton<ISubscriptionProvider, SubscriptionProvider>();
            // The session managers take the event and result managers of the tax type's name
            // (ManagerSDK's own, unnamed ones).
            IEventManager events = new BRINEMEX.Manager.EventManager();
            IResultManager results = new BRINEMEX.Manager.ResultManager();
            unity.RegisterInstance(events);
            unity.RegisterInstance(results);
            // Each tax type's name is also registered for the same event and result objects as the
            // unnamed registration, so named and unnamed lookups share them. Distinct removes the
            // repeats that Enum.GetValues returns when enum members share a value.
            foreach (var type in System.Linq.Enumerable.Distinct((BRINEMEX.Infrastructure.Enums.TaxTypeEnum[])Enum.GetValues(typeof(BRINEMEX.Infrastructure.Enums.TaxTypeEnum))))
            {
                unity.RegisterInstance(type.ToString(), events);
                unity.RegisterInstance(type.ToString(), results);
            }

            // The conversion registrations go into the same container, before it is published
            // below.
            UnityConfiguration.Conversions.InitializeUnity(unity);

            // Setting the locator last means anything resolved through ServiceLocator.Current sees
            // the complete container.
            ServiceLocator.SetLocatorProvider(() => locator);
            BRINEMEX.Utilities.ServiceLocator.SetLocatorProvider(new ServiceLocatorAdapter(locator));
        }

        internal static void Configure()
        {
            Trace.WriteLine("Unity");
        }

        private class Conversions
        {
            public static void InitializeUnity(IUnityContainer unity)
            {
                unity.RegisterInstance<IFileControllerEx>(new BaseExternalFileController());

                // The name matches the one LoadFile passes to LoadFileExact, and the file provider
                // prototype and importer are registered under it.
                ConfigureUFXWIN(unity, "[BRINEMEX-WIN]");

                // T1

                Modules.T1.Conversions.AFR.Configure.Parameter("MinSupportedYear", 2020);
                // Each module's Container call receives a callback taking a type, a name and an
                // instance. The callback forwards them as a named registration into this
                // container, after any module parameter set just above.
                Modules.T1.Conversions.AFR.Configure.Container((t, n, i) => RegisterInstance(unity, t, n, i));

                Modules.T1.Conversions.FENVALIN.Configure.Parameter("MinSupportedYear", 2020);
                Modules.T1.Conversions.FENVALIN.Configure.Container((t, n, i) => RegisterInstance(unity, t, n, i));

                // T2

                Modules.T2.Conversions.AFR.Configure.Container((t, n, i) => RegisterInstance(unity, t, n, i));

                Modules.T2.Conversions.NOA.Configure.Container((t, n, i) => RegisterInstance(unity, t, n, i));

                // EFILE

                Modules.TX.Map.EFILE.Configure.Container((t, n, i) => RegisterInstance(unity, t, n, i));
            }

            private static void ConfigureUFXWIN(IUnityContainer unity, string name)
            {
                IDataProvider dataProvider = new DataProvider.DataProvider();
                unity.RegisterInstance(dataProvider);

                // The as-cast gives null if the data provider doesn't implement IFileController,
                // and that null is what gets registered.
                IFileController fileController = dataProvider as IFileController;
                unity.RegisterInstance(fileController);

                unity.RegisterInstance<ISessionProvider>(new SessionProvider());

                IGetData getData = new BRINEMEX.IO.Conversions.BRINEMEX.GetProviderData(dataProvider);

                // The session is looked up at every call rather than captured, so the file
                // provider always gets the session provider's current session. This works because
                // the locator is set by the time the lambda runs.
                Func<ISession> sessionLookup = () => ServiceLocator.Current.GetInstance<ISessionProvider>().Current;

                IFileProviderEx fileProviderPrototype =
                    Modules.WinContext.Conversions.BRINEMEXFileProviderEx.CreatePrototype(name, getData, sessionLookup,
                        fileController);

                IExternalImporter importer = new BRINEMEXImporterIntoDT(name);

                // These are named registrations, so they resolve only under the "[BRINEMEX-WIN]"
                // name, not as defaults.
                unity.RegisterInstance(name, fileProviderPrototype);
                unity.RegisterInstance(name, importer);
            }

            private static void RegisterInstance(IUnityContainer unity, Type type, string name, object instance)
            {
                unity.RegisterInstance(type, name, instance);
            }

        }
    }
}
