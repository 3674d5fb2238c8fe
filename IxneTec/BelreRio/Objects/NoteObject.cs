using System;
using System.Collections.Generic;
using System.Windows.Ink;
using System.Windows.Media;

namespace BelreRio.Objects
{
    /// <summary>
    /// Record for one note: identity, author, text and ink, media files, board position and
    /// scale, state, trash flag and dates.
    /// </summary>
    public class NoteObject : ICloneable
    {
        /// <summary>
        /// Kind of note and its state on the board. Notes.xml stores Ink, Audio, Video or Snap;
        /// a text/handwriting note is an Ink note and a photo note is a Snap note. The states the
        /// media notes save, CollapseNote (audio), record (video) and image (photo), are those kinds.
        /// </summary>
        public enum NoteType
        {
            Ink = 0,
            Text = Ink,
            Handwriting = Ink,
            InkNote = Ink,
            Audio,
            Video,
            Snap,
            Photo = Snap,
            Preview,
            Edit,
            Active,
            LoadedOnCorkBoard,
            CollapseNote = Audio,
            image = Snap,
            record = Video
        }

        private string _voiceFileName = string.Empty;
        private string _videoFileName = string.Empty;
        private string _imageFileName = string.Empty;

        public int NoteID { get; set; }
        public int SmartLetNoteID { get; set; }
        public string NoteName { get; set; }
        public string AuthorName { get; set; }
        public int NoteCreatedByUser { get; set; }
        public int NoteLastEditedByUser { get; set; }
        public List<UserObject> AssignTo { get; set; }

        public string NoteText { get; set; }
        /// <summary>
        /// Text colour as "#AARRGGBB"
        /// </summary>
        public string NoteTextColor { get; set; }
        public string NoteFont { get; set; }
        /// <summary>
        /// Stationery file name used as the background
        /// </summary>
        public string NoteBGColor { get; set; }
        public StrokeCollection StrokeCollections { get; set; }
        public StrokeCollection ImageStrokes { get; set; }
        public ImageSource ImageFromStroke { get; set; }

        /// <summary>
        /// Full path of the recorded voice, or empty
        /// </summary>
        public string VoiceFileName
        {
            get { return _voiceFileName; }
            set { _voiceFileName = value; }
        }
        /// <summary>
        /// Full path of the video, or empty
        /// </summary>
        public string VideoFileName
        {
            get { return _videoFileName; }
            set { _videoFileName = value; }
        }
        /// <summary>
        /// Full path of the photo or video thumbnail, or empty
        /// </summary>
        public string ImageFileName
        {
            get { return _imageFileName; }
            set { _imageFileName = value; }
        }
        public TimeSpan AudioDuration { get; set; }
        public TimeSpan VideoDuration { get; set; }

        public double PositionX { get; set; }
        public double PositionY { get; set; }
        public double ScaleX { get; set; }
        public double ScaleY { get; set; }

        public NoteType NoteState { get; set; }
        public bool IsTrashed { get; set; }
        public bool IsSmartLetExists { get; set; }
        public DateTime NoteCreatedDate { get; set; }
        public DateTime NoteUpdatedDate { get; set; }

        /// <summary>
        /// Shallow copy made with MemberwiseClone; strokes, image and AssignTo are shared with the source.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
