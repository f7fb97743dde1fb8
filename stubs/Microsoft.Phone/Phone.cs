// Stand-in for Silverlight's System.Windows.Navigation and Windows Phone's Microsoft.Phone.Controls and .Shell:
// the frame creates the page a XAML file names, keeps the back stack and takes the Back key.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace System.Windows.Navigation
{
    /// <summary>
    /// Navigation here finishes inside the call: Navigate builds the page, pushes the previous one
    /// and runs the new page's OnNavigatedTo before it returns, where the phone navigates
    /// asynchronously, and NavigationFailed is never raised.
    /// </summary>
    public class NavigationEventArgs : EventArgs
    {
    }

    public class NavigationFailedEventArgs : EventArgs
    {
    }

    public sealed class NavigationContext
    {
        public IDictionary<string, string> QueryString { get; internal set; }
    }

    public sealed class NavigationService
    {
        private readonly Microsoft.Phone.Controls.PhoneApplicationFrame frame;

        internal NavigationService(Microsoft.Phone.Controls.PhoneApplicationFrame frame)
        {
            this.frame = frame;
        }

        public bool CanGoBack { get { return this.frame.CanGoBack; } }

        public bool Navigate(Uri source)
        {
            return this.frame.Navigate(source);
        }

        public void RemoveBackEntry()
        {
            this.frame.RemoveBackEntry();
        }
    }
}

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationPage : Page
    {
        protected internal virtual void OnBackKeyPress(CancelEventArgs e)
        {
        }
    }

    public class PhoneApplicationFrame : ContentControl
    {
        private readonly Stack<PhoneApplicationPage> backStack = new Stack<PhoneApplicationPage>();
        public event EventHandler<NavigationEventArgs> Navigated;
        public event EventHandler<NavigationFailedEventArgs> NavigationFailed;

        public bool CanGoBack { get { return this.backStack.Count > 0; } }

        // "/Page.xaml?key=value&...": creates the page whose x:Class Page.xaml names.
        public bool Navigate(Uri source)
        {
            string[] parts = source.OriginalString.Split('?');
            Assembly assembly = Application.Current.GetType().Assembly;
            string type = (string)Xaml.Read(assembly, parts[0].TrimStart('/')).Attribute(Xaml.X + "Class");
            PhoneApplicationPage page = (PhoneApplicationPage)Activator.CreateInstance(assembly.GetType(type));
            page.NavigationContext = new NavigationContext
            {
                QueryString = parts.Skip(1).SelectMany(q => q.Split('&')).Select(p => p.Split('=')).ToDictionary(p => p[0], p => p[1])
            };
            if (this.Content is PhoneApplicationPage current)
                this.backStack.Push(current);
            Show(page);
            return true;
        }

        public void RemoveBackEntry()
        {
            this.backStack.Pop();
        }

        // The Back key: false when the app ends, having no page left to go back to.
        public bool PressBack()
        {
            CancelEventArgs e = new CancelEventArgs();
            ((PhoneApplicationPage)this.Content).OnBackKeyPress(e);
            if (e.Cancel)
                return true;
            if (!this.CanGoBack)
                return false;
            Show(this.backStack.Pop());
            return true;
        }

        private void Show(PhoneApplicationPage page)
        {
            page.NavigationService = new NavigationService(this);
            this.Content = page;
            page.OnNavigatedTo(new NavigationEventArgs());
            this.Navigated?.Invoke(this, new NavigationEventArgs());
        }
    }
}

namespace Microsoft.Phone.Shell
{
    public enum IdleDetectionMode { Enabled, Disabled }

    public class LaunchingEventArgs : EventArgs
    {
    }

    public class ClosingEventArgs : EventArgs
    {
    }

    public class ActivatedEventArgs : EventArgs
    {
    }

    public class DeactivatedEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Activated and Deactivated are never raised in this stub, so only Launching and Closing reach
    /// the app.
    /// </summary>
    public class PhoneApplicationService
    {
        public PhoneApplicationService()
        {
            Current = this;
        }

        public static PhoneApplicationService Current { get; private set; }
        public IdleDetectionMode UserIdleDetectionMode { get; set; }
        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ClosingEventArgs> Closing;
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;

        public void RaiseLaunching()
        {
            this.Launching?.Invoke(this, new LaunchingEventArgs());
        }

        public void RaiseClosing()
        {
            this.Closing?.Invoke(this, new ClosingEventArgs());
        }
    }
}
