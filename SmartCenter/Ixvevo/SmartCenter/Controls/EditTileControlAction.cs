namespace Ixvevo.SmartCenter.Controls
{
    /// <summary>
    /// What EditTileControl's OK does: create a tile or change the selected one.
    /// </summary>
    public enum EditTileControlAction
    {
        New,
        Change
    }
}
