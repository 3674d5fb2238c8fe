/*
 * Builds a tinted backdrop with a centred white box that holds the wrapped message above a
 * right-aligned row of buttons. The OK button reports true and the Cancel button reports false
 * through ResultSelected, and then the dialog removes itself from its parent when that parent is a
 * Panel.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace IXVEVO.Visuals
{
    /// <summary>
    /// A message with an OK button (and a Cancel button if given) that darkens the panel it is
    /// added to. Either button raises ResultSelected and takes the box off its panel.
    /// </summary>
    public class DialogBox : UserControl
    {
        public delegate void ResultSelectedHandler(object sender, bool result);
        public event ResultSelectedHandler ResultSelected;

        public DialogBox(string msg, string ok)
            : this(msg, ok, null)
        {
        }

        public DialogBox(string msg, string ok, string cancel)
        {
            // Alpha 0x99 out of 0xFF makes the backdrop about 60% opaque black.
            Background = new SolidColorBrush(Color.FromArgb(0x99, 0, 0, 0));

            StackPanel buttons = new StackPanel();
            buttons.Orientation = Orientation.Horizontal;
            buttons.HorizontalAlignment = HorizontalAlignment.Right;
            buttons.Children.Add(CreateButton(ok, true));
            // Only null leaves out the Cancel button; an empty string still adds one.
            if (cancel != null)
                buttons.Children.Add(CreateButton(cancel, false));

            TextBlock message = new TextBlock();
            message.Text = msg;
            message.TextWrapping = TextWrapping.Wrap;
            // The text wraps at 400 pixels, so long messages do not widen the box past that.
            message.MaxWidth = 400;
            message.Margin = new Thickness(0, 0, 0, 12);

            StackPanel body = new StackPanel();
            body.Children.Add(message);
            body.Children.Add(buttons);

            Border box = new Border();
            box.Background = Brushes.White;
            box.CornerRadius = new CornerRadius(6);
            box.Padding = new Thickness(20);
            box.HorizontalAlignment = HorizontalAlignment.Center;
            box.VerticalAlignment = VerticalAlignment.Center;
            box.Child = body;
            Content = box;
        }

        private Button CreateButton(string text, bool result)
        {
            Button button = new Button();
            button.Content = text;
            button.MinWidth = 75;
            // The left margin spaces the buttons apart, and the row's right alignment pushes them
            // to the right edge.
            button.Margin = new Thickness(6, 0, 0, 0);
            button.Click += delegate
            {
                // The event is raised before removal, so handlers still find the dialog in its
                // panel.
                if (ResultSelected != null)
                    ResultSelected(this, result);
                // A parent that is not a Panel leaves the dialog where it is.
                Panel parent = Parent as Panel;
                if (parent != null)
                    parent.Children.Remove(this);
            };
            return button;
        }
    }
}
