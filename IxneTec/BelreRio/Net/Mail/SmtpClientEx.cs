using System.Net.Mail;

namespace BelreRio.Net.Mail
{
    /// <summary>
    /// SMTP client used for sending notes and lists by e-mail.
    /// </summary>
    public class SmtpClientEx : SmtpClient
    {
        public SmtpClientEx(string host, int port)
            : base(host, port)
        {
        }
    }
}
