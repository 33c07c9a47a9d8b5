// Stand-in for Silverlight's XAML reader and data binding: builds a component's element tree from
// its embedded XAML (names, events, literal values, property elements, attached properties,
// resources, {StaticResource}, {Binding}, data templates, visual states). No styles, layout or drawing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Data;
using System.Windows.Markup;
using System.Xml.Linq;

namespace System.Windows
{
    internal class XamlContext
    {
        internal static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        private static readonly string[] DefaultNamespaces =
        {
            "System.Windows.Controls", "System.Windows", "System.Windows.Media", "System.Windows.Media.Animation"
        };

        private readonly object component;
        private readonly List<IDictionary> resources;
        private Dictionary<string, object> names;

        private XamlContext(object component, List<IDictionary> resources)
        {
            this.component = component;
            this.resources = resources;
        }

        internal static void LoadComponent(object component, Uri resourceLocator)
        {
            string path = resourceLocator.OriginalString.Substring(resourceLocator.OriginalString.IndexOf(";component/") + 11);
            using (Stream stream = component.GetType().Assembly.GetManifestResourceStream(path))
            {
                XElement root = XDocument.Load(stream).Root;
                var context = new XamlContext(component, new List<IDictionary>());
                context.names = new Dictionary<string, object>();
                if (component is FrameworkElement element) element.NameScope = context.names;
                context.Fill(component, root);
            }
        }

        /// <summary>Builds one copy of a template's content with a name scope of its own.</summary>
        internal DependencyObject LoadTemplate(XElement xaml)
        {
            var context = new XamlContext(component, new List<IDictionary>(resources));
            context.names = new Dictionary<string, object>();
            var built = (DependencyObject)context.Build(xaml);
            if (built is FrameworkElement element) element.NameScope = context.names;
            return built;
        }

        private object Build(XElement xaml)
        {
            if (xaml.Name.LocalName == "DataTemplate")
                return new DataTemplate { Xaml = xaml.Elements().FirstOrDefault(), Context = new XamlContext(component, new List<IDictionary>(resources)) };
            Type type = Resolve(xaml.Name);
            if (type == null) throw new InvalidOperationException("Unknown XAML element " + xaml.Name);
            object built = Activator.CreateInstance(type);
            Fill(built, xaml);
            return built;
        }

        private void Fill(object target, XElement xaml)
        {
            Type type = target.GetType();
            var element = target as FrameworkElement;
            if (element != null) resources.Insert(0, element.Resources);
            try
            {
                foreach (var attribute in xaml.Attributes())
                {
                    if (attribute.IsNamespaceDeclaration || attribute.Name == X + "Class" || attribute.Name == X + "Key") continue;
                    if (attribute.Name == X + "Name")
                    {
                        names[attribute.Value] = target;
                        type.GetProperty("Name")?.SetValue(target, attribute.Value);
                        continue;
                    }
                    string name = attribute.Name.LocalName;
                    if (name.Contains("."))
                    {
                        SetAttached(target, attribute.Name.Namespace == XNamespace.None ? xaml.GetDefaultNamespace() : attribute.Name.Namespace, name, () => Value(attribute.Value, null, null));
                        continue;
                    }
                    EventInfo evt = type.GetEvent(name);
                    if (evt != null)
                    {
                        MethodInfo handler = component.GetType().GetMethod(attribute.Value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                        evt.AddEventHandler(target, Delegate.CreateDelegate(evt.EventHandlerType, component, handler));
                        continue;
                    }
                    PropertyInfo property = type.GetProperty(name);
                    // An attribute naming no writable property is skipped here, unlike
                    // Silverlight's parser, which throws a XamlParseException.
                    if (property == null || !property.CanWrite) continue;
                    object value = Value(attribute.Value, element, property);
                    if (!(value is BindingExpression)) property.SetValue(target, ConvertTo(value, property.PropertyType));
                }
                foreach (var child in xaml.Elements())
                {
                    string name = child.Name.LocalName;
                    int dot = name.IndexOf('.');
                    if (dot > 0)
                    {
                        string owner = name.Substring(0, dot), member = name.Substring(dot + 1);
                        PropertyInfo property = type.GetProperty(member);
                        if (property != null && (type.Name == owner || Resolve(child.Name.Namespace + owner)?.IsAssignableFrom(type) == true))
                            SetProperty(target, property, child.Elements());
                        else if (Resolve(child.Name.Namespace + owner)?.GetMethod("Get" + member)?.Invoke(null, new[] { target }) is IList list)
                            foreach (var item in child.Elements()) list.Add(Build(item));
                        else if (child.Elements().Any())
                            SetAttached(target, child.Name.Namespace, name, () => Build(child.Elements().First()));
                        continue;
                    }
                    var content = type.GetCustomAttribute<ContentPropertyAttribute>(true);
                    if (content == null) throw new InvalidOperationException(type + " takes no content");
                    SetProperty(target, type.GetProperty(content.Name), new[] { child });
                }
            }
            finally
            {
                if (element != null) resources.Remove(element.Resources);
            }
        }

        private void SetProperty(object target, PropertyInfo property, IEnumerable<XElement> children)
        {
            object current = property.GetValue(target);
            foreach (var child in children)
            {
                object built = Build(child);
                if (current is IDictionary dictionary) dictionary[(string)child.Attribute(X + "Key") ?? built.GetType().Name] = built;
                else if (current is IList list && !(built is IList)) list.Add(built);
                else property.SetValue(target, ConvertTo(built, property.PropertyType));
            }
        }

        /// <summary>Owner.Property is set through the owner's static SetProperty; one without it is not run.</summary>
        private void SetAttached(object target, XNamespace ns, string name, Func<object> value)
        {
            int dot = name.IndexOf('.');
            MethodInfo setter = Resolve(ns + name.Substring(0, dot))?.GetMethod("Set" + name.Substring(dot + 1), BindingFlags.Static | BindingFlags.Public);
            if (setter != null)
                setter.Invoke(null, new[] { target, ConvertTo(value(), setter.GetParameters()[1].ParameterType) });
        }

        /// <summary>A literal, a {StaticResource} or a {Binding} (attached to element and property).</summary>
        private object Value(string text, FrameworkElement element, PropertyInfo property)
        {
            if (!text.StartsWith("{")) return text;
            string body = text.Substring(1, text.Length - 2).Trim();
            int space = body.IndexOf(' ');
            string kind = space < 0 ? body : body.Substring(0, space);
            var args = Split(space < 0 ? "" : body.Substring(space + 1));
            if (kind == "StaticResource") return FindResource(args[0]);
            // Only StaticResource and Binding are known here; Silverlight also accepts
            // TemplateBinding, RelativeSource and x:Null.
            if (kind != "Binding") throw new InvalidOperationException("Unknown markup " + text);
            var binding = new BindingExpression { Target = element, Property = property, Path = "" };
            foreach (var arg in args)
            {
                int eq = arg.IndexOf('=');
                string key = eq < 0 ? "Path" : arg.Substring(0, eq).Trim();
                string value = eq < 0 ? arg : arg.Substring(eq + 1).Trim();
                // Only Path, Source, Converter and Mode are read; any other setting, such as
                // ConverterParameter or ElementName, is ignored, unlike Silverlight, which honours
                // them.
                if (key == "Path") binding.Path = value;
                else if (key == "Source") binding.Source = Value(value, null, null);
                else if (key == "Converter") binding.Converter = (IValueConverter)Value(value, null, null);
                else if (key == "Mode") binding.TwoWay = value == "TwoWay";
            }
            element.Bindings.Add(binding);
            binding.Refresh();
            return binding;
        }

        private static List<string> Split(string text)
        {
            var parts = new List<string>();
            int depth = 0, start = 0;
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '{') depth++;
                else if (text[i] == '}') depth--;
                else if (text[i] == ',' && depth == 0)
                {
                    parts.Add(text.Substring(start, i - start).Trim());
                    start = i + 1;
                }
            }
            if (text.Trim().Length > 0) parts.Add(text.Substring(start).Trim());
            return parts;
        }

        private object FindResource(string key)
        {
            foreach (var dictionary in resources.Concat(new[] { Application.Current.Resources }))
                if (dictionary.Contains(key)) return dictionary[key];
            throw new InvalidOperationException("No resource " + key);
        }

        private static readonly Dictionary<XName, Type> types = new Dictionary<XName, Type>();

        private static Type Resolve(XName name)
        {
            lock (types)
            {
                if (types.TryGetValue(name, out Type found)) return found;
                string ns = name.NamespaceName;
                IEnumerable<string> candidates = ns.StartsWith("clr-namespace:")
                    ? new[] { ns.Substring(14).Split(';')[0] }
                    : DefaultNamespaces;
                found = (from candidate in candidates
                         from assembly in AppDomain.CurrentDomain.GetAssemblies()
                         let t = assembly.GetType(candidate + "." + name.LocalName)
                         where t != null
                         select t).FirstOrDefault();
                return types[name] = found;
            }
        }

        internal static object ConvertTo(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value)) return value;
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type.IsEnum) return Enum.Parse(type, Convert.ToString(value, CultureInfo.InvariantCulture));
            if (type == typeof(Uri)) return new Uri((string)value, UriKind.RelativeOrAbsolute);
            if (type == typeof(object)) return value;
            // Text reaches types such as brushes or thicknesses only through Convert.ChangeType,
            // which throws for them, unlike Silverlight's type converters, which parse such
            // strings.
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>One {Binding}: the value at Path from Source or the inherited DataContext, through
    /// the converter, kept up to date by the sources' PropertyChanged.</summary>
    internal class BindingExpression
    {
        internal FrameworkElement Target;
        internal PropertyInfo Property;
        internal string Path;
        internal object Source;
        internal IValueConverter Converter;
        internal bool TwoWay;
        private readonly List<INotifyPropertyChanged> watched = new List<INotifyPropertyChanged>();

        internal void Refresh()
        {
            foreach (var source in watched) source.PropertyChanged -= Changed;
            watched.Clear();
            object value = Source ?? Target.DataContext;
            if (value == null) return;
            foreach (var step in Path.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (value == null) return;
                if (value is INotifyPropertyChanged notifying)
                {
                    notifying.PropertyChanged += Changed;
                    watched.Add(notifying);
                }
                // A step naming no property throws here, unlike Silverlight, where a broken
                // binding path fails silently.
                value = value.GetType().GetProperty(step, BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static).GetValue(value);
            }
            // The converter always gets a null parameter here, since ConverterParameter is not
            // read.
            if (Converter != null) value = Converter.Convert(value, Property.PropertyType, null, CultureInfo.CurrentCulture);
            Property.SetValue(Target, XamlContext.ConvertTo(value, Property.PropertyType));
        }

        private void Changed(object sender, PropertyChangedEventArgs e) { Refresh(); }

        internal void UpdateSource()
        {
            object source = Source ?? Target.DataContext;
            if (!TwoWay || source == null || Path == "") return;
            string[] steps = Path.Split('.');
            foreach (var step in steps.Take(steps.Length - 1))
                source = source?.GetType().GetProperty(step).GetValue(source);
            PropertyInfo property = source?.GetType().GetProperty(steps.Last());
            // ConvertBack is not called on the way back, unlike Silverlight's two-way bindings,
            // which pass the value through the converter.
            property?.SetValue(source, XamlContext.ConvertTo(Property.GetValue(Target), property.PropertyType));
        }
    }
}
