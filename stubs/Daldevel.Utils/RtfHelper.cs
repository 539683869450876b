// Stand-in for RtfHelper of the maker's Daldevel.Utils library, which can't be had here: turns plain text into RTF and RTF back into plain text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Daldevel.Utils
{
    public static class RtfHelper
    {
        #region Constants
        private static readonly HashSet<string> SkippedDestinations = new HashSet<string> { "fonttbl", "colortbl", "stylesheet", "info", "pict", "header", "footer", "generator", "listtable", "listoverridetable", "*" };
        #endregion

        #region Methods
        public static string ToRtf(string text)
        {
            var rtf = new StringBuilder(@"{\rtf1\ansi\deff0{\fonttbl{\f0 Monospace;}}\f0 ");

            foreach (char c in text ?? string.Empty)
            {
                switch (c)
                {
                    case '\\':
                    case '{':
                    case '}':
                        rtf.Append('\\').Append(c);
                        break;
                    case '\r':
                        break;
                    case '\n':
                        rtf.Append(@"\par ");
                        break;
                    case '\t':
                        rtf.Append(@"\tab ");
                        break;
                    default:
                        if (c > 127)
                        {
                            rtf.Append(@"\u").Append(((short)c).ToString(CultureInfo.InvariantCulture)).Append('?');
                        }
                        else
                        {
                            rtf.Append(c);
                        }

                        break;
                }
            }

            return rtf.Append('}').ToString();
        }

        public static string ToText(string rtf)
        {
            if (string.IsNullOrEmpty(rtf) || !rtf.TrimStart().StartsWith(@"{\rtf", StringComparison.Ordinal))
            {
                return rtf ?? string.Empty;
            }

            var text = new StringBuilder();
            var skipped = new Stack<bool>();
            bool skipping = false;
            int skipNext = 0;
            int i = 0;

            while (i < rtf.Length)
            {
                char c = rtf[i];

                if (c == '{')
                {
                    skipped.Push(skipping);
                    i++;
                }
                else if (c == '}')
                {
                    skipping = skipped.Count > 0 && skipped.Pop();
                    i++;
                }
                else if (c == '\\')
                {
                    i++;
                    if (i >= rtf.Length)
                    {
                        break;
                    }

                    char next = rtf[i];

                    if (next == '\\' || next == '{' || next == '}')
                    {
                        Append(text, next, skipping, ref skipNext);
                        i++;
                    }
                    else if (next == '\'')
                    {
                        if (i + 2 < rtf.Length && int.TryParse(rtf.Substring(i + 1, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int code))
                        {
                            Append(text, (char)code, skipping, ref skipNext);
                        }

                        i += 3;
                    }
                    else if (next == '*')
                    {
                        skipping = true;
                        i++;
                    }
                    else if (char.IsLetter(next))
                    {
                        int start = i;
                        while (i < rtf.Length && char.IsLetter(rtf[i]))
                        {
                            i++;
                        }

                        string word = rtf.Substring(start, i - start);
                        int numberStart = i;

                        if (i < rtf.Length && (rtf[i] == '-' || char.IsDigit(rtf[i])))
                        {
                            i++;
                            while (i < rtf.Length && char.IsDigit(rtf[i]))
                            {
                                i++;
                            }
                        }

                        string number = rtf.Substring(numberStart, i - numberStart);

                        if (i < rtf.Length && rtf[i] == ' ')
                        {
                            i++;
                        }

                        if (SkippedDestinations.Contains(word))
                        {
                            skipping = true;
                        }
                        else if (word == "par" || word == "line")
                        {
                            Append(text, '\n', skipping, ref skipNext);
                        }
                        else if (word == "tab")
                        {
                            Append(text, '\t', skipping, ref skipNext);
                        }
                        else if (word == "u" && int.TryParse(number, NumberStyles.Integer, CultureInfo.InvariantCulture, out int unicode))
                        {
                            Append(text, (char)(unicode < 0 ? unicode + 65536 : unicode), skipping, ref skipNext);
                            skipNext = 1;
                        }
                    }
                    else
                    {
                        i++;
                    }
                }
                else
                {
                    if (c != '\r' && c != '\n')
                    {
                        Append(text, c, skipping, ref skipNext);
                    }

                    i++;
                }
            }

            return text.ToString();
        }

        private static void Append(StringBuilder text, char c, bool skipping, ref int skipNext)
        {
            if (skipping)
            {
                return;
            }

            if (skipNext > 0 && c != '\n')
            {
                skipNext--;
                return;
            }

            text.Append(c);
        }
        #endregion
    }
}
