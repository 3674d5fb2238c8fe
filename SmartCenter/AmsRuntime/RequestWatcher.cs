namespace hp.SmartCenter.AmsRuntime
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Threading;
    using System.Xml.Serialization;
    using IXVEVO.PelnoRex.Library.SCHelpers;

    /// <summary>
    /// Carries out the requests that hosted programs write through the host library's
    /// SmartCenter.Request: each file in the Requests folder, those already there at start and
    /// those written while the shell runs, has its Action started with the shell and is deleted.
    /// A file that can't be read or started is deleted and skipped.
    /// </summary>
    public class RequestWatcher
    {
        private readonly XmlSerializer _serializer = new XmlSerializer(typeof(Request));
        private readonly FileSystemWatcher _watcher;

        public RequestWatcher(string folder)
        {
            Directory.CreateDirectory(folder);
            _watcher = new FileSystemWatcher(folder, "*.xml");
            _watcher.Created += (sender, e) => CarryOut(e.FullPath);
            _watcher.Changed += (sender, e) => CarryOut(e.FullPath);
            _watcher.EnableRaisingEvents = true;
            foreach (string file in Directory.GetFiles(folder, "*.xml"))
            {
                CarryOut(file);
            }
        }

        /// <summary>
        /// One file at a time: a file's Created and Changed notices come on different threads.
        /// </summary>
        private void CarryOut(string path)
        {
            lock (_serializer)
            {
                Request request = Read(path);
                try
                {
                    if (request != null && !string.IsNullOrEmpty(request.Action))
                    {
                        Process.Start(request.Action);
                    }
                }
                catch (Exception)
                {
                    // Nothing opens the action; the request is dropped.
                }
                try
                {
                    File.Delete(path);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Waits while the writer still holds the file; null when it is gone or not a request.
        /// </summary>
        private Request Read(string path)
        {
            for (int attempt = 0; attempt < 50; attempt++)
            {
                try
                {
                    using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.None))
                    {
                        return (Request)_serializer.Deserialize(stream);
                    }
                }
                catch (FileNotFoundException)
                {
                    return null;
                }
                catch (IOException)
                {
                    Thread.Sleep(100);
                }
                catch (Exception)
                {
                    return null;
                }
            }
            return null;
        }
    }
}
