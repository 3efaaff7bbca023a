// Stand-in for Xamarin.Forms: the run-time XAML loader (builds the element tree of an embedded .xaml onto its x:Class instance).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Xaml
{
    internal sealed class XamlLoader
    {
        public const string X2009 = "http://schemas.microsoft.com/winfx/2009/xaml";

        const BindingFlags PublicInstance = BindingFlags.Public | BindingFlags.Instance;
        const BindingFlags PublicStatic = BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy;

        // Content properties of the Xamarin.Forms types, when the model doesn't mark them with [ContentProperty].
        static readonly Dictionary<string, string> defaultContentProperties = new Dictionary<string, string>
        {
            { "ScrollView", "Content" }
        };

        readonly object root;                    // the x:Class instance: event handlers are its methods
        readonly Assembly callingAssembly;
        readonly INameScope nameScope;           // where x:Name registers

        XamlLoader(object root, Assembly callingAssembly, INameScope nameScope)
        {
            this.root = root;
            this.callingAssembly = callingAssembly;
            this.nameScope = nameScope;
        }

        public static void Load(object view, string xaml, Assembly callingAssembly)
        {
            XDocument document;
            try
            {
                document = XDocument.Parse(xaml, LoadOptions.SetLineInfo);
            }
            catch (XmlException e)
            {
                throw new XamlParseException(e.Message, null, e);
            }

            INameScope scope = new NameScope(); // each load has a scope of its own, as Xamarin.Forms' loader
            if (view is BindableObject bindable) NameScope.SetNameScope(bindable, scope);
            var loader = new XamlLoader(view, callingAssembly, scope);
            loader.Populate(view, document.Root);
        }

        // ---------------------------------------------------------------- elements

        object Create(XElement element)
        {
            string ns = element.Name.NamespaceName;
            string name = element.Name.LocalName;

            Type type = XamlTypeResolver.Resolve(ns, name, callingAssembly);
            if (type == null)
                throw new XamlParseException(string.Format("Type {0} not found in xmlns {1}", name, ns), element);

            if (IsTemplateType(type))
                return CreateTemplate(type, element);

            object instance;
            try
            {
                instance = Activator.CreateInstance(type);
            }
            catch (Exception e)
            {
                throw new XamlParseException("Cannot create " + type.FullName + ": " + (e.InnerException ?? e).Message, element, e);
            }
            Populate(instance, element);
            return instance;
        }

        static bool IsTemplateType(Type type)
        {
            return type.Name.Contains("Template") && type.GetConstructor(new[] { typeof(Func<object>) }) != null;
        }

        // <DataTemplate><ViewCell>...</ViewCell></DataTemplate>: each call of the factory builds the content anew,
        // in its own name scope, with handlers still on the x:Class instance.
        object CreateTemplate(Type type, XElement element)
        {
            XElement content = element.Elements().FirstOrDefault(e => !e.Name.LocalName.Contains("."));
            if (content == null)
                throw new XamlParseException(type.Name + " without content", element);
            Func<object> factory = () =>
            {
                var scope = new NameScope();
                var loader = new XamlLoader(root, callingAssembly, scope);
                object built = loader.Create(content);
                var bindable = built as BindableObject;
                if (bindable != null && NameScope.GetNameScope(bindable) == null)
                    NameScope.SetNameScope(bindable, scope);
                return built;
            };
            return Activator.CreateInstance(type, factory);
        }

        // Sets the attributes, property elements and content of element onto target.
        void Populate(object target, XElement element)
        {
            ApplyAttributes(target, element);
            foreach (XElement child in element.Elements())
            {
                if (child.Name.LocalName.Contains("."))
                    ApplyPropertyElement(target, child);
                else
                    AddContent(target, Create(child), child);
            }
        }

        void ApplyAttributes(object target, XElement element)
        {
            foreach (XAttribute attribute in element.Attributes())
            {
                if (attribute.IsNamespaceDeclaration)
                    continue;
                string ns = attribute.Name.NamespaceName;
                string local = attribute.Name.LocalName;
                if (XamlTypeResolver.IsXNamespace(ns))
                {
                    if (local == "Name")
                        RegisterName(attribute.Value.Trim(), target, attribute);
                    // Every x: attribute other than Name is skipped, including x:Key and
                    // x:DataType, which Xamarin.Forms reads.
                    continue; // x:Class
                }
                int dot = local.IndexOf('.');
                if (dot < 0)
                {
                    ApplyAttribute(target, local, attribute.Value, element, attribute);
                    continue;
                }
                string ownerXmlns = ns.Length == 0 ? element.GetDefaultNamespace().NamespaceName : ns;
                Type owner = XamlTypeResolver.Resolve(ownerXmlns, local.Substring(0, dot), callingAssembly);
                if (owner == null)
                    throw new XamlParseException("Type " + local.Substring(0, dot) + " not found", attribute);
                // The attribute text reaches the static setter without going through Evaluate. As
                // a result, markup such as {Binding} on an attached property is converted as plain
                // text, whereas Xamarin.Forms would apply the binding.
                SetAttached(target, owner, local.Substring(dot + 1), attribute.Value, element, attribute);
            }
        }

        void ApplyAttribute(object target, string name, string raw, XElement element, IXmlLineInfo lineInfo)
        {
            EventInfo eventInfo = target.GetType().GetEvent(name, PublicInstance);
            if (eventInfo != null && !XamlMarkup.IsMarkup(raw))
            {
                AddHandler(target, eventInfo, raw.Trim(), lineInfo);
                return;
            }
            SetProperty(target, name, Evaluate(raw, element), element, lineInfo);
        }

        // <Grid.RowDefinitions>...</Grid.RowDefinitions>, <ContentView.Content>...</ContentView.Content>.
        void ApplyPropertyElement(object target, XElement propertyElement)
        {
            string local = propertyElement.Name.LocalName;
            int dot = local.IndexOf('.');
            string ownerName = local.Substring(0, dot);
            string property = local.Substring(dot + 1);
            Type owner = XamlTypeResolver.Resolve(propertyElement.Name.NamespaceName, ownerName, callingAssembly);
            if (owner == null)
                throw new XamlParseException("Type " + ownerName + " not found", propertyElement);
            foreach (XElement child in propertyElement.Elements())
                AssignOrAdd(target, property, Create(child), child);
        }

        // Content of an element: the [ContentProperty] (or the Xamarin.Forms default).
        void AddContent(object target, object value, IXmlLineInfo lineInfo)
        {
            string contentProperty = GetContentProperty(target.GetType());
            if (contentProperty != null)
            {
                AssignOrAdd(target, contentProperty, value, lineInfo);
                return;
            }
            throw new XamlParseException(target.GetType().FullName + " has no content property", lineInfo);
        }

        // Sets property to value, or adds value to the collection the property holds.
        void AssignOrAdd(object target, string property, object value, IXmlLineInfo lineInfo)
        {
            Type type = target.GetType();
            PropertyInfo info = FindProperty(type, property);
            BindableProperty bindable = FindBindableProperty(type, property);
            Type propertyType = info?.PropertyType ?? bindable?.ReturnType;
            if (propertyType == null)
                throw new XamlParseException(string.Format("No property {0} on {1}", property, type.FullName), lineInfo);

            object current = null;
            if (IsCollection(propertyType) && !(value is BindingBase) && (value == null || !propertyType.IsInstanceOfType(value)))
            {
                current = info != null && info.GetMethod != null && info.GetMethod.IsPublic ? info.GetValue(target)
                    : bindable != null && target is BindableObject ? ((BindableObject)target).GetValue(bindable) : null;
                if (current == null && !propertyType.IsAbstract && !propertyType.IsInterface && propertyType.GetConstructor(Type.EmptyTypes) != null)
                {
                    current = Activator.CreateInstance(propertyType);
                    SetProperty(target, property, current, null, lineInfo);
                }
                if (current != null)
                {
                    AddToCollection(current, value, lineInfo);
                    return;
                }
            }
            SetProperty(target, property, value, lineInfo as XElement, lineInfo);
        }

        static bool IsCollection(Type type)
        {
            return type != typeof(string) && typeof(IEnumerable).IsAssignableFrom(type);
        }

        void AddToCollection(object collection, object value, IXmlLineInfo lineInfo)
        {
            Type type = collection.GetType();
            IEnumerable<MethodInfo> adds = type.GetMethods(PublicInstance)
                .Concat(type.GetInterfaces().SelectMany(i => i.GetMethods()))
                .Where(m => m.Name == "Add");
            MethodInfo add = adds.FirstOrDefault(m => m.GetParameters().Length == 1 && (value == null ? !m.GetParameters()[0].ParameterType.IsValueType
                : m.GetParameters()[0].ParameterType.IsInstanceOfType(value)));
            if (add != null)
            {
                add.Invoke(collection, new[] { value });
                return;
            }
            var list = collection as IList;
            if (list != null)
            {
                list.Add(value);
                return;
            }
            throw new XamlParseException(string.Format("Cannot add {0} to {1}", value?.GetType().Name ?? "null", type.FullName), lineInfo);
        }

        static string GetContentProperty(Type type)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (object attribute in t.GetCustomAttributes(false))
                {
                    if (attribute.GetType().Name == "ContentPropertyAttribute")
                    {
                        string name = attribute.GetType().GetProperty("Name")?.GetValue(attribute) as string;
                        if (!string.IsNullOrEmpty(name))
                            return name;
                    }
                }
            }
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                string name;
                if (t.Namespace == "Xamarin.Forms" && defaultContentProperties.TryGetValue(t.Name, out name) && FindProperty(type, name) != null)
                    return name;
            }
            return null;
        }

        // ---------------------------------------------------------------- properties, attached properties, events

        static PropertyInfo FindProperty(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                PropertyInfo property = t.GetProperty(name, PublicInstance | BindingFlags.DeclaredOnly);
                if (property != null && property.GetIndexParameters().Length == 0)
                    return property;
            }
            return null;
        }

        static BindableProperty FindBindableProperty(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo field = t.GetField(name + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly);
                if (field != null && typeof(BindableProperty).IsAssignableFrom(field.FieldType))
                    return (BindableProperty)field.GetValue(null);
            }
            return null;
        }

        void SetProperty(object target, string name, object value, XElement context, IXmlLineInfo lineInfo)
        {
            Type type = target.GetType();
            PropertyInfo info = FindProperty(type, name);
            BindableProperty bindable = FindBindableProperty(type, name);
            var bindableTarget = target as BindableObject;

            var binding = value as BindingBase;
            Type propertyType = info?.PropertyType ?? bindable?.ReturnType;
            if (binding != null && bindable != null && bindableTarget != null && !typeof(BindingBase).IsAssignableFrom(propertyType))
            {
                bindableTarget.SetBinding(bindable, binding);
                return;
            }

            if (info != null && info.SetMethod != null && info.SetMethod.IsPublic)
            {
                info.SetValue(target, XamlValueConverter.Convert(value, info.PropertyType, lineInfo));
                return;
            }
            if (bindable != null && bindableTarget != null)
            {
                bindableTarget.SetValue(bindable, XamlValueConverter.Convert(value, bindable.ReturnType, lineInfo));
                return;
            }
            if (binding != null)
                throw new XamlParseException(string.Format("Cannot bind {0}.{1}: not a bindable property", type.Name, name), lineInfo);
            throw new XamlParseException(string.Format("No property, bindable property, or event found for '{0}' on {1}", name, type.FullName), lineInfo);
        }

        // Grid.Row="1": the owner's static SetRow(element, value).
        void SetAttached(object target, Type owner, string name, object value, XElement context, IXmlLineInfo lineInfo)
        {
            MethodInfo setter = owner.GetMethods(PublicStatic).FirstOrDefault(m => m.Name == "Set" + name && m.GetParameters().Length == 2
                && m.GetParameters()[0].ParameterType.IsInstanceOfType(target));
            if (setter != null)
            {
                object converted = XamlValueConverter.Convert(value, setter.GetParameters()[1].ParameterType, lineInfo);
                setter.Invoke(null, new[] { target, converted });
                return;
            }
            throw new XamlParseException(string.Format("No attached property {0}.{1} for {2}", owner.Name, name, target.GetType().Name), lineInfo);
        }

        void AddHandler(object target, EventInfo eventInfo, string handlerName, IXmlLineInfo lineInfo)
        {
            int count = eventInfo.EventHandlerType.GetMethod("Invoke").GetParameters().Length;
            foreach (MethodInfo method in FindMethods(root.GetType(), handlerName))
            {
                if (method.GetParameters().Length != count)
                    continue;
                Delegate handler = method.IsStatic
                    ? Delegate.CreateDelegate(eventInfo.EventHandlerType, method, false)
                    : Delegate.CreateDelegate(eventInfo.EventHandlerType, root, method, false);
                if (handler != null)
                {
                    eventInfo.AddEventHandler(target, handler);
                    return;
                }
            }
            throw new XamlParseException(string.Format("No method {0} with a matching signature found on {1} for event {2}",
                handlerName, root.GetType().FullName, eventInfo.Name), lineInfo);
        }

        static IEnumerable<MethodInfo> FindMethods(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
                foreach (MethodInfo method in t.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly))
                    if (method.Name == name)
                        yield return method;
        }

        void RegisterName(string name, object element, IXmlLineInfo lineInfo)
        {
            try
            {
                nameScope.RegisterName(name, element);
            }
            catch (ArgumentException)
            {
                throw new XamlParseException(string.Format("An element with the name \"{0}\" already exists in this NameScope", name), lineInfo);
            }
            PropertyInfo styleId = element.GetType().GetProperty("StyleId", PublicInstance);
            if (styleId != null && styleId.PropertyType == typeof(string) && styleId.CanWrite && styleId.GetValue(element) == null)
                styleId.SetValue(element, name);
        }

        // ---------------------------------------------------------------- markup extensions

        // The value of an attribute: its text, or what its markup extension ({Binding Path}) provides.
        object Evaluate(string raw, XElement context)
        {
            if (XamlMarkup.IsMarkup(raw))
                return Provide(XamlMarkup.Parse(raw), context);
            return raw;
        }

        object Provide(XamlMarkup markup, XElement context)
        {
            Type type = XamlTypeResolver.Resolve(context.GetDefaultNamespace().NamespaceName, markup.Name, callingAssembly);
            // Only types derived from BindingBase are accepted as markup extensions here, so
            // StaticResource, DynamicResource, x:Static, x:Reference and other extensions fail
            // with "not found", while Xamarin.Forms provides any markup extension.
            if (type == null || !typeof(BindingBase).IsAssignableFrom(type))
                throw new XamlParseException("Markup extension " + markup.Name + " not found", context);
            object instance = Activator.CreateInstance(type);
            if (markup.Positional.Count > 0)
                SetProperty(instance, "Path", markup.Positional[0], context, context);
            foreach (KeyValuePair<string, object> pair in markup.Named)
                SetProperty(instance, pair.Key, pair.Value, context, context);
            if (instance is Binding && ((Binding)instance).Path == null)
                ((Binding)instance).Path = Binding.SelfPath; // {Binding}: the binding context itself
            return instance;
        }
    }
}
