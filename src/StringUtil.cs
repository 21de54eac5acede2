/*
 * Collects string helpers: regex patterns for numbers and links, date formatting, extraction of
 * URLs, numbers and bracketed pattern parts from text, and padding or incrementing numbers inside
 * strings. The Pick methods run the pattern properties through Regex and trim quote or attribute
 * text from the match. The integer helpers build on PickLastInteger and the padding helpers on
 * DoublePattern, so changing those patterns changes their results too.
 */
using System;
using System.Text.RegularExpressions;
using System.Text;
using System.Collections.Generic;
using System.Globalization;

namespace ValvoVel
{
    public class StringUtil
    {
        public enum DateFormat
        {
            Day_Month_Year,
            Month_Day_Year,
            Year_Month_Day
        }

        #region Const
        public static string IntPattern
        {
            get
            {
                return "[0-9]+";
            }
        }

        /// <summary>
        /// Digits with an optional single dot and optional digits, so "12." and "3.14" both match;
        /// no sign is accepted.
        /// </summary>
        public static string DoublePattern
        {
            get
            {
                return "[0-9]+[\\.]?[0-9]*";
            }
        }

        public static string HttpPattern
        {
            get
            {
                return "http://[^\"']+[\"']";
            }
        }

        public static string HrefPattern
        {
            get
            {
                // Matches href= with optional spaces around "=" and a quoted value; SrcPattern
                // does the same for src.
                return "href(=| = | =|= )[\"'][^\"']+[\"']";
            }
        }

        public static string SrcPattern
        {
            get
            {
                return "src(=| = | =|= )[\"'][^\"']+[\"']";
            }
        }

        public static string QuotePattern
        {
            get
            {
                return "[\"'][^\"']*[\"']";
            }
        }
        #endregion

        /// <summary>
        /// Removes every occurrence and divides the length lost by s2's length, so it counts
        /// non-overlapping matches: "aaaa" with "aa" loses 4 characters, giving 2.
        /// </summary>
        public static int CountOccurences(string s1, string s2)
        {
            return (s1.Length - s1.Replace(s2, string.Empty).Length) / s2.Length;
        }

        #region Date
        public static string GetStringDate(DateFormat dateFormat, string seperator)
        {
            return ToStringDate(DateTime.Today, dateFormat, seperator);
        }

        public static string GetStringDate()
        {
            return ToStringDate(DateTime.Today);
        }

        public static string GetStringDate(string seperator)
        {
            return ToStringDate(DateTime.Today, seperator);
        }

        public static string GetStringDate(DateFormat dateFormat)
        {
            return ToStringDate(DateTime.Today, dateFormat);
        }

        public static string ToStringDate(DateTime date)
        {
            return ToStringDate(date, DateFormat.Day_Month_Year);
        }

        public static string ToStringDate(DateTime date, string seperator)
        {
            return ToStringDate(date, DateFormat.Day_Month_Year, seperator);
        }

        public static string ToStringDate(DateTime date, DateFormat dateFormat)
        {
            return ToStringDate(date, dateFormat, "/");
        }

        /// <summary>
        /// Day, month and year are written without zero padding, so day 5 of month 3 prints as "5"
        /// and "3". An enum value outside the three cases gives an empty string.
        /// </summary>
        public static string ToStringDate(DateTime date, DateFormat dateFormat, string seperator)
        {
            switch (dateFormat)
            {
                case DateFormat.Day_Month_Year:
                    return date.Day + seperator + date.Month + seperator + date.Year;

                case DateFormat.Month_Day_Year:
                    return date.Month + seperator + date.Day + seperator + date.Year;

                case DateFormat.Year_Month_Day:
                    return date.Year + seperator + date.Month + seperator + date.Day;

                default:
                    return string.Empty;
            }
        }
        #endregion

        #region Pick
        /// <summary>
        /// Each match ends with the quote that closed it; that quote is stripped from every result.
        /// </summary>
        public static ICollection<string> PickURLs(string s)
        {
            MatchCollection matchCollection = Regex.Matches(s, HttpPattern);

            List<string> list = new List<string>();

            foreach (Match match in matchCollection)
            {
                string val = match.Value.Trim();

                if (val.EndsWith("'") || val.EndsWith("\""))
                    val = val.Remove(val.Length - 1);

                list.Add(val);
            }

            return list;
        }

        /// <summary>
        /// Tries patterns in order: a plain http URL first, then an href value, then a src value,
        /// returning the first found or an empty string. For href and src the quoted part is taken
        /// and its first and last characters, the quotes, are cut, so &lt;img src="a.png"&gt; gives
        /// "a.png".
        /// </summary>
        public static string PickURL(string s)
        {
            Match match = null;
            string v;

            if (s.ToLower().IndexOf("http") >= 0)
            {
                match = Regex.Match(s, HttpPattern);

                if (match.Value != string.Empty)
                {
                    v = match.Value.Trim();

                    if (v.EndsWith("'") || v.EndsWith("\""))
                        v = v.Remove(v.Length - 1);

                    return v;
                }
            }

            if (s.ToLower().IndexOf("href") >= 0)
            {
                match = Regex.Match(s, HrefPattern);

                if (match.Value != string.Empty)
                {
                    match = Regex.Match(match.Value, QuotePattern);

                    if (match.Value != string.Empty)
                    {
                        StringBuilder sb = new StringBuilder(match.Value.Trim());
                        sb.Remove(sb.Length - 1, 1);
                        sb.Remove(0, 1);

                        return sb.ToString();
                    }
                }
            }

            if (s.ToLower().IndexOf("src") >= 0)
            {
                match = Regex.Match(s, SrcPattern);

                if (match.Value != string.Empty)
                {
                    match = Regex.Match(match.Value, QuotePattern);

                    if (match.Value != string.Empty)
                    {
                        StringBuilder sb = new StringBuilder(match.Value.Trim());
                        sb.Remove(sb.Length - 1, 1);
                        sb.Remove(0, 1);

                        return sb.ToString();
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns the first run of digits; a run too large for an int makes Convert.ToInt32 throw
        /// an OverflowException.
        /// </summary>
        public static int PickInteger(string s)
        {
            Match match = Regex.Match(s, IntPattern);

            if (match.Value == string.Empty)
            {
                throw new Exception("No integer found.");
            }

            return Convert.ToInt32(match.Value);
        }

        /// <summary>
        /// Uses the invariant culture so "." is always the decimal point.
        /// </summary>
        public static double PickDouble(string s)
        {
            Match match = Regex.Match(s, DoublePattern);

            if (match.Value == string.Empty)
            {
                throw new Exception("No double found.");
            }

            return Convert.ToDouble(match.Value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Returns the part of the match that lines up with the pattern's bracketed part, by
        /// cutting as many characters as the pattern has before its first "[" and after its last
        /// "]" and quantifier. Example: pattern "id=[0-9]+;" on "x id=42; y" matches "id=42;"; the
        /// prefix "id=" is 3 characters, "+" joins the bracket part, leaving 1 suffix character, so
        /// the result is "42". This lines up only when the literal text around the brackets matches
        /// itself character for character.
        /// </summary>
        public static string PickValue(string s, string pattern)
        {
            try
            {
                if (pattern.Trim().Equals(string.Empty)) return string.Empty;

                Match match = Regex.Match(s, pattern);

                if (match.Value == string.Empty)
                {
                    return string.Empty;
                }

                int startCharIndex = pattern.IndexOf("["),
                    endCharIndex = pattern.LastIndexOf("]");

                if (endCharIndex < pattern.Length - 1)
                {
                    if (pattern[endCharIndex + 1] == '?' || pattern[endCharIndex + 1] == '*' || pattern[endCharIndex + 1] == '+')
                        endCharIndex++;
                    else if (pattern[endCharIndex + 1] == '{')
                    {
                        endCharIndex = pattern.IndexOf('}', endCharIndex + 1);
                    }
                }

                // A trailing "$" matches no character, so it is left out of the suffix count.
                if (pattern.EndsWith("$")) endCharIndex++;

                // Returns empty when either bracket index is still -1 here; any exception above
                // also returns empty.
                if (startCharIndex == -1 || endCharIndex == -1)
                {
                    return string.Empty;
                }

                StringBuilder sb = new StringBuilder(match.Value);
                sb.Remove(0, startCharIndex);
                sb.Remove(sb.Length - (pattern.Length - endCharIndex - 1), (pattern.Length - endCharIndex - 1));

                return sb.ToString();
            }
            catch
            {
                return string.Empty;
            }
        }
        #endregion

        #region Format
        /// <summary>
        /// NaN and infinity become "99:99:99". Hours are the total hours, so 90061 seconds gives
        /// "25:01:01".
        /// </summary>
        public static string ToHHMMSS(double seconds)
        {
            if (double.IsNaN(seconds))
            {
                return "99:99:99";
            }
            else if (double.IsInfinity(seconds))
            {
                return "99:99:99";
            }
            else
            {
                TimeSpan ts = TimeSpan.FromSeconds(seconds);
                return string.Format("{0:D2}:{1:D2}:{2:D2}", (int)ts.TotalHours, ts.Minutes, ts.Seconds);
            }
        }
        #endregion

        #region Integer
        /// <summary>
        /// Adds value to the last number in s and keeps the text around it: "file007" with 1 picks
        /// 7, splits before the last "7" into "file00" and "7", and yields "file008". With value 0
        /// or no number, s comes back unchanged.
        /// </summary>
        public static string IncreaseLastInteger(string s, int value)
        {
            if (value == 0) return s;

            int oldValue = 0;
            try
            {
                oldValue = PickLastInteger(s);
            }
            catch
            {
                return s;
            }

            // The split point is the last textual occurrence of the number, so any leading zeros
            // stay in the front part.
            int startPos = s.LastIndexOf(oldValue.ToString());
            string s1 = s.Remove(startPos);
            string s2 = s.Remove(0, startPos);
            s2 = s2.Replace(oldValue.ToString(), (oldValue + value).ToString());

            return s1 + s2;
        }

        public static int PickLastInteger(string s)
        {
            MatchCollection matchCollection = Regex.Matches(s, IntPattern);

            if (matchCollection.Count == 0)
            {
                throw new Exception("No integer found.");
            }
            else
            {
                return Convert.ToInt32(matchCollection[matchCollection.Count - 1].Value);
            }
        }

        /// <summary>
        /// Pads every number in input to totalWidth digits before any decimal point. Each match is
        /// a run of non-digits plus one number; afterwards the non-digit tail after the last digit
        /// is appended. With width 3, "a1b2.5c" yields "a001", "b002.5" and the tail "c", giving
        /// "a001b002.5c". Input without numbers is returned as is.
        /// </summary>
        public static string PadZeros(string input, int totalWidth)
        {
            StringBuilder result = new StringBuilder();
            MatchCollection matches = Regex.Matches(input, @"\D*" + DoublePattern);

            if (matches.Count == 0) return input;

            foreach (Match m in matches)
            {
                Match numberMatch = Regex.Match(m.Value, DoublePattern);
                result.Append(m.Value.Replace(numberMatch.Value, PadZeros(Convert.ToDouble(numberMatch.Value, CultureInfo.InvariantCulture), totalWidth)));
            }

            Match match = Regex.Match(input, @"(?<=\d)\D+$");
            result.Append(match.Value);

            return result.ToString();
        }

        public static string PadZeros(int value, int totalWidth)
        {
            // PadLeft never truncates, so 1234 with width 3 stays "1234".
            return value.ToString().PadLeft(totalWidth, '0');
        }

        public static string PadZeros(double value, int totalWidth)
        {
            // Convert.ToInt32 rounds, so whole numbers are padded directly. Fractions are written
            // in the invariant culture and split on its ".".
            if (value == Convert.ToInt32(value))
            {
                return PadZeros(Convert.ToInt32(value), totalWidth);
            }
            else
            {
                string[] s = value.ToString(CultureInfo.InvariantCulture).Split('.');
                s[0] = PadZeros(Convert.ToInt32(s[0]), totalWidth);
                return s[0] + "." + s[1];
            }
        }
        #endregion
    }
}
