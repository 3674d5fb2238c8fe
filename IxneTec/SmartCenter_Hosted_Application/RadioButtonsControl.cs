using System.Windows.Controls;

namespace SmartCenter_Hosted_Application
{
    /// <summary>
    /// The main navigation of the large view: a button whose template holds the radio buttons
    /// Notes, Audio, Video and ToDo. Their clicks bubble to this button's Click, where
    /// e.OriginalSource tells which one was pressed.
    /// </summary>
    public class RadioButtonsControl : Button
    {
    }
}
