/*
 * Start page that opens the game page with a chosen difficulty in its query string, and clears the
 * back stack when the hardware Back key is pressed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;

namespace FruitGame
{
    public partial class MainPage : PhoneApplicationPage
    {
        // Constructor
        public MainPage()
        {
            InitializeComponent();
        }

        private void easy_Click(object sender, RoutedEventArgs e)
        {
            // All three button handlers differ only in the Level query value sent with the same
            // relative URI.
            NavigationService.Navigate(new Uri("/GamePage.xaml?Level=Easy", UriKind.Relative));
        }

        private void medium_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("/GamePage.xaml?Level=Medium", UriKind.Relative));
        }

        private void expert_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("/GamePage.xaml?Level=Expert", UriKind.Relative));
        }

        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            // Removing every back entry first leaves base handling no earlier page to return to,
            // so Back leaves the app.
            while (NavigationService.CanGoBack)
            {
                NavigationService.RemoveBackEntry();
            }
            base.OnBackKeyPress(e);
        }
    }
}
