// Stand-in for the Windows Phone runtime (Silverlight): builds an element tree from XAML by
// reflection, and keeps {Binding} values in step with their source. What the stand-in does not
// model (layout, styles, margins, orientation, Grid rows, the system tray) is skipped.
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Xml.Linq;
using Microsoft.Phone.Shell;

namespace System.Windows
{
    internal class XamlLoader
    {
        private static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        private readonly object Root;
        private readonly List<object> Ancestors;
        private readonly Dictionary<string, object> Names = new Dictionary<string, object>();

        /// <param name="Root">the object whose methods handle the events</param>
        /// <param name="Ancestors">the elements around this XAML, innermost last, for resources</param>
        internal XamlLoader(object Root, IEnumerable<object> Ancestors)
        {
            this.Root = Root;
            this.Ancestors = Ancestors.ToList();
        }

        internal XamlLoader Copy()
        {
            return new XamlLoader(Root, Ancestors);
        }

        internal object Load(XElement Element, object Instance = null)
        {
            var Result = Create(Element, Instance);
            if (Result is FrameworkElement)
                ((FrameworkElement)Result).NameScope = Names;
            return Result;
        }

        private object Create(XElement Element, object Instance)
        {
            var Type = Instance?.GetType() ?? Resolve(Element.Name);
            if (Type == typeof(string))
                return Element.Value;
            var Result = Instance ?? Activator.CreateInstance(Type);
            var Name = (string)Element.Attribute(X + "Name");
            if (Name != null)
            {
                Names[Name] = Result;
                if (Result is FrameworkElement)
                    ((FrameworkElement)Result).Name = Name;
            }
            if (Result is DataTemplate)
            {
                ((DataTemplate)Result).Content = Element.Elements().Single();
                ((DataTemplate)Result).Loader = Copy();
                return Result;
            }
            foreach (var Attribute in Element.Attributes().Where(A => !A.IsNamespaceDeclaration && A.Name.Namespace != X && !A.Name.LocalName.Contains('.')))
                SetMember(Result, Attribute.Name.LocalName, Attribute.Value.Trim());
            Ancestors.Add(Result);
            foreach (var Child in Element.Elements())
            {
                if (!Child.Name.LocalName.Contains('.'))
                {
                    AddContent(Result, Create(Child, null));
                    continue;
                }
                var Property = Type.GetProperty(Child.Name.LocalName.Split('.')[1]);
                if (Property == null)
                    continue;
                foreach (var Item in Child.Elements())
                {
                    var Value = Create(Item, null);
                    var Current = Property.GetValue(Result);
                    if (Current is IDictionary)
                        ((IDictionary)Current)[(string)Item.Attribute(X + "Key") ?? (string)Item.Attribute(X + "Name")] = Value;
                    else if (Current is IList)
                        ((IList)Current).Add(Value);
                    else
                        Property.SetValue(Result, Value);
                }
            }
            Ancestors.RemoveAt(Ancestors.Count - 1);
            return Result;
        }

        private static Type Resolve(XName Name)
        {
            var Namespace = Name.NamespaceName;
            Type Result;
            if (Namespace.StartsWith("clr-namespace:"))
            {
                var FullName = Namespace.Substring(14).Split(';')[0] + "." + Name.LocalName;
                Result = AppDomain.CurrentDomain.GetAssemblies().Select(A => A.GetType(FullName)).FirstOrDefault(T => T != null);
            }
            else
                Result = typeof(XamlLoader).Assembly.GetExportedTypes().FirstOrDefault(T => T.Name == Name.LocalName && T.Namespace.StartsWith("System.Windows"));
            if (Result == null)
                throw new InvalidOperationException("Unknown element type " + Name);
            return Result;
        }

        private void AddContent(object Parent, object Child)
        {
            if (Parent is ApplicationBar)
            {
                var Bar = (ApplicationBar)Parent;
                (Child is ApplicationBarIconButton ? Bar.Buttons : Bar.MenuItems).Add(Child);
            }
            else if (Parent is Panel)
                ((Panel)Parent).Children.Add((UIElement)Child);
            else if (Parent is ItemsControl)
                ((ItemsControl)Parent).Items.Add(Child);
            else if (Parent is ContentControl)
                ((ContentControl)Parent).Content = Child;
            else
                throw new InvalidOperationException(Parent.GetType().Name + " takes no content");
        }

        private void SetMember(object Target, string Name, string Value)
        {
            var Event = Target.GetType().GetEvent(Name);
            if (Event != null)
            {
                var Handler = Root.GetType().GetMethod(Value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (Handler == null)
                    throw new InvalidOperationException(Root.GetType().Name + " has no handler " + Value + " for " + Name);
                Event.AddEventHandler(Target, Delegate.CreateDelegate(Event.EventHandlerType, Root, Handler));
                return;
            }
            var Property = Target.GetType().GetProperty(Name);
            // An unknown or read-only member is skipped here without error. The Silverlight XAML
            // parser throws a XamlParseException for an attribute the type does not have.
            if (Property == null || !Property.CanWrite)
                return;
            if (Value.StartsWith("{StaticResource "))
                Property.SetValue(Target, FindResource(Value.Substring(16).TrimEnd('}').Trim()));
            else if (Value.StartsWith("{Binding"))
            {
                // Only the path and Mode=TwoWay are read from the markup. Other parts such as
                // Converter, ConverterParameter or ElementName are dropped, whereas Silverlight
                // applies them. Example: "{Binding Name, Mode=TwoWay}" gives the parts "Name" and
                // "Mode=TwoWay", so Path is "Name".
                var Parts = Value.Substring(8).TrimEnd('}').Split(',').Select(P => P.Trim()).ToList();
                var Path = Parts.FirstOrDefault(P => !P.Contains('=')) ?? Parts.Where(P => P.StartsWith("Path=")).Select(P => P.Substring(5)).FirstOrDefault() ?? "";
                var Binding = new Binding((FrameworkElement)Target, Property, Path, Parts.Contains("Mode=TwoWay"));
                ((FrameworkElement)Target).Bindings.Add(Binding);
                Binding.Refresh();
            }
            else
                Property.SetValue(Target, ConvertText(Value, Property.PropertyType));
        }

        private object FindResource(string Key)
        {
            foreach (var Element in Ancestors.OfType<FrameworkElement>().Reverse())
                if (Element.Resources.ContainsKey(Key))
                    return Element.Resources[Key];
            if (Application.Current.Resources.ContainsKey(Key))
                return Application.Current.Resources[Key];
            // A missing key ends the load with InvalidOperationException here; Silverlight reports
            // a missing static resource as a XamlParseException.
            throw new InvalidOperationException("Cannot find a resource with the name " + Key);
        }

        private static object ConvertText(string Value, Type Type)
        {
            if (Type == typeof(string) || Type == typeof(object))
                return Value;
            if (Type.IsEnum)
                return Enum.Parse(Type, Value);
            if (Type == typeof(Uri))
                return new Uri(Value, UriKind.RelativeOrAbsolute);
            return Convert.ChangeType(Value, Type, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// A {Binding Path} on one property of one element; its source is the element's DataContext.
    /// </summary>
    internal class Binding
    {
        private readonly FrameworkElement Target;
        internal readonly PropertyInfo Property;
        private readonly string[] Path;
        private readonly bool TwoWay;
        private INotifyPropertyChanged Source;
        private bool Updating;

        internal Binding(FrameworkElement Target, PropertyInfo Property, string Path, bool TwoWay)
        {
            this.Target = Target;
            this.Property = Property;
            this.Path = Path.Length == 0 ? new string[0] : Path.Split('.');
            this.TwoWay = TwoWay;
        }

        internal void Refresh()
        {
            var Context = Target.DataContext;
            if (Source != Context)
            {
                Detach();
                Source = Context as INotifyPropertyChanged;
                if (Source != null)
                    Source.PropertyChanged += SourceChanged;
            }
            if (Context == null)
                return;
            var Value = Follow(Context, Path);
            Updating = true;
            try
            {
                Property.SetValue(Target, Value == null || Property.PropertyType.IsInstanceOfType(Value)
                    ? Value : Convert.ChangeType(Value, Property.PropertyType, CultureInfo.InvariantCulture));
            }
            finally
            {
                Updating = false;
            }
        }

        internal void Detach()
        {
            if (Source != null)
                Source.PropertyChanged -= SourceChanged;
            Source = null;
        }

        internal void WriteBack(object Value)
        {
            var Context = Target.DataContext;
            if (!TwoWay || Updating || Context == null || Path.Length == 0)
                return;
            var Owner = Follow(Context, Path.Take(Path.Length - 1));
            Owner?.GetType().GetProperty(Path.Last())?.SetValue(Owner, Value);
        }

        /// <summary>
        /// Reads a property path from an object; null once a step has no value or no such property.
        /// </summary>
        private static object Follow(object Source, IEnumerable<string> Names)
        {
            return Names.Aggregate(Source, (Object, Name) => Object?.GetType().GetProperty(Name)?.GetValue(Object));
        }

        private void SourceChanged(object Sender, PropertyChangedEventArgs Args)
        {
            // Only a change to the first name in the path refreshes the target. For a path "A.B",
            // a change to B raised by the object in A is not seen, while Silverlight listens at
            // every step of a property path.
            if (string.IsNullOrEmpty(Args.PropertyName) || Path.Length == 0 || Args.PropertyName == Path[0])
                Refresh();
        }
    }
}

namespace System.Windows.Data
{
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, Globalization.CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, Globalization.CultureInfo culture);
    }
}
