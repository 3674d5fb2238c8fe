/*
 * Maps one note to XML for XmlSerializer: the identifier, position and two dates become attributes
 * on the note element, and everything else becomes child elements. Every value is a plain string,
 * so numbers, colors, flags and dates travel as text and are neither converted nor checked here.
 */
using System;
using System.Xml.Serialization;

namespace ExternalNotesLibrary
{
    /// <summary>
    /// XmlSerializer needs a public parameterless constructor, which the implicit default
    /// constructor provides. The Serializable attribute only matters to other serializers.
    /// </summary>
    [Serializable]
    public class Note
    {
        /// <summary>
        /// Attribute values sit on the note's own tag, so a missing value leaves that attribute out
        /// rather than writing it empty.
        /// </summary>
        [XmlAttribute]
        public string Id { get; set; }

        [XmlAttribute]
        public string X { get; set; }

        [XmlAttribute]
        public string Y { get; set; }

        [XmlAttribute]
        public string NoteCreationDate { get; set; }

        [XmlAttribute]
        public string NoteUpdationDate { get; set; }

        /// <summary>
        /// Element properties are written as child elements in declaration order, and null values
        /// are omitted.
        /// </summary>
        [XmlElement]
        public string NoteScaleY { get; set; }

        [XmlElement]
        public string NoteScaleX { get; set; }

        [XmlElement]
        public string AuthorName { get; set; }

        [XmlElement]
        public string NoteText { get; set; }

        [XmlElement]
        public string NoteTextColor { get; set; }

        [XmlElement]
        public string NoteFont { get; set; }

        [XmlElement]
        public string NoteBackgroundColor { get; set; }

        [XmlElement]
        public string NoteCreatedByUser { get; set; }

        [XmlElement]
        public string NoteLastEditedBy { get; set; }

        [XmlElement]
        public string NoteState { get; set; }

        [XmlElement]
        public string IsTrashed { get; set; }

        [XmlElement]
        public string StrokeCollection { get; set; }

        [XmlElement]
        public string ImageStrokes { get; set; }

        [XmlElement]
        public string NoteStrokeImage { get; set; }

        [XmlElement]
        public string AudioDuration { get; set; }

        [XmlElement]
        public string VideoDuration { get; set; }

        [XmlElement]
        public string AudioInfo { get; set; }

        [XmlElement]
        public string VideoInfo { get; set; }

        [XmlElement]
        public string ImageInfo { get; set; }

        [XmlElement]
        public string IsSmartLetExists { get; set; }

        [XmlElement]
        public string StopVisibilty { get; set; }

        [XmlElement]
        public string IsChecked { get; set; }

        [XmlElement]
        public string LoadedBehavior { get; set; }
    }
}
