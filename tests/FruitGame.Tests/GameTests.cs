using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using FruitGame;
using PhoneShell;
using Xunit;

// The platform stand-in keeps static state (the current app, the dispatcher): one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FruitGame.Tests
{
    public class GameTests
    {
        private readonly App app = Shell.Start();

        /// <summary>
        /// Searches the page shown at the moment of the call, so after a tap that navigates, names
        /// resolve on the new page.
        /// </summary>
        private T Find<T>(string name)
        {
            return (T)((FrameworkElement)this.app.RootFrame.Content).FindName(name);
        }

        private void Tap(string name)
        {
            // Pumping right after the tap runs the Completed handlers the tap queued, so the page
            // is settled before the test reads it.
            Find<UIElement>(name).RaiseTap();
            Dispatcher.Pump();
        }

        private double Rotation(string cover)
        {
            // Reads the last value a storyboard set: the tests expect 90 for a turned cover and 0
            // for one turned back.
            return ((PlaneProjection)Find<Border>(cover).Projection).RotationY;
        }

        // The covers of the game on screen, grouped by the fruit under them.
        private List<string[]> Pairs()
        {
            // ImageN lies under CoverN; images at Opacity 0 belong to pairs already removed and
            // are left out, and grouping by image URI gives each fruit's covers, e.g. two images
            // of the same file yield one group of two cover names.
            return Find<Grid>("ContentPanel").Children.Cast<Border>().Where(b => b.Name.StartsWith("Image") && b.Opacity != 0)
                .GroupBy(b => ((BitmapImage)((ImageBrush)b.Background).ImageSource).UriSource.OriginalString)
                .Select(g => g.Select(b => b.Name.Replace("Image", "Cover")).ToArray()).ToList();
        }

        [Fact]
        public void StartShowsMainPageInRootFrame()
        {
            Assert.IsType<MainPage>(this.app.RootFrame.Content);
            Assert.Same(this.app.RootFrame, this.app.RootVisual);
        }

        [Theory]
        [InlineData("easy", 3, 4)]
        [InlineData("medium", 4, 5)]
        [InlineData("expert", 4, 7)]
        public void ChoosingLevelLaysOutCoveredPairs(string button, int rows, int columns)
        {
            // Every cell holds one cover, so the cell count must be even: easy 3×4 gives 12 covers
            // and 6 pairs, medium 4×5 gives 20 and 10, expert 4×7 gives 28 and 14.
            Tap(button);
            Assert.IsType<GamePage>(this.app.RootFrame.Content);
            Grid panel = Find<Grid>("ContentPanel");
            Assert.Equal(rows, panel.RowDefinitions.Count);
            Assert.Equal(columns, panel.ColumnDefinitions.Count);
            Assert.Equal(rows * columns, panel.Children.Cast<Border>().Count(b => b.Name.StartsWith("Cover")));
            Assert.All(Pairs(), pair => Assert.Equal(2, pair.Length));
            Assert.Equal(rows * columns / 2, Pairs().Count);
        }

        [Fact]
        public void TappingTurnsCoversAndRemovesMatchingPairs()
        {
            Tap("easy");
            List<string[]> pairs = Pairs();
            // Turning the first card counts one turn; its match then removes both covers and both
            // images.
            Tap(pairs[0][0]);
            Assert.Equal(90, Rotation(pairs[0][0]));
            Assert.Equal("1", Find<TextBlock>("turns").Text);
            Tap(pairs[0][1]);
            Assert.All(pairs[0], cover => Assert.Equal(0, Find<Border>(cover).Opacity));
            Assert.All(pairs[0], cover => Assert.Equal(0, Find<Border>(cover.Replace("Cover", "Image")).Opacity));

            // These two covers come from different pairs, so neither is removed and the count
            // reaches 3.
            Tap(pairs[1][0]);
            Tap(pairs[2][0]);
            Assert.Equal(90, Rotation(pairs[1][0]));
            Assert.Equal(90, Rotation(pairs[2][0]));
            Assert.Equal("3", Find<TextBlock>("turns").Text);
            // A third card turns the first back and stays turned beside the second.
            Tap(pairs[3][0]);
            Assert.Equal(0, Rotation(pairs[1][0]));
            Assert.Equal(90, Rotation(pairs[2][0]));
            Assert.Equal(90, Rotation(pairs[3][0]));
            // A card matching the second of two removes that pair and turns the other back.
            Tap(pairs[3][1]);
            Assert.Equal(0, Find<Border>(pairs[3][1]).Opacity);
            Assert.Equal(0, Find<Border>(pairs[3][0]).Opacity);
            Assert.Equal(0, Rotation(pairs[2][0]));
            Assert.Equal("4", Find<TextBlock>("turns").Text);
        }

        [Fact]
        public void LastPairOpensResultWithTimeTurnsAndLevel()
        {
            Tap("easy");
            GamePage game = (GamePage)this.app.RootFrame.Content;
            // Easy has 6 pairs, each matched at once with two taps, so the result gets 6 turns.
            foreach (string[] pair in Pairs())
            {
                Tap(pair[0]);
                Tap(pair[1]);
            }
            ResultPage result = Assert.IsType<ResultPage>(this.app.RootFrame.Content);
            // The expected time is read from the old game page, which still exists after
            // navigation, so the test needs no fixed time.
            Assert.Equal(new Dictionary<string, string> { { "tick", ((TextBlock)game.FindName("tick")).Text }, { "turns", "6" }, { "Level", "Easy" } }, result.NavigationContext.QueryString);
        }

        [Fact]
        public void TickCountsSecondsSinceTheGameBegan()
        {
            Tap("easy");
            // Sleeping just over a second and then pumping once gives the game's timer a due tick,
            // shown as minutes and seconds.
            Thread.Sleep(1200);
            Dispatcher.Pump();
            Assert.Equal("00:01", Find<TextBlock>("tick").Text);
        }

        [Fact]
        public void HomeReturnsToMainPageWhereBackEndsTheApp()
        {
            Tap("easy");
            Tap("home");
            Assert.IsType<MainPage>(this.app.RootFrame.Content);
            // False means the back stack is empty after going home, so the Back key would end the
            // app.
            Assert.False(this.app.RootFrame.PressBack());
        }

        [Theory]
        [InlineData("00:30", "20", "Easy", "GoldMedal.png")]
        [InlineData("01:20", "50", "Medium", "SilverMedal.png")]
        [InlineData("03:00", "90", "Expert", "BronzeMedal.png")]
        public void ResultShowsTimeTurnsAndMedal(string tick, string turns, string level, string medal)
        {
            // Opens the result page directly with a query string; each row pairs a time, a turn
            // count and a level with the medal expected for them.
            this.app.RootFrame.Navigate(new Uri("/ResultPage.xaml?tick=" + tick + "&turns=" + turns + "&Level=" + level, UriKind.Relative));
            Dispatcher.Pump();
            Assert.Equal(new[] { tick, tick, turns, turns }, new[] { "tick", "tickResult", "turns", "turnsResult" }.Select(n => Find<TextBlock>(n).Text));
            Ellipse ellipse = Find<Ellipse>("ellipseResult");
            Assert.Equal("Assets/Images/" + medal, ((BitmapImage)((ImageBrush)ellipse.Fill).ImageSource).UriSource.OriginalString);
            Assert.Equal(1, ellipse.Opacity);
        }

        [Fact]
        public void ResultHomeReturnsToMainPage()
        {
            this.app.RootFrame.Navigate(new Uri("/ResultPage.xaml?tick=00:30&turns=20&Level=Easy", UriKind.Relative));
            Tap("home");
            Assert.IsType<MainPage>(this.app.RootFrame.Content);
        }
    }
}
