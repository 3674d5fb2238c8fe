namespace BelreRio.Objects
{
    public class ToDoItemObject
    {
        private int _itemId;
        private string _title;
        private bool _completeStatus;
        private bool _isTrashed;
        private int _author;
        /// <summary>
        /// WPF ink strokes for the item; null until assigned.
        /// </summary>
        private System.Windows.Ink.StrokeCollection _strokes;
        private string _strFontType;
        private string _strFontColor;
        private double _itemHeight;
        public int Id
        {
            get
            {
                return _itemId;
            }
            set
            {
                _itemId = value;
            }
        }
        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
            }
        }
        public string FontType
        {
            get
            {
                return _strFontType;
            }
            set
            {
                _strFontType = value;
            }
        }
        public string FontColor
        {
            get
            {
                return _strFontColor;
            }
            set
            {
                _strFontColor = value;
            }
        }
        public bool IsTrashed
        {
            get
            {
                return _isTrashed;
            }
            set
            {
                _isTrashed = value;
            }
        }
        public bool ItemCompletionStatus
        {
            get
            {
                return _completeStatus;
            }
            set
            {
                _completeStatus = value;
            }
        }
        public int Author
        {
            get
            {
                return _author;
            }
            set
            {
                _author = value;
            }
        }
        public System.Windows.Ink.StrokeCollection Strokes
        {
            get
            {
                return _strokes;
            }
            set
            {
                _strokes = value;
            }
        }
        /// <summary>
        /// Stored as given; negative or zero heights are not rejected.
        /// </summary>
        public double ItemHeight
        {
            get
            {
                return _itemHeight;
            }
            set
            {
                _itemHeight = value;
            }
        }
    }
}
