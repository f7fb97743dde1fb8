// Stand-in for the Windows Phone shell: starts FruitGame as the phone does, takes `tap NAME`, `back` and
// `wait SECONDS` from standard input and prints the current page as text after each.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Xml.Linq;
using FruitGame;
using Microsoft.Phone.Shell;

namespace PhoneShell
{
    /// <summary>
    /// Nothing is drawn: the page prints as text, leaving out elements at Opacity 0 or with a
    /// PlaneProjection turned edge-on (RotationY 90, 270 or -90), and each cell of a Grid with rows
    /// and columns prints only its last visible child, as if that child covered the rest.
    /// </summary>
    public static class Shell
    {
        private static readonly string[] none = new string[0];

        // Creates the app, raises Launching and opens the manifest's DefaultTask page.
        public static App Start()
        {
            App app = new App();
            PhoneApplicationService.Current.RaiseLaunching();
            XElement task = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Properties", "WMAppManifest.xml"))
                .Descendants().First(e => e.Name.LocalName == "DefaultTask");
            app.RootFrame.Navigate(new Uri("/" + (string)task.Attribute("NavigationPage"), UriKind.Relative));
            Dispatcher.Pump();
            return app;
        }

        public static void Main()
        {
            App app = Start();
            Print(app);
            for (string line; (line = Console.ReadLine()) != null; )
            {
                string[] words = line.Split(' ');
                if (words.Length == 2 && words[0] == "tap" && ((FrameworkElement)app.RootFrame.Content).FindName(words[1]) is UIElement element)
                    element.RaiseTap();
                else if (line == "back")
                {
                    if (!app.RootFrame.PressBack())
                        break;
                }
                else if (words.Length == 2 && words[0] == "wait" && double.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double seconds))
                    Thread.Sleep(TimeSpan.FromSeconds(seconds));
                else
                {
                    Console.WriteLine("usage: tap NAME | back | wait SECONDS");
                    continue;
                }
                // Timers and storyboard completions run only here, once per accepted command.
                Dispatcher.Pump();
                Print(app);
            }
            PhoneApplicationService.Current.RaiseClosing();
        }

        private static void Print(App app)
        {
            Console.WriteLine(string.Join(Environment.NewLine, Lines(app.RootFrame.Content)) + Environment.NewLine);
        }

        private static bool Visible(object o)
        {
            return !(o is UIElement e && (e.Opacity == 0 || e.Projection is PlaneProjection p && Math.Abs(p.RotationY % 180) == 90));
        }

        private static IEnumerable<string> Lines(object o)
        {
            return !Visible(o) ? none : o switch
            {
                TextBlock text => new[] { text.Text },
                Button button => new[] { button.Content + " " + button.Name },
                Grid grid when grid.RowDefinitions.Count > 0 && grid.ColumnDefinitions.Count > 0 =>
                    Enumerable.Range(0, grid.RowDefinitions.Count).Select(row => string.Join(" | ", Enumerable.Range(0, grid.ColumnDefinitions.Count).Select(column =>
                        string.Join(" ", Lines(grid.Children.Cast<FrameworkElement>().LastOrDefault(c => Grid.GetRow(c) == row && Grid.GetColumn(c) == column && Visible(c))))))),
                Panel panel => panel.Children.SelectMany(Lines),
                Border border => Image(border, border.Background) ?? Lines(border.Child),
                Shape shape => Image(shape, shape.Fill) ?? none,
                ContentControl control => Lines(control.Content),
                Page page => Lines(page.Content),
                _ => none
            };
        }

        // "Name file.png" for an element that shows an image.
        private static IEnumerable<string> Image(FrameworkElement element, Brush brush)
        {
            return (brush as ImageBrush)?.ImageSource is BitmapImage image ? new[] { element.Name + " " + Path.GetFileName(image.UriSource.OriginalString) } : null;
        }
    }
}
