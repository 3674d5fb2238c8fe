using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace BelreRio.Controls
{
    /// <summary>
    /// Password entry that reads and writes its password as Text and reports edits through
    /// TextChanged, like a TextBox. Its template must hold a PasswordBox named "PART_PasswordBox".
    /// </summary>
    public class CustomizedPasswordBox : Control
    {
        private PasswordBox _pbxPassword;
        private string _text = string.Empty;

        public event TextChangedEventHandler TextChanged;

        public string Text
        {
            get { return _text; }
            set
            {
                _text = value ?? string.Empty;
                // The box raises PasswordChanged, which raises TextChanged; without a template yet,
                // TextChanged is raised here.
                if (_pbxPassword != null)
                {
                    if (_pbxPassword.Password != _text)
                    {
                        _pbxPassword.Password = _text;
                    }
                }
                else
                {
                    RaiseTextChanged();
                }
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (_pbxPassword != null)
            {
                _pbxPassword.PasswordChanged -= new RoutedEventHandler(_pbxPassword_PasswordChanged);
            }
            _pbxPassword = GetTemplateChild("PART_PasswordBox") as PasswordBox;
            if (_pbxPassword != null)
            {
                _pbxPassword.Password = _text;
                _pbxPassword.PasswordChanged += new RoutedEventHandler(_pbxPassword_PasswordChanged);
            }
        }

        private void _pbxPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            _text = _pbxPassword.Password;
            RaiseTextChanged();
        }

        private void RaiseTextChanged()
        {
            if (TextChanged != null)
            {
                TextChanged(this, new TextChangedEventArgs(TextBoxBase.TextChangedEvent, UndoAction.None));
            }
        }
    }
}
