using System.Collections.Generic;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Portable;
using Xunit;

namespace Program.Tests.Portable
{
    public class DataPortTests
    {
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

        [Theory]
        [InlineData(InputType.TextPostal, "K1A0B1", "K1A 0B1")]
        [InlineData(InputType.TextSin, "046454286", "046-454-286")]
        [InlineData(InputType.TextPostal, "K1A 0B1", "K1A 0B1")]
        [InlineData(InputType.TextSin, "04645428", "04645428")]
        [InlineData(InputType.Text, "K1A0B1", "K1A0B1")]
        public void ExportFormatsPostalCodesAndSins(InputType input, string stored, string exported)
        {
            var values = new List<IValueItem> { new Value { ID = 1, Input = input, ObjectString = stored } };

            Assert.Equal(exported, values.ExportValues()[0].Value);
        }
    }
}
