/*
 * Tests for reading keyword dictionaries and tax data records. xUnit creates a new instance for
 * each test, so the constructor writes a fresh three-keyword dictionary file into a unique
 * temporary folder and Dispose deletes it. The keywords are 100 T4BOX14 in group 10, 200
 * BIRTHDATE, and 300 PROVINCE with enum set 1. The tests write records in binary and read them
 * back through the dictionary, as a record list, as a tree and as text. They also cover records of
 * unknown keywords, the SDK XML reader and the keyword trie's lookup rules.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Keywords;
using BRINEMEX.Keywords.Binary;
using BRINEMEX.Keywords.Dictionary;
using BRINEMEX.Keywords.KLinq;
using BRINEMEX.Keywords.SDK;
using BRINEMEX.Keywords.TXT;
using BRINEMEX.Keywords.Trie;
using Xunit;

namespace Program.Tests.Keywords
{
    public class KeywordTests : IDisposable
    {
        /// <summary>
        /// Unique for each test instance, so tests running side by side never share a dictionary
        /// file.
        /// </summary>
        private readonly string _Dir = Path.Combine(Path.GetTempPath(), "kw-" + Guid.NewGuid().ToString("N"));

        public KeywordTests()
        {
            Directory.CreateDirectory(_Dir);
            DictionaryFile.Write(_Dir, "dt1w1_23.dtE",
                new DictionaryFile.Keyword { Id = 100, Name = "T4BOX14", Group = 10, Type1 = 4 },
                new DictionaryFile.Keyword { Id = 200, Name = "BIRTHDATE", Type1 = 9 },
                new DictionaryFile.Keyword { Id = 300, Name = "PROVINCE", Type1 = 2, Type2 = 4, EnumSet = 1 });
        }

        public void Dispose() => Directory.Delete(_Dir, true);

        /// <summary>
        /// Each access loads the dictionary file anew, so two accesses yield two separate
        /// dictionaries.
        /// </summary>
        private IKeywordDictionary Dictionary => KDictionary.Load(TaxTypeEnum.T1, 2023, LanguageEnum.English, _Dir);

        [Fact]
        public void DictionaryFileIsReadAndAMissingOneGivesTheNullDictionary()
        {
            var dict = Dictionary;

            Assert.Equal(TaxTypeEnum.T1, dict.TaxMode);
            Assert.Equal(2023, (short)dict.Year);
            var province = dict.GetKeyword(300);
            Assert.Equal("PROVINCE", province.Name);
            // Type1 2 reads as Enum and Type2 4 reads as Currency.
            Assert.Equal(KeywordDataType.Enum, province.TypeField1);
            Assert.Equal(KeywordDataType.Currency, province.TypeField2);
            Assert.Equal(new[] { "Ontario", "Other" }, province.EnumSet.EnumSetOptions.Select(x => x.Text));
            // Option 2, "Other", is the enum set's other-text option.
            Assert.Equal(2, province.OtherTextEnum);
            Assert.Equal(10, dict.GetKeyword(100).Group.GroupID);
            // A name lookup with "birthdate" finds BIRTHDATE, so the match ignores case.
            // Assert.Same holds because both lookups use the same loaded dictionary.
            Assert.Same(dict.GetKeyword(200), ((KDictionary)dict).GetKeyword("birthdate"));

            // Only the .dtE file was written, so loading the .dtF name yields the null dictionary.
            // That dictionary still reports French and returns null for every keyword asked here.
            var missing = KeywordDictionaryBuilder.LoadDictionary(Path.Combine(_Dir, "dt1w1_23.dtF"));
            Assert.IsType<KeywordDictionaryNull>(missing);
            Assert.Null(missing.GetKeyword(300));
            Assert.Equal(LanguageEnum.fr, missing.Language);
        }

        [Fact]
        public void RecordsWrittenAsBinaryAndAsTextReadBackTheSame()
        {
            var dict = Dictionary;
            // The legacy encoding's character for byte 0xF1. In the text form it separates a
            // record's fields from its other text.
            var esc = BinaryHelper.LegacyDataEncoding.GetString(new byte[] { 0xF1 });
            var binary = new MemoryStream();
            // A group header for group 10 opens the group, keyword 100 sits inside it, and the
            // sentinel closes it before records 200 and 300. In the read list, header and sentinel
            // show up as ids 9998 and 9999.
            BinaryRecordWriter.Write(binary, new IBinaryRecord[]
            {
                BinaryRecordFactory.CreateGroupHeaderKeyword(10), BinaryRecordFactory.BuildRecord(100, "1234.50"),
                BinaryRecordFactory.CreateGroupSentinel(), BinaryRecordFactory.BuildRecord(200, "1980-05-17^"),
                BinaryRecordFactory.BuildRecord(300, "2", "45.00", "Yukon")
            });

            // The writer leaves the stream at its end, so each read first rewinds it.
            binary.Position = 0;
            var records = BinaryBaseReader.GetRecords(dict, new BinaryReader(binary, BinaryHelper.LegacyDataEncoding)).ToList();
            Assert.Equal(new[] { 9998, 100, 9999, 200, 300 }, records.Select(x => x.ID));
            // The trailing "^" of the date is split off into Note and is not kept in the value.
            Assert.Equal(("1980-05-17", "^"), (records[3].Field1, records[3].Note));
            Assert.Equal(("2", "45.00", "Yukon"), (records[4].Field1, records[4].Field2, records[4].OtherText));

            binary.Position = 0;
            var tree = BinaryBaseReader.ReadCF(dict, new BinaryReader(binary, BinaryHelper.LegacyDataEncoding));
            var text = new StringWriter();
            new BinaryDataWriter(text).Write(tree);
            // In the text form each record is its id and its space-separated fields, ended by a
            // zero character, with the other text after the 0xF1 character.
            Assert.Equal($"9998 10\0100 1234.50\09999\0200 1980-05-17\0300 2 45.00{esc}Yukon\0", text.ToString());

            // The text reader numbers its root instance 1, the binary reader leaves it unset.
            var again = BinaryBaseReader.Read(dict, new StringReader(text.ToString()));
            // TXTWriter dumps the tree one node per line. Empty lines are dropped before the two
            // dumps are compared.
            var lines = Dump(tree, dict).Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            // The text reader's tree has an extra root line "[1]" with every other line indented
            // one level below it.
            Assert.Equal(new[] { "[1]" }.Concat(lines.Select(x => "|--" + x)), Dump(again, dict).Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
            // Keyword 100 is nested under group 10. Top-level nodes are numbered 1, 2, 3 in order,
            // and the nested keyword is numbered 1 within its group.
            Assert.Equal(new[] { "G10 [1]", "|--K100 \"1234.50\" [1]", "K200 \"1980-05-17\" [2]", "K300 \"2\" \"45.00\" other: \"Yukon\" [3]" }, lines);
        }

        [Fact]
        public void RecordsOfUnknownKeywordsKeepTheirTextAndOversizedIdsAreRefused()
        {
            var dict = Dictionary;
            var binary = new MemoryStream();
            // Keyword 4711 is not in the dictionary.
            BinaryRecordWriter.Write(binary, new[] { BinaryRecordFactory.BuildRecord(4711, "2", "45.00") });
            binary.Position = 0;

            var record = BinaryBaseReader.GetRecords(dict, new BinaryReader(binary, BinaryHelper.LegacyDataEncoding)).Single();
            // With no dictionary entry, both values are joined with a space into Field1 and Field2
            // stays null.
            Assert.Equal(("2 45.00", null), (record.Field1, record.Field2));

            // Id 70000 does not fit the written id, so writing throws OverflowException; building
            // the record does not.
            Assert.Throws<OverflowException>(() => BinaryRecordWriter.Write(new MemoryStream(), new[] { BinaryRecordFactory.BuildRecord(70000, "1") }));
        }

        [Fact]
        public void TheStaticBuildKeepsBothFields()
        {
            // No dictionary is involved here, yet the builder still keeps the two fields and the
            // other text apart.
            var record = BinaryRecordBuilder.Build(300, "2", "45.00", "Yukon");
            Assert.Equal(("2", "45.00", "Yukon"), (record.Field1, record.Field2, record.OtherText));
        }

        [Fact]
        public void AnSdkExportWithoutLineBreaksKeepsItsProductCheckAndDescriptions()
        {
            // The whole export is on one line. The KW element's id attribute names the keyword,
            // VALUE becomes Field1 and DESC becomes Field2.
            var xml = "<SDK><YEAR>2023</YEAR><PRODUCT>DTMaxT1</PRODUCT><KEYWORDS><KW id=\"100\"><VALUE>1234.50</VALUE><DESC>Employer</DESC></KW></KEYWORDS></SDK>";
            var keyword = SDKBaseReader.Read(Dictionary, XmlReader.Create(new StringReader(xml))).Children.OfType<IKeywordData>().Single();
            Assert.Equal((100, "1234.50", "Employer"), (keyword.KeywordID, keyword.Field1, keyword.Field2));

            // An export of another product is refused.
            Assert.Null(SDKBaseReader.Read(Dictionary, XmlReader.Create(new StringReader(xml.Replace("DTMaxT1", "DTMaxT2")))));
        }

        [Fact]
        public void TrieResolvesApplicantReferencesKeywordsAndEnumerations()
        {
            // Built the way the DDM keyword resolver builds it: a reference node, then keyword and
            // enumeration nodes below it.
            var trie = new KeywordTrie<string>();
            // DefaultKey for a reference term gives the key "M0".
            var cc = trie.Root.AddChild(KeywordTrie.DefaultKey(TrieNodeTermType.Reference));
            var box = cc.AddChild("T4BOX14");
            var e3 = box.AddChild("E3");

            Assert.Equal("M0", cc.Key);
            Assert.Equal(TrieNodeTermType.Reference, cc.TermType);
            // A query for reference "M2" finds the M0 node.
            Assert.Equal(new[] { cc }, trie.Lookup("M2"));
            Assert.Equal(new[] { box }, trie.Lookup("T4BOX14"));
            // Query terms are joined by "..". A full path from reference through keyword to
            // enumeration finds the E3 node.
            Assert.Equal(new[] { e3 }, trie.Lookup("M2..T4BOX14..E3"));
            // E0 in a query finds the stored E3 node, and the path may start at the keyword
            // without a reference.
            Assert.Equal(new[] { e3 }, trie.Lookup("T4BOX14..E0"));
            // The match tree carries the query's own reference key (M2) but the stored enumeration
            // key (E3), not E0.
            Assert.Equal(new[] { "M2", "T4BOX14", "E3" }, trie.SelectMatch("M2..T4BOX14..E0", null).Root.Descendants.Select(x => x.Key));

            // An unknown keyword gives an empty result, not null.
            Assert.Empty(trie.Lookup("T4BOX99"));
            // Adding a reference key under a keyword node returns that same keyword node.
            Assert.Same(box, box.AddChild("M1"));
        }

        /// <summary>
        /// Renders a data tree through TXTWriter so two trees can be compared as text.
        /// </summary>
        private static string Dump(ITaxDataItem data, IKeywordDictionary dict)
        {
            var writer = new StringWriter();
            TXTWriter.Write(writer, data, dict);
            return writer.ToString();
        }
    }
}
