/*
 * Adapts the native FileProvider to the conversion layer's data-source model. CreatePrototype
 * builds a template that holds a session getter and a file controller. LoadFile checks a file's
 * header and year, opens the file through FileProvider, and registers the opened provider with the
 * controller under its FilingID. It then returns a new instance bound to that filing through the
 * copy constructor. LoadFromStream instead hands the stream to a read-only provider, and disposing
 * a bound instance removes and disposes the controller's entry for its filing.
 */
using System;
using System.IO;
using System.Security;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.IO;
using BRINEMEX.IO.Conversions.BRINEMEX;
using BRINEMEX.IO.Tools;
using BRINEMEX.Utilities;

namespace Modules.WinContext.Conversions
{
    [System.Diagnostics.DebuggerDisplay("{SourceIdentifier,nq}")]
    public class BRINEMEXFileProviderEx : BaseBRINEMEXDataSource
    {
        protected BRINEMEXFileProviderEx(string name, IGetData getData) :
            base(name, getData)
        {
        }

        /// <summary>
        /// Builds the per-filing instance that LoadFile returns; the controller and session getter
        /// are shared with the prototype, so the new instance removes its provider from the same
        /// controller that LoadFile added it to.
        /// </summary>
        protected BRINEMEXFileProviderEx(BRINEMEXFileProviderEx other, Guid userID, Guid filingID) :
            base(other, userID, filingID)
        {
            this._FileController = other._FileController;
            this._GetSession = other._GetSession;
        }

        public static BRINEMEXFileProviderEx CreatePrototype(string name, IGetData getData, Func<ISession> getSession, IFileController fileController)
        {
            return new BRINEMEXFileProviderEx(name, getData)
            {
                _FileController = fileController,
                _GetSession = getSession
            };
        }

        /// <summary>
        /// Holds opened FileProvider objects keyed by FilingID; LoadFile adds to it and Dispose
        /// removes from it.
        /// </summary>
        private IFileController _FileController { get; set; }

        private Func<ISession> _GetSession { get; set; }

        /// <summary>
        /// Returns null without throwing when the header check fails, when DetectYear finds a year
        /// earlier than the header year, or when FileProvider reports any error other than
        /// IncorrectPassword; a wrong or missing password throws ConversionException instead.
        /// </summary>
        public override IFileProviderEx LoadFile(Guid userID, string filePath, SecureString spwd = null)
        {
            ConversionCore.TraceEnterMethod("BRINEMEXFileProviderEx.LoadFile");
            IFileProviderEx provider = null;

            TaxTypeEnum taxType;
            short taxYear;
            if (!FileHelper.IsNxFile(filePath, out taxType, out taxYear))
            {
                ConversionCore.TraceLeaveMethod("IsNxFile --> false");
                return provider;
            }

            TemporaryFile tempFile = null;
            try
            {
                string checkedPath = filePath;

                short priorYear;
                // DetectYear may return null, in which case the header year is used, so the check
                // below passes.
                priorYear = FileHelper.DetectYear(filePath) ?? taxYear;
                // Example: a header year of 22 with a detected year of 21 stops here and yields
                // null; an equal or later detected year continues.
                if (priorYear < taxYear)
                {
                    ConversionCore.TraceVerboseMessage(string.Format("{0} --> priorYear = {1}", "DetectYear", priorYear));
                    return provider;
                }

                // If the file's extension differs, compared case-insensitively, from the one
                // expected for the detected year, FileProvider gets a temporary copy with the
                // expected extension instead of the original path.
                var suggestedExt = FileHelper.SuggestFileExtension(priorYear);
                if (!suggestedExt.Equals(Path.GetExtension(filePath),
                                        StringComparison.InvariantCultureIgnoreCase))
                {
                    tempFile = TemporaryFile.CopyToTemporaryFile(filePath, suggestedExt);
                    checkedPath = tempFile.FilePath;
                }

                var session = _GetSession();

                var prodVersion = Helpers.GetProductVersion(session.Capabilities);
                var prodSerial = Helpers.GetProductSerial(session.Capabilities);

                var fp = new FileProvider(priorYear, checkedPath, prodVersion, prodSerial, spwd);
                var errCode = fp.LoadFile();

                if (errCode != BrinemexErrorCodes.Success)
                {
                    // With no password given, the file is reported as EncryptedDataFound; a
                    // password that was supplied but rejected is reported as IncorrectValueType.
                    // The provider is disposed first because it is never registered.
                    if (errCode == BrinemexErrorCodes.IncorrectPassword)
                    {
                        fp.Dispose();
                        fp = null;

                        throw new ConversionException(
                            spwd == null ?
                                ConversionErrorCode.EncryptedDataFound :
                                ConversionErrorCode.IncorrectValueType);
                    }
                    else
                    {
                        // Any other load failure is only traced, and the method returns null.
                        ConversionCore.TraceVerboseMessage(string.Format("FileProvider.LoadFile --> {0}", errCode));
                    }
                }
                else
                {
                    // Registration comes before the bound instance is built, because that
                    // instance's Dispose looks the provider up by this FilingID to remove and
                    // dispose it.
                    _FileController.AddFileProvider(fp.FilingID, fp);

                    // TaxType and TaxYear come from the loaded file, not from the header values
                    // read earlier.
                    provider = new BRINEMEXFileProviderEx(this, userID, fp.FilingID)
                    {
                        TaxType = fp.TaxType,
                        TaxYear = fp.TaxYear,
                    };

                    // Reached only on success: the temporary copy is flagged ShouldPersist before
                    // the finally block disposes it, since the registered FileProvider was opened
                    // on that copy's path.
                    if (tempFile != null)
                        tempFile.ShouldPersist = true;
                }
            }
            catch (ConversionException ex) when (ex.ErrorCode == ConversionErrorCode.EncryptedDataFound
                                                || ex.ErrorCode == ConversionErrorCode.IncorrectValueType)
            {
                throw;
            }
            finally
            {
                // Runs on every exit from the try, including the early return for an older
                // detected year and any thrown exception; tempFile is null when no copy was made.
                tempFile?.Dispose();
            }

            ConversionCore.TraceLeaveMethod("BRINEMEXFileProviderEx.LoadFile");
            return provider;
        }

        /// <summary>
        /// Only the stream's header is checked here. Loading goes to a ReadOnlyFileProvider
        /// prototype built from this source identifier and the header's type and year, so no
        /// temporary file, session or controller is involved.
        /// </summary>
        public override IFileProviderEx LoadFromStream(Guid userID, Stream sourceStream, SecureString spwd = null)
        {
            ConversionCore.TraceEnterMethod("BRINEMEXFileProviderEx.LoadFromStream");
            IFileProviderEx provider = null;

            TaxTypeEnum taxType;
            short taxYear;
            if (!FileHelper.IsNxFile(sourceStream, out taxType, out taxYear))
            {
                return provider;
            }

            var roProvider = ReadOnlyFileProvider.CreatePrototype(this.SourceIdentifier,
                                                taxType, taxYear);

            provider = roProvider.LoadFromStream(userID, sourceStream, spwd);
            ConversionCore.TraceLeaveMethod("BRINEMEXFileProviderEx.LoadFromStream");

            return provider;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only an instance bound to a filing touches the controller: its provider is
                // fetched before removal and then disposed, and a missing entry comes back null
                // and is skipped.
                if (this.SourceFilingID != Guid.Empty)
                {
                    var fp = (IDisposable)_FileController.GetFileProvider(this.SourceFilingID);
                    _FileController.RemoveFileProvider(this.SourceFilingID);

                    if (fp != null)
                    {
                        fp.Dispose();
                    }
                }

                // Drops only this instance's reference; the controller shared with the prototype
                // is not disposed.
                _FileController = null;
            }

            base.Dispose(disposing);
        }
    }
}
