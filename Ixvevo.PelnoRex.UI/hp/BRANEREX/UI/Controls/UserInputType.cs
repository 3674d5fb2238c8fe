/*
 * Enumerates kinds of user input; Undefined is the zero, default value.
 */
namespace hp.BRANEREX.UI.Controls
{
    public enum UserInputType
    {
        Undefined,
        MouseWheel,
        MouseLeftButtonUp,
        Keyboard
    }
}
