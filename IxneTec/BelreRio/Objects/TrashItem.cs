using System;

namespace BelreRio.Objects
{
    /// <summary>
    /// One entry of the trash: the trashed object and when it was last updated.
    /// </summary>
    public class TrashItem
    {
        private DateTime _itemUpdatedDate;
        private object _trashObject;

        public DateTime ItemUpdatedDate
        {
            get { return _itemUpdatedDate; }
            set { _itemUpdatedDate = value; }
        }

        public object TrashObject
        {
            get { return _trashObject; }
            set { _trashObject = value; }
        }
    }
}
