using System;
using System.Collections.Generic;

namespace BelreRio.Classes
{
    /// <summary>
    /// Base of the mail senders: sends a note, list or event to an address and checks an account.
    /// </summary>
    public abstract class SendMail
    {
        /// <summary>
        /// What happened to the object being sent.
        /// </summary>
        public enum ObjectStatus
        {
            Add,
            Update,
            Delete
        }

        /// <summary>
        /// Kind of object being sent. List is the to-do list, the same as ToDoList.
        /// </summary>
        public enum ObjectType
        {
            Note,
            ToDoList,
            List = ToDoList,
            Event
        }

        public abstract bool SendEmail(String MailTo, List<Object> Attachment);

        public abstract bool SendEmail(String MailTo, Object Attachment, ObjectStatus AttachmentStatus, ObjectType AttachmentType, string AttachmentPath);

        public abstract bool AuthenicateUser(string provider, int port, string username, string password);

        public abstract bool AuthenicateUser(string provider, int port, string username, string password, bool boolIsSLLEnable);
    }
}
