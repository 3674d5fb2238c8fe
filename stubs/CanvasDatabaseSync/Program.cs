// Stand-in for the outside CanvasDatabaseSync.exe, which Canvas starts from its folder after tagging.
// In this suite the tags live in the photos themselves and Canvas's own DatabaseUpdateWorker
// re-indexes them, so there is nothing to sync: the program starts, shows no window and exits.
namespace CanvasDatabaseSync
{
    static class Program
    {
        static void Main()
        {
        }
    }
}
