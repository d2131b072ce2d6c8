/*
 * Checks the conversion helpers: text to typed values, the mapping between value, input and legacy
 * keyword types, comparison of a decimal with a double, and VersionNumber ordering.
 */
using System;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using Xunit;

namespace Program.Tests.Infrastructure
{
    public class ConversionTests
    {
        [Fact]
        public void ConvertsByValueType()
        {
            Assert.Equal(12.5m, ValType.Currency.ConvertTo("12.5"));
            Assert.Equal(42, "42".ConvertToInteger());
            // Text that is not a number gives null rather than an exception, unlike the "abc" case
            // below.
            Assert.Null("***".ConvertToInteger());
            Assert.True("TRUE".ConvertToBooleanSafe());
        }

        [Fact]
        public void UnknownTypeOrTextIsRefused()
        {
            Assert.Throws<FormatException>(() => ValType.NA.ConvertTo(1));
            // Assert.Throws needs the exact type, so this fails if a subtype such as
            // FormatException is thrown.
            Assert.Throws<Exception>(() => "abc".ConvertToInteger());
        }

        [Fact]
        public void FormatsValueAndInputTypes()
        {
            Assert.Equal(ValType.Date, "DATE".ValueEnum());
            Assert.Equal(InputType.TextSin, 'S'.InputEnum());
            Assert.Equal(InputType.TextSin, KeywordDataType.Sin.InputLegacy());
            // Input types are read in bands of ten.
            Assert.Equal(ValType.Currency, InputType.TaxAmount.ValueEnum());
            Assert.Equal(ValType.Enum, InputType.flexSelect.ValueEnum());
            Assert.Throws<FormatException>(() => "Bogus".ValueEnum());
            Assert.Throws<NotImplementedException>(() => KeywordDataType.MarchingYear.InputLegacy());
        }

        [Fact]
        public void DecimalAndDoubleCompareInTheirOrder()
        {
            // Each order of decimal and double gives the sign of the first argument compared with
            // the second.
            Assert.Equal(1, Conversion.Compare(10m, 5.0));
            Assert.Equal(-1, Conversion.Compare(5.0, 10m));
        }

        [Fact]
        public void StableVersionSortsAbovePreRelease()
        {
            // With the same numbers, the one without the beta label ranks higher, and the reverse
            // comparison gives a negative result.
            Assert.True(new VersionNumber(1, 2, 3).CompareTo(new VersionNumber(1, 2, 3, "beta")) > 0);
            Assert.True(new VersionNumber(1, 2, 3, "beta").CompareTo(new VersionNumber(1, 2, 3)) < 0);
        }
    }
}
