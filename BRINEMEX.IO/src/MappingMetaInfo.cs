/*
 * Holds a mapping reference written as "file|map" text, parses it from a string, with an implicit
 * conversion doing the same, and writes it back in that form.
 */
using System;

namespace BRINEMEX.IO
{
    public class MappingMetaInfo
    {
        public const char Separator = '|';

        public string FileName { get; set; }
        public string MapName { get; set; }

        public static MappingMetaInfo Parse(string source)
        {
            // Null or empty input gives null, not an empty instance.
            MappingMetaInfo mmi = null;
            if (!string.IsNullOrEmpty(source))
            {
                // Only the first two tokens are read; "a|b|c" yields file "a" and map "b", and "a"
                // alone yields a null map name.
                var tokens = source.Split(Separator);
                mmi = new MappingMetaInfo
                {
                    FileName = tokens[0],
                    MapName = (tokens.Length > 1) ? tokens[1] : null,
                };
            }
            return mmi;
        }

        public static implicit operator MappingMetaInfo(string source)
        {
            return Parse(source);
        }

        public override string ToString()
        {
            // A null map name prints as "a|", which parses back with an empty map name, not null.
            return string.Format("{0}{1}{2}", FileName, Separator, MapName);
        }
    }
}
