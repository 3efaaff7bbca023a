// Stand-in for Xamarin.Forms: the parser of XAML markup extensions ({Binding Path}).
using System;
using System.Collections.Generic;

namespace Xamarin.Forms.Xaml
{
    // One parsed "{Name positional, Key=Value, ...}"; a value is a string.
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
            string s = text.Trim();
            if (!s.EndsWith("}", StringComparison.Ordinal))
                throw new XamlParseException("Unterminated markup extension: " + text);
            s = s.Substring(1, s.Length - 2).Trim();
            int space = s.IndexOfAny(new[] { ' ', '\t', '\r', '\n', ',' });
            var markup = new XamlMarkup { Name = space < 0 ? s : s.Substring(0, space) };
            if (markup.Name.Length == 0)
                throw new XamlParseException("Markup extension without a name: " + text);
            if (space < 0)
                return markup;
            // Parts are split on every comma, and the values are kept as raw strings. A nested
            // extension such as Converter={StaticResource c} therefore stays text here, while
            // Xamarin.Forms parses it as an extension.
            foreach (string part in s.Substring(space).Split(','))
            {
                string p = part.Trim();
                if (p.Length == 0)
                    continue;
                int eq = p.IndexOf('=');
                if (eq > 0)
                    markup.Named.Add(new KeyValuePair<string, object>(p.Substring(0, eq).Trim(), p.Substring(eq + 1).Trim()));
                else
                    markup.Positional.Add(p);
            }
            return markup;
        }
    }
}
