// Stand-in for Xamarin.Forms: the XAML type converters (attribute text -> property value).
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml;

namespace Xamarin.Forms.Xaml
{
    internal static class XamlValueConverter
    {
        const BindingFlags PublicStatic = BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy;

        // Converts value (usually the attribute text) to type.
        public static object Convert(object value, Type type, IXmlLineInfo lineInfo)
        {
            if (type == null || value == null)
                return value;
            if (type.IsInstanceOfType(value))
                return value;

            string text = value as string;
            if (text != null)
            {
                try
                {
                    return FromString(text, type);
                }
                catch (XamlParseException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    throw new XamlParseException(string.Format("Cannot convert \"{0}\" into {1}: {2}", text, type.FullName, e.Message), lineInfo, e);
                }
            }
            return value;
        }

        static object FromString(string text, Type type)
        {
            if (type == typeof(string) || type == typeof(object))
                return text;

            string s = text.Trim();
            if (type.IsEnum)
                return ParseEnum(type, s);
            if (type == typeof(bool))
                return bool.Parse(s);
            if (type == typeof(double))
                return double.Parse(s, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture);
            if (type.IsPrimitive)
                return System.Convert.ChangeType(s, type, CultureInfo.InvariantCulture);

            // Only these types and enums and primitives are converted; a type with its own
            // [TypeConverter] outside this list throws here, while Xamarin.Forms applies that
            // converter.
            switch (type.FullName)
            {
                case "Xamarin.Forms.Color": return ParseColor(type, s);
                case "Xamarin.Forms.Thickness": return ParseThickness(type, s);
                case "Xamarin.Forms.GridLength": return ParseGridLength(type, s);
                case "Xamarin.Forms.LayoutOptions": return StaticMember(type, StripTypePrefix(s, "LayoutOptions"));
                case "Xamarin.Forms.ImageSource": return ParseImageSource(type, s);
            }
            throw new XamlParseException(string.Format("Cannot convert \"{0}\" into {1}", text, type.FullName));
        }

        static object ParseEnum(Type type, string s)
        {
            return Enum.Parse(type, StripTypePrefix(s, type.Name), true);
        }

        static string StripTypePrefix(string s, string typeName)
        {
            return s.StartsWith(typeName + ".", StringComparison.Ordinal) ? s.Substring(typeName.Length + 1) : s;
        }

        static object StaticMember(Type type, string name)
        {
            foreach (FieldInfo field in type.GetFields(PublicStatic))
                if (string.Equals(field.Name, name, StringComparison.OrdinalIgnoreCase) && type.IsAssignableFrom(field.FieldType))
                    return field.GetValue(null);
            foreach (PropertyInfo property in type.GetProperties(PublicStatic))
                if (string.Equals(property.Name, name, StringComparison.OrdinalIgnoreCase) && type.IsAssignableFrom(property.PropertyType) && property.GetIndexParameters().Length == 0)
                    return property.GetValue(null);
            throw new XamlParseException(string.Format("{0} has no member named \"{1}\"", type.FullName, name));
        }

        static double[] Numbers(string s)
        {
            return s.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(p => double.Parse(p.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture)).ToArray();
        }

        static object ParseThickness(Type type, string s)
        {
            double[] numbers = Numbers(s);
            if (numbers.Length != 1 && numbers.Length != 2 && numbers.Length != 4)
                throw new XamlParseException(string.Format("Cannot convert \"{0}\" into Thickness", s));
            ConstructorInfo ctor = type.GetConstructors().FirstOrDefault(c => c.GetParameters().Length == numbers.Length &&
                c.GetParameters().All(p => p.ParameterType == typeof(double)));
            if (ctor == null && numbers.Length == 1)
            {
                ctor = type.GetConstructors().First(c => c.GetParameters().Length == 4);
                numbers = new[] { numbers[0], numbers[0], numbers[0], numbers[0] };
            }
            else if (ctor == null && numbers.Length == 2)
            {
                ctor = type.GetConstructors().First(c => c.GetParameters().Length == 4);
                numbers = new[] { numbers[0], numbers[1], numbers[0], numbers[1] };
            }
            return ctor.Invoke(numbers.Cast<object>().ToArray());
        }

        static object ParseGridLength(Type type, string s)
        {
            if (string.Equals(s, "Auto", StringComparison.OrdinalIgnoreCase))
                return StaticMember(type, "Auto");
            Type unitType = typeof(BindableObject).Assembly.GetType("Xamarin.Forms.GridUnitType");
            ConstructorInfo ctor = type.GetConstructor(new[] { typeof(double), unitType });
            if (s.EndsWith("*", StringComparison.Ordinal))
            {
                string factor = s.Substring(0, s.Length - 1).Trim();
                double value = factor.Length == 0 ? 1 : double.Parse(factor, NumberStyles.Float, CultureInfo.InvariantCulture);
                return ctor.Invoke(new[] { value, Enum.Parse(unitType, "Star") });
            }
            double absolute = double.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
            return ctor.Invoke(new[] { absolute, Enum.Parse(unitType, "Absolute") });
        }

        static object ParseImageSource(Type type, string s)
        {
            // Every text becomes ImageSource.FromFile, including an http or https address, where
            // Xamarin.Forms gives an image source loaded from that URI.
            MethodInfo fromFile = type.GetMethod("FromFile", PublicStatic, null, new[] { typeof(string) }, null);
            return fromFile.Invoke(null, new object[] { s });
        }

        static object ParseColor(Type type, string s)
        {
            if (s.StartsWith("#", StringComparison.Ordinal))
            {
                MethodInfo fromHex = type.GetMethod("FromHex", PublicStatic, null, new[] { typeof(string) }, null);
                return fromHex.Invoke(null, new object[] { s });
            }
            return StaticMember(type, StripTypePrefix(s, "Color"));
        }
    }
}
