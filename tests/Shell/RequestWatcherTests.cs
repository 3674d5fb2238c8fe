using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using hp.SmartCenter.AmsRuntime;
using IXVEVO.PelnoRex.Library.SCHelpers;
using Xunit;

namespace Tests.Shell
{
    /// <summary>
    /// The shell carries out the requests hosted programs write into its Requests folder, in the
    /// shape the host library's SmartCenter.Request writes them (a Request, UTF-16).
    /// </summary>
    public class RequestWatcherTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "Requests_" + Guid.NewGuid().ToString("N"));

        public RequestWatcherTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        // Written beside the folder and moved in whole: on Linux a share mode is taken after the
        // open, so the watcher could otherwise lock the file before the writer does.
        private string WriteRequest(string name, string action)
        {
            string written = Path.Combine(_dir, "..", Path.GetFileName(_dir) + name);
            using (var writer = new StreamWriter(written, false, Encoding.Unicode))
            {
                new XmlSerializer(typeof(Request)).Serialize(writer, new Request { Action = action });
            }
            string path = Path.Combine(_dir, name);
            File.Move(written, path);
            return path;
        }

        // An action that leaves a mark when it is started.
        private string MarkingAction(string mark)
        {
            string script = Path.Combine(_dir, Guid.NewGuid().ToString("N") + ".sh");
            File.WriteAllText(script, "#!/bin/sh\ntouch '" + mark + "'\n");
            File.SetUnixFileMode(script, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            return script;
        }

        private static bool Eventually(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++)
            {
                Thread.Sleep(100);
            }
            return condition();
        }

        [Fact]
        public void RequestsAtStartAndWhileRunningAreStartedAndDeleted()
        {
            string before = Path.Combine(_dir, "before.mark"), after = Path.Combine(_dir, "after.mark");
            string first = WriteRequest("first.xml", MarkingAction(before));

            var watcher = new RequestWatcher(_dir);
            string second = WriteRequest("second.xml", MarkingAction(after));

            Assert.True(Eventually(() => File.Exists(before) && File.Exists(after)));
            Assert.True(Eventually(() => !File.Exists(first) && !File.Exists(second)));
            GC.KeepAlive(watcher);
        }

        [Fact]
        public void UnreadableAndUnstartableRequestsAreDeleted()
        {
            string notARequest = Path.Combine(_dir, "broken.xml");
            File.WriteAllText(notARequest, "<NotARequest/>");
            string missing = WriteRequest("missing.xml", Path.Combine(_dir, "no-such-program"));

            var watcher = new RequestWatcher(_dir);

            Assert.False(File.Exists(notARequest));
            Assert.False(File.Exists(missing));
            GC.KeepAlive(watcher);
        }
    }
}
