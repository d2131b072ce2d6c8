using System.IO;

namespace BRINEMEX.IO.Extensions
{
    /// <summary>
    /// Binary reader extension methods.
    /// </summary>
    public static class BinaryReaderExtensions
    {
        /// <summary>
        /// Reads a structure from a binary reader
        /// </summary>
        /// <typeparam name="TStruct">The type of struct</typeparam>
        /// <param name="reader">The binary reader</param>
        /// <returns>The structure</returns>
        public static TStruct ReadStructure<TStruct>(this BinaryReader reader) 
            where TStruct : struct
        {
            // A null reader or a reader without a stream returns the default struct, with all
            // fields zeroed, instead of throwing.
            if (reader?.BaseStream != null)
                return reader.BaseStream.ReadStructure<TStruct>();            
            return default;
        }
    }
}
