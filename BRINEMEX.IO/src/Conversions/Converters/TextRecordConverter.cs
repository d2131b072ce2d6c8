/*
 * Parses plain text into binary records, one for each line that starts with a keyword number,
 * optionally followed by raw values. Lines are trimmed, blank lines are skipped, and each line is
 * matched and turned into a record through a factory bound to the keyword dictionary for the
 * context's tax type and year. Lines that do not parse are traced and dropped. CanConvert also
 * requires that dictionary to exist, so a missing store makes every conversion return an empty
 * sequence.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

using BRINEMEX.Factory;
using BRINEMEX.IO.Tools;
using BRINEMEX.Keywords;
using BRINEMEX.Keywords.Binary;

using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.Infrastructure.Keywords;

namespace BRINEMEX.IO.Conversions.Converters
{
    public class TextRecordConverter : IDataConverter<string, IEnumerable<IBinaryRecord>>
    {
        /// <summary>
        /// Group 1 is the leading digits, and group 2 is the rest after exactly one whitespace
        /// character, provided that rest starts with a non-space. With no end anchor, "1203 abc"
        /// gives 1203 and "abc", while "12x" or "1203  abc" (two spaces) still match but give an
        /// empty group 2.
        /// </summary>
        private const string kwrgx = @"^(\d+)(?:\s(\S.*))?";

        public TextRecordConverter()
            : this(null)
        {}

        public TextRecordConverter(ITaxDataFieldFormatter formatter)
        {
            // A null formatter falls back to the default one.
            FieldFormatter = formatter ?? new DefaultTaxFieldFormatter();
        }

        private ITaxDataFieldFormatter FieldFormatter { get; set; }
        
        public bool CanConvert(Type sourceType, Type destinationType, IConversionContext context)
        {
            return (sourceType.Matches<string>() && destinationType.Matches<IEnumerable<IBinaryRecord>>() && GetKeywordDictionary(context) != null);
        }

        /// <summary>
        /// A non-string source becomes null through the as cast and ends up as an empty sequence.
        /// </summary>
        public object Convert(Type sourceType, object source, Type destinationType, IConversionContext context)
        {
            IEnumerable<IBinaryRecord> result = null;
            if (CanConvert(sourceType, destinationType, context))
                result= ConvertImpl(source as string, result, context);

            return result ?? Enumerable.Empty<IBinaryRecord>();
        }

        public IEnumerable<IBinaryRecord> Convert(string source, IEnumerable<IBinaryRecord> destination, IConversionContext context)
        {
            if (CanConvert(typeof(string), typeof(IEnumerable<IBinaryRecord>), context))
                destination = ConvertImpl(source, destination, context);

            return destination ?? Enumerable.Empty<IBinaryRecord>();
        }

        /// <summary>
        /// The incoming destination is ignored. A new list is always returned, and it is empty for
        /// a null or whitespace-only source.
        /// </summary>
        protected IEnumerable<IBinaryRecord> ConvertImpl(string source, IEnumerable<IBinaryRecord> destination, IConversionContext context)
        {
            var result = new List<IBinaryRecord>();

            if (!string.IsNullOrWhiteSpace(source))
            {
                var factory = new BinaryRecordFactory(GetKeywordDictionary(context), FieldFormatter);
                foreach (var line in ReadLines(source))
                {
                    IBinaryRecord record;
                    if (TryParse(line, factory, out record))
                        result.Add(record);   
                }
            }
            destination = result;

            return destination;
        }

        private IEnumerable<string> ReadLines(string source)
        {
            using (var sr = new StringReader(source))
            {
                for (string line = sr.ReadLine(); line != null; line = sr.ReadLine())
                {
                    if (!string.IsNullOrWhiteSpace(line))
                        yield return line.Trim();
                }
            }
        }

        /// <summary>
        /// Digit strings too large for int fail TryParse and leave the record null, so they are
        /// traced as failures. A built record whose ID is 0 or below is dropped without a trace.
        /// </summary>
        private bool TryParse(string line, BinaryRecordFactory factory, out IBinaryRecord record)
        {
            record = null;

            var match = Regex.Match(line, kwrgx);
            if (match.Success)
            {
                var kwstr = match.Groups[1]?.Value;
                var rawvstr = match.Groups[2]?.Value;

                int kwid;
                if (int.TryParse(kwstr, out kwid))
                {
                    record = factory.GetRecordBuilder(kwid).AddRawValues(rawvstr).Build();
                }
            }

            if (record == null)
                ConversionCore.TraceVerboseMessage($"Failed to parse line '{line}'.");

            return (record?.ID > 0);
        }

        /// <summary>
        /// A missing store for the tax type and year yields null here.
        /// </summary>
        private IKeywordDictionary GetKeywordDictionary(IConversionContext context)
        {
            TaxTypeEnum taxType = context["TaxType"];
            short taxYear = context["TaxYear"];
            return StoreFactory.GetStore(taxType, taxYear)?.KeywordDictionary;
        }
    }
}
