/*
 * Runs a memory-matching game: OnNavigatedTo reads the level, sizes the grid and calls initGame,
 * which fills each cell with a fruit image and a cover drawn on top of it. Tapping a cover goes
 * through Start_Animation. A queue holds the covers that are currently face up, and each one is
 * paired with one of the two card storyboards. A matching pair is hidden and the count of
 * remaining pairs drops by one. When that count reaches zero, the page navigates to the result
 * page with the elapsed time, the turn count and the level in the query string.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using System.Windows.Input;
using System.Collections;
using System.Windows.Threading;

namespace FruitGame
{
    public partial class GamePage : PhoneApplicationPage
    {
        /// <summary>
        /// Pairs a face-up cover with the card storyboard that flipped it, so the storyboard's busy
        /// flag can be checked before the card is turned back.
        /// </summary>
        class BorderStatus
        {
            public Border border { set; get; }
            public Storyboard sb { set; get; }
        }

        /// <summary>
        /// Holds the face-up covers, oldest first; getAvailableSB throws once both card storyboards
        /// are taken, so at most two entries can be queued.
        /// </summary>
        Queue<BorderStatus> queue = new Queue<BorderStatus>();
        private int ROW;
        private int COL;
        /// <summary>
        /// Starts as the number of pairs (ROW*COL/2) and counts down as pairs are matched; zero
        /// ends the game.
        /// </summary>
        private int NUM_OF_IMAGES;

        /// <summary>
        /// Fruit number per cell, from 1 to 20, with each number placed in exactly two cells.
        /// </summary>
        private int[, ] matrixImageNum;
        private Border[,] matrixImage;
        private Border[,] matrixCover;
        private string level;

        private double borderWidth;
        /// <summary>
        /// True while sbRotateCard is still running; Storyboard_Completed clears it, and only then
        /// can Start_Animation turn that card back.
        /// </summary>
        private bool bAnimRotateCard;
        private bool bAnimRotateCard2;

        /// <summary>
        /// Set when the page object is constructed, so the clock counts from then.
        /// </summary>
        DateTime dtStart = DateTime.Now;

        public GamePage()
        {
            InitializeComponent();
            
        }

        private void initTicker()
        {
            // Fires every 1000 ms, so the clock display changes once per second.
            DispatcherTimer dt = new DispatcherTimer();
            dt.Interval = new TimeSpan(0, 0, 0, 0, 1000);
            dt.Tick += new EventHandler(dt_Tick);
            dt.Start();
        }
        /// <summary>
        /// Builds the board; the row and column counts must be set first, which OnNavigatedTo does
        /// before calling this.
        /// </summary>
        private void initGame()
        {
            this.matrixImageNum = new int[ROW, COL];
            this.matrixImage = new Border[ROW, COL];
            this.matrixCover = new Border[ROW, COL];
            this.sbRotateCard.Stop();
            this.sbRotateCard2.Stop();
            this.sbFlipBack.Stop();
            this.sbRotate.Stop();
            this.sbRotate2.Stop();
            // Star sizing splits the grid equally among all rows and columns.
            for (int i = 0; i < ROW; i++)
            {
                this.ContentPanel.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            }
            for (int i = 0; i < COL; i++)
            {
                this.ContentPanel.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            }
            System.Random rand = new System.Random();
            Dictionary<int, int> dicFruit = new Dictionary<int, int>();
            for(int i = 0; i < ROW; i++)
            {
                for (int j = 0; j < COL; j++)
                {
                    int iImageNum = 0;
                    bool bFlag = true;
                    while(bFlag)
                    {
                        // Draws from 1 to 20. A number already used twice is drawn again, and so
                        // is a new number once NUM_OF_IMAGES distinct numbers are in use. For Easy
                        // (12 cells, 6 pairs), six distinct numbers each end up in exactly two
                        // cells.
                        iImageNum = rand.Next(20) + 1;
                        if (dicFruit.ContainsKey(iImageNum))
                        {
                            if(dicFruit[iImageNum] == 2)
                                continue;
                            dicFruit[iImageNum]++;
                            matrixImageNum[i, j] = iImageNum;
                        }
                        else
                        {
                            if(dicFruit.Count == NUM_OF_IMAGES)
                                continue;
                            dicFruit[iImageNum] = 1;
                            matrixImageNum[i, j] = iImageNum;
                        }
                        bFlag = false;
                    }
                    // The image is added before the cover, so the cover comes later in Children
                    // and is drawn over it in the same cell.
                    UIElement ue = createImage(i,j,iImageNum);
                    this.ContentPanel.Children.Add(ue);
                    matrixImage[i, j] = ue as Border;
                    ue = createImage(i, j, 0);
                    this.ContentPanel.Children.Add(ue);
                    matrixCover[i, j] = ue as Border;
                }
            }
        }
        /// <summary>
        /// Shows elapsed time as mm:ss, for example 1 minute 5 seconds as 01:05; after 60 minutes
        /// the display stops changing.
        /// </summary>
        private void dt_Tick(object sender, EventArgs e)
        {
            TimeSpan ts = DateTime.Now.Subtract(dtStart);
            if (ts.TotalMinutes < 60)
            {
                tick.Text = ts.Minutes.ToString("00") + ":" + ts.Seconds.ToString("00");
            }
        }
        /// <summary>
        /// x is the grid row and y the column; an iImageNum of 0 builds a cover, and any other
        /// value builds that fruit's image.
        /// </summary>
        private UIElement createImage(int x, int y, int iImageNum)
        {
            Border b = new Border();
            b.BorderBrush = new SolidColorBrush(Colors.Black);
            b.BorderThickness = new Thickness(5);
            b.Padding = new Thickness(3);
            ImageBrush image = new ImageBrush();
            if (iImageNum != 0)
            {
                // Names encode the cell with two digits each, such as Imagex02y03 for row 2,
                // column 3; storyboards are aimed at these names.
                b.Name = "Imagex" + x.ToString("00") + "y" + y.ToString("00");
                image.ImageSource = new BitmapImage(new Uri("/FruitGame;component/Assets/Images/"+iImageNum+ ".png", UriKind.RelativeOrAbsolute));
            }
            else
            {
                b.Name = "Coverx" + x.ToString("00") + "y" + y.ToString("00");
                image.ImageSource = new BitmapImage(new Uri("/FruitGame;component/Assets/Images/" + "cover.png", UriKind.RelativeOrAbsolute));
                // Only covers react to taps; the handler is removed while a cover is face up and
                // added again when it is turned back.
                b.Tap += new EventHandler<GestureEventArgs>(Start_Animation);
            }
            image.Stretch = Stretch.Fill;
            b.Background = image;
            b.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            b.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
            PlaneProjection pp = new PlaneProjection();
            // Puts the projection's rotation centre on the top edge (relative coordinate 0).
            pp.CenterOfRotationY = 0;
            b.Projection = pp;
            Grid.SetRow(b, x);
            Grid.SetColumn(b, y);
            return b;
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
        }

        private bool isStoryBoardInQ(Storyboard sb)
        { 
            foreach(BorderStatus b in queue)
            {
                if(b.sb.Equals(sb))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Picks whichever card storyboard is not already paired with a queued cover, trying
        /// sbRotateCard first.
        /// </summary>
        private Storyboard getAvailableSB()
        {
            if(!isStoryBoardInQ(this.sbRotateCard))
            {
                return this.sbRotateCard;
            }
            else if(!isStoryBoardInQ(this.sbRotateCard2))
            {
                return this.sbRotateCard2;
            }
            else
                throw new Exception("Bug in logic - Trying to get a third storyboard");
        }
        /// <summary>
        /// Returns false for any storyboard other than the two card storyboards.
        /// </summary>
        private bool isStoryBoardActive(Storyboard sb)
        {
            if (sb.Equals(this.sbRotateCard))
                return bAnimRotateCard;
            else if (sb.Equals(this.sbRotateCard2))
                return bAnimRotateCard2;
            return false;
        }
        private void setStoryBoardActive(Storyboard sb, bool bAnim)
        {
            if (sb.Equals(this.sbRotateCard))
                bAnimRotateCard = bAnim;
            if (sb.Equals(this.sbRotateCard2))
                bAnimRotateCard2 = bAnim;
        }
        private BorderStatus createBorderStatus(Border b)
        {
            BorderStatus bs = new BorderStatus();
            bs.border = b;
            bs.sb = getAvailableSB();
            // Aims the chosen storyboard's first animation at this cover's projection, so the same
            // storyboard can flip different cards.
            Storyboard.SetTarget(bs.sb.Children[0], b.Projection);
            return bs;
        }
        /// <summary>
        /// Flips a cover face up and counts one turn for each flip.
        /// </summary>
        private void createAndEnqUIE(UIElement uie)
        {
            lock (queue)
            {
                BorderStatus bs = createBorderStatus(uie as Border);
                bs.sb.Stop();
                queue.Enqueue(bs);
                bs.sb.Begin();
                // Stops the face-up cover from being tapped again until it is turned back.
                bs.border.Tap -= new EventHandler<GestureEventArgs>(Start_Animation);
                setStoryBoardActive(bs.sb, true);
                // Reads the current turn count from the text block; its text must hold a whole
                // number.
                this.turns.Text = "" + (short.Parse(turns.Text) + 1);
            }
        }
        private void startFlipBackAnim(Border b)
        {
            this.sbFlipBack.Stop();
            Storyboard.SetTargetName(this.sbFlipBack, b.Name);
            Storyboard.SetTarget(this.sbFlipBack.Children[0], b.Projection);
            this.sbFlipBack.Begin();
        }
        /// <summary>
        /// Clears a matched pair: b is the tapped cover and b2 is the face-up one.
        /// </summary>
        private void removeBorder(Border b, Border b2)
        {
            b2.Opacity = 0;
            b.Opacity = 0;
            getUnderlyingImage(b).Opacity = 0;
            getUnderlyingImage(b2).Opacity = 0;
            this.sbRotate.Stop();
            this.sbRotate2.Stop();
            // The rotate storyboards are aimed by name at the images under the two covers.
            Storyboard.SetTargetName(this.sbRotate, getUnderlyingImage(b).Name);
            Storyboard.SetTargetName(this.sbRotate2, getUnderlyingImage(b2).Name);
            this.sbRotate.Begin();
            this.sbRotate2.Begin();
            // Stops both card storyboards; the queue entry for b2 is removed by the caller after
            // this returns.
            this.sbRotateCard.Stop();
            this.sbRotateCard2.Stop();
            NUM_OF_IMAGES--;
            b.Tap -= new EventHandler<GestureEventArgs>(Start_Animation);
            b2.Tap -= new EventHandler<GestureEventArgs>(Start_Animation);
            if (NUM_OF_IMAGES == 0)
            {
                // For example, /ResultPage.xaml?tick=01:05&turns=30&Level=Easy.
                NavigationService.Navigate(new Uri("/ResultPage.xaml?tick="+this.tick.Text+"&turns="+this.turns.Text+"&Level="+this.level, UriKind.RelativeOrAbsolute));
            }
        }
        /// <summary>
        /// Finds the fruit image sharing the cover's grid cell.
        /// </summary>
        private Border getUnderlyingImage(Border b)
        {
            return this.matrixImage[Grid.GetRow(b), Grid.GetColumn(b)];
        }
        private void Start_Animation(object sender, GestureEventArgs e)
        {
            Border b = (Border)sender;
            lock (queue)
            {
                // Two covers are face up, and these two never match, since a match is cleared at
                // once. The tap is ignored until the oldest card's flip animation has finished.
                // Once it has, that card is dequeued and will be turned back, and the tapped cover
                // is compared with the card that stays face up.
                if(queue.Count == 2)
                {
                    BorderStatus bs = queue.Peek();
                    if (!isStoryBoardActive(bs.sb))
                    {
                        queue.Dequeue();
                        bs.border.Tap += new EventHandler<GestureEventArgs>(Start_Animation);
                        bs.sb.Stop();
                        Border b2 = queue.Peek().border;
                        if (matrixImageNum[Grid.GetRow(b), Grid.GetColumn(b)] == matrixImageNum[Grid.GetRow(b2), Grid.GetColumn(b2)])
                        {
                            //remove cover
                            removeBorder(b, b2);
                            // Removes the second card too, so the queue is empty after a match.
                            queue.Dequeue();
                        }
                        else
                        {
                            createAndEnqUIE(b);
                        }
                        startFlipBackAnim(bs.border);
                    }
                }else if(queue.Count == 0)
                {
                    // The cover in row 0, column 1 exists for every level, since each has at least
                    // four columns.
                    this.borderWidth = this.matrixCover[0,1].ActualWidth;
                    createAndEnqUIE(b);
                }
                else
                {
                    // One cover is face up; a match clears both and empties the queue, and
                    // otherwise the tapped cover becomes the second face-up card.
                    Border b2 = queue.Peek().border;
                    if (matrixImageNum[Grid.GetRow(b), Grid.GetColumn(b)] == matrixImageNum[Grid.GetRow(b2), Grid.GetColumn(b2)])
                    {
                        //remove cover
                        removeBorder(b, b2);
                        queue.Dequeue();
                    }
                    else
                    {
                        createAndEnqUIE(b);
                    }
                }
            }
        }
        /// <summary>
        /// Clears the busy flag for the card storyboard whose animation has finished, by matching
        /// the animation's name; other names are ignored.
        /// </summary>
        private void Storyboard_Completed(object sender, EventArgs e)
        {
            if (sender != null)
            {
                DoubleAnimation da = sender as DoubleAnimation;
                switch((String)da.GetValue(FrameworkElement.NameProperty))
                {
                    case "sbRotateCardAnim":
                        setStoryBoardActive(this.sbRotateCard, false);
                        break;
                    case "sbRotateCard2Anim":
                        setStoryBoardActive(this.sbRotateCard2, false);
                        break;
                }
            }
        }

        private void home_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("/MainPage.xaml", UriKind.RelativeOrAbsolute));
        }

        /// <summary>
        /// Rebuilds the page on every navigation to it; without a Level value in the query string,
        /// no board or timer is created.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            this.ContentPanel.Children.Clear();
            this.ContentPanel.RowDefinitions.Clear();
            this.ContentPanel.ColumnDefinitions.Clear();
            InitializeComponent();
            if (NavigationContext.QueryString.TryGetValue("Level", out level))
            {
                if (level.Equals("Easy"))
                {
                    // Easy is 3x4 (6 pairs) and Medium is 4x5 (10 pairs); any other level value
                    // gives 4x7 (14 pairs). Each board needs at most 14 of the 20 fruit numbers.
                    ROW = 3;
                    COL = 4;
                }
                else if (level.Equals("Medium"))
                {
                    ROW = 4;
                    COL = 5;
                }
                else
                {
                    ROW = 4;
                    COL = 7;
                }
                NUM_OF_IMAGES = (COL*ROW) /2;
                initTicker();
                initGame();
            }

        }

    }
}
