using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Gnss;

namespace ReceiverControls
{
    /// <summary>
    /// Interaction logic for Compass.xaml
    /// </summary>
    public partial class Compass
    {
        private double prevHeading;
        private int headingK; // Used to rotate compass continuously and avoid turns around (for example 0->350->0) 

        public Compass()
        {
            InitializeComponent();
        
            //Draw dots and lines along circle
            for (int i = 0; i < 360; i++)
            {
                Path pth = new Path
                {
                    Width = 0.5,
                    Height = 8,
                    Fill = Brushes.Black,
                    Stroke = Brushes.Black,
                    Stretch = Stretch.Fill,
                    Data = Geometry.Parse("M0,0 L1,1")
                };
                // The 10-degree check must come after the 5-degree one. That way multiples of 10
                // end up 20 high, multiples of 5 are 14 high, and every other degree stays 8 high.
                if (i % 5 == 0)
                {
                    pth.Height = 14;
                }
                if (i % 10 == 0)
                {
                    pth.Height = 20;
                }
                panel.Children.Add(pth);
            }
        }

        private void UserControlDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
            {
                return;
            }

            // A DataContext that is not an orientation (e.g. the inherited receiver model) is
            // ignored.
            var orientInfo = e.NewValue as IOrientationInfo;
            if (orientInfo == null)
            {
                return;
            }
            Rotate(orientInfo.Heading);
        }

        /// <summary>
        /// Rotates compass at heading angle
        /// </summary>
        /// <param name="orientHeading">current heading angle to which compass should be rotated</param>
        private void Rotate(double orientHeading)
        {
            // Unwraps the heading so the dial takes the short way round. From 350 to 10 the delta
            // is -340, so headingK goes up by one and the target becomes -(360 + 10) = -370. From
            // the previous -350 that is a 20 degree turn instead of 340.
            var delta = orientHeading - prevHeading;
            if (delta > 180)
            {
                headingK--;
            }
            if (delta < -180)
            {
                headingK++;
            }
            prevHeading = orientHeading;

            // The grid turns by minus the unwrapped heading, so it rotates against the heading.
            var heading = -1 * (headingK * 360 + orientHeading);

            //Create animation with half a second duration for rotation
            var animation = new DoubleAnimationUsingKeyFrames() { Duration = TimeSpan.FromSeconds(0.5) };
            // There is only one key frame, so each animation starts from the angle currently
            // shown, even if it interrupts a previous rotation.
            animation.KeyFrames.Add(new LinearDoubleKeyFrame(heading, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.5))));
            Storyboard.SetTargetName(animation, "AnimatedRotateTransform");
            Storyboard.SetTargetProperty(animation, new PropertyPath(RotateTransform.AngleProperty));
            
            // Configure the storyboard to rotate the compass.
            var storyboard = new Storyboard { Children = { animation } };
            
            // Begin storyboard with rotation transform animation
            storyboard.Begin(this);
        }
        
        public void SetImage(string path)
        {
            // The path must be an absolute URI, because a relative string makes the Uri
            // constructor throw.
            compassIm.Source = new BitmapImage(new System.Uri(path));
            compassIm.Visibility = Visibility.Visible;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Rotate(154);
        }

        private void Clear_Click(object sender, RoutedEventArgs e)
        {
            Rotate(0);
        }
    }
}
