// Stand-in for Xamarin.Forms: resolving XAML element names (xmlns + local name) to CLR types.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Xamarin.Forms.Xaml
{
    internal static class XamlTypeResolver
    {
        public const string FormsNs = "http://xamarin.com/schemas/2014/forms";

        static readonly ConcurrentDictionary<string, Type> cache = new ConcurrentDictionary<string, Type>();

        static readonly Dictionary<string, Type> xTypes = new Dictionary<string, Type>
        {
            { "String", typeof(string) }, { "Object", typeof(object) }, { "Boolean", typeof(bool) },
            { "Char", typeof(char) }, { "Byte", typeof(byte) }, { "Int16", typeof(short) }, { "Int32", typeof(int) },
            { "Int64", typeof(long) }, { "Single", typeof(float) }, { "Double", typeof(double) },
            { "Decimal", typeof(decimal) }, { "TimeSpan", typeof(TimeSpan) }, { "DateTime", typeof(DateTime) },
            { "Uri", typeof(Uri) }, { "Type", typeof(Type) }
        };

        public static bool IsXNamespace(string ns)
        {
            return ns == XamlLoader.X2009 || ns == XamlLoader.X2006;
        }

        // The x: primitive named localName (x:String, x:Double ...), or null.
        public static Type GetXType(string localName)
        {
            Type type;
            return xTypes.TryGetValue(localName, out type) ? type : null;
        }

        // Resolves "prefix:Name" (or "Name") written inside an attribute value or a markup extension.
        public static Type Resolve(string qualifiedName, XElement context, Assembly callingAssembly)
        {
            string prefix = null;
            string name = qualifiedName.Trim();
            int colon = name.IndexOf(':');
            if (colon >= 0)
            {
                prefix = name.Substring(0, colon);
                name = name.Substring(colon + 1);
            }
            XNamespace ns = prefix == null ? context.GetDefaultNamespace() : context.GetNamespaceOfPrefix(prefix);
            if (ns == null)
                return null;
            return Resolve(ns.NamespaceName, name, callingAssembly);
        }

        public static Type Resolve(string xmlns, string name, Assembly callingAssembly)
        {
            string key = xmlns + "|" + name + "|" + callingAssembly?.FullName;
            Type found;
            if (cache.TryGetValue(key, out found))
                return found;
            found = ResolveCore(xmlns, name, callingAssembly);
            if (found != null)
                cache[key] = found;
            return found;
        }

        static Type ResolveCore(string xmlns, string name, Assembly callingAssembly)
        {
            if (IsXNamespace(xmlns))
                return GetXType(name);

            if (xmlns == FormsNs || xmlns == FormsNs + "/design" || xmlns == "")
            {
                return FindType("Xamarin.Forms." + name, typeof(BindableObject).Assembly, callingAssembly)
                    ?? FindType("Xamarin.Forms.Xaml." + name, typeof(BindableObject).Assembly, callingAssembly);
            }

            string clr = null;
            string assemblyName = null;
            if (xmlns.StartsWith("clr-namespace:", StringComparison.Ordinal))
                clr = xmlns.Substring("clr-namespace:".Length);
            else if (xmlns.StartsWith("using:", StringComparison.Ordinal))
                clr = xmlns.Substring("using:".Length);
            if (clr == null)
                return null;
            string[] parts = clr.Split(';');
            clr = parts[0].Trim();
            foreach (string part in parts.Skip(1))
            {
                int eq = part.IndexOf('=');
                if (eq > 0 && part.Substring(0, eq).Trim() == "assembly")
                    assemblyName = part.Substring(eq + 1).Trim();
            }

            Assembly preferred = null;
            if (!string.IsNullOrEmpty(assemblyName))
            {
                preferred = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == assemblyName);
                if (preferred == null)
                {
                    try { preferred = Assembly.Load(new AssemblyName(assemblyName)); }
                    catch (Exception) { preferred = null; } // the stand-in may live in another assembly: searched below
                }
            }
            string fullName = clr.Length > 0 ? clr + "." + name : name;
            return FindType(fullName, preferred ?? callingAssembly, callingAssembly);
        }

        // Looks for fullName in preferred, then the calling assembly, then every loaded assembly, then the
        // assemblies the calling assembly references (loading them): the assembly name in the xmlns is only a hint.
        static Type FindType(string fullName, Assembly preferred, Assembly callingAssembly)
        {
            Type type = preferred?.GetType(fullName);
            if (type != null)
                return type;
            type = callingAssembly?.GetType(fullName);
            if (type != null)
                return type;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic)
                    continue;
                type = assembly.GetType(fullName);
                if (type != null)
                    return type;
            }
            if (callingAssembly != null)
            {
                foreach (AssemblyName reference in callingAssembly.GetReferencedAssemblies())
                {
                    Assembly assembly;
                    try { assembly = Assembly.Load(reference); }
                    catch (Exception) { continue; }
                    type = assembly.GetType(fullName);
                    if (type != null)
                        return type;
                }
            }
            return null;
        }
    }
}
