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
        public const string X2006 = "http://schemas.microsoft.com/winfx/2006/xaml";

        const BindingFlags PublicInstance = BindingFlags.Public | BindingFlags.Instance;
        const BindingFlags PublicStatic = BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy;

        // Content properties of the Xamarin.Forms types, when the model doesn't mark them with [ContentProperty].
        static readonly Dictionary<string, string> defaultContentProperties = new Dictionary<string, string>
        {
            { "Layout`1", "Children" }, { "ContentView", "Content" }, { "ContentPage", "Content" },
            { "ScrollView", "Content" }, { "Frame", "Content" }, { "ViewCell", "View" }, { "TableView", "Root" },
            { "MultiPage`1", "Children" }, { "Label", "Text" }, { "Span", "Text" }, { "FormattedString", "Spans" },
            { "Style", "Setters" }, { "Trigger", "Setters" }, { "DataTrigger", "Setters" }, { "MultiTrigger", "Setters" },
            { "EventTrigger", "Actions" }, { "ContentPresenter", "Content" }, { "TemplatedView", "ControlTemplate" }
        };

        readonly object root;                    // the x:Class instance: event handlers are its methods
        readonly Assembly callingAssembly;
        readonly INameScope nameScope;           // where x:Name registers
        readonly List<object> ancestors;         // objects being built, outermost first (resources, Style.TargetType)
        readonly List<Action> deferred = new List<Action>(); // x:Reference to elements named further down

        XamlLoader(object root, Assembly callingAssembly, INameScope nameScope, List<object> ancestors)
        {
            this.root = root;
            this.callingAssembly = callingAssembly;
            this.nameScope = nameScope;
            this.ancestors = ancestors;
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
            var loader = new XamlLoader(view, callingAssembly, scope ?? new NameScope(), new List<object>());
            loader.Populate(view, document.Root);
            loader.RunDeferred();
        }

        void RunDeferred()
        {
            foreach (Action action in deferred.ToList())
            {
                try
                {
                    action();
                }
                catch (ReferenceNotYetDefinedException e)
                {
                    throw new XamlParseException("x:Reference: no element named \"" + e.Name + "\" in this name scope");
                }
            }
            deferred.Clear();
        }

        // ---------------------------------------------------------------- elements

        object Create(XElement element)
        {
            string ns = element.Name.NamespaceName;
            string name = element.Name.LocalName;

            if (XamlTypeResolver.IsXNamespace(ns))
            {
                switch (name)
                {
                    case "Null": return null;
                    case "Static": return ProvideStatic(Attr(element, "Member"), element);
                    case "Type": return ResolveTypeName(Attr(element, "TypeName"), element);
                    case "Reference": return FindReference(Attr(element, "Name"), element);
                }
                Type primitive = XamlTypeResolver.GetXType(name);
                if (primitive == null)
                    throw new XamlParseException("Unsupported x:" + name, element);
                return XamlValueConverter.Convert(element.Value, primitive, null, element, callingAssembly, element);
            }
            if (ns == XamlTypeResolver.FormsNs && (name == "OnPlatform" || name == "OnIdiom"))
                return SelectOn(element);

            Type type = XamlTypeResolver.Resolve(ns, name, callingAssembly);
            if (type == null)
                throw new XamlParseException(string.Format("Type {0} not found in xmlns {1}", name, ns), element);

            if (IsTemplateType(type))
                return CreateTemplate(type, element);

            // <Color>Red</Color>, <x:Double>, <Thickness>4</Thickness>: a value written as text.
            if (!element.HasElements && !string.IsNullOrWhiteSpace(element.Value) && IsValueType(type))
                return XamlValueConverter.Convert(element.Value, type, null, element, callingAssembly, element);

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
            if (instance is Binding && ((Binding)instance).Path == null)
                ((Binding)instance).Path = Binding.SelfPath;

            // A custom markup extension used as an element.
            if (!(instance is BindingBase))
            {
                MethodInfo provide = instance.GetType().GetMethod("ProvideValue", PublicInstance, null, new[] { typeof(IServiceProvider) }, null);
                if (provide != null)
                    return provide.Invoke(instance, new object[] { null });
            }
            return instance;
        }

        static bool IsValueType(Type type)
        {
            return type.IsValueType || type == typeof(string) || type.FullName == "Xamarin.Forms.ImageSource"
                || type.FullName == "Xamarin.Forms.Keyboard" || type == typeof(Uri) || type == typeof(Type);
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
            var snapshot = ancestors.ToList();
            Func<object> factory = () =>
            {
                var scope = new NameScope();
                var loader = new XamlLoader(root, callingAssembly, scope, snapshot.ToList());
                object built = loader.Create(content);
                var bindable = built as BindableObject;
                if (bindable != null && NameScope.GetNameScope(bindable) == null)
                    NameScope.SetNameScope(bindable, scope);
                loader.RunDeferred();
                return built;
            };
            object template = Activator.CreateInstance(type, factory);
            ancestors.Add(template);
            try
            {
                foreach (XElement child in element.Elements().Where(e => e.Name.LocalName.Contains(".")))
                    ApplyPropertyElement(template, child);
                ApplyAttributes(template, element);
            }
            finally
            {
                ancestors.RemoveAt(ancestors.Count - 1);
            }
            return template;
        }

        // Sets the attributes, property elements and content of element onto target.
        void Populate(object target, XElement element)
        {
            ancestors.Add(target);
            try
            {
                ApplyAttributes(target, element);
                foreach (XNode node in element.Nodes())
                {
                    var child = node as XElement;
                    if (child != null)
                    {
                        if (child.Name.LocalName.Contains("."))
                            ApplyPropertyElement(target, child);
                        else
                            AddContent(target, Create(child), child, child);
                        continue;
                    }
                    var text = node as XText;
                    if (text != null && !(node is XComment) && !string.IsNullOrWhiteSpace(text.Value))
                        AddContent(target, text.Value.Trim(), null, element);
                }
            }
            finally
            {
                ancestors.RemoveAt(ancestors.Count - 1);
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
                    continue; // x:Class, x:Key, x:FieldModifier, x:DataType, x:TypeArguments
                }
                int dot = local.IndexOf('.');
                if (dot < 0)
                {
                    if (ns.Length == 0)
                        ApplyAttribute(target, local, attribute.Value, element, attribute);
                    continue; // attributes of other namespaces (mc:Ignorable, d:...) are design-time only
                }
                string ownerXmlns = ns.Length == 0 ? element.GetDefaultNamespace().NamespaceName : ns;
                Type owner = XamlTypeResolver.Resolve(ownerXmlns, local.Substring(0, dot), callingAssembly);
                if (owner == null)
                {
                    if (ownerXmlns.Contains("PlatformConfiguration"))
                        continue; // platform specifics (ios:Page.UseSafeArea ...) have no effect here
                    throw new XamlParseException("Type " + local.Substring(0, dot) + " not found", attribute);
                }
                string property = local.Substring(dot + 1);
                string raw = attribute.Value;
                RunOrDefer(() => SetAttached(target, owner, property, Evaluate(raw, element, target), element, attribute));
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
            RunOrDefer(() => SetProperty(target, name, Evaluate(raw, element, target), element, lineInfo));
        }

        // Runs action now, or at the end of the load when it needs an x:Reference named further down.
        void RunOrDefer(Action action)
        {
            try
            {
                action();
            }
            catch (ReferenceNotYetDefinedException)
            {
                deferred.Add(action);
            }
        }

        // <Grid.RowDefinitions>...</Grid.RowDefinitions>, <ContentView.Content>...</ContentView.Content>, <Grid.Row>1</Grid.Row>.
        void ApplyPropertyElement(object target, XElement propertyElement)
        {
            string local = propertyElement.Name.LocalName;
            int dot = local.IndexOf('.');
            string ownerName = local.Substring(0, dot);
            string property = local.Substring(dot + 1);
            if (XamlTypeResolver.IsXNamespace(propertyElement.Name.NamespaceName))
                return; // x:Arguments and the like are not supported
            Type owner = XamlTypeResolver.Resolve(propertyElement.Name.NamespaceName, ownerName, callingAssembly);
            if (owner == null)
            {
                if (propertyElement.Name.NamespaceName.Contains("PlatformConfiguration"))
                    return;
                throw new XamlParseException("Type " + ownerName + " not found", propertyElement);
            }

            List<XElement> children = propertyElement.Elements().ToList();
            string text = children.Count == 0 && !string.IsNullOrWhiteSpace(propertyElement.Value) ? propertyElement.Value.Trim() : null;

            if (!owner.IsInstanceOfType(target) || (FindProperty(target.GetType(), property) == null && FindBindableProperty(target.GetType(), property) == null))
            {
                object attachedValue = children.Count > 0 ? Create(children[0]) : text;
                SetAttached(target, owner, property, attachedValue, propertyElement, propertyElement);
                return;
            }
            if (children.Count == 0)
            {
                if (text != null)
                    SetProperty(target, property, text, propertyElement, propertyElement);
                return;
            }
            foreach (XElement child in children)
                AssignOrAdd(target, property, Create(child), child);
        }

        // Content of an element: the [ContentProperty] (or the Xamarin.Forms default), else the element as a collection.
        void AddContent(object target, object value, XElement childElement, IXmlLineInfo lineInfo)
        {
            string contentProperty = GetContentProperty(target.GetType());
            if (contentProperty != null)
            {
                AssignOrAdd(target, contentProperty, value, lineInfo);
                return;
            }
            if (IsCollection(target.GetType()))
            {
                AddToCollection(target, value, childElement, lineInfo);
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
                    AddToCollection(current, value, lineInfo as XElement, lineInfo);
                    return;
                }
            }
            SetProperty(target, property, value, lineInfo as XElement, lineInfo);
        }

        static bool IsCollection(Type type)
        {
            return type != typeof(string) && typeof(IEnumerable).IsAssignableFrom(type);
        }

        void AddToCollection(object collection, object value, XElement childElement, IXmlLineInfo lineInfo)
        {
            Type type = collection.GetType();
            string key = childElement == null ? null : XAttr(childElement, "Key");
            IEnumerable<MethodInfo> adds = type.GetMethods(PublicInstance)
                .Concat(type.GetInterfaces().SelectMany(i => i.GetMethods()))
                .Where(m => m.Name == "Add");
            if (key != null)
            {
                MethodInfo keyed = adds.FirstOrDefault(m => m.GetParameters().Length == 2 && m.GetParameters()[0].ParameterType.IsAssignableFrom(typeof(string))
                    && (value == null || m.GetParameters()[1].ParameterType.IsInstanceOfType(value)));
                if (keyed != null)
                {
                    keyed.Invoke(collection, new[] { key, value });
                    return;
                }
            }
            MethodInfo add = adds.FirstOrDefault(m => m.GetParameters().Length == 1 && (value == null ? !m.GetParameters()[0].ParameterType.IsValueType
                : m.GetParameters()[0].ParameterType.IsInstanceOfType(value)));
            if (add == null && value is string)
            {
                // <Picker.Items> of text, or any collection of convertible values.
                add = adds.FirstOrDefault(m => m.GetParameters().Length == 1);
                if (add != null)
                    value = XamlValueConverter.Convert(value, add.GetParameters()[0].ParameterType, null, childElement, callingAssembly, lineInfo);
            }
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
            var dynamicResource = value as DynamicResourceReference;
            if (dynamicResource != null)
            {
                MethodInfo setDynamic = bindable == null ? null : type.GetMethod("SetDynamicResource", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance,
                    null, new[] { typeof(BindableProperty), typeof(string) }, null);
                if (setDynamic != null)
                {
                    setDynamic.Invoke(target, new object[] { bindable, dynamicResource.Key });
                    return;
                }
                value = FindResource(dynamicResource.Key, lineInfo);
            }

            if (info != null && info.SetMethod != null && info.SetMethod.IsPublic)
            {
                info.SetValue(target, ConvertFor(target, info.PropertyType, info, value, context, lineInfo));
                return;
            }
            if (bindable != null && bindableTarget != null)
            {
                bindableTarget.SetValue(bindable, ConvertFor(target, bindable.ReturnType, info, value, context, lineInfo));
                return;
            }
            if (name == "CachingStrategy")
                return; // ListView's constructor argument in Xamarin.Forms: no effect without native cells
            if (binding != null)
                throw new XamlParseException(string.Format("Cannot bind {0}.{1}: not a bindable property", type.Name, name), lineInfo);
            throw new XamlParseException(string.Format("No property, bindable property, or event found for '{0}' on {1}", name, type.FullName), lineInfo);
        }

        // Grid.Row="1": the owner's static SetRow(element, value), else its RowProperty.
        void SetAttached(object target, Type owner, string name, object value, XElement context, IXmlLineInfo lineInfo)
        {
            if (owner.IsInstanceOfType(target) && FindProperty(target.GetType(), name) != null)
            {
                SetProperty(target, name, value, context, lineInfo);
                return;
            }
            BindableProperty bindable = FindBindableProperty(owner, name);
            var bindableTarget = target as BindableObject;
            if (value is BindingBase && bindable != null && bindableTarget != null)
            {
                bindableTarget.SetBinding(bindable, (BindingBase)value);
                return;
            }
            MethodInfo setter = owner.GetMethods(PublicStatic).FirstOrDefault(m => m.Name == "Set" + name && m.GetParameters().Length == 2
                && m.GetParameters()[0].ParameterType.IsInstanceOfType(target));
            if (setter != null)
            {
                object converted = XamlValueConverter.Convert(value, setter.GetParameters()[1].ParameterType, setter, context, callingAssembly, lineInfo);
                setter.Invoke(null, new[] { target, converted });
                return;
            }
            if (bindable != null && bindableTarget != null)
            {
                bindableTarget.SetValue(bindable, XamlValueConverter.Convert(value, bindable.ReturnType, null, context, callingAssembly, lineInfo));
                return;
            }
            throw new XamlParseException(string.Format("No attached property {0}.{1} for {2}", owner.Name, name, target.GetType().Name), lineInfo);
        }

        object ConvertFor(object target, Type type, MemberInfo member, object value, XElement context, IXmlLineInfo lineInfo)
        {
            // <Setter Property="TextColor" Value="Red" />: the value takes the type of the setter's property.
            if (type == typeof(object) && value is string && member != null && member.Name == "Value" && target.GetType().Name == "Setter")
            {
                var property = target.GetType().GetProperty("Property")?.GetValue(target) as BindableProperty;
                if (property != null)
                    return XamlValueConverter.Convert(value, property.ReturnType, null, context, callingAssembly, lineInfo);
            }
            // <Setter Property="TextColor" />: the property is looked up on the enclosing Style's TargetType.
            if (type == typeof(BindableProperty) && value is string)
                return ResolveBindableProperty((string)value, context, lineInfo);
            return XamlValueConverter.Convert(value, type, member, context, callingAssembly, lineInfo);
        }

        BindableProperty ResolveBindableProperty(string text, XElement context, IXmlLineInfo lineInfo)
        {
            string s = text.Trim();
            Type owner = null;
            int dot = s.LastIndexOf('.');
            if (dot > 0)
            {
                owner = XamlTypeResolver.Resolve(s.Substring(0, dot), context, callingAssembly);
                s = s.Substring(dot + 1);
            }
            if (owner == null)
            {
                for (int i = ancestors.Count - 1; i >= 0 && owner == null; i--)
                    owner = ancestors[i].GetType().GetProperty("TargetType")?.GetValue(ancestors[i]) as Type;
            }
            BindableProperty property = owner == null ? null : FindBindableProperty(owner, s);
            if (property == null)
                throw new XamlParseException("Bindable property " + text + " not found", lineInfo);
            return property;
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

        // The value of an attribute: its text, or what its markup extension provides.
        object Evaluate(string raw, XElement context, object target)
        {
            if (XamlMarkup.IsMarkup(raw))
                return Provide(XamlMarkup.Parse(raw), context);
            if (raw.StartsWith("{}", StringComparison.Ordinal))
                return raw.Substring(2);
            return raw;
        }

        object EvaluateArgument(object argument, XElement context)
        {
            var markup = argument as XamlMarkup;
            return markup != null ? Provide(markup, context) : argument;
        }

        object Provide(XamlMarkup markup, XElement context)
        {
            string prefix = null;
            string name = markup.Name;
            int colon = name.IndexOf(':');
            if (colon >= 0)
            {
                prefix = name.Substring(0, colon);
                name = name.Substring(colon + 1);
            }
            XNamespace ns = prefix == null ? context.GetDefaultNamespace() : context.GetNamespaceOfPrefix(prefix);
            if (ns == null)
                throw new XamlParseException("Undeclared xmlns prefix " + prefix, context);
            Func<string, string> arg = key =>
            {
                foreach (KeyValuePair<string, object> pair in markup.Named)
                    if (pair.Key == key)
                        return EvaluateArgument(pair.Value, context) as string;
                return markup.Positional.Count > 0 ? EvaluateArgument(markup.Positional[0], context) as string : null;
            };

            if (XamlTypeResolver.IsXNamespace(ns.NamespaceName))
            {
                switch (name)
                {
                    case "Null": return null;
                    case "Static": return ProvideStatic(arg("Member"), context);
                    case "Type": return ResolveTypeName(arg("TypeName"), context);
                    case "Reference": return FindReference(arg("Name"), context);
                }
                throw new XamlParseException("Unsupported markup extension x:" + name, context);
            }
            if (ns.NamespaceName == XamlTypeResolver.FormsNs)
            {
                switch (name)
                {
                    case "StaticResource": return FindResource(arg("Key"), context);
                    case "DynamicResource": return new DynamicResourceReference(arg("Key"));
                    case "OnPlatform":
                    case "OnIdiom":
                        return SelectOnMarkup(markup, name, context);
                }
            }

            Type type = XamlTypeResolver.Resolve(ns.NamespaceName, name + "Extension", callingAssembly)
                ?? XamlTypeResolver.Resolve(ns.NamespaceName, name, callingAssembly);
            if (type == null)
                throw new XamlParseException("Markup extension " + markup.Name + " not found", context);
            object instance = Activator.CreateInstance(type);
            if (markup.Positional.Count > 0)
            {
                string positional = type.Name == "Binding" || type.Name == "TemplateBinding" ? "Path" : GetContentProperty(type);
                if (positional == null)
                    throw new XamlParseException(markup.Name + " takes no positional argument", context);
                SetProperty(instance, positional, EvaluateArgument(markup.Positional[0], context), context, context);
            }
            foreach (KeyValuePair<string, object> pair in markup.Named)
                SetProperty(instance, pair.Key, EvaluateArgument(pair.Value, context), context, context);
            if (instance is Binding && ((Binding)instance).Path == null)
                ((Binding)instance).Path = Binding.SelfPath; // {Binding}: the binding context itself
            if (instance is BindingBase)
                return instance;
            MethodInfo provide = type.GetMethod("ProvideValue", PublicInstance, null, new[] { typeof(IServiceProvider) }, null);
            return provide != null ? provide.Invoke(instance, new object[] { null }) : instance;
        }

        object ProvideStatic(string member, XElement context)
        {
            if (string.IsNullOrWhiteSpace(member))
                throw new XamlParseException("x:Static without Member", context);
            int dot = member.LastIndexOf('.');
            if (dot < 0)
                throw new XamlParseException("x:Static Member must be Type.Member: " + member, context);
            Type type = ResolveTypeName(member.Substring(0, dot), context);
            string name = member.Substring(dot + 1).Trim();
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy;
            FieldInfo field = type.GetField(name, flags);
            if (field != null)
                return field.GetValue(null);
            PropertyInfo property = type.GetProperty(name, flags);
            if (property != null)
                return property.GetValue(null);
            throw new XamlParseException(string.Format("No static member {0} on {1}", name, type.FullName), context);
        }

        Type ResolveTypeName(string name, XElement context)
        {
            if (string.IsNullOrWhiteSpace(name))
                throw new XamlParseException("Type name expected", context);
            string trimmed = name.Trim();
            // Nested types: ns:Outer+Inner.
            string[] parts = trimmed.Split('+');
            Type type = XamlTypeResolver.Resolve(parts[0], context, callingAssembly);
            for (int i = 1; type != null && i < parts.Length; i++)
                type = type.GetNestedType(parts[i], BindingFlags.Public | BindingFlags.NonPublic);
            if (type == null)
                throw new XamlParseException("Type " + name + " not found", context);
            return type;
        }

        object FindReference(string name, XElement context)
        {
            object found = nameScope.FindByName(name?.Trim() ?? "");
            if (found == null)
                throw new ReferenceNotYetDefinedException(name);
            return found;
        }

        // {StaticResource Key}: the Resources of the elements being built, innermost first, then the application's.
        object FindResource(string key, IXmlLineInfo lineInfo)
        {
            if (key == null)
                throw new XamlParseException("StaticResource without a key", lineInfo);
            object value;
            for (int i = ancestors.Count - 1; i >= 0; i--)
                if (TryGetResource(ancestors[i], key, out value))
                    return value;
            var element = ancestors.Count > 0 ? ancestors[0] as Element : null;
            for (Element e = element?.Parent; e != null; e = e.Parent)
                if (TryGetResource(e, key, out value))
                    return value;
            PropertyInfo current = typeof(BindableObject).Assembly.GetType("Xamarin.Forms.Application")?.GetProperty("Current", BindingFlags.Public | BindingFlags.Static);
            object application = current?.GetValue(null);
            if (application != null && TryGetResource(application, key, out value))
                return value;
            throw new XamlParseException("StaticResource not found for key " + key, lineInfo);
        }

        static bool TryGetResource(object owner, string key, out object value)
        {
            value = null;
            PropertyInfo resources = owner.GetType().GetProperty("Resources", PublicInstance);
            object dictionary = resources == null || resources.GetIndexParameters().Length > 0 ? owner.GetType().Name == "ResourceDictionary" ? owner : null : resources.GetValue(owner);
            if (dictionary == null)
                return false;
            var generic = dictionary as IDictionary<string, object>;
            if (generic != null)
                return generic.TryGetValue(key, out value);
            var plain = dictionary as IDictionary;
            if (plain != null && plain.Contains(key))
            {
                value = plain[key];
                return true;
            }
            MethodInfo tryGet = dictionary.GetType().GetMethod("TryGetValue", new[] { typeof(string), typeof(object).MakeByRefType() });
            if (tryGet != null)
            {
                var args = new object[] { key, null };
                bool found = (bool)tryGet.Invoke(dictionary, args);
                value = args[1];
                return found;
            }
            return false;
        }

        // ---------------------------------------------------------------- OnPlatform / OnIdiom

        static string RuntimePlatform()
        {
            PropertyInfo property = typeof(BindableObject).Assembly.GetType("Xamarin.Forms.Device")?.GetProperty("RuntimePlatform", BindingFlags.Public | BindingFlags.Static);
            string platform = null;
            try { platform = property?.GetValue(null) as string; }
            catch (TargetInvocationException) { platform = null; }
            return string.IsNullOrEmpty(platform) ? "Android" : platform;
        }

        static string Idiom()
        {
            PropertyInfo property = typeof(BindableObject).Assembly.GetType("Xamarin.Forms.Device")?.GetProperty("Idiom", BindingFlags.Public | BindingFlags.Static);
            object idiom = null;
            try { idiom = property?.GetValue(null); }
            catch (TargetInvocationException) { idiom = null; }
            string name = idiom?.ToString();
            return string.IsNullOrEmpty(name) || name == "Unsupported" ? "Phone" : name;
        }

        object SelectOnMarkup(XamlMarkup markup, string kind, XElement context)
        {
            string wanted = kind == "OnPlatform" ? RuntimePlatform() : Idiom();
            object fallback = markup.Positional.Count > 0 ? markup.Positional[0] : null;
            foreach (KeyValuePair<string, object> pair in markup.Named)
            {
                if (string.Equals(pair.Key, wanted, StringComparison.OrdinalIgnoreCase))
                    return EvaluateArgument(pair.Value, context);
                if (pair.Key == "Default")
                    fallback = pair.Value;
            }
            return EvaluateArgument(fallback, context);
        }

        // <OnPlatform x:TypeArguments="Thickness" Android="0" iOS="0,20,0,0"> or with <On Platform="Android" Value="..." />.
        object SelectOn(XElement element)
        {
            bool platform = element.Name.LocalName == "OnPlatform";
            string wanted = platform ? RuntimePlatform() : Idiom();
            string typeArgument = XAttr(element, "TypeArguments");
            Type type = typeArgument == null ? null : ResolveTypeName(typeArgument, element);

            object chosen = null;
            bool found = false;
            foreach (XElement on in element.Elements().Where(e => e.Name.LocalName == "On"))
            {
                string platforms = (string)on.Attribute("Platform") ?? (string)on.Attribute("Idiom") ?? "";
                if (!platforms.Split(',').Any(p => string.Equals(p.Trim(), wanted, StringComparison.OrdinalIgnoreCase)))
                    continue;
                XAttribute valueAttribute = on.Attribute("Value");
                chosen = valueAttribute != null ? Evaluate(valueAttribute.Value, on, null)
                    : on.Elements().Where(e => !e.Name.LocalName.Contains(".")).Select(Create).FirstOrDefault();
                found = true;
                break;
            }
            if (!found)
            {
                XAttribute attribute = element.Attribute(wanted) ?? element.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, wanted, StringComparison.OrdinalIgnoreCase))
                    ?? element.Attribute("Default");
                if (attribute != null)
                    chosen = Evaluate(attribute.Value, element, null);
                else
                {
                    XElement propertyElement = element.Elements().FirstOrDefault(e => e.Name.LocalName == element.Name.LocalName + "." + wanted)
                        ?? element.Elements().FirstOrDefault(e => e.Name.LocalName == element.Name.LocalName + ".Default");
                    if (propertyElement != null)
                        chosen = propertyElement.HasElements ? Create(propertyElement.Elements().First()) : propertyElement.Value.Trim();
                }
            }
            if (type != null && chosen != null && !(chosen is BindingBase))
                chosen = XamlValueConverter.Convert(chosen, type, null, element, callingAssembly, element);
            return chosen;
        }

        // An x: attribute (x:Key, x:TypeArguments ...).
        static string XAttr(XElement element, string name)
        {
            XAttribute attribute = element.Attribute(XName.Get(name, X2009)) ?? element.Attribute(XName.Get(name, X2006));
            return attribute?.Value;
        }

        // A plain attribute (Member of <x:Static>, TypeName of <x:Type> ...).
        static string Attr(XElement element, string name)
        {
            return (string)element.Attribute(name);
        }

        sealed class DynamicResourceReference
        {
            public readonly string Key;
            public DynamicResourceReference(string key) { Key = key; }
        }

        sealed class ReferenceNotYetDefinedException : Exception
        {
            public readonly string Name;
            public ReferenceNotYetDefinedException(string name) { Name = name; }
        }
    }
}
