using System.Windows.Controls;

namespace BelreRio.Objects
{
    public class MediumViewDisplayObject : Control
    {
        private object _Control;
        private string _ObjectID;
        private ObjectType _mediumViewDisplayObjectType;

        /// <summary>
        /// A plain property backed by a field, not a dependency property.
        /// </summary>
        public object Content
        {
            get { return _Control; }
            set { _Control = value; }
        }

        public string ObjectID
        {
            get { return _ObjectID; }
            set { _ObjectID = value; }
        }
        #region Enums
        public enum ObjectType
        {
           Note, Todo
        }
        #endregion

        public ObjectType MediumViewDisplayObjectType
        {
            get { return _mediumViewDisplayObjectType; }
            set { _mediumViewDisplayObjectType = value; }
        }
    }
}
