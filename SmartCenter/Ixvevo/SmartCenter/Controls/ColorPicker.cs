/*
 * Fills the drop-down with one swatch per named colour and keeps the selection and CurrentColor in
 * step both ways. A pick sets CurrentColor, and a CurrentColor set from code or a binding moves
 * the selection. _showingCurrentColor stops that move from being taken for a pick.
 */
namespace Ixvevo.SmartCenter.Controls
{
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Shapes;

    /// <summary>
    /// Drop-down of the named colours for a tile's custom chrome colour. A colour picked by the user
    /// is written to CurrentColor and announced with the bubbling ColorChangedEvent.
    /// </summary>
    public class ColorPicker : ComboBox
    {
        public static readonly RoutedEvent ColorChangedEvent = EventManager.RegisterRoutedEvent("ColorChanged",
            RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ColorPicker));

        public static readonly DependencyProperty CurrentColorProperty = DependencyProperty.Register("CurrentColor", typeof(Color), typeof(ColorPicker),
            new FrameworkPropertyMetadata(Colors.White, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnCurrentColorChanged));

        /// <summary>
        /// True while the selection follows CurrentColor, so that change is not taken for a pick.
        /// </summary>
        private bool _showingCurrentColor;

        public Color CurrentColor
        {
            get { return (Color)GetValue(CurrentColorProperty); }
            set { SetValue(CurrentColorProperty, value); }
        }

        public void LoadColors()
        {
            Clear();
            foreach (PropertyInfo property in typeof(Colors).GetProperties(BindingFlags.Public | BindingFlags.Static))
            {
                Color color = (Color)property.GetValue(null, null);
                // Every item is a Rectangle filled with a SolidColorBrush, and ShowCurrentColor
                // and OnSelectionChanged cast on that, so nothing else may go into Items.
                Items.Add(new Rectangle { Width = 60, Height = 16, Fill = new SolidColorBrush(color), ToolTip = property.Name });
            }
            // Selects the swatch of the colour already held, such as the default White, because it
            // may have been set before the list existed.
            ShowCurrentColor();
        }

        public void Clear()
        {
            // Emptying the list leaves no selected Rectangle, which OnSelectionChanged ignores.
            Items.Clear();
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            var rectangle = SelectedItem as Rectangle;
            if (_showingCurrentColor || rectangle == null)
            {
                return;
            }
            // Setting CurrentColor runs OnCurrentColorChanged, but ShowCurrentColor then finds the
            // selected swatch already equal and returns, so the selection is not rebuilt.
            CurrentColor = ((SolidColorBrush)rectangle.Fill).Color;
            RaiseEvent(new RoutedEventArgs(ColorChangedEvent, this));
        }

        private static void OnCurrentColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ColorPicker)d).ShowCurrentColor();
        }

        private void ShowCurrentColor()
        {
            var selected = SelectedItem as Rectangle;
            if (selected != null && ((SolidColorBrush)selected.Fill).Color == CurrentColor)
            {
                return;
            }
            _showingCurrentColor = true;
            // Clearing first means a colour with no swatch, such as #FF123456, leaves nothing
            // selected while CurrentColor keeps its value.
            SelectedIndex = -1;
            foreach (Rectangle rectangle in Items)
            {
                // The first equal swatch wins, so when two names share one value the earlier
                // property is selected.
                if (((SolidColorBrush)rectangle.Fill).Color == CurrentColor)
                {
                    SelectedItem = rectangle;
                    break;
                }
            }
            _showingCurrentColor = false;
        }
    }
}
