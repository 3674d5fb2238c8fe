/*
 * Plain data record for a to-do list: identifiers, title and name, author, items, assignees,
 * dates, a canvas position and scale, an image, and trash and smart-list flags, each exposed
 * through a get/set property with no checks. Clone returns a shallow copy.
 */
using System;
using System.Collections.Generic;

namespace BelreRio.Objects
{
    public class ToDoListObject: ICloneable
    {
        /// <summary>
        /// Numeric ids and the author default to 0 until assigned.
        /// </summary>
        private int _intlistId = 0;
        private int _intSmartLetlistId = 0;
        private string _strlistTitle;
        private int _intAuthor = 0;
        /// <summary>
        /// Both lists stay null until a list is assigned.
        /// </summary>
        private List<ToDoItemObject> _lstItemList;
        private List<UserObject> _lstAssignTo;
        private int _intEditedByUser = 0;
        /// <summary>
        /// The DateTime fields hold DateTime.MinValue until set.
        /// </summary>
        private DateTime _listUpdatedDate;
        private DateTime _listCreatedDate;
        private string _strlistName;
        double _dblPositionX = 0;
        double _dblPositionY = 0;
        bool _boolIsTrashed = false;
        /// <summary>
        /// The scale factors default to 0, not 1, until set.
        /// </summary>
        double _dblScaleX;
        double _dblScaleY;
        System.Windows.Media.ImageSource _listImage;

        bool _IsSmartLetExists=false;

        public double ScaleX
        {
            get { return _dblScaleX; }
            set { _dblScaleX = value; }
        }
        public double ScaleY
        {
            get { return _dblScaleY; }
            set { _dblScaleY = value; }
        }
        public System.Windows.Media.ImageSource ListImage
        {
            get { return _listImage; }
            set { _listImage = value; }
        }
        public double PositionX
        {
            get { return _dblPositionX; }
            set { _dblPositionX = value; }
        }
        public double PositionY
        {
            get { return _dblPositionY; }
            set { _dblPositionY = value; }
        }
        public bool IsTrashed
        {
            get { return _boolIsTrashed; }
            set { _boolIsTrashed = value; }
        }

        /// <summary>
        /// Unique key for TODO list
        /// </summary>
        public int Id
        {
            get { return this._intlistId; }
            set { this._intlistId = value; }
        }
        /// <summary>
        /// Unique key for Smart let list
        /// </summary>
        public int SmartLetListId
        {
            get { return this._intSmartLetlistId; }
            set { this._intSmartLetlistId = value; }
        }
        public string Title
        {
            get { return this._strlistTitle; }
            set { this._strlistTitle = value; }
        }

        public string Name
        {
            get { return this._strlistName; }
            set { this._strlistName = value; }
        }

        public int Author
        {
            get { return this._intAuthor; }
            set { this._intAuthor = value; }
        }
        public List<ToDoItemObject> ItemList
        {
            get { return this._lstItemList; }
            set { this._lstItemList = value; }
        }
        public List<UserObject> AssignTo
        {
            get { return this._lstAssignTo; }
            set { this._lstAssignTo = value; }
        }

        public DateTime ListCreatedDate
        {
            get { return this._listCreatedDate; }
            set { this._listCreatedDate = value; }
        }
        public DateTime ListUpdatedDate
        {
            get { return this._listUpdatedDate; }
            set { this._listUpdatedDate = value; }
        }
       
        public int ListLastEditedByUser
        {
            get { return this._intEditedByUser; }
            set { this._intEditedByUser = value; }
        }

        public bool IsSmartLetExists
        {
            get { return _IsSmartLetExists; }
            set { _IsSmartLetExists = value; }
        }
        /// <summary>
        /// MemberwiseClone copies field by field: numbers, flags and dates are independent in the
        /// copy, but ItemList, AssignTo and ListImage still refer to the same objects as the
        /// original, so adding an item to the copy's list also changes the original's.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
