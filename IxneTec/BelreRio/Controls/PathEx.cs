namespace BelreRio.Controls
{
    /// <summary>
    /// The parent folder of a file browser node: its full path on disk and its path as shown in
    /// the browser tree.
    /// </summary>
    public class PathEx
    {
        public string AbsolutePath;
        public string MappedPath;

        public PathEx(string absolutePath, string mappedPath)
        {
            AbsolutePath = absolutePath;
            MappedPath = mappedPath;
        }
    }
}
