// Stand-in for Silverlight's XAML parser: builds a page's or the app's objects from the XAML embedded in its assembly.
// Attributes the stand-in has no member for (layout and style only) are dropped.
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Xml.Linq;

namespace System.Windows
{
    /// <summary>
    /// Only part of XAML is read: the only markup extension understood is {StaticResource key},
    /// looked up in the page's resources, then the app's, then a one-brush theme whose accent
    /// colour is fixed, where the phone takes the accent from the user's settings.
    /// </summary>
    internal static class Xaml
    {
        internal static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";

        // The phone theme's resources that a member reads.
        private static readonly ResourceDictionary theme = new ResourceDictionary
        {
            { "PhoneAccentBrush", new SolidColorBrush(new Color { A = 255, R = 27, G = 161, B = 226 }) }
        };

        internal static XElement Read(Assembly assembly, string file)
        {
            using (Stream stream = assembly.GetManifestResourceStream(file))
            {
                return XDocument.Load(stream).Root;
            }
        }

        // Sets the attributes and children of the element on o; names and events refer to the root's.
        internal static void Load(object o, XElement element, object root)
        {
            Type type = o.GetType();
            foreach (XAttribute a in element.Attributes().Where(a => !a.IsNamespaceDeclaration && a.Name != X + "Class" && a.Name != X + "Key"))
            {
                string[] name = a.Name.LocalName.Split('.');
                if (a.Name == X + "Name")
                {
                    ((DependencyObject)o).SetValue(FrameworkElement.NameProperty, a.Value);
                }
                else if (name.Length == 2)
                {
                    MethodInfo set = TypeOf(a.Name.Namespace == XNamespace.None ? element.GetDefaultNamespace() : a.Name.Namespace, name[0], root)?.GetMethod("Set" + name[1]);
                    set?.Invoke(null, new[] { o, Convert(a.Value, set.GetParameters()[1].ParameterType, root) });
                }
                else if (type.GetEvent(name[0]) is EventInfo e)
                {
                    e.AddEventHandler(o, Delegate.CreateDelegate(e.EventHandlerType, root, a.Value));
                }
                else if (type.GetProperty(name[0]) is PropertyInfo p)
                {
                    p.SetValue(o, Convert(a.Value, p.PropertyType, root));
                }
            }
            foreach (XElement child in element.Elements())
            {
                string[] name = child.Name.LocalName.Split('.');
                if (name.Length == 1)
                    Add(o, new[] { "Children", "Content", "Child" }.Select(n => type.GetProperty(n)).First(p => p != null), child, root);
                else if (type.GetProperty(name[1]) is PropertyInfo p)
                    child.Elements().ToList().ForEach(item => Add(o, p, item, root));
            }
        }

        // Adds the item to a collection or a dictionary (under x:Key or x:Name), or sets it as the property's value.
        private static void Add(object o, PropertyInfo property, XElement element, object root)
        {
            object item = Activator.CreateInstance(TypeOf(element.Name.Namespace, element.Name.LocalName, root));
            if (item is Storyboard storyboard)
                storyboard.Scope = root as FrameworkElement;
            Load(item, element, root);
            object value = property.GetValue(o);
            if (value is IDictionary dictionary)
                dictionary.Add((string)element.Attribute(X + "Key") ?? (string)element.Attribute(X + "Name"), item);
            else if (value is IList list)
                list.Add(item);
            else
                property.SetValue(o, item);
        }

        private static Type TypeOf(XNamespace ns, string name, object root)
        {
            if (!ns.NamespaceName.StartsWith("clr-namespace:"))
                return typeof(UIElement).Assembly.GetTypes().FirstOrDefault(t => t.IsPublic && t.Name == name && t.Namespace.StartsWith("System.Windows"));
            string[] parts = ns.NamespaceName.Substring(14).Split(";assembly=");
            return parts.Length == 2 ? Type.GetType(parts[0] + "." + name + ", " + parts[1]) : root.GetType().Assembly.GetType(parts[0] + "." + name);
        }

        private static object Convert(string text, Type type, object root)
        {
            if (text.StartsWith("{StaticResource "))
            {
                string key = text.Substring(16).TrimEnd('}');
                return root is FrameworkElement page && page.Resources.TryGetValue(key, out object value)
                    || Application.Current.Resources.TryGetValue(key, out value) ? value : theme[key];
            }
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type.IsEnum)
                return Enum.Parse(type, text);
            if (type == typeof(GridLength))
            {
                string number = text == "Auto" ? "" : text.TrimEnd('*');
                return new GridLength(number.Length == 0 ? 1 : double.Parse(number, CultureInfo.InvariantCulture),
                    text == "Auto" ? GridUnitType.Auto : text.EndsWith("*") ? GridUnitType.Star : GridUnitType.Pixel);
            }
            ConstructorInfo constructor = type.GetConstructor(new[] { typeof(string) });
            return constructor != null ? constructor.Invoke(new object[] { text }) : System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
