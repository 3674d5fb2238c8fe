using System;

namespace IXVEVO.PelnoRex.Library.SCHelpers
{
    /// <summary>
    /// A request to the host; Action is what the host should do, such as a URL to open.
    /// </summary>
    public class RequestClass
    {
        public string Action { get; set; }
        public bool Valid { get; set; }
    }

    public class RequestEventArgs : EventArgs
    {
        public RequestClass Message { get; set; }
    }

    /// <summary>
    /// The request as written to the host's Requests folder.
    /// </summary>
    public class Request
    {
        public string Action { get; set; }
    }
}
