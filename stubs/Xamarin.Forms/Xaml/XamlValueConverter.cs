// Stand-in for Xamarin.Forms: the XAML type converters (attribute text -> property value).
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;

namespace Xamarin.Forms.Xaml
{
    internal static class XamlValueConverter
    {
        const BindingFlags PublicStatic = BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy;

        // Converts value (usually the attribute text) to type; member is the property being set (for its [TypeConverter]
        // and for FontSize's named sizes), context resolves prefixes (x:Type, Style TargetType ...).
        public static object Convert(object value, Type type, MemberInfo member, XElement context, Assembly callingAssembly, IXmlLineInfo lineInfo)
        {
            if (type == null || value == null)
                return value;
            if (type.IsInstanceOfType(value))
                return value;
            Type underlying = Nullable.GetUnderlyingType(type);
            if (underlying != null)
                type = underlying;
            if (type.IsInstanceOfType(value))
                return value;

            string text = value as string;
            if (text != null)
            {
                try
                {
                    return FromString(text, type, member, context, callingAssembly);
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

            if (value is IConvertible && (type.IsPrimitive || type == typeof(decimal)))
                return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            if (type.IsEnum && value is IConvertible)
                return Enum.ToObject(type, value);
            MethodInfo implicitOp = FindImplicit(type, value.GetType());
            if (implicitOp != null)
                return implicitOp.Invoke(null, new[] { value });
            if (type == typeof(string))
                return value.ToString();
            return value;
        }

        static object FromString(string text, Type type, MemberInfo member, XElement context, Assembly callingAssembly)
        {
            if (type == typeof(string) || type == typeof(object))
                return text;

            object converted;
            if (TryAttributeConverter(member, text, out converted) || TryAttributeConverter(type, text, out converted))
                return converted;

            string s = text.Trim();
            if (type.IsEnum)
                return ParseEnum(type, s);
            if (type == typeof(bool))
                return bool.Parse(s);
            if (type == typeof(double) || type == typeof(float))
            {
                double d;
                if (!double.TryParse(s, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out d))
                    d = NamedFontSize(s, member);
                return type == typeof(float) ? (object)(float)d : d;
            }
            if (type.IsPrimitive || type == typeof(decimal))
                return System.Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
            if (type == typeof(Type))
            {
                Type t = XamlTypeResolver.Resolve(s, context, callingAssembly);
                if (t == null)
                    throw new XamlParseException("Type " + s + " not found");
                return t;
            }
            if (type == typeof(Uri))
                return new Uri(s, UriKind.RelativeOrAbsolute);
            if (type == typeof(TimeSpan))
                return TimeSpan.Parse(s, CultureInfo.InvariantCulture);
            if (type == typeof(DateTime))
                return DateTime.Parse(s, CultureInfo.InvariantCulture);

            switch (type.FullName)
            {
                case "Xamarin.Forms.Color": return ParseColor(type, s);
                case "Xamarin.Forms.Thickness": return ParseThickness(type, s);
                case "Xamarin.Forms.GridLength": return ParseGridLength(type, s);
                case "Xamarin.Forms.LayoutOptions": return StaticMember(type, StripTypePrefix(s, "LayoutOptions"), true);
                case "Xamarin.Forms.Keyboard": return StaticMember(type, StripTypePrefix(s, "Keyboard"), true);
                case "Xamarin.Forms.ImageSource": return ParseImageSource(type, s);
                case "Xamarin.Forms.Rectangle": return NumberCtor(type, s, 4);
                case "Xamarin.Forms.Point": return NumberCtor(type, s, 2);
                case "Xamarin.Forms.Size": return NumberCtor(type, s, 2);
            }

            // Generic fallbacks: a static member named s, an implicit conversion from string, Parse, a string constructor.
            object member2 = StaticMember(type, StripTypePrefix(s, type.Name), false);
            if (member2 != null)
                return member2;
            MethodInfo implicitOp = FindImplicit(type, typeof(string));
            if (implicitOp != null)
                return implicitOp.Invoke(null, new object[] { text });
            MethodInfo parse = type.GetMethod("Parse", PublicStatic, null, new[] { typeof(string) }, null);
            if (parse != null && type.IsAssignableFrom(parse.ReturnType))
                return parse.Invoke(null, new object[] { s });
            ConstructorInfo ctor = type.GetConstructor(new[] { typeof(string) });
            if (ctor != null)
                return ctor.Invoke(new object[] { text });
            throw new XamlParseException(string.Format("Cannot convert \"{0}\" into {1}", text, type.FullName));
        }

        // A [TypeConverter] (System.ComponentModel or Xamarin.Forms) on the property or on the type.
        static bool TryAttributeConverter(MemberInfo provider, string text, out object result)
        {
            result = null;
            if (provider == null)
                return false;
            foreach (object attribute in provider.GetCustomAttributes(true))
            {
                if (attribute.GetType().Name != "TypeConverterAttribute")
                    continue;
                string typeName = attribute.GetType().GetProperty("ConverterTypeName")?.GetValue(attribute) as string;
                Type converterType = null;
                if (!string.IsNullOrEmpty(typeName))
                {
                    converterType = Type.GetType(typeName, false);
                    if (converterType == null)
                    {
                        string plain = typeName.Split(',')[0].Trim();
                        converterType = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(plain)).FirstOrDefault(t => t != null);
                    }
                }
                if (converterType == null)
                    converterType = attribute.GetType().GetProperty("ConverterType")?.GetValue(attribute) as Type;
                if (converterType == null || converterType.IsAbstract)
                    continue;
                MethodInfo convert = converterType.GetMethod("ConvertFromInvariantString", BindingFlags.Public | BindingFlags.Instance, null, new[] { typeof(string) }, null);
                if (convert == null)
                    continue;
                try
                {
                    object converter = Activator.CreateInstance(converterType);
                    result = convert.Invoke(converter, new object[] { text });
                    return true;
                }
                catch (Exception)
                {
                    return false; // fall back to the built-in conversions
                }
            }
            return false;
        }

        public static object ParseEnum(Type type, string s)
        {
            long bits = 0;
            foreach (string part in s.Split(new[] { ',', '|' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string name = StripTypePrefix(part.Trim(), type.Name);
                object one = Enum.Parse(type, name, true);
                bits |= System.Convert.ToInt64(one, CultureInfo.InvariantCulture);
            }
            return Enum.ToObject(type, bits);
        }

        static string StripTypePrefix(string s, string typeName)
        {
            return s.StartsWith(typeName + ".", StringComparison.Ordinal) ? s.Substring(typeName.Length + 1) : s;
        }

        // Named font sizes ("Micro", "Small", "Medium", "Large", "Default" ...): Device.GetNamedSize if the model has it.
        static double NamedFontSize(string s, MemberInfo member)
        {
            Type namedSize = typeof(BindableObject).Assembly.GetType("Xamarin.Forms.NamedSize");
            Type device = typeof(BindableObject).Assembly.GetType("Xamarin.Forms.Device");
            if (namedSize != null && device != null && Enum.GetNames(namedSize).Any(n => string.Equals(n, s, StringComparison.OrdinalIgnoreCase)))
            {
                object size = Enum.Parse(namedSize, s, true);
                Type owner = member?.DeclaringType ?? typeof(BindableObject);
                MethodInfo byType = device.GetMethod("GetNamedSize", PublicStatic, null, new[] { namedSize, typeof(Type) }, null);
                try
                {
                    if (byType != null)
                        return System.Convert.ToDouble(byType.Invoke(null, new[] { size, owner }), CultureInfo.InvariantCulture);
                }
                catch (TargetInvocationException)
                {
                    // fall through to the table
                }
            }
            // Xamarin.Forms' Android sizes.
            switch (s.ToLowerInvariant())
            {
                case "default": return 14;
                case "micro": return 10;
                case "small": return 14;
                case "medium": return 17;
                case "large": return 22;
                case "body": return 16;
                case "header": return 14;
                case "title": return 24;
                case "subtitle": return 16;
                case "caption": return 12;
            }
            throw new FormatException("\"" + s + "\" is neither a number nor a named size");
        }

        static object StaticMember(Type type, string name, bool required)
        {
            foreach (FieldInfo field in type.GetFields(PublicStatic))
                if (string.Equals(field.Name, name, StringComparison.OrdinalIgnoreCase) && type.IsAssignableFrom(field.FieldType))
                    return field.GetValue(null);
            foreach (PropertyInfo property in type.GetProperties(PublicStatic))
                if (string.Equals(property.Name, name, StringComparison.OrdinalIgnoreCase) && type.IsAssignableFrom(property.PropertyType) && property.GetIndexParameters().Length == 0)
                    return property.GetValue(null);
            if (required)
                throw new XamlParseException(string.Format("{0} has no member named \"{1}\"", type.FullName, name));
            return null;
        }

        static MethodInfo FindImplicit(Type type, Type from)
        {
            foreach (Type holder in new[] { type, from })
                foreach (MethodInfo method in holder.GetMethods(BindingFlags.Public | BindingFlags.Static))
                {
                    if (method.Name != "op_Implicit" || !type.IsAssignableFrom(method.ReturnType))
                        continue;
                    ParameterInfo[] parameters = method.GetParameters();
                    if (parameters.Length == 1 && parameters[0].ParameterType.IsAssignableFrom(from))
                        return method;
                }
            return null;
        }

        static double[] Numbers(string s)
        {
            return s.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(p => double.Parse(p.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture)).ToArray();
        }

        static object NumberCtor(Type type, string s, int count)
        {
            double[] numbers = Numbers(s);
            ConstructorInfo ctor = type.GetConstructors().FirstOrDefault(c => c.GetParameters().Length == numbers.Length &&
                c.GetParameters().All(p => p.ParameterType == typeof(double)));
            if (numbers.Length != count || ctor == null)
                throw new XamlParseException(string.Format("Cannot convert \"{0}\" into {1}", s, type.FullName));
            return ctor.Invoke(numbers.Cast<object>().ToArray());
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
                return StaticMember(type, "Auto", true);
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
            Uri uri;
            if (Uri.TryCreate(s, UriKind.Absolute, out uri) && uri.Scheme != "file")
            {
                MethodInfo fromUri = type.GetMethod("FromUri", PublicStatic, null, new[] { typeof(Uri) }, null);
                if (fromUri != null)
                    return fromUri.Invoke(null, new object[] { uri });
            }
            MethodInfo implicitOp = FindImplicit(type, typeof(string));
            if (implicitOp != null)
                return implicitOp.Invoke(null, new object[] { s });
            MethodInfo fromFile = type.GetMethod("FromFile", PublicStatic, null, new[] { typeof(string) }, null);
            if (fromFile != null)
                return fromFile.Invoke(null, new object[] { s });
            throw new XamlParseException("Cannot convert \"" + s + "\" into ImageSource");
        }

        static object ParseColor(Type type, string s)
        {
            if (s.StartsWith("#", StringComparison.Ordinal))
            {
                MethodInfo fromHex = type.GetMethod("FromHex", PublicStatic, null, new[] { typeof(string) }, null);
                if (fromHex != null)
                    return fromHex.Invoke(null, new object[] { s });
                double a, r, g, b;
                HexComponents(s, out a, out r, out g, out b);
                ConstructorInfo ctor = type.GetConstructor(new[] { typeof(double), typeof(double), typeof(double), typeof(double) });
                return ctor.Invoke(new object[] { r, g, b, a });
            }
            return StaticMember(type, StripTypePrefix(s, "Color"), true);
        }

        // #RGB, #ARGB, #RRGGBB, #AARRGGBB as Xamarin.Forms reads them.
        static void HexComponents(string s, out double a, out double r, out double g, out double b)
        {
            string hex = s.Substring(1);
            Func<string, double> full = h => int.Parse(h, NumberStyles.HexNumber, CultureInfo.InvariantCulture) / 255.0;
            Func<char, double> half = c => int.Parse(new string(c, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture) / 255.0;
            switch (hex.Length)
            {
                case 3: a = 1; r = half(hex[0]); g = half(hex[1]); b = half(hex[2]); return;
                case 4: a = half(hex[0]); r = half(hex[1]); g = half(hex[2]); b = half(hex[3]); return;
                case 6: a = 1; r = full(hex.Substring(0, 2)); g = full(hex.Substring(2, 2)); b = full(hex.Substring(4, 2)); return;
                case 8: a = full(hex.Substring(0, 2)); r = full(hex.Substring(2, 2)); g = full(hex.Substring(4, 2)); b = full(hex.Substring(6, 2)); return;
            }
            throw new FormatException("\"" + s + "\" is not a colour");
        }
    }
}
