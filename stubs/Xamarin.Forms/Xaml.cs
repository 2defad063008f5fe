// Stands in for Xamarin.Forms' XAML loader, which can't be had here: elements of the Xamarin.Forms and
// clr-namespace namespaces, properties, events, property elements and the markup that Obdebex uses.
// Attributes and property elements that the stand-in types have no member for are skipped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Xamarin.Forms.Xaml
{
    public static class Extensions
    {
        static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2009/xaml";

        public static TXaml LoadFromXaml<TXaml>(this TXaml view, string xaml)
        {
            var root = view as BindableObject;
            Populate(view, XDocument.Parse(xaml).Root, root);
            return view;
        }

        static object Create(XElement e, BindableObject root)
        {
            var type = ResolveType(e.Name, e);
            if (type == typeof(DataTemplate))
                return new DataTemplate(() => Create(e.Elements().Single(), root));
            var o = Activator.CreateInstance(type);
            Populate(o, e, root);
            return o;
        }

        static void Populate(object o, XElement e, BindableObject root)
        {
            var type = o.GetType();
            foreach (var a in e.Attributes().Where(a => !a.IsNamespaceDeclaration))
            {
                if (a.Name == X + "Name")
                    root.names[a.Value] = o;
                if (a.Name.Namespace != XNamespace.None)
                    continue;
                var ev = type.GetEvent(a.Name.LocalName);
                var property = type.GetProperty(a.Name.LocalName);
                if (ev != null)
                    ev.AddEventHandler(o, Delegate.CreateDelegate(ev.EventHandlerType, root, a.Value));
                else if (property != null)
                {
                    var value = a.Value.StartsWith("{") ? Markup(a.Value, e, root) : a.Value;
                    if (value is Binding binding)
                        ((BindableObject)o).SetBinding(property, binding);
                    else if (value != null)
                        property.SetValue(o, Convert(value, property.PropertyType));
                }
            }
            var content = type.GetCustomAttribute<ContentPropertyAttribute>(true);
            foreach (var c in e.Elements())
            {
                int dot = c.Name.LocalName.IndexOf('.');
                if (dot < 0)
                    Attach(o, type.GetProperty(content.Name), Create(c, root));
                else if (type.GetProperty(c.Name.LocalName.Substring(dot + 1)) is PropertyInfo property)
                    foreach (var v in c.Elements())
                        Attach(o, property, Create(v, root));
            }
        }

        static void Attach(object o, PropertyInfo property, object child)
        {
            if (property.GetValue(o) is IList list)
            {
                var itemType = property.PropertyType.GetGenericArguments()[0];
                list.Add(itemType.IsInstanceOfType(child) ? child : itemType.GetMethod("op_Implicit", new[] { child.GetType() }).Invoke(null, new[] { child }));
            }
            else
                property.SetValue(o, child);
            if (o is BindableObject parent && child is BindableObject b)
                b.Parent = parent;
        }

        // {Binding ...}, {x:Reference n}, {RelativeSource ...}, {x:Type p:T}, {DataTemplate p:T}; others give null.
        static object Markup(string s, XElement e, BindableObject root)
        {
            var inner = s.Substring(1, s.Length - 2).Trim();
            int space = inner.IndexOf(' ');
            var name = space < 0 ? inner : inner.Substring(0, space);
            var args = new Dictionary<string, object>();
            int depth = 0, start = space + 1;
            for (int i = start; space >= 0 && i <= inner.Length; i++)
            {
                if (i < inner.Length && inner[i] == '{') depth++;
                if (i < inner.Length && inner[i] == '}') depth--;
                if (i < inner.Length && (inner[i] != ',' || depth > 0))
                    continue;
                var part = inner.Substring(start, i - start).Trim();
                int eq = part.StartsWith("{") ? -1 : part.IndexOf('=');
                var value = (eq < 0 ? part : part.Substring(eq + 1)).Trim();
                args[eq < 0 ? "" : part.Substring(0, eq).Trim()] = value.StartsWith("{") ? Markup(value, e, root) : value;
                start = i + 1;
            }
            args.TryGetValue("", out var positional);
            switch (name)
            {
                case "Binding":
                    // A Mode of OneWay or OneTime, accepted by Xamarin.Forms, makes Enum.Parse
                    // throw here.
                    return new Binding
                    {
                        Path = (string)(positional ?? (args.TryGetValue("Path", out var path) ? path : ".")),
                        Mode = args.TryGetValue("Mode", out var mode) ? (BindingMode)Enum.Parse(typeof(BindingMode), (string)mode) : BindingMode.Default,
                        Source = args.TryGetValue("Source", out var source) ? source : null,
                    };
                case "x:Reference":
                    return (Func<object>)(() => root.names[(string)positional]);
                case "RelativeSource":
                    return new RelativeSource { AncestorType = (Type)args["AncestorType"] };
                case "x:Type":
                    return ResolveType((string)positional, e);
                case "DataTemplate":
                    return new DataTemplate(ResolveType((string)positional, e));
            }
            // Unlike the Xamarin.Forms XAML loader, which fails on an unknown markup extension,
            // any other extension gives null and Populate then leaves the property unset.
            return null;
        }

        static Type ResolveType(string prefixed, XElement e)
        {
            int colon = prefixed.IndexOf(':');
            return ResolveType(e.GetNamespaceOfPrefix(prefixed.Substring(0, colon)) + prefixed.Substring(colon + 1), e);
        }

        static Type ResolveType(XName name, XElement e)
        {
            var ns = name.NamespaceName;
            // Every namespace other than clr-namespace maps to Xamarin.Forms and the assembly=
            // part is ignored: all loaded assemblies are searched by full name instead, unlike
            // Xamarin.Forms, which resolves by the declared namespace and assembly.
            var full = (ns.StartsWith("clr-namespace:") ? ns.Substring(14).Split(';')[0] : "Xamarin.Forms") + "." + name.LocalName;
            return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(full)).FirstOrDefault(t => t != null)
                ?? throw new InvalidOperationException("XAML: no type " + full);
        }

        // Strings become bools, numbers, enums and Colors by name; anything becomes a string.
        internal static object Convert(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
                return value;
            if (type == typeof(string))
                return value.ToString();
            if (type.IsEnum)
                return Enum.Parse(type, (string)value);
            // Colors resolve only by a field name of the stub's Color, so hex values and other
            // names throw, unlike Xamarin.Forms' ColorTypeConverter.
            if (type == typeof(Color))
                return typeof(Color).GetField((string)value).GetValue(null);
            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
