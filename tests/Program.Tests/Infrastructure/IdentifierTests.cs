/*
 * Tests for the identifier type IDT. They parse identifier strings, print them back and compare
 * them by part, by instance and by template, and they check that a non-numeric keyword is
 * rejected. One test round-trips the keyword form through a keyword dictionary built from a
 * temporary dictionary file. That dictionary is process-wide static state, so the test saves it
 * before swapping it in and restores it in a finally block.
 */
using System;
using System.IO;
using System.Reflection;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Keywords;
using BRINEMEX.Keywords.Dictionary;
using BRINEMEX.Keywords.KLinq;
using Program.Tests.Keywords;
using Xunit;

namespace Program.Tests.Infrastructure
{
    public class IdentifierTests
    {
        [Fact]
        public void StructureIdentifierParsesAndPrintsBack()
        {
            // A structure identifier with group 30, keyword 5 and instance 2.
            var id = IDT.Parse("#G*30:K*5:I2");

            Assert.Equal(IdentifierType.Structure, id.Type);
            Assert.Equal("#G*30:K*5:I2", IDT.Print(id));
        }

        [Fact]
        public void ComparesPartsInstancesAndTemplates()
        {
            var a = IDT.Parse("#G*30:K*5:I2");
            var b = IDT.Parse("#G*30:K*5:I3");
            var template = IDT.Parse("#G*30:K*5:I0");

            // a and b differ only in their instance, 2 against 3, so the part comparison ignores
            // the instance and the full comparison does not.
            Assert.True(a.CompareParts(b));
            Assert.False(a.Compare(b));
            Assert.True(a.CompareIdentPart(PartKey.Keyword, 5));
            Assert.Equal("30", a.PrintVal(PartKey.Group));
            // Without the flag only instances match; instance 0 is the template.
            Assert.True(a.CompareTemplate(b));
            Assert.False(template.CompareTemplate(b));
            // With the flag set, the instance-0 template matches b's instance 3.
            Assert.True(template.CompareTemplate(b, true));
        }

        /// <summary>
        /// The keyword form of a structure identifier with an ID part parses back to it.
        /// </summary>
        [Fact]
        public void KeywordFormWithAnIdPartParsesBack()
        {
            // A unique temporary folder per run, so the written dictionary file never meets
            // another test's file.
            var dir = Path.Combine(Path.GetTempPath(), "idt-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // Keyword 5 gets the name T4BOX14 in a file named for T1, 2023, English, which is what
            // the Load call below is given.
            DictionaryFile.Write(dir, "dt1w1_23.dtE", new DictionaryFile.Keyword { Id = 5, Name = "T4BOX14", Type1 = 4 });
            // The private static dictionary field is read through reflection only so the finally
            // block can put it back. Without that, later tests would see this one-keyword
            // dictionary.
            var saved = typeof(IDT).GetField("vr", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            IDT.SetKeywordDictionary(new GlobalKeywordDictionary(new[] { KDictionary.Load(TaxTypeEnum.T1, 2023, LanguageEnum.English, dir) },
                TaxContext.Create(TaxTypeEnum.T1, 2023, LanguageEnum.English)));
            try
            {
                // Keyword 5 is in the loaded dictionary, so PrintKeyword can turn its number into
                // a name, and ParseKeyword can turn the name back into the same identifier.
                var id = IDT.Parse("#K*5:G*30:ID*abc:I2");
                Assert.True(IDT.ParseKeyword(IDT.PrintKeyword(id)).Compare(id));
            }
            finally
            {
                IDT.SetKeywordDictionary((IGlobalKeywordDictionary)saved);
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void NonNumericKeywordDoesNotParse()
        {
            // "abc" stands where the keyword number belongs, so parsing throws FormatException.
            Assert.Throws<FormatException>(() => IDT.Parse("#K*abc"));
        }
    }
}
