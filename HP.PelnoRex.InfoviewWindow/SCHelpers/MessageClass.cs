using System;

namespace IXVEVO.PelnoRex.Library.SCHelpers
{
    /// <summary>
    /// A notification an app hands to the host.
    /// </summary>
    public class MessageClass
    {
        public DateTime Expiration { get; set; }
        public string Icon { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
        public bool Valid { get; set; }
    }

    public class MessageEventArgs : EventArgs
    {
        public MessageClass Message { get; set; }
    }

    /// <summary>
    /// The notification as written to the host's Messages folder.
    /// </summary>
    public class Message
    {
        public DateTime Expiration { get; set; }
        public string Icon { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
    }
}
