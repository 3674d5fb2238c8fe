/*
 * Draws a ring whose stroke fades from white to transparent and turns it by animating a
 * RotateTransform about its centre. IsVisibleChanged starts an endless one-second turn when the
 * control becomes visible and removes it when hidden.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace hp.SmartCenter.Controls.PixelShader
{
    /// <summary>
    /// A spinning ring shown while the app waits on something; it turns only while visible.
    /// </summary>
    public class WaitIndicator : UserControl
    {
        private readonly RotateTransform Spin = new RotateTransform();

        public WaitIndicator()
        {
            Width = 60;
            Height = 60;
            Ellipse ring = new Ellipse();
            ring.StrokeThickness = 6;
            // The gradient runs along the horizontal axis (angle 0), giving the ring a bright side
            // and a faded side so its turning can be seen.
            ring.Stroke = new LinearGradientBrush(Colors.White, Colors.Transparent, 0);
            // The origin at the ring's centre makes it spin in place rather than about its
            // top-left corner.
            ring.RenderTransformOrigin = new Point(0.5, 0.5);
            ring.RenderTransform = Spin;
            Content = ring;
            IsVisibleChanged += delegate
            {
                if (IsVisible)
                    StartAnimation();
                else
                    StopAnimation();
            };
        }

        public void StartAnimation()
        {
            DoubleAnimation turn = new DoubleAnimation(0, 360, new Duration(TimeSpan.FromSeconds(1)));
            turn.RepeatBehavior = RepeatBehavior.Forever;
            Spin.BeginAnimation(RotateTransform.AngleProperty, turn);
        }

        public void StopAnimation()
        {
            // Passing null removes the animation, and the angle goes back to its base value of 0.
            Spin.BeginAnimation(RotateTransform.AngleProperty, null);
        }
    }
}
