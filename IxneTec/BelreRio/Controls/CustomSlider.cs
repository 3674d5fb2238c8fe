/*
 * Adds a double dependency property, SheenValue, to the standard Slider. It defaults to 0.0, so
 * styles, templates or bindings can use a second value beside Value.
 */
using System.Windows;
using System.Windows.Controls;


namespace BelreRio.Controls
{
    public class CustomSlider : Slider
    {
        public static readonly DependencyProperty SheenValueProperty = DependencyProperty.Register(
            "SheenValue", typeof(double), typeof(CustomSlider),
            new PropertyMetadata(0.0));

        public double SheenValue
        {
            get { return (double)GetValue(SheenValueProperty); }
            set { SetValue(SheenValueProperty, value); }
        }
    }
}
