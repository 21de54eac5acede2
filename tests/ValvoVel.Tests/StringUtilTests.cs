/*
 * Pins StringUtil's parsing and formatting down by example. The examples cover substring counts,
 * dates in three field orders, URL and number extraction from free text, cutting values out by
 * regex, seconds to hours:minutes:seconds, and changing the digits inside names. The last test
 * runs two of these under a culture that writes decimals with a comma, showing that their number
 * handling does not follow the thread's culture.
 */
using System;
using System.Globalization;
using System.Threading;
using Xunit;

namespace ValvoVel.Tests
{
    public class StringUtilTests
    {
        [Fact]
        public void CountOccurences()
        {
            // "bc" occurs twice, at positions 1 and 4.
            Assert.Equal(2, StringUtil.CountOccurences("abcabc", "bc"));
        }

        [Fact]
        public void DatesInEachFormat()
        {
            DateTime date = new DateTime(2024, 3, 5);
            // The default order is day/month/year with "/" and no leading zeros.
            Assert.Equal("5/3/2024", StringUtil.ToStringDate(date));
            Assert.Equal("2024-3-5", StringUtil.ToStringDate(date, StringUtil.DateFormat.Year_Month_Day, "-"));
            Assert.Equal("3/5/2024", StringUtil.ToStringDate(date, StringUtil.DateFormat.Month_Day_Year));
            // GetStringDate formats today exactly as ToStringDate would.
            Assert.Equal(StringUtil.ToStringDate(DateTime.Today, StringUtil.DateFormat.Year_Month_Day, "-"),
                StringUtil.GetStringDate(StringUtil.DateFormat.Year_Month_Day, "-"));
        }

        [Fact]
        public void PickURLsThenHrefThenSrc()
        {
            // Absolute URLs in either kind of quote are returned in the order they appear.
            Assert.Equal(new[] { "http://a.com/x", "http://b.com/y" },
                StringUtil.PickURLs("<a href=\"http://a.com/x\">a</a> 'http://b.com/y'"));
            Assert.Equal("http://a.com/x", StringUtil.PickURL("<a href='http://a.com/x'>"));
            // href wins over a later src, even with spaces around "=", and a relative value comes
            // back as written.
            Assert.Equal("page.html", StringUtil.PickURL("<a href = 'page.html'><img src='i.png'>"));
            Assert.Equal("i.png", StringUtil.PickURL("<img src=\"i.png\">"));
            // With no URL the result is an empty string, whereas the number pickers below throw
            // Exception with the messages checked.
            Assert.Equal("", StringUtil.PickURL("no link here"));
        }

        [Fact]
        public void PickNumbers()
        {
            Assert.Equal(12, StringUtil.PickInteger("ab 12 cd 34"));
            Assert.Equal(3.25, StringUtil.PickDouble("x 3.25 y"));
            // Returns the last run of digits, "22", not just the last digit.
            Assert.Equal(22, StringUtil.PickLastInteger("a1b22"));
            Assert.Equal("No integer found.", Assert.Throws<Exception>(() => StringUtil.PickInteger("none")).Message);
            Assert.Equal("No integer found.", Assert.Throws<Exception>(() => StringUtil.PickLastInteger("none")).Message);
            Assert.Equal("No double found.", Assert.Throws<Exception>(() => StringUtil.PickDouble("none")).Message);
        }

        [Fact]
        public void PickValueCutsThePatternsLiterals()
        {
            // Only the value comes back: the pattern's literal parts "id=" and ";", or a trailing
            // "$", are cut from the match. With no match the result is empty.
            Assert.Equal("42", StringUtil.PickValue("x id=42; y", "id=[0-9]+;"));
            Assert.Equal("42", StringUtil.PickValue("id=42", "id=[0-9]+$"));
            Assert.Equal("", StringUtil.PickValue("x y", "id=[0-9]+;"));
        }

        [Fact]
        public void ToHHMMSSCountsTotalHours()
        {
            // 3725 s is 1 h 2 min 5 s. 90061 s gives 25 hours, because hours do not wrap at 24.
            Assert.Equal("01:02:05", StringUtil.ToHHMMSS(3725));
            Assert.Equal("25:01:01", StringUtil.ToHHMMSS(90061));
            // NaN and infinity both give the fixed text "99:99:99".
            Assert.Equal("99:99:99", StringUtil.ToHHMMSS(double.NaN));
            Assert.Equal("99:99:99", StringUtil.ToHHMMSS(double.PositiveInfinity));
        }

        [Fact]
        public void IncreaseLastInteger()
        {
            // 9 + 1 widens to "10". Only the last run of digits changes, so "a1b1" + 5 gives
            // "a1b6". Text without digits is unchanged, and adding 0 changes nothing.
            Assert.Equal("file10.txt", StringUtil.IncreaseLastInteger("file9.txt", 1));
            Assert.Equal("a1b6", StringUtil.IncreaseLastInteger("a1b1", 5));
            Assert.Equal("abc", StringUtil.IncreaseLastInteger("abc", 1));
            Assert.Equal("a1", StringUtil.IncreaseLastInteger("a1", 0));
        }

        [Fact]
        public void PadZeros()
        {
            // Each run of digits is padded with zeros to the given width, and longer runs such as
            // 40000 are left alone.
            Assert.Equal("v01.2b03", StringUtil.PadZeros("v1.2b3", 2));
            Assert.Equal("a001b", StringUtil.PadZeros("a1b", 3));
            Assert.Equal("abc", StringUtil.PadZeros("abc", 3));
            Assert.Equal("n40000", StringUtil.PadZeros("n40000", 3));
        }

        [Fact]
        public void NumbersKeepTheirDecimalPointInACommaCulture()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // de-DE writes decimals with a comma. The old culture is restored in finally so later
            // tests are unaffected.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal("v01.2b03", StringUtil.PadZeros("v1.2b3", 2));
                Assert.Equal(3.25, StringUtil.PickDouble("x 3.25 y"));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
