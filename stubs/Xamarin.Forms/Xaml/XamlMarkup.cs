// Stand-in for Xamarin.Forms: the parser of XAML markup extensions ({Binding Path, StringFormat='{0}'}, {x:Static a:B.C} ...).
using System;
using System.Collections.Generic;
using System.Text;

namespace Xamarin.Forms.Xaml
{
    // One parsed "{Name positional, Key=Value, ...}"; a value is a string or a nested XamlMarkup.
    internal sealed class XamlMarkup
    {
        public string Name;
        public List<object> Positional = new List<object>();
        public List<KeyValuePair<string, object>> Named = new List<KeyValuePair<string, object>>();

        // A value is markup when it starts with '{' and isn't escaped with "{}".
        public static bool IsMarkup(string value)
        {
            if (value == null)
                return false;
            string s = value.TrimStart();
            return s.StartsWith("{", StringComparison.Ordinal) && !s.StartsWith("{}", StringComparison.Ordinal);
        }

        public static XamlMarkup Parse(string text)
        {
            int pos = 0;
            string s = text.Trim();
            XamlMarkup markup = ParseAt(s, ref pos);
            SkipSpaces(s, ref pos);
            if (pos != s.Length)
                throw new XamlParseException("Unexpected text after markup extension: " + text);
            return markup;
        }

        static XamlMarkup ParseAt(string s, ref int pos)
        {
            if (pos >= s.Length || s[pos] != '{')
                throw new XamlParseException("Markup extension expected: " + s);
            pos++;
            SkipSpaces(s, ref pos);
            int start = pos;
            while (pos < s.Length && !char.IsWhiteSpace(s[pos]) && s[pos] != '}' && s[pos] != ',')
                pos++;
            var markup = new XamlMarkup { Name = s.Substring(start, pos - start) };
            if (markup.Name.Length == 0)
                throw new XamlParseException("Markup extension without a name: " + s);

            while (true)
            {
                SkipSpaces(s, ref pos);
                if (pos >= s.Length)
                    throw new XamlParseException("Unterminated markup extension: " + s);
                if (s[pos] == '}')
                {
                    pos++;
                    return markup;
                }
                if (s[pos] == ',')
                {
                    pos++;
                    continue;
                }
                object first = ReadValue(s, ref pos, true);
                SkipSpaces(s, ref pos);
                if (pos < s.Length && s[pos] == '=' && first is string)
                {
                    pos++;
                    SkipSpaces(s, ref pos);
                    object value = ReadValue(s, ref pos, false);
                    markup.Named.Add(new KeyValuePair<string, object>(((string)first).Trim(), value));
                }
                else
                {
                    markup.Positional.Add(first);
                }
            }
        }

        // Reads a quoted string, a nested markup extension, or plain text up to ',' '}' (and '=' for a key).
        static object ReadValue(string s, ref int pos, bool mayBeKey)
        {
            if (pos < s.Length && (s[pos] == '\'' || s[pos] == '"'))
            {
                char quote = s[pos++];
                var sb = new StringBuilder();
                while (pos < s.Length && s[pos] != quote)
                {
                    if (s[pos] == '\\' && pos + 1 < s.Length)
                        pos++;
                    sb.Append(s[pos++]);
                }
                if (pos >= s.Length)
                    throw new XamlParseException("Unterminated quoted value in markup extension: " + s);
                pos++;
                return sb.ToString();
            }
            if (pos < s.Length && s[pos] == '{')
            {
                if (pos + 1 < s.Length && s[pos + 1] == '}')
                {
                    pos += 2;
                    return ReadPlain(s, ref pos, mayBeKey);
                }
                // "{0:N2}" (a format, not markup) is taken literally, braces balanced.
                if (pos + 1 < s.Length && char.IsDigit(s[pos + 1]))
                    return ReadPlain(s, ref pos, mayBeKey);
                return ParseAt(s, ref pos);
            }
            return ReadPlain(s, ref pos, mayBeKey);
        }

        static string ReadPlain(string s, ref int pos, bool mayBeKey)
        {
            var sb = new StringBuilder();
            int depth = 0;
            while (pos < s.Length)
            {
                char c = s[pos];
                if (depth == 0 && (c == ',' || c == '}' || (mayBeKey && c == '=')))
                    break;
                if (c == '\\' && pos + 1 < s.Length)
                {
                    sb.Append(s[pos + 1]);
                    pos += 2;
                    continue;
                }
                if (c == '{')
                    depth++;
                else if (c == '}')
                    depth--;
                sb.Append(c);
                pos++;
            }
            return sb.ToString().Trim();
        }

        static void SkipSpaces(string s, ref int pos)
        {
            while (pos < s.Length && char.IsWhiteSpace(s[pos]))
                pos++;
        }
    }
}
