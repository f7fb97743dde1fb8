// Stand-in for Silverlight's System.Windows core types, its dispatcher and its gestures: holds values, draws nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace System.Windows
{
    /// <summary>
    /// Core types only store values: a DependencyObject gives null for a property never set, where
    /// Silverlight gives the property's default, ActualWidth is always 0 since nothing is laid out,
    /// and the Thickness and GridLength constructors drop their arguments.
    /// </summary>
    public sealed class DependencyProperty
    {
        internal DependencyProperty()
        {
        }
    }

    public class DependencyObject
    {
        private readonly Dictionary<DependencyProperty, object> values = new Dictionary<DependencyProperty, object>();

        public object GetValue(DependencyProperty dp)
        {
            return this.values.TryGetValue(dp, out object value) ? value : null;
        }

        public void SetValue(DependencyProperty dp, object value)
        {
            this.values[dp] = value;
        }
    }

    public class UIElement : DependencyObject
    {
        public double Opacity { get; set; } = 1;
        public Projection Projection { get; set; }
        public event EventHandler<GestureEventArgs> Tap;

        public void RaiseTap()
        {
            this.Tap?.Invoke(this, new GestureEventArgs());
        }
    }

    public enum HorizontalAlignment { Left, Center, Right, Stretch }
    public enum VerticalAlignment { Top, Center, Bottom, Stretch }
    public enum GridUnitType { Auto, Pixel, Star }

    public class FrameworkElement : UIElement
    {
        public static readonly DependencyProperty NameProperty = new DependencyProperty();

        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        public ResourceDictionary Resources { get; } = new ResourceDictionary();
        public double ActualWidth { get { return 0; } }
        public HorizontalAlignment HorizontalAlignment { get; set; }
        public VerticalAlignment VerticalAlignment { get; set; }

        // Searches this element, its resources and everything below it, whether XAML or code added it.
        public object FindName(string name)
        {
            return Walk(this).FirstOrDefault(o => o is DependencyObject d && name.Equals(d.GetValue(NameProperty)));
        }

        private static IEnumerable<object> Walk(object o)
        {
            IEnumerable kids = o is Panel p ? p.Children : o is Storyboard s ? s.Children
                : new[] { (o as Border)?.Child ?? (o as ContentControl)?.Content ?? (o as Page)?.Content };
            IEnumerable<object> all = kids.Cast<object>();
            if (o is FrameworkElement f)
                all = f.Resources.Values.Concat(all);
            return new[] { o }.Concat(all.Where(k => k != null).SelectMany(Walk));
        }
    }

    public class ResourceDictionary : Dictionary<object, object>
    {
    }

    public struct Thickness
    {
        public Thickness(double uniformLength)
        {
        }
    }

    public struct GridLength
    {
        public GridLength(double value, GridUnitType type)
        {
        }
    }

    public sealed class PropertyPath
    {
        public PropertyPath(string path)
        {
            this.Path = path;
        }

        public string Path { get; }
    }

    public class RoutedEventArgs : EventArgs
    {
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
    }

    public class Application
    {
        public Application()
        {
            Current = this;
        }

        public static Application Current { get; private set; }
        public SilverlightHost Host { get; } = new SilverlightHost();
        public ResourceDictionary Resources { get; } = new ResourceDictionary();
        public IList ApplicationLifetimeObjects { get; } = new List<object>();
        public UIElement RootVisual { get; set; }
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        // Loads "/Assembly;component/File.xaml", embedded under its file name, into the component.
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            string[] parts = resourceLocator.OriginalString.TrimStart('/').Split(";component/");
            Xaml.Load(component, Xaml.Read(Assembly.Load(parts[0]), parts[1]), component);
        }
    }
}

namespace System.Windows.Interop
{
    public class SilverlightHost
    {
        public Settings Settings { get; } = new Settings();
    }

    public class Settings
    {
        public bool EnableFrameRateCounter { get; set; }
    }
}

namespace System.Windows.Input
{
    public class GestureEventArgs : RoutedEventArgs
    {
    }
}

namespace System.Windows.Threading
{
    // The UI thread's queue: the shell (or a test) pumps it after each input.
    public static class Dispatcher
    {
        private static readonly Queue<Action> queue = new Queue<Action>();
        internal static readonly List<DispatcherTimer> Timers = new List<DispatcherTimer>();

        internal static void Post(Action action)
        {
            queue.Enqueue(action);
        }

        public static void Pump()
        {
            foreach (DispatcherTimer timer in Timers.ToArray())
            {
                timer.Elapse();
            }
            while (queue.Count > 0)
            {
                queue.Dequeue()();
            }
        }
    }

    public class DispatcherTimer
    {
        private DateTime due;
        public TimeSpan Interval { get; set; }
        public event EventHandler Tick;

        /// <summary>
        /// Unlike Silverlight's timer, this one ticks only from Dispatcher.Pump, at most once per
        /// pump, rather than on its own.
        /// </summary>
        public void Start()
        {
            this.due = DateTime.Now + this.Interval;
            Dispatcher.Timers.Add(this);
        }

        internal void Elapse()
        {
            if (DateTime.Now < this.due)
                return;
            this.due = DateTime.Now + this.Interval;
            this.Tick?.Invoke(this, EventArgs.Empty);
        }
    }
}
