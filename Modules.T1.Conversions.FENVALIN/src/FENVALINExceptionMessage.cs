/*
 * Recognises a plain-text reply made of a message, a pipe and a numeric code, and imports it as
 * two data items. A prototype from CreatePrototype reads a stream in LoadFromStream. When the text
 * matches, it returns a new instance holding the stream, the code and the message. Import then
 * accepts only instances of this type and emits keyword 9925 with a single integer value, plus
 * keyword 9995 carrying the code and the message.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.IO;
using BRINEMEX.IO.Conversions;
using BRINEMEX.Portable;
using BRINEMEX.Portable.Data;

namespace Modules.T1.Conversions.FENVALIN
{
  public class FENVALINExceptionMessage : BaseFileProviderEx, IPartialImporter
  {
    /// <summary>
    /// The message is the pipe-free run right before a pipe that is followed only by digits to the
    /// end. So "Service down|42" gives message "Service down" and code "42", while "a|b|7" gives
    /// "b" and "7"; $ also allows one trailing newline.
    /// </summary>
    private static readonly string MessageFormat = @"([^\|]*)\|(\d+)$";
    /// <summary>
    /// The two-second timeout comes from Configure. A timeout exception is swallowed in
    /// LoadFromStream, which then returns null.
    /// </summary>
    private static readonly Regex MessageRegex = new Regex(MessageFormat, RegexOptions.Compiled, Configure.RegexTimeout);

    protected FENVALINExceptionMessage(string name): base(name)
    {
      Name = name;
    }

    protected FENVALINExceptionMessage(FENVALINExceptionMessage other, Guid userID) : base(other, userID)
    {
      Name = other.Name;
    }

    public static FENVALINExceptionMessage CreatePrototype(string name)
    {
      return new FENVALINExceptionMessage(name);
    }

    public override IFileProviderEx LoadFile(Guid userID, string filePath, System.Security.SecureString spwd = null)
    {
      throw new NotImplementedException();
    }

    protected string Message { get; set; }

    protected string ErrCode { get; set; }

    public string Name { get; protected set; }

    public override IFileProviderEx LoadFromStream(Guid userID, Stream sourceStream, System.Security.SecureString spwd = null)
    {
      // Only an instance without a stream, such as a prototype, may load; an already loaded
      // instance throws.
      if (UnderlyingStream != null)
      {
        throw new InvalidOperationException();
      }

      IFileProviderEx result = null;
      if (sourceStream != null)
      {
        // Setting Position happens outside the try, so a stream that cannot seek throws to the
        // caller. The finally block rewinds again so later readers start at the beginning.
        sourceStream.Position = 0;
        try
        {
          using (var transformStream = new MemoryStream())
          {
            sourceStream.CopyTo(transformStream);
            // Do  not remove the specific call to Encoding.UTF8 (not just Encoding.Default) because when the XML is ASCII the both are "UTF-8" but when the file has accents it will not.
            var data = Encoding.UTF8.GetString(transformStream.ToArray());
            // Content starting with "<" is treated as XML and left to the FENVALIN provider. Null is
            // returned for it, as well as for blank or unmatched text and for any exception, which
            // is swallowed.
            if (!string.IsNullOrWhiteSpace(data) && !data.StartsWith("<", StringComparison.InvariantCulture))
            {
              var match = MessageRegex.Match(data);
              if (match.Success)
              {
                // The tax year comes from ConfigValues, not from the text, and the original stream
                // is kept rather than the copy.
                result = new FENVALINExceptionMessage(this, userID)
                {
                  TaxType = TaxTypeEnum.T1,
                  TaxYear = ConfigValues.Instance.TaxYear,
                  UnderlyingStream = sourceStream,
                  ErrCode = match.Groups[2].Value,
                  Message = match.Groups[1].Value
                };
              }
            }

          }
        }
        catch (Exception) { }
        finally
        {
          sourceStream.Position = 0;
        }
      }
      return result;
    }
    public bool IsSupported(IFileProviderEx provider)
    {
      return provider is FENVALINExceptionMessage;
    }

    public System.Collections.Generic.IEnumerable<IStructureData> Import(IFileProviderEx provider, IImportContext context)
    {
      if (!IsSupported(provider))
        throw new ConversionException(ConversionErrorCode.UnsupportedFileFormat);
      var arFinal = new System.Collections.Generic.List<IStructureData>();
      try
      {
        // The cast cannot give null here because IsSupported passed above.
        var exceptionMessageProvider = provider as FENVALINExceptionMessage;
        var k9925 = new xData
        {
          ID = IDT.FromSingle(IdentifierType.Data, PartType.Literal, PartKey.DataType, 9925).CopyIdentifier(),
          Children = new System.Collections.Generic.List<xData>(),
          Notes = new System.Collections.Generic.List<xNote>(),
          Values = new System.Collections.Generic.List<xVal>
          {
            new xVal
            {
              ID = 1
              , Type = ValType.Integer
              , Value = Conversion.ConvertToString(true)
            }
          }
        };
        var k9995 = new xData
        {
          ID = IDT.FromSingle(IdentifierType.Data, PartType.Literal, PartKey.DataType, 9995, (short)2).CopyIdentifier(),
          Children = new System.Collections.Generic.List<xData>(),
          Notes = new System.Collections.Generic.List<xNote>(),
          Values = new System.Collections.Generic.List<xVal>
          {
            new xVal
            {
              ID = 1
              , Type = ValType.String
              , Value = exceptionMessageProvider.ErrCode
            },
            new xVal
            {
              ID = 2
              , Type = ValType.String
              , Value = exceptionMessageProvider.Message
            }
          }
        };
        arFinal.Add(k9925);
        arFinal.Add(k9995);
      }
      catch (Exception exception)
      {
        // Any failure while building the two items is wrapped as an invalid file format.
        throw new ConversionException(ConversionErrorCode.InvalidFileFormat, exception);
      }
      return arFinal;
    }
  }
}
