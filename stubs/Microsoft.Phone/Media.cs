// Stand-in for Silverlight's System.Windows.Media, .Imaging and .Animation: brushes and projections hold values;
// a storyboard sets its animations' values at once and reports Completed from the dispatcher.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Threading;

namespace System.Windows.Media
{
    /// <summary>
    /// Brushes and projections only hold values: a PlaneProjection's CenterOfRotationY starts at 0
    /// here, where Silverlight's starts at 0.5, and a storyboard sets each animation's To at once
    /// with no duration, so Completed comes on the next dispatcher pump rather than after time
    /// passes.
    /// </summary>
    public struct Color
    {
        public byte A, R, G, B;
    }

    public static class Colors
    {
        public static Color Black { get { return new Color { A = 255 }; } }
    }

    public abstract class Brush : DependencyObject
    {
    }

    public class SolidColorBrush : Brush
    {
        public SolidColorBrush(Color color)
        {
            this.Color = color;
        }

        public Color Color { get; set; }
    }

    public enum Stretch { None, Fill, Uniform, UniformToFill }

    public class ImageBrush : Brush
    {
        public ImageSource ImageSource { get; set; }
        public Stretch Stretch { get; set; }
    }

    public abstract class ImageSource : DependencyObject
    {
    }

    public abstract class Projection : DependencyObject
    {
    }

    public class PlaneProjection : Projection
    {
        public double RotationY { get; set; }
        public double CenterOfRotationY { get; set; }
    }
}

namespace System.Windows.Media.Imaging
{
    public class BitmapImage : ImageSource
    {
        public BitmapImage(Uri uriSource)
        {
            this.UriSource = uriSource;
        }

        public Uri UriSource { get; set; }
    }
}

namespace System.Windows.Media.Animation
{
    public abstract class Timeline : DependencyObject
    {
        internal DependencyObject Target;
        internal string TargetName;
        internal PropertyPath TargetProperty;
        public event EventHandler Completed;

        internal void RaiseCompleted()
        {
            this.Completed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class DoubleAnimation : Timeline
    {
        public double? To { get; set; }
    }

    public sealed class Storyboard : Timeline
    {
        // Which storyboard set each animated property last: as in Silverlight, the later animation wins.
        private static readonly Dictionary<(object, PropertyInfo), Storyboard> owners = new Dictionary<(object, PropertyInfo), Storyboard>();
        private readonly List<(object, PropertyInfo, object)> replaced = new List<(object, PropertyInfo, object)>();
        private int runs;
        internal FrameworkElement Scope;

        public List<Timeline> Children { get; } = new List<Timeline>();

        public static void SetTarget(Timeline element, DependencyObject value)
        {
            element.Target = value;
        }

        public static void SetTargetName(Timeline element, string name)
        {
            element.TargetName = name;
        }

        public static void SetTargetProperty(Timeline element, PropertyPath path)
        {
            element.TargetProperty = path;
        }

        public void Begin()
        {
            foreach (DoubleAnimation animation in this.Children)
            {
                // Unlike Silverlight, every child must be a DoubleAnimation, and a named target is
                // looked up from Scope, which only the XAML loader sets.
                object target = animation.Target ?? this.Scope.FindName(animation.TargetName ?? this.TargetName);
                // "(UIElement.Projection).(PlaneProjection.RotationY)" is read as "Projection.RotationY".
                string[] steps = Regex.Replace((animation.TargetProperty ?? this.TargetProperty).Path, @"\(\w+\.(\w+)\)", "$1").Split('.');
                foreach (string step in steps.Take(steps.Length - 1))
                {
                    target = target.GetType().GetProperty(step).GetValue(target);
                }
                PropertyInfo property = target.GetType().GetProperty(steps.Last());
                this.replaced.Add((target, property, property.GetValue(target)));
                owners[(target, property)] = this;
                property.SetValue(target, animation.To);
            }
            int run = this.runs;
            Dispatcher.Post(() =>
            {
                if (run != this.runs)
                    return;
                this.Children.ForEach(c => c.RaiseCompleted());
                RaiseCompleted();
            });
        }

        // Cancels a Completed not yet raised and puts back what Begin replaced, where no later animation has set it since.
        public void Stop()
        {
            this.runs++;
            foreach ((object target, PropertyInfo property, object value) in Enumerable.Reverse(this.replaced))
            {
                if (owners.TryGetValue((target, property), out Storyboard owner) && owner == this)
                {
                    property.SetValue(target, value);
                    owners.Remove((target, property));
                }
            }
            this.replaced.Clear();
        }
    }
}
