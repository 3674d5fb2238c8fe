using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ControlImage
{
    /// <summary>
    /// One note or to-do list pinned on the corkboard (and in the trash and the small and medium
    /// views): the item's picture, its age text and the data object it stands for. Its look is
    /// the implicit style in App.xaml; that template holds the Label CreateCanvasMagnet.
    /// </summary>
    public class ControlStructure : Control
    {
        public object ObjectInstance { get; set; }
        public int ID { get; set; }
        public bool IsToDoList { get; set; }
        public bool IsTrashed { get; set; }
        public bool IsCrumpled { get; set; }

        public ImageSource ControlImageSource
        {
            get { return (ImageSource)GetValue(ControlImageSourceProperty); }
            set { SetValue(ControlImageSourceProperty, value); }
        }
        public static readonly DependencyProperty ControlImageSourceProperty = DependencyProperty.Register("ControlImageSource", typeof(ImageSource), typeof(ControlStructure));

        public string CreatedDurationText
        {
            get { return (string)GetValue(CreatedDurationTextProperty); }
            set { SetValue(CreatedDurationTextProperty, value); }
        }
        public static readonly DependencyProperty CreatedDurationTextProperty = DependencyProperty.Register("CreatedDurationText", typeof(string), typeof(ControlStructure));

        public bool IsSmartLetExists
        {
            get { return (bool)GetValue(IsSmartLetExistsProperty); }
            set { SetValue(IsSmartLetExistsProperty, value); }
        }
        public static readonly DependencyProperty IsSmartLetExistsProperty = DependencyProperty.Register("IsSmartLetExists", typeof(bool), typeof(ControlStructure));

        public bool IsSelectedOnCorkboard
        {
            get { return (bool)GetValue(IsSelectedOnCorkboardProperty); }
            set { SetValue(IsSelectedOnCorkboardProperty, value); }
        }
        public static readonly DependencyProperty IsSelectedOnCorkboardProperty = DependencyProperty.Register("IsSelectedOnCorkboard", typeof(bool), typeof(ControlStructure));

        /// <summary>
        /// Resets the render transform to the group the board and the multi-touch code work on:
        /// translate [0], scale [1], rotate [2], at no offset, full size and no tilt.
        /// </summary>
        public void TransformInk()
        {
            TransformInk(0, 1, 1);
        }

        /// <summary>
        /// The same group with the given tilt (degrees, about RenderTransformOrigin) and scale.
        /// </summary>
        public void TransformInk(double Angle, double XScale, double YScale)
        {
            TransformGroup tg = new TransformGroup();
            tg.Children.Add(new TranslateTransform(0, 0));
            tg.Children.Add(new ScaleTransform(XScale, YScale));
            tg.Children.Add(new RotateTransform(Angle));
            this.RenderTransform = tg;
        }
    }
}
