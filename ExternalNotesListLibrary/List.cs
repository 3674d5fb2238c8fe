/*
 * Holds one list's data as plain string properties so that XmlSerializer can write and read it as
 * XML. Id, X, Y and the two date properties become XML attributes, and the rest become child
 * elements named after each property. No property parses or checks its value, so numbers, flags
 * and dates stay as whatever text the caller stores.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ExternalNotesListLibrary
{
    /// <summary>
    /// With no declared constructor, the compiler's public parameterless one is what XmlSerializer
    /// uses to create instances when reading XML.
    /// </summary>
    [Serializable()]
    public class List
    {
        private string _id;

        /// <summary>
        /// No name is given, so the XML attribute takes the property name, and renaming a property
        /// breaks reading of XML written before.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute()]
        public string Id
        {
            get { return _id; }
            set { _id = value; }
        }

        private string _posX;

        /// <summary>
        /// X and Y are serialized under these property names, not the field names.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute()]
        public string X
        {
            get { return _posX; }
            set { _posX = value; }
        }

        private string _posY;


        [System.Xml.Serialization.XmlAttribute()]
        public string Y
        {
            get { return _posY; }
            set { _posY = value; }
        }

        private string _listCreationDate;

        /// <summary>
        /// Both date properties are plain strings, so nothing here parses or compares them.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute()]
        public string ListCreationDate
        {
            get { return _listCreationDate; }
            set { _listCreationDate = value; }
        }

        private string _listUpdationDate;

        [System.Xml.Serialization.XmlAttribute()]
        public string ListUpdationDate
        {
            get { return _listUpdationDate; }
            set { _listUpdationDate = value; }
        }


        private string _title;

        /// <summary>
        /// From here on each property becomes a child element; a null value is left out of the
        /// output and stays null after reading back.
        /// </summary>
        [System.Xml.Serialization.XmlElement()]
        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }

        private string _author;

        [System.Xml.Serialization.XmlElement()]
        public string Author
        {
            get { return _author; }
            set { _author = value; }
        }

        private string _lastUpadtedBy;

        [System.Xml.Serialization.XmlElement()]
        public string LastUpdatedBy
        {
            get { return _lastUpadtedBy; }
            set { _lastUpadtedBy = value; }
        }

        private string _isTrashed;


        /// <summary>
        /// A string rather than a bool, so any text round-trips unchanged.
        /// </summary>
        [System.Xml.Serialization.XmlElement()]
        public string IsTrashed
        {
            get { return _isTrashed; }
            set { _isTrashed = value; }
        }

        private string _scaleX;

        [System.Xml.Serialization.XmlElement()]
        public string ScaleX
        {
            get { return _scaleX; }
            set { _scaleX = value; }
        }


        private string _scaleY;

        [System.Xml.Serialization.XmlElement()]
        public string ScaleY
        {
            get { return _scaleY; }
            set { _scaleY = value; }
        }

        private string _listImage;

        [System.Xml.Serialization.XmlElement()]
        public string ListImage
        {
            get { return _listImage; }
            set { _listImage = value; }
        }

        private string _isSmartLetExists;

        [System.Xml.Serialization.XmlElement()]
        public string IsSmartLetExists
        {
            get { return _isSmartLetExists; }
            set { _isSmartLetExists = value; }
        }


        private string _toDoItems;

        /// <summary>
        /// A single string, not a collection, so the serializer writes it as one text element.
        /// </summary>
        [System.Xml.Serialization.XmlElement()]
        public string ToDoItems
        {
            get { return _toDoItems; }
            set { _toDoItems = value; }
        }

        private string _top;

      
        [System.Xml.Serialization.XmlElement()]
        public string Top
        {
            get { return _top; }
            set { _top = value; }
        }

        private string _height;

        [System.Xml.Serialization.XmlElement()]
        public string Height
        {
            get { return _height; }
            set { _height = value; }
        }

        private string _width;

        [System.Xml.Serialization.XmlElement()]
        public string Width
        {
            get { return _width; }
            set { _width = value; }
        }

        private string _listDownWardScroll;

        /// <summary>
        /// XML written without this element leaves the property null when read.
        /// </summary>
        [System.Xml.Serialization.XmlElement()]
        public string ListDownwardScrollable
        {
            get { return _listDownWardScroll; }
            set { _listDownWardScroll = value; }
        }

        private string _listUpWardScroll;

        [System.Xml.Serialization.XmlElement()]
        public string ListUpwardScrollable
        {
            get { return _listUpWardScroll; }
            set { _listUpWardScroll = value; }
        }
    }
}
