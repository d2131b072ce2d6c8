/*
 * Parses an extract stream into one xFiling. The disk header supplies tax type, applicant count,
 * owner and compression flag to a DTImportContext. A loop then handles signature-tagged records:
 * EXF sets the file ID, EXY the tax year, EXC starts an applicant, EXP starts a plan under the
 * latest applicant, EXR adds keyword data to the latest plan, and EXT reads the trailer count. The
 * current applicant and plan carry over between iterations, so the order EXC, then EXP, then EXR
 * matters. An unknown signature or a length of zero or less ends the loop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BRINEMEX.Factory;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.IO.DTExtract;
using BRINEMEX.IO.Extensions;
using BRINEMEX.Portable.Data;
using BRINEMEX.Portable.Domain;

// ReSharper disable once CheckNamespace
namespace BRINEMEX.IO.Conversions.DTExtract
{
    public class DTExtractImporter : BaseExternalFileImporterEx
    {
        /// <summary>
        /// The two record IDs handled by the keyword path in _ImportRecordsImpl.
        /// </summary>
        private const int MasterExtractRecordID = 1;

        private const int YearlyExtractRecordID = 22;

        public DTExtractImporter(string name)
			: base (name)
		{ }

		public override IFilingData Import(IFileProviderEx provider, IImportContext context)
		{
			var contextEx =
				new DTImportContext(context)
				{
					StreamEncoding = provider.UnderlyingStreamEncoding,
				};

			return _ImportFilingImpl(provider.UnderlyingStream, contextEx);
		}

        /// <summary>
        /// Iterator: parsing is deferred until enumeration starts, and it yields exactly one
        /// filing.
        /// </summary>
        public override IEnumerable<IFilingData> ImportMultiple(IFileProviderEx file, IImportContext context)
        {
            var contextEx =
                new DTImportContext(context)
                {
                    StreamEncoding = file.UnderlyingStreamEncoding,
                };

            yield return _ImportFilingImpl(file.UnderlyingStream, contextEx);
        }

        #region Helpers

        private xFiling _ImportFilingImpl(
            Stream stream
            , DTImportContext context
            )
        {
            xFiling result = null;

            if (stream != null
                && stream.CanRead)
            {
                #region Get our record

                var diskHeaderRecord = stream.ReadStructure<DiskHeaderType>();

                context.TaxType = Utils.FromSignature(diskHeaderRecord.Signature);

                context.ApplicantCount = diskHeaderRecord.shortPtr;

                // Strips the trailing NUL and space padding from the fixed-width owner field.
                var invalidCharacterArray = new char[2] { (char)0x00, ' ' };

                context.Accountant = (new string(diskHeaderRecord.Owner)).TrimEnd(invalidCharacterArray);

                context.CompressedFlag = diskHeaderRecord.CompressedFlag;

                #endregion Get our record

                result =
                    new xFiling
                    {
                        FilingID = Guid.NewGuid()
                        , DateCreated = Utils.FromTimeStamp(diskHeaderRecord.TimeStamp)
                        , TaxType = context.TaxType
                        , Applicants = new List<xApplicant>(context.ApplicantCount)
                    };

                xApplicant resultApplicant = null;
                xPlan resultPlan = null;

                // A BinaryReader built this way closes the provider's stream when it is disposed
                // at the end of the block.
                using (var reader = new BinaryReader(stream, context.StreamEncoding))
                {
                    string sig;

                    bool validRecord = true;

                    // Each iteration peeks the next record's signature and length, and the case
                    // that follows reads that record.
                    for (var recLen = Utils.PeekNextSignature(reader, context, out sig)
                        ; validRecord && (recLen > 0)
                        ; recLen = Utils.PeekNextSignature(reader, context, out sig)
                        )
                    {
                        switch (sig)
                        {
                            case "EXF":
                                {
                                    var rec = reader.ReadStructure<ExtractFamilyHdr_t>();

                                    context.FileID = rec.FileId;

                                    break;
                                }
                            case "EXY":
                                {
                                    var rec = reader.ReadStructure<ExtractYearHdr_t>();

                                    // Stored on the context as well, because keyword
                                    // deserialisation in _ImportKeywordRecordImpl uses
                                    // context.TaxYear.
                                    context.TaxYear = Convert.ToInt16(rec.YearYYYY);

                                    result.TaxYear = context.TaxYear;

                                    break;
                                }
                            case "EXC":
                                {
                                    resultApplicant = null;

                                    var rec = reader.ReadStructure<ExtractClientHdr_t>();

                                    resultApplicant = _ImportApplicantImpl(rec, context);

                                    result.Applicants.Add(resultApplicant);

                                    break;
                                }
                            case "EXP":
                                {
                                    resultPlan = null;

                                    var rec = reader.ReadStructure<ExtractPlanHdr_t>();

                                    resultPlan = _ImportPlanImpl(rec, context);

                                    // The plan takes its ApplicantID from the most recent EXC
                                    // applicant.
                                    resultPlan.ApplicantID = resultApplicant.ApplicantID;

                                    resultApplicant.Plans.Add(resultPlan);

                                    break;
                                }
                            case "EXR":
                                {
                                    resultPlan.Data.AddRange(_ImportRecordsImpl(reader, context));

                                    break;
                                }
                            case "EXT":
                                {
                                    var rec = reader.ReadStructure<ExtractFamilyTrailerHdr_t>();

                                    // The trailer count is used only when the disk header reported
                                    // zero applicants.
                                    if (context.ApplicantCount == 0)
                                    {
                                        // Update number of applicants

                                        context.ApplicantCount = rec.countFamMembers;
                                    }

                                    break;
                                }
                            default:
                                {
                                    validRecord = false;

                                    break;
                                }
                        }
                    }
                }
            }

            return result;
        }

		private xApplicant _ImportApplicantImpl(ExtractClientHdr_t rec, DTImportContext context)
		{
			var now = DateTime.UtcNow;

			return
                new xApplicant
                {
                    GlobalID = Guid.NewGuid()
                    , ApplicantID = Convert.ToInt16(rec.ClientId - rec.FileId + 1)
                    , Date = Conversion.ConvertToString(Utils.FromDTDOB(rec.dob))
                    , Ident = Utils.FromDTSIN(rec.sin)
                    , Name = _GetApplicantNameFromClientName(rec.clt_name, context)
                    , Plans = new List<xPlan>()
                    , DateCreated = now
                    , DateModified = now
                    , IsRemoved = false
                };
		}

        /// <summary>
        /// For T1 and T3 the whole field is trimmed. Other types split it in half, with the first
        /// half as last name and the second as first name, joined as "First Last". For a 40-char
        /// field, chars 0–19 are the last name and 20–39 the first. With an odd length, the second
        /// half is one char longer.
        /// </summary>
        protected virtual string _GetApplicantNameFromClientName(char[] clt_name, IImportContext context)
        {
            string result;

            switch (context.TaxType)
            {
                // T1 and T3 are not packed two namess into a single space-limited field

                case TaxTypeEnum.T1:
                case TaxTypeEnum.T3:
                    result = (new string(clt_name)).TrimEnd((char)0x00, ' ');
                    break;

                // Assuming that T1S and T2 are...

                default:
                    {
                        var hlen = clt_name.Length / 2;

                        var lastName = (new string(clt_name.Take(hlen).ToArray())).TrimEnd((char)0x00, ' ');

                        var firstName = (new string(clt_name.Skip(hlen).ToArray())).TrimEnd((char)0x00, ' ');

                        // And make "{FirstName} {LastName}" for our BRINEMEX-preferred display order

                        result = firstName + " " + lastName;

                        break;
                    }
            }

            return result;
        }

        /// <summary>
        /// PlanID = rec.Plan + 1, so an extract plan 0 becomes PlanID 1.
        /// </summary>
        private xPlan _ImportPlanImpl(ExtractPlanHdr_t rec, DTImportContext context)
		{
			return
				new xPlan
				{
					PlanID = Convert.ToInt16(rec.Plan + 1)
					, Data = new List<xData>() // NOTE: We'll fill this in later...
					, DateModified = DateTime.UtcNow
					, IsRemoved = false
				};
		}

		private IEnumerable<xData> _ImportRecordsImpl(BinaryReader reader, DTImportContext context)
		{
		    // The peek restores the stream position, so the keyword reader starts at the record
		    // header.
		    var recID = PeekRecordID(reader);

		    if (recID == MasterExtractRecordID
		        || recID == YearlyExtractRecordID)
		    {
                return _ImportKeywordRecordImpl(reader, context);
		    }

			// NOTE: Everything else, leave for now...

			throw new NotImplementedException();
		}

        /// <summary>
        /// Record layout: ExtractRecHdr_t, RecHdr_t, then clt_rec or year_rec, then keyword bytes,
        /// with the total length including the outer header. For example, a total of 500 with sizes
        /// 16, 8 and 100 leaves 376 bytes for keyword data.
        /// </summary>
        private static IEnumerable<xData> _ImportKeywordRecordImpl(BinaryReader reader, DTImportContext context)
        {
            if (reader != null && context != null)
            {
                var recHdr = reader.ReadStructure<ExtractRecHdr_t>();

                // NOTE: As we tested above, we can assume that the RecId == Master or Yearly.

                var compMethod = recHdr.CompMethod;

                if (compMethod > 0)
                {
                    throw new NotImplementedException();
                }

                // 24-bit length: DataLen_ + DataLenEx × 0x10000. For example, DataLen_ 0x0010 with
                // DataLenEx 2 gives 0x20010, or 131088.
                var totalDataLen = CalculateDataLen(recHdr.DataLen_, recHdr.DataLenEx);

                var headerLen = Utils.GetSize<ExtractRecHdr_t>();

                var commonHeaderLen = Utils.GetSize<RecHdr_t>();

                // Checked before the common header is read, so the subtraction below cannot go
                // below zero.
                if (totalDataLen < headerLen + commonHeaderLen)
                {
                    throw new InvalidDataException();
                }

                var remainingDataLen = totalDataLen - headerLen;

                var commonHeader = reader.ReadStructure<RecHdr_t>();

                remainingDataLen -= commonHeaderLen;

                switch (recHdr.RecId)
                {
                    case MasterExtractRecordID:
                        var master = reader.ReadStructure<clt_rec>();

                        var masterLen = Utils.GetSize<clt_rec>();

                        if (remainingDataLen < masterLen)
                        {
                            throw new InvalidDataException();
                        }

                        remainingDataLen -= masterLen;

                        break;
                    case YearlyExtractRecordID:
                        var year = reader.ReadStructure<year_rec>();

                        var yearLen = Utils.GetSize<year_rec>();

                        if (remainingDataLen < yearLen)
                        {
                            throw new InvalidDataException();
                        }

                        remainingDataLen -= yearLen;

                        break;
                    default:

                        throw new NotImplementedException();
                }

                // BinaryReader.ReadBytes returns fewer bytes if the stream ends early.
                var remainingData = reader.ReadBytes(Convert.ToInt32(remainingDataLen));

                // Deserialised against the TaxType from the disk header and the TaxYear from the
                // EXY record.
                var keywordData =
                    KeywordFactory.DeSerializeBinaryData(
                        context.TaxType
                        , context.TaxYear
                        , remainingData);

                return DataPort.CopyDatas(keywordData.ToArray());
            }

            return Enumerable.Empty<xData>();
        }

        /// <summary>
        /// Low 16 bits of a length. For example, 0x20010 gives 0x0010.
        /// </summary>
        private static UInt16 CalculateDataLen_(UInt32 datalen)
        {
            return Convert.ToUInt16((datalen & 0xFFFF));
        }

        /// <summary>
        /// High part of a length. For example, 0x20010 gives 2. Convert.ToByte throws
        /// OverflowException for lengths of 0x1000000 and above.
        /// </summary>
        private static byte CalculateDateLenEx(UInt32 datalen)
        {
            return Convert.ToByte(datalen / (0x10000));
        }

        private static void CalculateDataLen(UInt32 datalen, out UInt16 DataLen_, out byte DataLenEx)
        {
            DataLen_ = CalculateDataLen_(datalen);

            DataLenEx = CalculateDateLenEx(datalen);
        }

        /// <summary>
        /// Inverse of the split above. DataLen_ 0x0010 and DataLenEx 2 give 0x20010.
        /// </summary>
        private static UInt32 CalculateDataLen(UInt16 DataLen_, byte DataLenEx)
        {
            return Convert.ToUInt32(DataLen_ + DataLenEx * 0x10000);
        }

        /// <summary>
        /// Saves the position, reads the record header and then restores the position, so nothing
        /// is consumed. A null reader gives 0.
        /// </summary>
        private static int PeekRecordID(BinaryReader reader)
        {
            var result = 0;

            if (reader != null)
            {
                long outerPos = reader.BaseStream.Position;

                var outerHdr = reader.ReadStructure<ExtractRecHdr_t>();

                reader.BaseStream.Position = outerPos;

                result = outerHdr.RecId;
            }

            return result;
        }

        #endregion Helpers
    }
}
