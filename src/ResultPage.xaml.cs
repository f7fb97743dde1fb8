/*
 * Shows the finished game's time and turn count and awards a medal. The time, turns and level must
 * all be in the query string, otherwise nothing is shown. The time text is turned into seconds,
 * and each level has its own limits. Gold needs both turns and seconds strictly under that level's
 * gold limits; otherwise silver needs both under the silver limits, and anything else gets bronze.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Media;

namespace FruitGame
{
    public partial class ResultPage : PhoneApplicationPage
    {
        public ResultPage()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            string gameTickTime;
            string gameTurns;
            string gameLevel;
            if((NavigationContext.QueryString.TryGetValue("tick", out gameTickTime))
                && NavigationContext.QueryString.TryGetValue("turns", out gameTurns)
                && NavigationContext.QueryString.TryGetValue("Level", out gameLevel))
            {
                this.turnsResult.Text = gameTurns;
                this.turns.Text = gameTurns;
                this.tickResult.Text = gameTickTime;
                this.tick.Text = gameTickTime;
                // Expects the time as mm:ss.
                string[] arrTickTime = gameTickTime.Split(':');
                // For example, 01:05 becomes 1*60+5 = 65 seconds.
                long totalTickTime = Int16.Parse(arrTickTime[0]) * 60 + Int16.Parse(arrTickTime[1]);
                if (gameLevel.Equals("Easy"))
                {
                    // For Easy, 30 turns in 50 seconds fails gold (30 is not under 25) but meets
                    // silver (30 < 40 and 50 < 65).
                    if (Int16.Parse(gameTurns) < 25 && totalTickTime < 45)
                    {
                        loadImage("Assets/Images/GoldMedal.png");
                    }else if (Int16.Parse(gameTurns) < 40 && totalTickTime < 65)
                    {
                        loadImage("Assets/Images/SilverMedal.png");
                    }else
                    {
                        loadImage("Assets/Images/BronzeMedal.png");
                    }
                }else if (gameLevel.Equals("Medium"))
                {
                    // Medium limits: gold under 40 turns and 70 seconds, silver under 60 turns and
                    // 100 seconds.
                    if (Int16.Parse(gameTurns) < 40 && totalTickTime < 70)
                    {
                        loadImage("Assets/Images/GoldMedal.png");
                    }
                    else if (Int16.Parse(gameTurns) < 60 && totalTickTime < 100)
                    {
                        loadImage("Assets/Images/SilverMedal.png");
                    }
                    else
                    {
                        loadImage("Assets/Images/BronzeMedal.png");
                    }
                }else
                {
                    // Any level other than Easy or Medium: gold under 60 turns and 110 seconds,
                    // silver under 80 turns and 150 seconds.
                    if (Int16.Parse(gameTurns) < 60 && totalTickTime < 110)
                    {
                        loadImage("Assets/Images/GoldMedal.png");
                    }
                    else if (Int16.Parse(gameTurns) < 80 && totalTickTime < 150)
                    {
                        loadImage("Assets/Images/SilverMedal.png");
                    }
                    else
                    {
                        loadImage("Assets/Images/BronzeMedal.png");
                    }
                }
                
                
                
            }
        }

        /// <summary>
        /// Fills the result ellipse with the medal image and then starts the ellipse storyboard.
        /// </summary>
        private void loadImage(String image)
        {
            ImageBrush bgBrush = new ImageBrush();
            bgBrush.ImageSource = new BitmapImage(new Uri(image, UriKind.RelativeOrAbsolute ));
            this.ellipseResult.Fill = bgBrush;
            this.sbEllipse.Begin();
        }

        private void home_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("/MainPage.xaml", UriKind.RelativeOrAbsolute));
        }
    }
}
