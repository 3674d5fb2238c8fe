namespace IXVEVO.Visuals
{
    /// <summary>
    /// An item that can give up its heavy resources (bitmaps) while out of sight and rebuild them
    /// later, and that can describe itself as data so another instance can take its place.
    /// </summary>
    public interface IVirtualizable
    {
        object GenerateData();
        void InitializeFromData(object data);
        void Virtualize();
        void UnVirtualize();
        bool IsVirtualized();
    }
}
