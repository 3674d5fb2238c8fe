namespace IXVEVO.PelnoRex.Library.SCHelpers
{
    /// <summary>
    /// Kind of host notification carried by AppEventArgs.
    /// </summary>
    public enum AppNotification
    {
        None,
        PanelState,
        SchedulerInvisible,
        SchedulerVisible,
        MinimizeState,
        LargeWindow,
        LargeWindowOnOff
    }

    /// <summary>
    /// Whether the host has selected the app's panel for interaction.
    /// </summary>
    public enum AppInteractiveStates
    {
        None,
        Selected,
        Unselected
    }

    /// <summary>
    /// Minimize state of the host; None when it is not minimized.
    /// </summary>
    public enum TsMinimizeStates
    {
        None,
        Minimized
    }
}
