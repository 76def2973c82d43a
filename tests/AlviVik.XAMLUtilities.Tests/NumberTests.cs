/*
 * Covers the string-to-number extensions, which take a culture or use the invariant one and fall
 * back to a default, and the format strings in NumberFormat. Show always formats with the
 * invariant culture, so the expected text does not depend on the machine.
 */
using System.Globalization;
using System.Linq;
using AlviVik.XAMLUtilities;
using Xunit;

namespace AlviVik.XAMLUtilities.Tests
{
    public class NumberTests
    {
        private static string Show(double value, string format)
        {
            return value.ToString(format, CultureInfo.InvariantCulture);
        }

        [Fact]
        public void TypedNumbersAreReadAndShownInTheFormats()
        {
            // Leading and trailing spaces and a thousands separator still parse, and 1234.5 is
            // shown rounded to 1,235 with its sign. An unparsable string with no default gives a
            // value the dash format shows as "—"; with default 0 it shows "n/a".
            Assert.Equal("+1,235", Show(" 1,234.5 ".TryParseDoubleInvariant(), NumberFormat.NumberWithSign));
            Assert.Equal("–1,000", Show("-1e3".TryParseDoubleInvariant(), NumberFormat.DashesForZeroFormat));
            Assert.Equal("—", Show("none".TryParseDoubleInvariant(), NumberFormat.DashesForZeroFormat));
            Assert.Equal("n/a", Show("none".TryParseDoubleInvariant(0), NumberFormat.NumberOrNotApplication));
            Assert.Equal("+0", Show("0".TryParseInt32Invariant(5), NumberFormat.BonusFormat));
            Assert.Equal("(+12)", Show("12".TryParseInt32Invariant(), NumberFormat.ParenthesizedBonus));
            Assert.Equal(new[] { 2, 3, 4 }, 2.To(4));
        }

        /// <summary>
        /// Under German rules "1.234,5" reads as 1234.5 and the English-style text falls back to
        /// -1. A thousands separator makes the invariant int parse fall back to 7, and 3.To(2) is
        /// empty because the range runs upward and includes both ends, as 2.To(4) gives 2, 3, 4.
        /// </summary>
        [Fact]
        public void ParsingFollowsTheCultureAndFallsBackToTheDefault()
        {
            var german = new CultureInfo("de-DE");
            Assert.Equal(1234.5, "1.234,5".TryParseDouble(german, -1));
            Assert.Equal(-1, "1,234.5".TryParseDouble(german, -1));
            Assert.Equal(7, "1,000".TryParseInt32Invariant(7));
            Assert.Equal(8, "8".TryParseInt());
            Assert.Empty(3.To(2));
        }
    }
}
