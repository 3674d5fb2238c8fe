/*
 * Places a control on a Canvas through the attached Canvas.Left, Canvas.Top and Panel.ZIndex
 * values, and sizes and turns it with a scale-then-rotate render transform about its centre.
 * Because scaling happens about the centre, the Scaled properties convert between the unscaled
 * top-left that X and Y hold and the top-left of the box the control covers on screen.
 * CreateMomentum runs a dispatcher timer that moves and turns the control by shrinking amounts on
 * each tick, and StopMomentum ends it. GenerateData and InitializeFromData carry Scale, Angle, X,
 * Y and Z through a ManipulableImageData, and the virtualized state is only a flag here.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using IXVEVO.Visuals;

namespace IXVEVO.Touch
{
    /// <summary>
    /// A control that lives on a TwoTouchCanvas: X and Y place its unscaled top-left corner on the
    /// canvas, Scale and Angle turn and size it around its centre, Z stacks it. The Scaled values
    /// describe the box it covers once scaled.
    /// </summary>
    public class ManipulableControl : UserControl, IVirtualizable
    {
        /// <summary>
        /// Speed lost per momentum step, so a throw at speed v travels about v*v/(2*2.8).
        /// </summary>
        public const double MOMENTUM_DECELERATION = 2.8;
        /// <summary>
        /// One momentum tick every 16 ms, so a throw advances about sixty times a second.
        /// </summary>
        private const int MOMENTUM_STEP_MS = 16;

        /// <summary>
        /// Defaults to 1.0. OnScaleChanged copies each new value into ScaleXform, so setting Scale
        /// by SetValue, by binding or by InitializeFromData all resize the visual.
        /// </summary>
        public static readonly DependencyProperty ScaleProperty = DependencyProperty.Register("Scale",
            typeof(double), typeof(ManipulableControl), new PropertyMetadata(1.0, OnScaleChanged));

        private readonly ScaleTransform ScaleXform = new ScaleTransform();
        private readonly RotateTransform RotateXform = new RotateTransform();
        private DispatcherTimer MomentumTimer;
        private bool _virtualized;

        public ManipulableControl()
        {
            // Scale comes before rotate in the group, and RenderTransformOrigin (0.5, 0.5) makes
            // both act about the centre, so the layout position that X and Y set stays the
            // unscaled top-left.
            TransformGroup transform = new TransformGroup();
            transform.Children.Add(ScaleXform);
            transform.Children.Add(RotateXform);
            RenderTransform = transform;
            RenderTransformOrigin = new Point(0.5, 0.5);
        }

        private static void OnScaleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ManipulableControl control = (ManipulableControl)d;
            // The same factor is used on both axes, so the control keeps its aspect ratio.
            control.ScaleXform.ScaleX = (double)e.NewValue;
            control.ScaleXform.ScaleY = (double)e.NewValue;
        }

        public virtual double Scale
        {
            get { return (double)GetValue(ScaleProperty); }
            set { SetValue(ScaleProperty, value); }
        }

        public double Angle
        {
            get { return RotateXform.Angle; }
            // The remainder keeps the sign, so 725 is stored as 5 and -370 as -10, and the angle
            // stays between -360 and 360.
            set { RotateXform.Angle = value % 360; }
        }

        public double X
        {
            // Canvas.GetLeft gives NaN when the value was never set, so a fresh control reads as 0
            // and X += d still works.
            get { double x = Canvas.GetLeft(this); return double.IsNaN(x) ? 0 : x; }
            set { Canvas.SetLeft(this, value); }
        }

        public double Y
        {
            get { double y = Canvas.GetTop(this); return double.IsNaN(y) ? 0 : y; }
            set { Canvas.SetTop(this, value); }
        }

        public int Z
        {
            get { return Panel.GetZIndex(this); }
            set { Panel.SetZIndex(this, value); }
        }

        public double ScaledWidth { get { return ActualWidth * Scale; } }
        public double ScaledHeight { get { return ActualHeight * Scale; } }

        public double ScaledX
        {
            // For example, with ActualWidth 200 and Scale 0.5, ScaledWidth is 100 and ScaledX is X
            // + 50, because the shrink takes 50 from each side. The setter below inverts this.
            get { return X + (ActualWidth - ScaledWidth) / 2; }
            set { X = value - (ActualWidth - ScaledWidth) / 2; }
        }

        public double ScaledY
        {
            get { return Y + (ActualHeight - ScaledHeight) / 2; }
            set { Y = value - (ActualHeight - ScaledHeight) / 2; }
        }

        /// <summary>
        /// Throws the control: every step it moves by velocity and turns by angle, both slowing
        /// evenly to a stop. It bounces back from the edges of the (0,0)-bounds box once its
        /// centre is outside and still moving away.
        /// </summary>
        public void CreateMomentum(double angle, Point velocity, Point bounds)
        {
            StopMomentum();
            double speed = Math.Sqrt(velocity.X * velocity.X + velocity.Y * velocity.Y);
            // Steps come from the larger of the speed and the turn, so movement and rotation both
            // reach zero on the same tick. For example, velocity (8, 3) with angle 0 gives a speed
            // of about 8.54 and 4 steps.
            int steps = (int)Math.Ceiling(Math.Max(speed, Math.Abs(angle)) / MOMENTUM_DECELERATION);
            // Zero speed and zero angle start no timer.
            if (steps == 0)
                return;
            double vx = velocity.X, vy = velocity.Y, turn = angle;
            // Each tick takes 1/steps of the start value off, so speed falls in a straight line to
            // zero. With 10 steps the control travels 10+9+…+1 tenths, 5.5 times the start
            // velocity.
            double dvx = vx / steps, dvy = vy / steps, dturn = angle / steps;

            // The timer runs on the control's own dispatcher, so each Tick runs on the UI thread
            // and may set X, Y and Angle.
            MomentumTimer = new DispatcherTimer(DispatcherPriority.Render, Dispatcher);
            MomentumTimer.Interval = TimeSpan.FromMilliseconds(MOMENTUM_STEP_MS);
            MomentumTimer.Tick += delegate
            {
                // This is the centre of the scaled box, without the rotation.
                double centerX = ScaledX + ScaledWidth / 2, centerY = ScaledY + ScaledHeight / 2;
                // A flip happens only while the control is still heading outward, so a control
                // outside the box that is already coming back is not flipped again. dvx flips too,
                // so the slowing still works against the motion.
                if ((centerX < 0 && vx < 0) || (centerX > bounds.X && vx > 0))
                {
                    vx = -vx;
                    dvx = -dvx;
                }
                if ((centerY < 0 && vy < 0) || (centerY > bounds.Y && vy > 0))
                {
                    vy = -vy;
                    dvy = -dvy;
                }
                // The control moves before the velocity is reduced, so the first tick uses the
                // full throw velocity.
                X += vx;
                Y += vy;
                Angle += turn;
                vx -= dvx;
                vy -= dvy;
                turn -= dturn;
                // steps is held by the closure and counts the ticks that remain.
                if (--steps <= 0)
                    StopMomentum();
            };
            MomentumTimer.Start();
        }

        internal void StopMomentum()
        {
            if (MomentumTimer != null)
            {
                MomentumTimer.Stop();
                // Clearing the field makes a second call do nothing.
                MomentumTimer = null;
            }
        }

        public virtual void Virtualize()
        {
            // The base class only records the flag, which IsVirtualized returns.
            _virtualized = true;
        }

        public virtual void UnVirtualize()
        {
            _virtualized = false;
        }

        public bool IsVirtualized()
        {
            return _virtualized;
        }

        public virtual object GenerateData()
        {
            // X and Y pass through their getters, so a control that was never placed is saved at
            // 0, 0.
            return new ManipulableImageData { Scale = Scale, Angle = Angle, X = X, Y = Y, Z = Z };
        }

        public virtual void InitializeFromData(object data)
        {
            // data must be a ManipulableImageData such as GenerateData returns, or the cast fails.
            // Angle passes through its setter, so a saved angle outside ±360 is reduced.
            ManipulableImageData position = (ManipulableImageData)data;
            Scale = position.Scale;
            Angle = position.Angle;
            X = position.X;
            Y = position.Y;
            Z = position.Z;
        }
    }
}
