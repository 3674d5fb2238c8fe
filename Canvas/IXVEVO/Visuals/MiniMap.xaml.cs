using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using IXVEVO.Touch;

namespace IXVEVO.Visuals
{
    /// <summary>
    /// makes a consise representation of the TwoTouchCanvas to serve as a map for navigating around
    /// 
    /// </summary>
    public partial class MiniMap : UserControl
    {
        private TwoTouchCanvas _target; //original twotouchcanvas

        public TwoTouchCanvas Target //will need to update map imaging when target is set externally
        {
            get
            {
                return _target;
            }
            set
            {
                // The brush renders the live target, so the map follows later changes to the
                // canvas without being refreshed.
                MapImg.Visual = value; //change image of the map
                _target = value; //set _target
            }
        }

        /// <summary>
        /// inherited constructor
        /// </summary>
        public MiniMap()
        {
            InitializeComponent();
        }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="target">target Twotouchcanvas (or other usercontrol, sure)</param>
        public MiniMap(UserControl target)
        {
            InitializeComponent(); //construct

            // This constructor sets the brush, and sets _target when target is a TwoTouchCanvas.
            MapImg.Visual = target; //make image from target
            _target = target as TwoTouchCanvas;
        }

        private Point PrevMousePoint;

        private void MiniMap_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The start point is also reset on MouseEnter, so a drag that comes in from outside
            // the control does not jump.
            PrevMousePoint = e.GetPosition(this);
        }

        private void MiniMap_MouseMove(object sender, MouseEventArgs e)
        {
            
            if (e.LeftButton == MouseButtonState.Pressed && Target != null)
            {
                double xmove = e.GetPosition(this).X - PrevMousePoint.X;
                double ymove = e.GetPosition(this).Y - PrevMousePoint.Y;
                //ACtualwidth of the view (displayed region of the map)

                foreach (ManipulableControl mc in Target.TouchCanvas.Children)
                {
                    // The map-pixel movement is scaled to canvas units, for example a 10-pixel
                    // drag on a 200-wide map of a 2000-wide canvas moves each child by 100; moving
                    // the children the opposite way pans the view. A map with zero ActualWidth or
                    // ActualHeight gives an infinite or NaN result.
                    mc.X -= xmove * Target.CanvasWidth / Map.ActualWidth;
                    mc.Y -= ymove * Target.CanvasHeight / Map.ActualHeight;
                }
                // Each move is measured from the last move, so the shifts add up to the whole drag
                // without being counted twice.
                PrevMousePoint = e.GetPosition(this);
            }




        }

        private void MiniMap_MouseEnter(object sender, MouseEventArgs e)
        {
            PrevMousePoint = e.GetPosition(this);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Hidden still keeps the map's layout space, unlike Collapsed.
            this.Visibility = Visibility.Hidden;
        }

        
    }
}
