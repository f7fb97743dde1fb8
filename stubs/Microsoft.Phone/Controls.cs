// Stand-in for Silverlight's System.Windows.Controls and .Shapes: the elements FruitGame's pages hold, drawing nothing.
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Navigation;

namespace System.Windows.Controls
{
    /// <summary>
    /// Panels, text, borders, buttons and pages only hold what they are given and draw nothing;
    /// Children here is a plain list, unlike Silverlight's UIElementCollection, which throws when
    /// an element that already has a parent is added again.
    /// </summary>
    public abstract class Panel : FrameworkElement
    {
        public List<UIElement> Children { get; } = new List<UIElement>();
    }

    public class StackPanel : Panel
    {
    }

    public class Grid : Panel
    {
        private static readonly DependencyProperty RowProperty = new DependencyProperty();
        private static readonly DependencyProperty ColumnProperty = new DependencyProperty();

        public List<RowDefinition> RowDefinitions { get; } = new List<RowDefinition>();
        public List<ColumnDefinition> ColumnDefinitions { get; } = new List<ColumnDefinition>();

        public static void SetRow(FrameworkElement element, int value)
        {
            element.SetValue(RowProperty, value);
        }

        public static int GetRow(FrameworkElement element)
        {
            return (int)(element.GetValue(RowProperty) ?? 0);
        }

        public static void SetColumn(FrameworkElement element, int value)
        {
            element.SetValue(ColumnProperty, value);
        }

        public static int GetColumn(FrameworkElement element)
        {
            return (int)(element.GetValue(ColumnProperty) ?? 0);
        }
    }

    public class RowDefinition
    {
        public GridLength Height { get; set; }
    }

    public class ColumnDefinition
    {
        public GridLength Width { get; set; }
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; }
    }

    public class Border : FrameworkElement
    {
        public UIElement Child { get; set; }
        public Brush Background { get; set; }
        public Brush BorderBrush { get; set; }
        public Thickness BorderThickness { get; set; }
        public Thickness Padding { get; set; }
    }

    public class ContentControl : FrameworkElement
    {
        public object Content { get; set; }
    }

    public class Button : ContentControl
    {
        public Button()
        {
            this.Tap += (sender, e) => this.Click?.Invoke(this, new RoutedEventArgs());
        }

        public event RoutedEventHandler Click;
    }

    public class Page : FrameworkElement
    {
        public UIElement Content { get; set; }
        public NavigationService NavigationService { get; internal set; }
        public NavigationContext NavigationContext { get; internal set; }

        protected internal virtual void OnNavigatedTo(NavigationEventArgs e)
        {
        }
    }
}

namespace System.Windows.Shapes
{
    public abstract class Shape : FrameworkElement
    {
        public Brush Fill { get; set; }
    }

    public class Ellipse : Shape
    {
    }
}
