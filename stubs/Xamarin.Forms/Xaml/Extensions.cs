// Stand-in for Xamarin.Forms: Xamarin.Forms.Xaml.Extensions.LoadFromXaml, called by the generated InitializeComponent().
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Xamarin.Forms.Xaml
{
    public static class Extensions
    {
        static readonly ConcurrentDictionary<Type, string> xamlByType = new ConcurrentDictionary<Type, string>();

        // Builds the tree described by the XAML embedded for callingType onto view (the x:Class instance).
        public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
        {
            if (view == null)
                throw new ArgumentNullException(nameof(view));
            if (callingType == null)
                throw new ArgumentNullException(nameof(callingType));
            string xaml = xamlByType.GetOrAdd(callingType, FindXaml);
            XamlLoader.Load(view, xaml, callingType.Assembly);
            return view;
        }

        // Builds the tree described by a XAML string onto view.
        public static TXaml LoadFromXaml<TXaml>(this TXaml view, string xaml)
        {
            if (view == null)
                throw new ArgumentNullException(nameof(view));
            XamlLoader.Load(view, xaml, view.GetType().Assembly);
            return view;
        }

        static string FindXaml(Type type)
        {
            Assembly assembly = type.Assembly;

            // 1. The id the build step recorded for this type.
            foreach (XamlResourceIdAttribute attribute in assembly.GetCustomAttributes<XamlResourceIdAttribute>())
            {
                if (attribute.Type == type)
                {
                    string text = ReadResource(assembly, attribute.ResourceId);
                    if (text != null)
                        return text;
                }
            }

            // 2. A resource named after the class.
            string byName = ReadResource(assembly, type.FullName + ".xaml");
            if (byName != null)
                return byName;

            // 3. Any embedded .xaml whose x:Class names the type.
            foreach (string name in assembly.GetManifestResourceNames())
            {
                if (!name.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase))
                    continue;
                string text = ReadResource(assembly, name);
                string cls = ReadClass(text);
                if (cls != null && cls == type.FullName)
                    return text;
            }

            throw new XamlParseException(string.Format("No embedded XAML resource found for {0} in assembly {1}.", type.FullName, assembly.GetName().Name));
        }

        static string ReadResource(Assembly assembly, string name)
        {
            using (Stream stream = assembly.GetManifestResourceStream(name))
            {
                if (stream == null)
                    return null;
                using (var reader = new StreamReader(stream))
                    return reader.ReadToEnd();
            }
        }

        static string ReadClass(string xaml)
        {
            try
            {
                XElement root = XDocument.Parse(xaml).Root;
                XAttribute attribute = root.Attributes().FirstOrDefault(a => a.Name.LocalName == "Class" &&
                    (a.Name.NamespaceName == XamlLoader.X2009 || a.Name.NamespaceName == XamlLoader.X2006));
                return attribute?.Value.Trim();
            }
            catch (System.Xml.XmlException)
            {
                return null;
            }
        }
    }
}
