/*
 * Checks receipt layout rules with fixed inputs: how GetChunks wraps item text into space-prefixed
 * lines, FormatPrice's decimal text, and GetDateTime12Hr's date and time text.
 */
using System;
using System.Threading.Tasks;
using BelriZo.Printers;
using Xunit;

namespace BelriZo.Tests
{
    /// <summary>
    /// The rules the receipts are laid out by.
    /// </summary>
    public class RuleTests
    {
        [Fact]
        public async Task GetChunksWrapsBelow28CharactersAndNeverSplitsAWord()
        {
            PrintStandard printer = await PrintStandard.CreateAsync(new Receipt(), new PrinterSettings { name = "PDF" });

            // The first chunk holds 26 characters; adding " pilau" would make 32, so it wraps.
            Assert.Equal(new[] { " Chicken tikka masala with", " pilau rice" }, printer.GetChunks("Chicken tikka masala with pilau rice"));
            // A word longer than a line stays whole on its own.
            Assert.Equal(new[] { " Naan", " Supercalifragilisticexpialidocious" }, printer.GetChunks("Naan Supercalifragilisticexpialidocious"));
            // Empty text still yields one chunk.
            Assert.Equal(new[] { " " }, printer.GetChunks(""));
        }

        [Fact]
        public void FormatPriceGivesTwoDecimalsWithAPoint()
        {
            Assert.Equal("12.50", Formatter.FormatPrice(12.5m));
        }

        [Fact]
        public void GetDateTime12HrPutsTheDayFirstOnA12HourClock()
        {
            Assert.Equal("13/12/2026 01:05 PM", TimeHelper.GetDateTime12Hr(new DateTime(2026, 12, 13, 13, 5, 0)));
            Assert.Equal("01/02/2026 12:30 AM", TimeHelper.GetDateTime12Hr(new DateTime(2026, 2, 1, 0, 30, 0)));
        }
    }
}
