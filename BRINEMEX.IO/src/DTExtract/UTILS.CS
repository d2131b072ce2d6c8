using System;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;

using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.IO.Extensions;

namespace BRINEMEX.IO.DTExtract {

    internal class Utils {

        internal static readonly char DISK_VERSION  = Convert.ToChar(0x002D);
        internal static readonly DateTime EPOCH     = new DateTime(1970, 01, 01, 00, 00, 00);

        internal const uint EXTRACT_SIGNATURE_T1    = 0xAEAEAEBE;
        internal const uint EXTRACT_SIGNATURE_T2    = 0xAEAEAEBF;
        internal const uint EXTRACT_SIGNATURE_T3    = 0xAEAEAEC0;
        internal const uint EXTRACT_SIGNATURE_T5013 = 0xAEAEAEC1;

        internal const Int16 RECORD_MASTER          = 01;
        internal const Int16 RECORD_YEARLY          = 22;

        internal const Int32 DISK_DEFAULT_NUM       = 01;
        internal const Int32 EDITOR_VERSION         = 02;

        internal static Int32 PeekNextSignature(BinaryReader reader, IImportContext context, out String signature) {

            Int32 recordSize = 0;
            Int32 signatureLength = 4;

            signature= null;
            
            if (reader != null) {
                Stream stream = reader.BaseStream;

                if (stream != null && stream.CanRead && stream.Position < stream.Length) {

                    Int64 position = stream.Position;

                    recordSize = Convert.ToInt32(BitConverter.ToUInt32(reader.ReadBytes(4), 0));
                    Byte[] buffer = reader.ReadBytes(signatureLength);

                    signature = context.StreamEncoding.GetString(buffer).TrimEnd(new[]{'\0', ' '});
                    
                    if (signature == "EXR") {
                        stream.Position = position;
                        stream.ReadStructure<ExtractRecHdr_t>();
                    }

                    stream.Position = position;
                }
            }

            return recordSize;
        }

        internal static TaxTypeEnum FromSignature(uint signature) {
            switch (signature) {
                case EXTRACT_SIGNATURE_T1: return TaxTypeEnum.T1;
                case EXTRACT_SIGNATURE_T2: return TaxTypeEnum.T2;
                case EXTRACT_SIGNATURE_T3: return TaxTypeEnum.T3;
                case EXTRACT_SIGNATURE_T5013: return TaxTypeEnum.T5013;

                default: throw new InvalidOperationException();
            }
        }

        internal static UInt32 GetSize<TStruct>() where TStruct : struct {
            return Convert.ToUInt32(Marshal.SizeOf(typeof(TStruct)));
        }

        internal static DateTime FromTimeStamp( Int32 stamp ) {
            return Utils.EPOCH.AddSeconds(stamp);
        }

        internal static DateTime FromDTDOB( Int32 source ) {
            String text = source.ToString();
            Int32 Y = Int32.Parse(text.Substring(0, 4));
            Int32 M = Int32.Parse(text.Substring(4, 2));
            Int32 D = Int32.Parse(text.Substring(6, 2));

            return new DateTime(Y, M, D);
        }

        internal static String FromDTSIN( Int32 source ) {
            String text = source.ToString();

            return String.Join("-", new[] {
                text.Substring(0, 3),
                text.Substring(3, 3),
                text.Substring(6, 3)
            });
        }
    }
}
