/*
 * Sends notes, to-do lists and event files by SMTP with the mail settings stored for
 * CommonDataFunctions.familyID, and checks mail account settings. SendEmail reads those settings,
 * picks one of two setting sets by object type, and builds the message from localized resource
 * text. It then hands the message to a new thread running SendMailThread, so its true result only
 * means the message was queued. SendMailThread and both AuthenicateUser overloads turn failures
 * into localized messages and pass them through the private RaiseError event, which runs on the UI
 * dispatcher and ends in CommonControls.Common.HandleError. The smtpClient field is shared state:
 * SendEmail assigns it and the worker thread reads it when it sends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net.Mail;
using System.Net;
using System.Text.RegularExpressions;
using System.Net.Sockets;
using System.IO;
using LorvoVan.Common;
using System.Collections.Specialized;
using BelreRio.Net.Mail;
using System.Threading;
using BelreRio.CommonControls;
using BelreRio.DAL.User;
using BelreRio.Objects;
using System.Windows;
using BelreRio.DAL.Common;
using BelreRio.DAL.Notes;
using BelreRio.DAL.ToDoList;

namespace BelreRio.Classes
{
    /// <summary>
    /// Failures while sending or checking accounts are logged and reported through the RaiseError
    /// event instead of propagating; SendEmail with an attachment path and both AuthenicateUser
    /// overloads return false for them.
    /// </summary>
    public class MailToGoogle : SendMail
    {
        /// <summary>
        /// The event argument is typed as object so it can be the single argument of
        /// Dispatcher.Invoke; the handler casts it back, so anything raised must be an Exception or
        /// that cast throws.
        /// </summary>
        private delegate void raiseError(object ex);
        event raiseError RaiseError;
        /// <summary>
        /// Assigned by each SendEmail call that passes the provider check and read later by
        /// SendMailThread; it stays null until the first such call.
        /// </summary>
        SmtpClientEx smtpClient;
        /// <summary>
        /// Subscribing here means the RaiseError != null checks below pass for every instance made
        /// through this constructor.
        /// </summary>
        public MailToGoogle()
        {
            RaiseError += new raiseError(MailToGoogle_RaiseError);
        }

        /// <summary>
        /// Runs on the UI thread because every raise in this class goes through
        /// Application.Current.Dispatcher.Invoke, and every raise passes an Exception, so the cast
        /// holds.
        /// </summary>
        void MailToGoogle_RaiseError(Object ex)
        {
            CommonControls.Common.HandleError((Exception)ex, this);
        }

        public override bool SendEmail(String MailTo, List<Object> Attachment)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Returns false when no provider is configured or when building the message throws, for
        /// example on non-numeric port text, a malformed sender or recipient address, or a missing
        /// attachment file. Otherwise it returns true right after starting the send thread, and
        /// later SMTP failures reach the user only through RaiseError.
        /// </summary>
        public override bool SendEmail(String MailTo, Object Attachment, ObjectStatus AttachmentStatus, ObjectType AttachmentType, string AttachmentPath)
        {
            try
            {
                DAL.User.UserInteraction objUser = DAL.User.UserInteraction.Instance;
                // If the lookup returns null, the first property read below throws and the catch
                // returns false.
                UserObject userDetails=objUser.GetUserDetails(DAL.Common.CommonDataFunctions.familyID);
                string provider=string.Empty;
                string username=string.Empty;
                string password = string.Empty;
                string port = string.Empty;
                bool _isSLLEnable=true;
                // Event objects take the plain provider settings; every other type switches to the
                // Calendar* settings when IsSameAsCalendarSetting is set, and otherwise uses the
                // same plain settings.
                if (AttachmentType == ObjectType.Event)
                {
                    provider = userDetails.Provider;
                    username = userDetails.UserNameForMail;
                    password = userDetails.Password;
                    port = userDetails.Port;
                    _isSLLEnable = userDetails.IsCalSSLEnable;
                }
                else
                {
                    if (userDetails.IsSameAsCalendarSetting)
                    {
                        provider = userDetails.CalendarProvider;
                        username = userDetails.CalendarUserNameforMail;
                        password = userDetails.CalendarUserPassword;
                        port = userDetails.CalendarPort;
                        _isSLLEnable = userDetails.IsCalSSLEnable;
                    }
                    else
                    {
                        provider = userDetails.Provider;
                        username = userDetails.UserNameForMail;
                        password = userDetails.Password;
                        port = userDetails.Port;
                        _isSLLEnable = userDetails.IsSSLEnable;
                    }

                }
                // The account user name is both the From address and the name put into the body
                // text, so it must be a full mail address or MailAddress throws below.
                string sender = username;
                // An unset provider ends the call with false before any client is made, so
                // smtpClient keeps whatever an earlier call assigned.
                if (provider == null || provider == string.Empty)
                {
                    return false;
                }
                else
                {
                    // Convert.ToInt32 turns a null port into 0 and throws FormatException on
                    // non-numeric text, which the outer catch logs and turns into false.
                    smtpClient = new SmtpClientEx(provider, Convert.ToInt32(port));
                }
                NetworkCredential loginInfo = new NetworkCredential(username, password);
                // SSL follows the _isSLLEnable value chosen above.
                smtpClient.EnableSsl = _isSLLEnable;
                smtpClient.UseDefaultCredentials = false;
                smtpClient.Credentials = loginInfo;
                MailMessage msg = new MailMessage();
                msg.From = new MailAddress(sender);
                msg.To.Add(MailTo);
                // Only the exact empty string skips the attachment; a null path reaches the
                // Attachment constructor, which throws, and the catch returns false.
                if (AttachmentPath != string.Empty)
                {
                    Attachment attachment;
                    // Event files let Attachment infer the media type from the file name; every
                    // other attachment is labelled image/jpeg whatever its content.
                    if (AttachmentType == ObjectType.Event)
                    {
                        attachment = new Attachment(AttachmentPath);
                    }
                    else
                    {
                        attachment = new Attachment(AttachmentPath, "image/jpeg");
                    }
                    msg.Attachments.Add(attachment);
                }
                // Subject and body get Encoding.Default for every UI language except the eight
                // listed: "en" or "de" get Encoding.Default, while "ja" or "pl" keep the encodings
                // MailMessage starts with.
                if (System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower() != "ru" &&
                    System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower() != "th" &&
                    System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower() != "bg" &&
                    System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower() != "el" &&
                    System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower() != "ko" &&
                    System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower() != "ja" &&
                    System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower() != "zh" &&
                    System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLowerInvariant() != "pl")
                {
                        msg.SubjectEncoding =
                          System.Text.Encoding.Default;
                        msg.BodyEncoding =
                          System.Text.Encoding.Default;
                }
                // Event and any other type match neither branch, so those messages carry no
                // subject or body, only the attachment.
                if (AttachmentType == ObjectType.Note)
                {
                    // An Attachment that is not a NoteObject makes this cast throw, which the
                    // catch treats as a setup failure and answers with false.
                    NoteObject badge = (NoteObject)Attachment;
                    // The resource text may contain the token strSender, which is replaced by the
                    // sender address; the trailing "." or ":" depends on whether note text
                    // follows.
                    string strBody = (string)Application.Current.FindResource("MAIL_BodyNoteLine1");

                    if (strBody.Contains("strSender"))
                    {
                        strBody=strBody.Replace("strSender", sender);
                    }
                    // With sender S, recipient R and empty note text the body is the MAIL_From
                    // text plus " S", a newline, the MAIL_To text plus " R", a blank line, then
                    // the intro ending in "."; with note text the intro ends in ":" and is
                    // followed by a blank line, the text and a newline.
                    if (String.IsNullOrEmpty(badge.NoteText))
                    {
                        strBody = strBody + ".";
                        msg.Subject = (string)Application.Current.FindResource("MAIL_Sub_Note");
                        msg.Body = (string)Application.Current.FindResource("MAIL_From") + " " + sender + Environment.NewLine + (string)Application.Current.FindResource("MAIL_To")
                                                                 + " " + MailTo +
                                              Environment.NewLine + Environment.NewLine + strBody;
                    }
                    else
                    {
                        strBody = strBody + ":";
                        msg.Subject = (string)Application.Current.FindResource("MAIL_Sub_Note");
                        msg.Body = (string)Application.Current.FindResource("MAIL_From") + " " + sender + Environment.NewLine + (string)Application.Current.FindResource("MAIL_To")
                                                                 + " " + MailTo +
                                              Environment.NewLine + Environment.NewLine + strBody + Environment.NewLine + Environment.NewLine + badge.NoteText + Environment.NewLine;
                    }
                    // When an image was attached, a resource line mentioning it is appended after
                    // the text.
                    if (AttachmentPath != string.Empty)
                    {
                        msg.Body = msg.Body + Environment.NewLine + (string)Application.Current.FindResource("EM_chbNote");
                    }
                }
                else if (AttachmentType == ObjectType.ToDoList)
                {
                    ToDoListObject toDoList = (ToDoListObject)Attachment;

                    #region Todo List Contents
                    // Keeps one line per item that has a title, is not trashed and has an Id above
                    // 0. For example, items (Id 3 "Milk"), (Id 4 ""), (Id 0 "Eggs") give just
                    // "Milk" plus a newline.
                    int count = toDoList.ItemList.Count;

                    int Total_Items = 0;
                    string Item_list = string.Empty;

                    for (int index = 0; index < count; index++)
                    {
                        ToDoItemObject item = toDoList.ItemList[index];
                        if (!String.IsNullOrEmpty(item.Title) && !item.IsTrashed && item.Id > 0)
                        {
                            Item_list = Item_list + item.Title + Environment.NewLine;
                            Total_Items++;
                        }
                    }
                    #endregion

                    string strBody = (string)Application.Current.FindResource("MAIL_BodyToDoLine1");
                    if (strBody.Contains("strSender"))
                    {
                        strBody = strBody.Replace("strSender", sender);
                    }
                    msg.Subject = (string)Application.Current.FindResource("MAIL_Sub_List");
                    // An empty Item_list, meaning no item passed the filter, ends the intro with
                    // "." and adds no list; otherwise ":" and the list follow after a blank line.
                    if (string.IsNullOrEmpty(Item_list))
                    {
                        strBody = strBody + ".";
                        msg.Body = (string)Application.Current.FindResource("MAIL_From") + " " + sender + Environment.NewLine + (string)Application.Current.FindResource("MAIL_To")
                                                                 + " " + MailTo +
                                              Environment.NewLine + Environment.NewLine + strBody;
                    }
                    else
                    {
                        strBody = strBody + ":";
                        msg.Body = (string)Application.Current.FindResource("MAIL_From") + " " + sender + Environment.NewLine + (string)Application.Current.FindResource("MAIL_To")
                                                                 + " " + MailTo +
                                              Environment.NewLine + Environment.NewLine + strBody + Environment.NewLine + Environment.NewLine + Item_list + Environment.NewLine;
                    }
                    if (AttachmentPath != string.Empty)
                    {
                        msg.Body = msg.Body + Environment.NewLine + (string)Application.Current.FindResource("EM_chbList");
                    }
                }
                // A new Thread is a foreground thread by default, so the process stays alive until
                // the send finishes; msg is handed over as the start argument and is disposed by
                // SendMailThread, not here.
                Thread requestThread = new Thread(SendMailThread);
                requestThread.Start(msg);
            }
            catch (Exception dataEx)
            {
                // Setup failures log the original exception and pass that same exception, not a
                // localized message, to RaiseError.
                LorvoVan.Common.ExceptionLogger.AppendToLog(dataEx);
                if (RaiseError != null)
                {
                    // Invoke runs the handler on the UI thread and blocks until it returns, so
                    // false comes back only after HandleError has run.
                    Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, this.RaiseError, dataEx);
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Worker-thread body: sends msg, turns any failure into a localized message raised on the
        /// UI thread, and in every case disposes msg and removes the attached file copy.
        /// </summary>
        void SendMailThread(Object MailMsg)
        {
            // The cast relies on the start argument being a MailMessage, which is what SendEmail
            // passes.
            MailMessage msg = (MailMessage)MailMsg;
            try
            {
                try
                {
                // Send uses the smtpClient field as it stands when this line runs.
                smtpClient.Send(msg);
                }
                catch (SmtpException ex)
                {
                    // This empty Exception is replaced by each branch below, except for an inner
                    // FormatException on a machine whose name is purely alphanumeric; in that case
                    // this empty Exception is what gets raised.
                    Exception error = new Exception();
                    LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
                    // An inner exception decides the message before the status code is looked at.
                    // An inner WebException with ConnectFailure or ConnectionClosed gives
                    // ERR_MailFailConnection, and other WebException statuses give
                    // ERR_MailFailSMTP, whatever StatusCode says. Without an inner exception,
                    // GeneralFailure, ServiceNotAvailable and LocalErrorInProcessing map to
                    // ERR_MailFailSMTP; mailbox busy, unavailable or full map to ERR_MailFailHost;
                    // ClientNotPermitted and MustIssueStartTlsFirst map to ERR_SendMailFailure;
                    // anything else maps to ERR_MailFailSMTP.
                    if (ex.InnerException != null)
                    {
                        LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
                        if (ex.InnerException is System.Net.WebException)
                        {
                            System.Net.WebException innerEx = (System.Net.WebException)ex.InnerException;

                            if (innerEx.Status == WebExceptionStatus.ConnectFailure || innerEx.Status == WebExceptionStatus.ConnectionClosed)
                            {
                                error = new SmtpException((string)Application.Current.FindResource("ERR_MailFailConnection"));
                                LorvoVan.Common.ExceptionLogger.AppendToLog(error);

                            }
                            else
                            {
                                error = new SmtpException((string)Application.Current.FindResource("ERR_MailFailSMTP"));
                                LorvoVan.Common.ExceptionLogger.AppendToLog(error);
                            }
                        }
                        else if (ex.InnerException is System.FormatException)
                        {
                            LorvoVan.Common.ExceptionLogger.AppendToLog(ex);

                            // Only a machine name holding a character outside A-Z, a-z and 0-9,
                            // such as "PC_01" or "PC-1", produces ERR_MailSendingFailure here.
                            string machineName = System.Environment.MachineName;
                            Regex re = new Regex("[^a-zA-Z0-9]");
                            if (re.IsMatch(machineName))
                            {
                                error = new SmtpException((string)Application.Current.FindResource("ERR_MailSendingFailure"));
                                LorvoVan.Common.ExceptionLogger.AppendToLog(error);
                            }
                        }
                    }
                    else if (ex.StatusCode == SmtpStatusCode.GeneralFailure || ex.StatusCode == SmtpStatusCode.ServiceNotAvailable ||
                        ex.StatusCode == SmtpStatusCode.LocalErrorInProcessing)
                    {
                        error = new SmtpException((string)Application.Current.FindResource("ERR_MailFailSMTP"));
                        LorvoVan.Common.ExceptionLogger.AppendToLog(error);
                    }
                    else if (ex.StatusCode == SmtpStatusCode.MailboxBusy || ex.StatusCode == SmtpStatusCode.MailboxUnavailable ||
                        ex.StatusCode == SmtpStatusCode.ExceededStorageAllocation)
                    {
                        error = new SmtpException((string)Application.Current.FindResource("ERR_MailFailHost"));
                        LorvoVan.Common.ExceptionLogger.AppendToLog(error);
                    }
                    else if (ex.StatusCode == SmtpStatusCode.ClientNotPermitted || 
                            ex.StatusCode == SmtpStatusCode.MustIssueStartTlsFirst)
                    {
                        error = new SmtpException((string)Application.Current.FindResource("ERR_SendMailFailure"));
                        LorvoVan.Common.ExceptionLogger.AppendToLog(error);
                    }
                    else
                    {
                        error = new SmtpException((string)Application.Current.FindResource("ERR_MailFailSMTP"));
                        LorvoVan.Common.ExceptionLogger.AppendToLog(error);
                    }
                    if (RaiseError != null)
                    {
                        // Invoke blocks the worker until the UI thread has run the handler; the
                        // finally block runs after that.
                        Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, this.RaiseError, error);
                    }
                }
                catch (System.Net.Sockets.SocketException exSocket)
                {
                    // Here and in the general catch below, only the localized message is logged,
                    // not the original exception.
                    Exception error = new Exception((string)Application.Current.FindResource("ERR_MailFailConnection"));
                    LorvoVan.Common.ExceptionLogger.AppendToLog(error);
                    if (RaiseError != null)
                    {
                        Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, this.RaiseError, error);
                    }
                }
                catch (Exception ex)
                {
                    Exception error = new Exception((string)Application.Current.FindResource("ERR_MailFailSMTP"));
                    LorvoVan.Common.ExceptionLogger.AppendToLog(error);
                    if (RaiseError != null)
                    {
                        Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, this.RaiseError, error);
                    }
                }
            }
            finally
            {
                // Disposing msg first releases the attachment's open file so the delete can
                // succeed. The file removed is ImagesPath plus the attachment's file name: an
                // attachment named note.jpg deletes ImagesPath\note.jpg.
                if (msg.Attachments.Count > 0)
                {
                    string strFileName = CommonDataFunctions.ImagesPath + "\\" + msg.Attachments[0].Name;
                    msg.Dispose();
                    if (File.Exists(strFileName) == true)
                    {
                        File.Delete(strFileName);
                    }
                }
                else
                {
                    msg.Dispose();
                }
            }
        }

        /// <summary>
        /// Checks an account in two steps: a TCP connect to the first DNS address of provider on
        /// port, then a form post of the credentials to the URL in the ClientLoginUrl app setting.
        /// Each failure returns false after raising a localized message. Socket errors give
        /// ERR_MailFailConnection, and a WebException from the post, such as an HTTP error status,
        /// gives ERR_Authentication_Failure. Anything else gives ERR_MailFailSMTP.
        /// </summary>
        public override bool AuthenicateUser(string provider, int port, string username, string password)
        {
            try
            {
                // An empty AddressList makes the index throw IndexOutOfRangeException, which lands
                // in the general catch as ERR_MailFailSMTP.
                IPHostEntry hostEntry = Dns.Resolve(provider);
                IPEndPoint endPoint = new IPEndPoint(hostEntry.AddressList[0], port);
                Socket socket = new Socket(endPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                // Connect throws SocketException when the host is unreachable or nothing accepts
                // on the port; that catch reports ERR_MailFailConnection.
                socket.Connect(endPoint);

                // A missing setting leaves uri null, and UploadValues then throws
                // ArgumentNullException, reported as ERR_MailFailSMTP.
                string uri = System.Configuration.ConfigurationManager.AppSettings["ClientLoginUrl"];
                NameValueCollection parameters = new NameValueCollection();
                parameters.Add("accountType", "HOSTED_OR_GOOGLE");
                parameters.Add("Email", username);
                parameters.Add("Passwd", password);
                // The post carries fixed accountType and service fields, the credentials, and the
                // application name from CommonDataFunctions.strAppName as source.
                parameters.Add("service", "cl");
                parameters.Add("source", CommonDataFunctions.strAppName);
                WebClient client = new WebClient();
                string result = System.Text.Encoding.Default.GetString(client.UploadValues(uri, parameters));
            }
            catch (SmtpException ex)
            {
                // Status codes are mapped as in SendMailThread, falling back to ERR_MailFailSMTP
                // for codes not listed.
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
                Exception error = new Exception();
                if (ex.InnerException != null)
                {
                    LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
                    if (ex.InnerException is System.Net.WebException)
                    {
                        System.Net.WebException innerEx = (System.Net.WebException)ex.InnerException;

                        if (innerEx.Status == WebExceptionStatus.ConnectFailure || innerEx.Status == WebExceptionStatus.ConnectionClosed)
                        {
                            error = new SmtpException((string)Application.Current.FindResource("ERR_MailFailConnection"));
                            LorvoVan.Common.ExceptionLogger.AppendToLog(error);
                        }
                        else
                        {
                            error = new SmtpException((string)Application.Current.FindResource("ERR_MailFailSMTP"));
                            LorvoVan.Common.ExceptionLogger.AppendToLog(error);
                        }
                    }
                    else
                    {
                        Exception error1 = new Exception((string)Application.Current.FindResource("ERR_MailFailSMTP"));
                        LorvoVan.Common.ExceptionLogger.AppendToLog(error1);
                        if (RaiseError != null)
                        {
                            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, this.RaiseError, error1);
                        }
                    }
                }
                else if (ex.StatusCode == SmtpStatusCode.GeneralFailure || ex.StatusCode == SmtpStatusCode.ServiceNotAvailable ||
                    ex.StatusCode == SmtpStatusCode.LocalErrorInProcessing)
                {
                    error = new SmtpException((string)Application.Current.FindResource("ERR_MailFailSMTP"));
                    LorvoVan.Common.ExceptionLogger.AppendToLog(error);
                }
                else if (ex.StatusCode == SmtpStatusCode.MailboxBusy || ex.StatusCode == SmtpStatusCode.MailboxUnavailable ||
                    ex.StatusCode == SmtpStatusCode.ExceededStorageAllocation)
                {
                    error = new SmtpException((string)Application.Current.FindResource("ERR_MailFailHost"));
                    LorvoVan.Common.ExceptionLogger.AppendToLog(error);
                }
                else if (ex.StatusCode == SmtpStatusCode.ClientNotPermitted ||
                            ex.StatusCode == SmtpStatusCode.MustIssueStartTlsFirst)
                {
                    error = new SmtpException((string)Application.Current.FindResource("ERR_SendMailFailure"));
                    LorvoVan.Common.ExceptionLogger.AppendToLog(error);
                }
                else
                {
                    error = new SmtpException((string)Application.Current.FindResource("ERR_MailFailSMTP"));
                    LorvoVan.Common.ExceptionLogger.AppendToLog(error);
                }
                if (RaiseError != null)
                {
                    Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, this.RaiseError, error);
                }
                return false;
            }
            catch (System.Net.Sockets.SocketException exSocket)
            {
                Exception error1 = new Exception((string)Application.Current.FindResource("ERR_MailFailConnection"));
                LorvoVan.Common.ExceptionLogger.AppendToLog(error1);
                if (RaiseError != null)
                {
                    Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, this.RaiseError, error1);
                }
                return false;
            }
            catch (Exception ex)
            {
                // The original exception is logged first; then a localized message chosen by
                // exception type is logged and raised.
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
                if (ex is WebException)
                {
                    Exception error1 = new Exception((string)Application.Current.FindResource("ERR_Authentication_Failure"));
                    LorvoVan.Common.ExceptionLogger.AppendToLog(error1);
                    if (RaiseError != null)
                    {
                        Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, this.RaiseError, error1);
                    }
                }
                else
                {
                    Exception error = new Exception((string)Application.Current.FindResource("ERR_MailFailSMTP"));
                    LorvoVan.Common.ExceptionLogger.AppendToLog(error);
                    if (RaiseError != null)
                    {
                        Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, this.RaiseError, error);
                    }
                }
                return false;
            }
            // Reached only when both the connect and the post completed without throwing.
            return true;
        }

        /// <summary>
        /// Checks the settings by sending a fixed welcome message from the account to itself over a
        /// new SmtpClient. The send runs on the caller's thread and blocks until the server
        /// answers. Returns true only if Send completes; otherwise the failure is logged, raised as
        /// a localized message and answered with false.
        /// </summary>
        public override bool AuthenicateUser(string provider, int port, string username, string password, bool boolIsSLLEnable)
        {
            try
            {
                MailMessage msg = new MailMessage();
                // username is both sender and recipient, so a value that is not a mail address
                // throws FormatException here, reported through the general catch as
                // ERR_MailFailSMTP.
                msg.From = new MailAddress(username);
                msg.To.Add(username);
                // Fixed text, unlike the resource-based text that SendEmail uses.
                msg.Subject = "Welcome to Brightboard Memo";
                StringBuilder strBody = new StringBuilder();
                strBody.Append("Welcome to Brightboard Memo E-Mail notification feature" + System.Environment.NewLine);
                strBody.Append("You just have enabled E-Mail notification support on Brightboard Memo" + System.Environment.NewLine);
                strBody.Append("Please note that all E-Mail notifications will be sent through this account only.");
                msg.Body = strBody.ToString();
                
                // Uses a local client and the port as given, not the smtpClient field, so a check
                // never changes the client a queued send will use.
                SmtpClient objClient = new SmtpClient(provider, port);
                NetworkCredential loginInfo = new NetworkCredential(username, password);
                objClient.EnableSsl = boolIsSLLEnable;
                // Order matters: on SmtpClient, assigning UseDefaultCredentials replaces
                // Credentials, so it is set first and the account credentials after.
                objClient.UseDefaultCredentials = false;
                objClient.Credentials = loginInfo;

                objClient.Send(msg);
            }
            catch (SmtpException ex)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
                // Mapping here differs from SendMailThread in two cases. A connect failure or
                // closed connection gives ERR_SendMailFailure. An inner
                // ArgumentOutOfRangeException gives ERR_Port. Any other inner exception leaves
                // this empty Exception to be raised.
                Exception error = new Exception();
                if (ex.InnerException != null)
                {                 
                    LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
                    if (ex.InnerException is System.Net.WebException)
                    {
                        System.Net.WebException innerEx = (System.Net.WebException)ex.InnerException;

                        if (innerEx.Status == WebExceptionStatus.ConnectFailure || innerEx.Status == WebExceptionStatus.ConnectionClosed)
                        {
                            error = new SmtpException((string)Application.Current.FindResource("ERR_SendMailFailure"));
                            LorvoVan.Common.ExceptionLogger.AppendToLog(error);
                        }
                        else
                        {
                            error = new SmtpException((string)Application.Current.FindResource("ERR_MailFailSMTP"));
                            LorvoVan.Common.ExceptionLogger.AppendToLog(error);
                        }
                    }
                    else
                    {
                        if (ex.InnerException is System.ArgumentOutOfRangeException)
                        {
                            error = new SmtpException((string)Application.Current.FindResource("ERR_Port"));
                            LorvoVan.Common.ExceptionLogger.AppendToLog(error);
                        }
                    }
                }
                else if (ex.StatusCode == SmtpStatusCode.GeneralFailure || ex.StatusCode == SmtpStatusCode.ServiceNotAvailable ||
                    ex.StatusCode == SmtpStatusCode.LocalErrorInProcessing)
                {
                    error = new SmtpException((string)Application.Current.FindResource("ERR_MailFailSMTP"));
                    LorvoVan.Common.ExceptionLogger.AppendToLog(error);
                }
                else if (ex.StatusCode == SmtpStatusCode.MailboxBusy || ex.StatusCode == SmtpStatusCode.MailboxUnavailable ||
                    ex.StatusCode == SmtpStatusCode.ExceededStorageAllocation)
                {
                    error = new SmtpException((string)Application.Current.FindResource("ERR_MailFailHost"));
                    LorvoVan.Common.ExceptionLogger.AppendToLog(error);
                }
                else if (ex.StatusCode == SmtpStatusCode.ClientNotPermitted ||
                            ex.StatusCode == SmtpStatusCode.MustIssueStartTlsFirst)
                {
                    error = new SmtpException((string)Application.Current.FindResource("ERR_SendMailFailure"));
                    LorvoVan.Common.ExceptionLogger.AppendToLog(error);
                }
                else
                {
                    error = new SmtpException((string)Application.Current.FindResource("ERR_MailFailSMTP"));
                    LorvoVan.Common.ExceptionLogger.AppendToLog(error);
                }
                if (RaiseError != null)
                {
                    Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, this.RaiseError, error);
                }
                return false;
            }

            catch (Exception ex)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
                // A WebException outside SmtpException gives ERR_SendMailFailure; anything else,
                // such as a malformed address, gives ERR_MailFailSMTP.
                if (ex is WebException)
                {
                    Exception error = new Exception((string)Application.Current.FindResource("ERR_SendMailFailure"));
                    LorvoVan.Common.ExceptionLogger.AppendToLog(error);
                    if (RaiseError != null)
                    {
                        Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, this.RaiseError, error);
                    }
                }
                else
                {
                    Exception error = new Exception((string)Application.Current.FindResource("ERR_MailFailSMTP"));
                    LorvoVan.Common.ExceptionLogger.AppendToLog(error);
                    if (RaiseError != null)
                    {
                        Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, this.RaiseError, error);
                    }
                }
                return false;
            }
            return true;
        }
    }
}
