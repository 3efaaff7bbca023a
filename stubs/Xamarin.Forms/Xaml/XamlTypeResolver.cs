// Stand-in for Xamarin.Forms: resolving XAML element names (xmlns + local name) to CLR types.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;

namespace Xamarin.Forms.Xaml
{
    internal static class XamlTypeResolver
    {
        public const string FormsNs = "http://xamarin.com/schemas/2014/forms";

        static readonly ConcurrentDictionary<string, Type> cache = new ConcurrentDictionary<string, Type>();

        public static bool IsXNamespace(string ns)
        {
            return ns == XamlLoader.X2009;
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
            // Only the forms xmlns and clr-namespace: xmlns are mapped; any other xmlns gives
            // null, including the x: one (x:String, x:Array), unlike Xamarin.Forms.
            if (xmlns == FormsNs)
                return FindType("Xamarin.Forms." + name, typeof(BindableObject).Assembly, callingAssembly);

            string clr = null;
            string assemblyName = null;
            if (xmlns.StartsWith("clr-namespace:", StringComparison.Ordinal))
                clr = xmlns.Substring("clr-namespace:".Length);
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
