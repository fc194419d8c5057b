// Stand-in for the phone: reads the app's embedded XAML into objects, as Application.LoadComponent does there.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Windows;
using System.Xml.Linq;

namespace WindowsPhone
{
    internal static class XamlLoader
    {
        internal static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        static readonly string[] PresentationNamespaces = { "System.Windows.Controls", "System.Windows.Media", "System.Windows" };
        static readonly string[] ContentProperties = { "Children", "Buttons", "Content" };

        // The XAML embedded at "/Page.xaml", or null.
        internal static XElement Read(Assembly assembly, string path)
        {
            using (var stream = assembly.GetManifestResourceStream(path.TrimStart('/')))
            {
                return stream == null ? null : XDocument.Load(stream).Root;
            }
        }

        // "/Assembly;component/Page.xaml" onto its x:Class object.
        internal static void Load(object component, Uri resourceLocator)
        {
            string path = resourceLocator.OriginalString.Split(new[] { ";component/" }, StringSplitOptions.None)[1];
            var names = new Dictionary<string, object>();
            var element = component as FrameworkElement;
            if (element != null)
            {
                element.names = names;
            }
            Fill(component, Read(component.GetType().Assembly, path), component, names);
        }

        static void Fill(object obj, XElement element, object root, Dictionary<string, object> names)
        {
            var type = obj.GetType();
            foreach (var attribute in element.Attributes())
            {
                string name = attribute.Name.LocalName;
                // Dotted attributes, such as attached properties like Grid.Row, are skipped here,
                // while the phone's XAML parser applies them.
                if (attribute.IsNamespaceDeclaration || name.Contains('.'))
                {
                    continue;
                }
                if (attribute.Name.Namespace == X)
                {
                    if (name == "Name")
                    {
                        names[attribute.Value] = obj;
                    }
                    continue;
                }
                var evt = type.GetEvent(name);
                if (evt != null)
                {
                    var handler = root.GetType().GetMethod(attribute.Value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    if (handler == null)
                    {
                        throw new InvalidOperationException(root.GetType().Name + " has no handler " + attribute.Value + " for " + name);
                    }
                    evt.AddEventHandler(obj, Delegate.CreateDelegate(evt.EventHandlerType, root, handler));
                    continue;
                }
                var property = type.GetProperty(name);
                // Values starting with '{', markup extensions such as bindings or static
                // resources, are left unset; the phone's XAML parser evaluates them.
                if (property != null && property.CanWrite && !attribute.Value.StartsWith("{"))
                {
                    property.SetValue(obj, Convert(attribute.Value, property.PropertyType));
                }
            }
            foreach (var child in element.Elements())
            {
                string name = child.Name.LocalName;
                int dot = name.IndexOf('.');
                if (dot < 0)
                {
                    AddContent(obj, Create(child, root, names));
                    continue;
                }
                string member = name.Substring(dot + 1);
                var owner = Resolve(child.Name.Namespace, name.Substring(0, dot));
                if (!owner.IsInstanceOfType(obj))
                {
                    // An attached property element, such as GestureService.GestureListener.
                    var setter = owner.GetMethod("Set" + member, BindingFlags.Public | BindingFlags.Static);
                    foreach (var item in child.Elements())
                    {
                        setter.Invoke(null, new[] { obj, Create(item, root, names) });
                    }
                    continue;
                }
                var property = type.GetProperty(member);
                if (property == null)
                {
                    continue;
                }
                var list = property.GetValue(obj) as IList;
                foreach (var item in child.Elements())
                {
                    if (list != null)
                    {
                        list.Add(Create(item, root, names));
                    }
                    else
                    {
                        property.SetValue(obj, Create(item, root, names));
                    }
                }
            }
        }

        static object Create(XElement element, object root, Dictionary<string, object> names)
        {
            var obj = Activator.CreateInstance(Resolve(element.Name.Namespace, element.Name.LocalName));
            Fill(obj, element, root, names);
            return obj;
        }

        static void AddContent(object parent, object child)
        {
            // The content property is picked from this fixed list of names, not from the type's
            // ContentProperty attribute as in Silverlight.
            foreach (string name in ContentProperties)
            {
                var property = parent.GetType().GetProperty(name);
                if (property != null)
                {
                    var list = property.GetValue(parent) as IList;
                    if (list != null)
                    {
                        list.Add(child);
                    }
                    else
                    {
                        property.SetValue(parent, child);
                    }
                    return;
                }
            }
            throw new InvalidOperationException(parent.GetType().Name + " takes no content");
        }

        static Type Resolve(XNamespace xmlns, string name)
        {
            string ns = xmlns.NamespaceName;
            var namespaces = ns.StartsWith("clr-namespace:") ? new[] { ns.Substring(14).Split(';')[0] } : PresentationNamespaces;
            foreach (string clrNamespace in namespaces)
            {
                var type = typeof(XamlLoader).Assembly.GetType(clrNamespace + "." + name);
                if (type != null)
                {
                    return type;
                }
            }
            throw new InvalidOperationException("The stand-in has no XAML type " + name);
        }

        static object Convert(string text, Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type.IsEnum)
            {
                return Enum.Parse(type, text);
            }
            if (type == typeof(Uri))
            {
                return new Uri(text, UriKind.RelativeOrAbsolute);
            }
            if (type == typeof(object))
            {
                return text;
            }
            return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
