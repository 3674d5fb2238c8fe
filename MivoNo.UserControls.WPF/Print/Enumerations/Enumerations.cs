/*
 * Declares internal enumerations for the printing code in one repeated namespace: paper
 * orientation, target application, content kinds, error kinds and scale direction.
 */
using System;

namespace MivoNo.UserControls.WPF.Print.Enumerations
{
    internal enum PaperOrientationEnum
    {
        /// <summary>
        /// Auto is the zero value, so it is the default orientation.
        /// </summary>
        Auto,
        Landscape,
        Portrait
    }
}

namespace MivoNo.UserControls.WPF.Print.Enumerations
{
    internal enum PrintApplicationEnum
    {
        Calendar,
        Notes,
        RecipeBox,
        None
    }
}

namespace MivoNo.UserControls.WPF.Print.Enumerations
{
    internal enum PrintContentEnum
    {
        Visual,
        FlowDocument,
        ImageSource,
        UIElement,
        Uri,
        Unsupported,
    }
}

namespace MivoNo.UserControls.WPF.Print.Enumerations
{
    internal enum PrintExceptionsEnum
    {
        InvalidPrintQueueStatus,
        InvalidPrintTicketStatus,
        InvalidPrintContent
    }
}

namespace MivoNo.UserControls.WPF.Print.Enumerations
{
    internal enum ScaleDirectionEnum
    {
        Horizontal,
        Vertical,
        Both,
        /// <summary>
        /// None is not the zero value, so the default direction is Horizontal.
        /// </summary>
        None
    }
}
