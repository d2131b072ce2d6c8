/*
 * Holds the module's runtime settings in one static context, registers its import and converter
 * factories, and decides which tax years a given response root may convert. Container builds a
 * single import factory and shares it between the core's partial-import registration and the
 * converter factory. Parameter writes into the shared context, raising year minimums and clamping
 * the slip count first. IsActiveYear reads those minimums back, so values set through Parameter
 * change which years later pass.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Configuration;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.IO;
using BRINEMEX.IO.Tools;

namespace Modules.T1.Conversions.FENVALIN
{
  /// <summary>
  /// The application configuration class.
  /// </summary>
  public static class Configure
  {
    /// <summary>
    /// The path in the application's configuration file to find sections.
    /// </summary>
    public const string Name = "[TDFT1]";


    /// <summary>
    /// Parameter fans this name out to the GP and Prep names and then returns, so the combined name
    /// itself is never stored in the context.
    /// </summary>
    public const string MinSupportedYearParamName = "MinSupportedYear";
    public const string MinSupportedYearPrepParamName = "MinSupportedYearPrep";
    public const string MinSupportedYearGPParamName = "MinSupportedYearGP";
    public const string MaxRL18ParamName = "MaxReleve18";
    /// <summary>
    /// Stored only when its value parses as an identifier path. FetchStructureID has no case in
    /// Parameter and is stored as given.
    /// </summary>
    public const string FetchStructurePath = "FetchStructurePath";
    public const string FetchStructureID = "FetchStructureID";

    /// <summary>
    /// The minimum years come from FENVALINSpec for each response root. Parameter can only raise them,
    /// never lower them. MaxReleve18 starts at 500, which is the upper clamp used in Parameter.
    /// </summary>
    private static readonly IConversionContext ModuleContext = new ModuleContext()
      {
        { MinSupportedYearGPParamName, FENVALINSpec.GetMinSupportedYearByRoot("ObtenirDonneesFiscalesCitoyenGPResponse") },
        { MinSupportedYearPrepParamName, FENVALINSpec.GetMinSupportedYearByRoot("ObtenirDonneesFiscalesCitoyenPrepResponse") },
        { MaxRL18ParamName, FENVALINSpec.MaxRL18Slips },
      };
    /// <summary>
    /// Created on the first read of LibraryProvider and then reused for every transform load.
    /// </summary>
    private static readonly Lazy<ILibraryProvider> _LibraryProviderLoader = new Lazy<ILibraryProvider>(() => new BRINEMEX.Factory.Source.Internal.SimpleLibraryProvider());

    public static void Container(RegisterInstanceDelegate registerInstance)
    {
      var wiglImportFactory = new FENVALINImportFactory(Name);

      // Register import factories
      ConversionCore.RegisterFactory<IPartialImporter>(registerInstance, wiglImportFactory);

      // Register named instances for instantiation by the core
      registerInstance(typeof(IPartialImportFactory), Name, wiglImportFactory);
      registerInstance(typeof(IDataConverterFactory), Name, new FENVALINConverterFactory(wiglImportFactory));
    }

    public static bool IsActiveYear(short year, string rootName)
    {
      // A year outside the root's supported list fails here and skips the minimum check.
      var supported = FENVALINSpec.GetSupportedYearsByRoot(rootName).Contains(year);

      if (supported)
      {
        switch (rootName)
        {
        case "ObtenirDonneesFiscalesCitoyenGPResponse":
          // Rejects years below the stored GP minimum. If the stored value converts to null, the
          // lifted comparison is false and the year is rejected.
          supported &= year >= Conversion.ConvertToShort(ModuleContext[MinSupportedYearGPParamName]);
          break;

        case "ObtenirDonneesFiscalesCitoyenPrepResponse":
        // The plain response root shares the Prep minimum.
        case "ObtenirDonneesFiscalesCitoyenResponse":
          supported &= year >= Conversion.ConvertToShort(ModuleContext[MinSupportedYearPrepParamName]);
          break;

        default:
          // Reached only when the year is in the root's supported list, so an unhandled root
          // throws rather than returning false.
          throw new NotImplementedException(rootName);
        }
      }
      Trace.WriteLineIf(!supported, string.Format("Year {0} not supported by FENVALIN module", year));
      return supported;
    }

    public static void Parameter(string name, object value)
    {
      switch(name)
      {
      case MinSupportedYearParamName:
        Parameter(MinSupportedYearGPParamName, value);
        Parameter(MinSupportedYearPrepParamName, value);
        return;

      case MinSupportedYearGPParamName:
        // A null conversion becomes 0, so Math.Max falls back to the spec minimum. With a spec
        // minimum of 2020, 2017 is stored as 2020 and 2023 as 2023.
        var GpVal = Conversion.ConvertToShort(value) ?? 0;
        value = Math.Max(FENVALINSpec.GetMinSupportedYearByRoot("ObtenirDonneesFiscalesCitoyenGPResponse"), GpVal);
        break;

      case MinSupportedYearPrepParamName:
        var PreVal = Conversion.ConvertToShort(value) ?? 0;
        value = Math.Max(FENVALINSpec.GetMinSupportedYearByRoot("ObtenirDonneesFiscalesCitoyenPrepResponse"), PreVal);
        break;
      case MaxRL18ParamName:
        // Numbers are clamped between 0 and MaxRL18Slips, so -3 becomes 0 and 900 becomes 500. An
        // unconvertible value stays null and is stored as null.
        var ValueParse = Conversion.ConvertToInteger(value);
        if (ValueParse != null)
        {
          ValueParse = Math.Max(ValueParse.Value, 0);
          ValueParse = Math.Min(ValueParse.Value, FENVALINSpec.MaxRL18Slips);
        }
        value = ValueParse;
        break;
      case FetchStructurePath:
        // An unparseable path returns early and keeps the previous value. A valid one stores the
        // original value, not the parsed path.
        IdentifierPath path;
        if (!Tools.StructureDataHelper.TryParsePath(Conversion.ConvertToString(value), out path))
        {
          return;
        }
        break;
      }
      // Names with no case above are stored unchanged, so any key can be added.
      ModuleContext[name] = value;
    }

    public static IEnumerable<KeyValuePair<string, object>> Parameters
    {
      get { return ModuleContext; }
    }

    /// <summary>
    /// Lists every spec year without applying the minimums held in the context.
    /// </summary>
    public static IEnumerable<short> ActiveYears
    {
      get { return FENVALINSpec.SupportedYears; }
    }
    internal static readonly TimeSpan RegexTimeout = TimeSpan.FromSeconds(2);
    internal static ILibraryProvider LibraryProvider { get { return _LibraryProviderLoader.Value; } }
  }
}
