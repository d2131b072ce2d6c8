/*
 * Converts a FENVALIN XML document for one tax year into wigl text by running a named XSL
 * transform, then lets the WiglTextImporter base parse it and repairs the output at three levels.
 * ReadWiglString checks that the provider and the context year fit, loads the transform through
 * Configure.LibraryProvider, and passes it a page start and a language code. HealRecords rewrites
 * the flat record stream while tracking group and subgroup IDs. HealGroupData repairs selected
 * groups and HealThisStructureData reroutes one structure type, and all three hand the actual
 * repairs to DataHealerT1.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Xsl;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.Infrastructure.Keywords;
using BRINEMEX.IO;
using BRINEMEX.Keywords.Binary;
using Modules.T1.Conversions.FENVALIN.Extensions;
using BRINEMEX.IO.Tools;

namespace Modules.T1.Conversions.FENVALIN
{
  /// <summary>
  /// Shows the importer as its name followed by its tax year in parentheses.
  /// </summary>
  [System.Diagnostics.DebuggerDisplay("{_DebuggerDisplay,nq}")]
  public class FENVALINDataImporter: WiglTextImporter
  {
    /// <summary>
    /// XSLT parameter names, added with an empty namespace URI.
    /// </summary>
    protected const string PageInstanceStartArg = @"PageInstanceStart";
    protected const string LanguageArg = @"language";

    /// <summary>
    /// Each instance is bound to one year and one transform name. A null transform name throws at
    /// construction.
    /// </summary>
    public FENVALINDataImporter(string name, short year, string xslName) : base(name)
    {
      TaxYear = year;
      XSLName = xslName ?? throw new ArgumentNullException("xslName");
    }

    public override bool IsSupported(IFileProviderEx provider)
    {
      // Only FENVALIN providers whose year equals this importer's year are accepted, on top of the
      // base checks.
      return base.IsSupported(provider) && provider is FENVALINFileProvider && provider.TaxYear == TaxYear;
    }

    public override IEnumerable<IStructureData> Import(IFileProviderEx provider, IImportContext context)
    {
      // ToList forces the whole sequence now, so a failure while enumerating the base result is
      // raised inside Import.
      return base.Import(provider, context).ToList();
    }
    protected override string ReadWiglString(IFileProviderEx provider, IImportContext context)
    {
      var fenvalinProvider = provider as FENVALINFileProvider;
      if (!IsSupported(provider) || fenvalinProvider == null) throw new ConversionException(ConversionErrorCode.UnsupportedFileFormat);
      string wigl = null;
      try
      {
        // Checks the context's year, not this importer's, against the provider's root and the
        // configured minimums.
        if (!Configure.IsActiveYear(context.TaxYear, fenvalinProvider.RootName))
        {
          throw new ConversionException(ConversionErrorCode.TaxYearMismatched, string.Format("{0}", context.TaxYear));
        }
        var transform = Configure.LibraryProvider.LoadTransform(XSLName, context);
        // A missing transform is reported as a year mismatch carrying the importer name and year.
        if (transform == null)
          throw new ConversionException(ConversionErrorCode.TaxYearMismatched, string.Format("{0} {1}", Name, TaxYear));

        var sourceDocument = fenvalinProvider.Document;
        var args = new XsltArgumentList();
        args.AddParam(PageInstanceStartArg, string.Empty, "0");
        args.AddParam(LanguageArg, string.Empty, _ConvertLanguageToMRQFormat(context.GlobalValues["Language"]));
        wigl = transform.TransformToText(sourceDocument, args);
        ConversionCore.TraceData("wigl", wigl, WiglTextImporter.WiglBeautifier);
      }
      catch (ConversionException) { throw; }
      catch (Exception fileException)
      {
        // Conversion errors raised above pass through unchanged. Any other failure, including a
        // failed language cast, is wrapped as an invalid file format.
        throw new ConversionException(ConversionErrorCode.InvalidFileFormat, fileException);
      }
      return wigl;
    }

    protected override IEnumerable<IBinaryRecord> HealRecords(IEnumerable<IBinaryRecord> records, IImportContext context)
    {
      // Works on a cloned context whose GroupID and SGroupID values follow the headers and
      // sentinels seen so far, and that context is what each healer receives.
      var curGroupContext = context.Clone();
      curGroupContext.GlobalValues.Add("GroupID", null);
      var currentRecords = new List<IBinaryRecord>();
      var readerRecords = new MemoryBinaryRecordReader(ConversionCore.GetKeywordDictionary(curGroupContext), records);
      while (readerRecords.MoveToNextRecord())
      {
        var current = readerRecords.Current;
        // Group and subgroup headers set their ID from Field1 and sentinels reset it to null, and
        // all four record kinds are kept in the output.
        switch (current.ID)
        {
          case ReservedKeywordID.GROUP_HEADER:
            curGroupContext.GlobalValues["GroupID"] = current.Field1.ConvertToInteger();
            currentRecords.Add(current);
            break;
          case ReservedKeywordID.GROUP_SENTINEL:
            curGroupContext.GlobalValues["GroupID"] = null;
            currentRecords.Add(current);
            break;
          case ReservedKeywordID.SUB_GROUP_HEADER:
            curGroupContext.GlobalValues["SGroupID"] = current.Field1.ConvertToInteger();
            currentRecords.Add(current);
            break;
          case ReservedKeywordID.SUB_GROUP_SENTINEL:
            curGroupContext.GlobalValues["SGroupID"] = null;
            currentRecords.Add(current);
            break;
          // Each trigger keyword hands the shared reader to a DataHealerT1 method, which can
          // consume further records. The trigger itself is not added here, only what the healer
          // returns.
          case T1VRDef.RL22_ProtectBegin:
            currentRecords.AddRange(DataHealerT1.HealSubG272(readerRecords, curGroupContext));
            break;
          case T1VRDef.Universal_Year:
            currentRecords.AddRange(DataHealerT1.HealSubG273(readerRecords, curGroupContext));
            break;
          case T1VRDef.TDD_Child_FName:
            currentRecords.AddRange(DataHealerT1.HealSubG270(readerRecords, curGroupContext));
            break;
          case T1VRDef.TDD_Child_FName_30:
            currentRecords.AddRange(DataHealerT1.HealSubG271(readerRecords, curGroupContext));
            break;
          case T1VRDef.Split_Source_t:
            currentRecords.AddRange(DataHealerT1.HealSubG312(readerRecords, curGroupContext));
            break;
          default:
            currentRecords.Add(current);
            break;
        }
      }
      return currentRecords;
    }

    protected override IEnumerable<ITaxDataItem> HealGroupData(IGroupData groupData, IImportContext context)
    {
      List<ITaxDataItem> data = new List<ITaxDataItem>();
      // A null group has a null GroupID and falls to the default branch, so the base class
      // receives it.
      switch (groupData?.GroupID)
      {
        // Only groups 11, 92 and 274 get dedicated healers, and for them the base healing is not
        // run.
        case 11:
          data.AddRange(DataHealerT1.InsertMissingGroupHeader(groupData, context));
          break;
        case 92:
          data.AddRange(DataHealerT1.HealG92_EIB_Rate(groupData, context));
          break;
        case 274:
          data.AddRange(DataHealerT1.TakeOutFirstLastName(groupData, context));
          break;
        default:
          data.AddRange(base.HealGroupData(groupData, context));
          break;
      }
      return data;
    }

    protected override IEnumerable<IStructureData> HealThisStructureData(IStructureData source, IImportContext context)
    {
      var arFinal = new List<IStructureData>();
      // Structures whose StructType part is 1 go only to DetectRL22 and skip the base healing.
      if (IDT.CompareIdentPart(source.GetID, PartKey.StructType, 1))
      {
        arFinal.AddRange(DataHealerT1.DetectRL22(source, context));
      }           
      else
      {
        arFinal.AddRange(base.HealThisStructureData(source, context));
      }
      return arFinal;
    }

    /// <summary>
    /// Null maps to English, and anything other than French yields En. A value that is not a boxed
    /// LanguageEnum makes the cast throw.
    /// </summary>
    private static string _ConvertLanguageToMRQFormat(object language)
    {
      var result = LanguageEnum.English;
      if (language != null)
      {
        result = (LanguageEnum)language;
      }
      return result != LanguageEnum.French ? @"En" : @"Fr";
    }

    protected short TaxYear { get; }
    protected string XSLName { get; }
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string _DebuggerDisplay { get { return string.Format("{0} ({1})", Name, TaxYear); } }
  }
}
