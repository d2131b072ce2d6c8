/*
 * Checks two portable-layer helpers. ExportValues reformats stored text according to each value's
 * input type, and OtherPort.CopyMessage carries a message's level and text fields over to a new
 * object. Small IValueItem and IMessageDescription classes give fixed answers for every member,
 * except the ones each case sets.
 */
using System;
using System.Collections.Generic;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Portable;
using Xunit;

namespace Program.Tests.Portable
{
    public class DataPortTests
    {
        /// <summary>
        /// The value type is always String, and Object returns ObjectString, so only Input and the
        /// stored text change between cases.
        /// </summary>
        private class Value : IValueItem
        {
            public byte ID { get; set; }
            public ValType Type => ValType.String;
            public InputType Input { get; set; }
            public IEnumerable<IValidationProperty> Validation => null;
            public bool IsEnabled => true;
            public bool IsVisible => true;
            public object Object => ObjectString;
            public object Default => null;
            public bool Required => false;
            public string ObjectString { get; set; }
        }

        private class Text : IMessageDescription
        {
            public DateTime TimeStamp { get; set; }
            public byte Level { get; set; }
            public string Message { get; set; }
            public string Description { get; set; }
            public string Appendix { get; set; }
        }

        /// <summary>
        /// Postal text of six characters gains a space after the third, and a nine-digit SIN
        /// becomes 3-3-3 with dashes. Text already spaced, an eight-digit SIN and plain Text input
        /// are returned as stored.
        /// </summary>
        [Theory]
        [InlineData(InputType.TextPostal, "K1A0B1", "K1A 0B1")]
        [InlineData(InputType.TextSin, "046454286", "046-454-286")]
        [InlineData(InputType.TextPostal, "K1A 0B1", "K1A 0B1")]
        [InlineData(InputType.TextSin, "04645428", "04645428")]
        [InlineData(InputType.Text, "K1A0B1", "K1A0B1")]
        public void ExportFormatsPostalCodesAndSins(InputType input, string stored, string exported)
        {
            var values = new List<IValueItem> { new Value { ID = 1, Input = input, ObjectString = stored } };

            // Exactly one value goes in, so index 0 is the exported value of ID 1.
            Assert.Equal(exported, values.ExportValues()[0].Value);
        }

        [Fact]
        public void CopiedMessageKeepsItsText()
        {
            // TimeStamp is left unset and is not checked.
            var copy = OtherPort.CopyMessage(new Text { Level = 2, Message = "Missing SIN", Description = "Enter the SIN", Appendix = "T1" });

            Assert.Equal(2, copy.Level);
            Assert.Equal("Missing SIN", copy.Message);
            Assert.Equal("Enter the SIN", copy.Description);
            Assert.Equal("T1", copy.Appendix);
        }
    }
}
