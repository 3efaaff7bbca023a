// Stand-in for Xamarin.Forms: Xamarin.Forms.Xaml.Extensions.LoadFromXaml, called by the generated InitializeComponent().
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;

namespace Xamarin.Forms.Xaml
{
    /// <summary>
    /// Finds the XAML text embedded for a type through the assembly's XamlResourceIdAttribute
    /// entries, caches that text per type, and passes it with the type's assembly to
    /// XamlLoader.Load, which builds it onto the given view.
    /// </summary>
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

        static string FindXaml(Type type)
        {
            Assembly assembly = type.Assembly;

            // The id the build step recorded for this type.
            foreach (XamlResourceIdAttribute attribute in assembly.GetCustomAttributes<XamlResourceIdAttribute>())
            {
                if (attribute.Type == type)
                {
                    string text = ReadResource(assembly, attribute.ResourceId);
                    if (text != null)
                        return text;
                }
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
    }
}
