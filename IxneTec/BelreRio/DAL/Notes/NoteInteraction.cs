/*
 * Reads and writes sticky notes, which are kept as Note elements in XML files, and keeps companion
 * files for a desktop gadget, the recent-items list, assigned users and e-mail addresses. The
 * readers turn one Note element into a NoteObject. The listing methods walk a sorted iterator from
 * CommonDataFunctions and filter the notes they parse. SaveNote updates or creates the element and
 * then, when the gadget flag is on, calls CreateSampleDataFile and the two SaveXML helpers to
 * write the gadget copies. Methods that save the notes file copy their document into the static
 * cache, and several paths raise or lower static flags in BelreRio.CommonControls.Common.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Ink;
using System.Xml;
using System.Configuration;
using BelreRio.Objects;
using BelreRio.DAL.Common;
using BelreRio.Classes;
using System.Collections.ObjectModel;
using System.Xml.XPath;
using System.Windows;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using System.Globalization;
using LorvoVan.Common;

namespace BelreRio.DAL.Notes
{
    /// <summary>
    /// Singleton data-access class for the notes XML files. Every public method reloads the file it
    /// needs from disk, except GetAllNotes, which reads the shared static document below.
    /// </summary>
    class NoteInteraction
    {
        /// <summary>
        /// Shared helper that most methods here use to load XML files, sort notes, check for child
        /// tags and convert dates and positions to and from their stored text. Methods that only
        /// touch the file system, such as the stationery and media deletes, use the static paths of
        /// CommonDataFunctions directly instead.
        /// </summary>
        private CommonDataFunctions common = CommonDataFunctions.Instance;
        /// <summary>
        /// Captured once, when the singleton below is built, so it holds the time the type was
        /// first used and not the time of each call. It is public and writable, and
        /// AddNewStationary reads it to make the time suffix for renamed stationery copies, so
        /// every rename in one session uses the same suffix unless other code changes this field.
        /// </summary>
        public DateTime currentdate = DateTime.Now;

        /// <summary>
        /// Shared copy of the notes document, read by GetAllNotes. Each method here that saves the
        /// notes file assigns its saved document to this field afterwards, so GetAllNotes sees the
        /// latest write without reloading.
        /// </summary>
        public static XmlDocument xmlNotesDocument;

        /// <summary>
        /// The constructor is private, so the only instance is the one created in the static field
        /// below and handed out by Instance.
        /// </summary>
        private NoteInteraction()
        {
        }

        /// <summary>
        /// Created by the static field initializer, which the runtime runs once before the type is
        /// first used. This is also the moment currentdate is captured, because field initializers
        /// run inside the constructor call made here.
        /// </summary>
        private static NoteInteraction noteInteraction = new NoteInteraction();

        /// <summary>
        /// Returns the same object on every call, so all callers share one currentdate value and
        /// one common helper.
        /// </summary>
        public static NoteInteraction Instance
        {
            get
            {
                return noteInteraction;
            }
        }

        /// <summary>
        /// Returns notes sorted ascending by the chosen date attribute, filtered by trash state,
        /// media type and author. Count caps the result, and -1 means no cap. On any exception it
        /// logs, sets intNotesNotFound to 1 and returns null rather than an empty list.
        /// </summary>
        public List<NoteObject> GetNotes(Boolean TrashStatus, int Author, NoteClass.NoteType NoteType, NoteClass.OrderBy OrderBy, Int32 Count, out Int32 intNotesNotFound)
        {
            // Set before the try so that a normal return reports 0. The catch below is the only
            // place that changes it.
            intNotesNotFound = 0;

            try
            {
                // Filled in the order the iterator yields notes, so the list keeps the ascending
                // date order produced by GetSortedList. Nothing here reorders it afterwards.
                List<NoteObject> lstNotes = new List<NoteObject>();
                String strOrderBy = "";
                // Counts only notes that passed every filter and were added. Notes skipped because
                // they failed to parse or did not match do not count toward Count.
                int intNoteCount = 0;

                // Any OrderBy value other than these two leaves the sort key empty, and that empty
                // key is passed to GetSortedList.
                if (OrderBy == NoteClass.OrderBy.UpdateDate)
                {
                    strOrderBy = "@NoteUpdationDate";
                }
                else if (OrderBy == NoteClass.OrderBy.PublishDate)
                {
                    strOrderBy = "@NoteCreationDate";
                }

                // Numeric sort on the date attributes. The order of the returned list depends on
                // how ConvertDateToString formats dates.
                XPathNodeIterator itrNodes = common.GetSortedList(CommonDataFunctions.NotesFile, strOrderBy, XmlSortOrder.Ascending, XmlDataType.Number);
                // Each step moves to the next Note node in sorted order. Its Id attribute is the
                // only value read from the iterator itself, and all other fields come from the
                // separate parse below.
                while (itrNodes.MoveNext())
                {
                    // Each note is fetched through GetNoteById, which reloads the notes file, so
                    // the file is parsed once per note in the listing.
                    NoteObject objNote = GetNoteById(Convert.ToInt32(itrNodes.Current.GetAttribute("Id", "")));
                    // Reset to false for every note. It becomes true only inside the type switch,
                    // and that switch runs only when the trash state matches, so a trash mismatch
                    // leaves it false and the author test is never reached.
                    Boolean IsCheckedFilter = false;

                    // A note that fails to parse comes back null and is skipped, so one bad entry
                    // does not empty the list. The trash test compares both booleans as lower-case
                    // text.
                    if (objNote != null)
                    {
                        //Filter for note trash state
                        if (TrashStatus.ToString().ToLower() == objNote.IsTrashed.ToString().ToLower())
                        {
                            //Filter for Note Type as specified in the list
                            switch (NoteType)
                            {
                                // Audio matches any note that has a voice file, including notes
                                // that also have video.
                                case NoteClass.NoteType.Audio:
                                    // GetNoteById assigns VoiceFileName, VideoFileName and
                                    // ImageFileName a string on every path, an empty string when
                                    // the tag is absent, so Trim here does not meet null. For
                                    // example, a note whose AudioInfo holds "Voice_5.wav" arrives
                                    // here with the full path under AudioPath and matches Audio.
                                    if (objNote.VoiceFileName.Trim() != string.Empty)
                                    {
                                        IsCheckedFilter = true;
                                    }

                                    break;

                                case NoteClass.NoteType.Video:
                                    // Video matches whenever a video file is set, whether or not
                                    // the note also carries a voice file.
                                    if (objNote.VideoFileName.Trim() != string.Empty)
                                    {
                                        IsCheckedFilter = true;
                                    }

                                    break;

                                // AudioVideo needs both a voice file and a video file.
                                case NoteClass.NoteType.AudioVideo:
                                    if (objNote.VoiceFileName.Trim() != string.Empty && objNote.VideoFileName.Trim() != string.Empty)
                                    {
                                        IsCheckedFilter = true;
                                    }

                                    break;

                                case NoteClass.NoteType.All:
                                    // All accepts every note that has already passed the trash
                                    // test. Only the author filter and Count can still drop it.
                                    IsCheckedFilter = true;
                                    break;
                                // AudioInk and VideoInk never match, so these filters always give
                                // an empty list.
                                case NoteClass.NoteType.AudioInk: break;
                                case NoteClass.NoteType.VideoInk: break;
                                // A Photo note has an image but no video. Video notes also carry
                                // an image file, which GetNoteById resolves under VideosPath, so a
                                // check on the image alone would also pick up video notes.
                                case NoteClass.NoteType.Photo:
                                    if (objNote.ImageFileName.Trim() != string.Empty && objNote.VideoFileName.Trim() == String.Empty)
                                    {
                                        IsCheckedFilter = true;
                                    }

                                    break;

                                // Stationery means no image, no voice and no video file at all.
                                case NoteClass.NoteType.Stationery:
                                    if (objNote.ImageFileName.Trim() == string.Empty && objNote.VoiceFileName.Trim() == string.Empty && objNote.VideoFileName.Trim() == string.Empty)
                                    {
                                        IsCheckedFilter = true;
                                    }

                                    break;

                                // Others always yields nothing.
                                case NoteClass.NoteType.Others: IsCheckedFilter = false; break;

                                // Any NoteType value not listed above leaves the flag false, so a
                                // filter with such a value also returns an empty list.
                                default: break;
                            }
                        }

                        // Author 0 turns the author filter off. Any other value keeps only notes
                        // whose NoteCreatedByUser equals it.
                        if (IsCheckedFilter == true)
                        {
                            //Condition to display current User's Note
                            if (Convert.ToString(Author) == string.Empty || Author == 0 || (Convert.ToString(Author) != string.Empty && Author != 0 && Author == objNote.NoteCreatedByUser))
                            {
                                // The limit is checked before adding, so the loop stops after
                                // exactly Count matches. Count 0 returns an empty list.
                                if (Count != -1 && intNoteCount == Count)
                                {
                                    // This break leaves the while loop, not the switch, because
                                    // the switch has already closed. With Count 2 and matches A, B
                                    // and C, A and B are added, the test then sees 2 == 2 before
                                    // C, and [A, B] is returned without reading the remaining
                                    // nodes.
                                    break;
                                }

                                // The object that GetNoteById built is added as is. Each call to
                                // GetNotes therefore hands out new NoteObject instances, and
                                // changing them does not touch the file until SaveNote runs.
                                lstNotes.Add(objNote);
                                intNoteCount++;
                            }
                        }
                    }
                }

                // An empty list means that no note matched. Null is kept for the exception path
                // below, so callers can tell an empty result from a failed one.
                return lstNotes;
            }
            catch (Exception objEx)
            {
                // The exception is written to the shared log before the out value and the null
                // result are set.
                ExceptionLogger.AppendToLog(objEx);
                // intNotesNotFound is 1 only when an exception aborted the listing. Notes that
                // were skipped are not counted.
                intNotesNotFound = intNotesNotFound + 1;
                return null;
            }
        }

        /// <summary>
        /// Same filtering as GetNotes, but sorted descending and parsed from the shared
        /// xmlNotesDocument instead of reloading the file once per note.
        /// </summary>
        public List<NoteObject> GetAllNotes(Boolean TrashStatus, int Author, NoteClass.NoteType NoteType, NoteClass.OrderBy OrderBy, Int32 Count, out Int32 intNotesNotFound)
        {
            // Same out-parameter rule as GetNotes: it stays 0 unless the catch below runs.
            intNotesNotFound = 0;

            try
            {
                List<NoteObject> lstNotes = new List<NoteObject>();
                String strOrderBy = "";
                int intNoteCount = 0;

                // The sort key mapping is the same as in GetNotes. Any other OrderBy value leaves
                // the key empty and hands that empty key to GetSortedList.
                if (OrderBy == NoteClass.OrderBy.UpdateDate)
                {
                    strOrderBy = "@NoteUpdationDate";
                }
                else if (OrderBy == NoteClass.OrderBy.PublishDate)
                {
                    strOrderBy = "@NoteCreationDate";
                }

                // Descending order puts the newest date first, so Count keeps the most recent
                // notes.
                XPathNodeIterator itrNodes = common.GetSortedList(CommonDataFunctions.NotesFile, strOrderBy, XmlSortOrder.Descending, XmlDataType.Number);
                // The cache is filled only when it is still null. After that, only the save and
                // delete methods replace it, so a change made to the file by other code is not
                // seen here until one of them runs.
                if (xmlNotesDocument == null)
                {
                    // The cache is a new document parsed from markup, not the iterator's own
                    // document. Later edits to one therefore do not show in the other, and only
                    // the save and delete methods replace this object.
                    xmlNotesDocument = new XmlDocument();
                    // Before the first MoveNext, Current is the node the iterator started on, so
                    // the cache receives that node's inner markup. Which node that is depends on
                    // GetSortedList. If this document ends up with no root element,
                    // GetAllNotesById loads the notes file itself instead.
                    xmlNotesDocument.InnerXml = itrNodes.Current.InnerXml;
                }
                while (itrNodes.MoveNext())
                {
                    // Each note is looked up by Id in the shared cached document, so the file is
                    // not parsed once per note as it is in GetNotes. A note that is in the sorted
                    // file but not yet in the cache comes back null and is skipped by the null
                    // test below.
                    NoteObject objNote = GetAllNotesById(Convert.ToInt32(itrNodes.Current.GetAttribute("Id", "")), xmlNotesDocument);
                    // The flags and the switch below mirror GetNotes case for case. A change to
                    // the type rules or the author test has to be made in both methods, or the two
                    // listings will return different notes for the same arguments.
                    Boolean IsCheckedFilter = false;

                    if (objNote != null)
                    {
                        //Filter for note trash state
                        if (TrashStatus.ToString().ToLower() == objNote.IsTrashed.ToString().ToLower())
                        {
                            //Filter for Note Type as specified in the list
                            switch (NoteType)
                            {
                                case NoteClass.NoteType.Audio:
                                    if (objNote.VoiceFileName.Trim() != string.Empty)
                                    {
                                        IsCheckedFilter = true;
                                    }

                                    break;

                                case NoteClass.NoteType.Video:
                                    if (objNote.VideoFileName.Trim() != string.Empty)
                                    {
                                        IsCheckedFilter = true;
                                    }

                                    break;

                                case NoteClass.NoteType.AudioVideo:
                                    if (objNote.VoiceFileName.Trim() != string.Empty && objNote.VideoFileName.Trim() != string.Empty)
                                    {
                                        IsCheckedFilter = true;
                                    }

                                    break;

                                case NoteClass.NoteType.All:
                                    IsCheckedFilter = true;
                                    break;
                                case NoteClass.NoteType.AudioInk: break;
                                case NoteClass.NoteType.VideoInk: break;
                                case NoteClass.NoteType.Photo:
                                    if (objNote.ImageFileName.Trim() != string.Empty && objNote.VideoFileName.Trim() == String.Empty)
                                    {
                                        IsCheckedFilter = true;
                                    }

                                    break;

                                case NoteClass.NoteType.Stationery:
                                    if (objNote.ImageFileName.Trim() == string.Empty && objNote.VoiceFileName.Trim() == string.Empty && objNote.VideoFileName.Trim() == string.Empty)
                                    {
                                        IsCheckedFilter = true;
                                    }

                                    break;

                                case NoteClass.NoteType.Others: IsCheckedFilter = false; break;

                                default: break;
                            }
                        }

                        if (IsCheckedFilter == true)
                        {
                            //Condition to display current User's Note
                            if (Convert.ToString(Author) == string.Empty || Author == 0 || (Convert.ToString(Author) != string.Empty && Author != 0 && Author == objNote.NoteCreatedByUser))
                            {
                                // Same limit rule as GetNotes: -1 means no limit, and the check
                                // runs before adding.
                                if (Count != -1 && intNoteCount == Count)
                                {
                                    // As in GetNotes, this break exits the while loop, and the
                                    // remaining nodes of the iterator are not read or parsed.
                                    break;
                                }

                                lstNotes.Add(objNote);
                                intNoteCount++;
                            }
                        }
                    }
                }

                // Same result rule as GetNotes: an empty list when nothing matched, and null only
                // after an exception.
                return lstNotes;
            }
            catch (Exception objEx)
            {
                ExceptionLogger.AppendToLog(objEx);
                // It ends up as 1 because the count starts at 0 and only this line changes it.
                intNotesNotFound = intNotesNotFound + 1;
                return null;
            }
        }

        /// <summary>
        /// Builds a NoteObject from the given document. It falls back to reading the file when the
        /// document is null or has no root. Returns null when the Id is absent or when parsing
        /// throws.
        /// </summary>
        private NoteObject GetAllNotesById(Int32 NoteId, XmlDocument xdocNote)
        {
            try
            {
                // A null document and a document with no root element both trigger a fresh load,
                // so callers may pass either and still get a parsed note.
                if (xdocNote == null || xdocNote.DocumentElement == null)
                {
                    xdocNote = common.LoadXMLFile(CommonDataFunctions.NotesFile);
                }

                // LoadXMLFile can hand back null, and then this method returns null without trying
                // to parse.
                if (xdocNote != null)
                {
                    NoteObject objNote = new NoteObject();

                    // The XPath is evaluated from the root, and because the path is absolute, only
                    // Note elements directly under DataRoot are found.
                    XmlElement Xroot = xdocNote.DocumentElement;
                    // The Id is concatenated into the XPath, which is safe only because it is an
                    // Int32.
                    Xroot = (XmlElement)Xroot.SelectSingleNode("/DataRoot/Note[@Id='" + NoteId + "']");

                    if (Xroot != null)
                    {
                        // The wrapper is used for every child-tag lookup below. Attributes such as
                        // X, Y and the dates are read straight from the element instead.
                        XmlElementEx xEx = new XmlElementEx(Xroot);
                        // The Id attribute is read back rather than copying NoteId, though the
                        // XPath match makes the two equal. For Id 7 the name becomes "Note7".
                        objNote.NoteID = Convert.ToInt32(Xroot.GetAttribute("Id"));
                        objNote.NoteName = "Note" + objNote.NoteID.ToString();

                        if (Xroot.GetAttribute("X") != string.Empty)
                        {
                            // ConvertStringToPosition turns the stored attribute text into a
                            // double. The formats it accepts are defined in CommonDataFunctions,
                            // and text it cannot read makes the whole note come back null through
                            // the outer catch.
                            objNote.PositionX = common.ConvertStringToPosition(Xroot.GetAttribute("X").ToString());
                        }
                        else
                        {
                            // A missing X gets a random value in 150..799, since Random.Next
                            // excludes the upper bound. The value is new on every load until the
                            // note is saved with a position.
                            Random rnd = new Random();
                            double X = rnd.Next(150, 800);
                            objNote.PositionX = X;
                        }

                        // Y follows the same rule as X, with its own random fallback below.
                        if (Xroot.GetAttribute("Y") != string.Empty)
                        {
                            objNote.PositionY = common.ConvertStringToPosition(Xroot.GetAttribute("Y").ToString());
                        }
                        else
                        {
                            // A missing Y gets a random value in 150..599.
                            Random rnd = new Random();
                            double Y = rnd.Next(150, 600);
                            objNote.PositionY = Y;
                        }

                        // When the AuthorName tag is absent the author stays at the NoteObject
                        // default. Only an empty tag gets the current Windows user name.
                        if (common.CheckTagExists("AuthorName", xEx))
                        {
                            // The element is looked up again for each read. A non-empty value is
                            // used exactly as stored, with entity references resolved by
                            // InnerText.
                            if (xEx.GetFirstElementByTagName("AuthorName").InnerText != null && xEx.GetFirstElementByTagName("AuthorName").InnerText != string.Empty)
                            {
                                objNote.AuthorName = xEx.GetFirstElementByTagName("AuthorName").InnerText;
                            }
                            else
                            {
                                // The fallback is the current Windows logon name passed through
                                // ModifyString, the same helper SaveNote applies when it
                                // overwrites an existing AuthorName tag.
                                objNote.AuthorName = CommonDataFunctions.ModifyString(Environment.UserName);
                            }
                        }

                        // ScaleY is only set when its tag exists. Otherwise the NoteObject default
                        // is left untouched.
                        if (common.CheckTagExists("NoteScaleY", xEx))
                        {
                            if (xEx.GetFirstElementByTagName("NoteScaleY").InnerText != null && xEx.GetFirstElementByTagName("NoteScaleY").InnerText != string.Empty)
                            {
                                // Scale is parsed with en-US culture to match how SaveNote writes
                                // it, so a decimal point reads the same on every locale.
                                objNote.ScaleY = Convert.ToDouble(xEx.GetFirstElementByTagName("NoteScaleY").InnerText, new CultureInfo("en-US"));

                                // A stored scale of 0 or 0.28 is raised to 0.63, the same floor
                                // SaveNote enforces when writing.
                                if (objNote.ScaleY == 0 || objNote.ScaleY == 0.28)
                                {
                                    objNote.ScaleY = 0.63;
                                }
                            }
                            else
                            {
                                // A present but empty scale tag gives 100. An absent tag leaves
                                // the NoteObject default.
                                objNote.ScaleY = 100;
                            }
                        }

                        if (common.CheckTagExists("NoteScaleX", xEx))
                        {
                            if (xEx.GetFirstElementByTagName("NoteScaleX").InnerText != null && xEx.GetFirstElementByTagName("NoteScaleX").InnerText != string.Empty)
                            {
                                // Parsed with en-US for the same reason as ScaleY, so "1.5" reads
                                // as one and a half even on a machine whose culture uses a comma
                                // as the decimal separator.
                                objNote.ScaleX = Convert.ToDouble(xEx.GetFirstElementByTagName("NoteScaleX").InnerText, new CultureInfo("en-US"));

                                // The test is an exact double comparison. The text "0.28" in the
                                // file parses to the same double as the literal 0.28, so it
                                // matches and becomes 0.63. A value such as "0.280001" does not
                                // match and is kept as read.
                                if (objNote.ScaleX == 0 || objNote.ScaleX == 0.28)
                                {
                                    objNote.ScaleX = 0.63;
                                }
                            }
                            else
                            {
                                // As for ScaleY, an empty tag gives 100, and an absent tag leaves
                                // the default.
                                objNote.ScaleX = 100;
                            }
                        }

                        // A note with no creator recorded is attributed to the family id.
                        if (common.CheckTagExists("NoteCreatedByUser", xEx))
                        {
                            if (xEx.GetFirstElementByTagName("NoteCreatedByUser").InnerText != null && xEx.GetFirstElementByTagName("NoteCreatedByUser").InnerText != string.Empty)
                            {
                                // Convert.ToInt32 throws on non-numeric text such as "abc". The
                                // outer catch then returns null, and the note drops out of every
                                // listing built from this method.
                                objNote.NoteCreatedByUser = Convert.ToInt32(xEx.GetFirstElementByTagName("NoteCreatedByUser").InnerText);
                            }
                            else
                            {
                                // GetFamilyID supplies the fallback both when the tag is present
                                // but empty and when it is absent.
                                objNote.NoteCreatedByUser = common.GetFamilyID();
                            }
                        }
                        else
                        {
                            objNote.NoteCreatedByUser = common.GetFamilyID();
                        }

                        // A missing or empty NoteLastEditedBy is attributed to the family id.
                        if (common.CheckTagExists("NoteLastEditedBy", xEx))
                        {
                            if (xEx.GetFirstElementByTagName("NoteLastEditedBy").InnerText != null && xEx.GetFirstElementByTagName("NoteLastEditedBy").InnerText != string.Empty)
                            {
                                // Same parsing and failure rule as NoteCreatedByUser: non-numeric
                                // text throws and the note is returned as null.
                                objNote.NoteLastEditedByUser = Convert.ToInt32(xEx.GetFirstElementByTagName("NoteLastEditedBy").InnerText);
                            }
                            else
                            {
                                objNote.NoteLastEditedByUser = common.GetFamilyID();
                            }
                        }
                        else
                        {
                            objNote.NoteLastEditedByUser = common.GetFamilyID();
                        }

                        if (common.CheckTagExists("NoteState", xEx))
                        {
                            // An empty NoteState element reaches the switch as empty text and
                            // falls to the default, so it loads as Ink, just like an absent tag.
                            if (xEx.GetFirstElementByTagName("NoteState").InnerText != null)
                            {
                                String strState = xEx.GetFirstElementByTagName("NoteState").InnerText;
                                // NoteState text must match the enum names exactly. Any other
                                // text, including different casing, loads as Ink.
                                switch (strState)
                                {
                                    case "Ink": objNote.NoteState = NoteObject.NoteType.Ink;
                                        break;

                                    // Several stored spellings share one state: CollapseNote loads
                                    // as Audio, record as Video, and Photo or image as Snap.
                                    // SaveNote writes NoteState.ToString(), so once such a note is
                                    // saved again only the enum name is stored.
                                    case "CollapseNote":
                                    case "Audio": objNote.NoteState = NoteObject.NoteType.Audio;
                                        break;

                                    case "record":
                                    case "Video": objNote.NoteState = NoteObject.NoteType.Video;
                                        break;

                                    case "Photo":
                                    case "image":
                                    case "Snap": objNote.NoteState = NoteObject.NoteType.Snap;
                                        break;

                                    default: objNote.NoteState = NoteObject.NoteType.Ink;
                                        break;
                                }
                            }
                            else
                            {
                                objNote.NoteState = NoteObject.NoteType.Ink;
                            }
                        }
                        else
                        {
                            objNote.NoteState = NoteObject.NoteType.Ink;
                        }

                        // One converter serves both stroke fields. Its ConvertFrom and
                        // ConvertToString pair is the round trip between a StrokeCollection and
                        // the text kept in the file, and SaveNote uses ConvertToString for the
                        // other direction.
                        StrokeCollectionConverter strConverter = new StrokeCollectionConverter();
                        StrokeCollection strokeCollections = new StrokeCollection();
                        // When the tag is present its text goes to StrokeCollectionConverter. When
                        // the tag is absent the collection is null, not empty, so callers must
                        // handle null strokes.
                        if (common.CheckTagExists("StrokeCollection", xEx) && xEx.GetFirstElementByTagName("StrokeCollection").InnerText != null)
                        {
                            // The cast assumes the converter returns a StrokeCollection. Text it
                            // cannot convert throws, and the outer catch returns null for the
                            // whole note.
                            strokeCollections = (StrokeCollection)strConverter.ConvertFrom(xEx.GetFirstElementByTagName("StrokeCollection").InnerText);
                            objNote.StrokeCollections = strokeCollections;
                        }
                        else
                        {
                            objNote.StrokeCollections = null;
                        }

                        strokeCollections = new StrokeCollection();
                        // ImageStrokes follows the same rule as StrokeCollection: converted when
                        // the tag is present, and null when it is absent.
                        if (common.CheckTagExists("ImageStrokes", xEx) && xEx.GetFirstElementByTagName("ImageStrokes").InnerText != null)
                        {
                            strokeCollections = (StrokeCollection)strConverter.ConvertFrom(xEx.GetFirstElementByTagName("ImageStrokes").InnerText);
                            objNote.ImageStrokes = strokeCollections;
                        }
                        else
                        {
                            objNote.ImageStrokes = null;
                        }

                        // A creation date equal to the fixed default timestamp is treated as
                        // "unknown" and replaced by the notes file's creation time. A missing
                        // attribute becomes the current time.
                        if (Xroot.GetAttribute("NoteCreationDate") != string.Empty)
                        {
                            //If the DateTime is the Default Datetime then changing the DateTime With the File Creation Date
                            if (common.ConvertDefaultStringToDate(Xroot.GetAttribute("NoteCreationDate")) == new DateTime(2008, 5, 1, 10, 0, 0))
                            {
                                objNote.NoteCreatedDate = File.GetCreationTime(CommonDataFunctions.NotesFile);
                            }
                            else
                            {
                                // ConvertStringToDate reads the attribute in the form
                                // ConvertDateToString writes. That same attribute text is what
                                // GetSortedList sorts on in the listing methods.
                                objNote.NoteCreatedDate = common.ConvertStringToDate(Xroot.GetAttribute("NoteCreationDate"));
                            }
                        }
                        else
                        {
                            objNote.NoteCreatedDate = DateTime.Now;
                        }

                        // A missing update date becomes the load time, so such a note sorts as
                        // newest under UpdateDate.
                        if (Xroot.GetAttribute("NoteUpdationDate") != string.Empty)
                        {
                            // Both dates go through the same converter, so they share one stored
                            // format and sort the same way.
                            objNote.NoteUpdatedDate = common.ConvertStringToDate(Xroot.GetAttribute("NoteUpdationDate"));
                        }
                        else
                        {
                            objNote.NoteUpdatedDate = DateTime.Now;
                        }

                        // TimeSpan.Parse throws on text it cannot parse. The outer catch then
                        // returns null for the whole note.
                        objNote.AudioDuration = common.CheckTagExists("AudioDuration", xEx) ? (xEx.GetFirstElementByTagName("AudioDuration").InnerText != null ? TimeSpan.Parse(xEx.GetFirstElementByTagName("AudioDuration").InnerText) : TimeSpan.Zero) : TimeSpan.Zero;
                        // VideoDuration follows the AudioDuration rule: an absent tag gives zero,
                        // and text that TimeSpan.Parse cannot read fails the whole note.
                        objNote.VideoDuration = common.CheckTagExists("VideoDuration", xEx) ? (xEx.GetFirstElementByTagName("VideoDuration").InnerText != null ? TimeSpan.Parse(xEx.GetFirstElementByTagName("VideoDuration").InnerText) : TimeSpan.Zero) : TimeSpan.Zero;
                        // Only an absent NoteFont falls back to UserClass._FontFamily. A present
                        // but empty tag yields an empty font name.
                        objNote.NoteFont = common.CheckTagExists("NoteFont", xEx) ? (xEx.GetFirstElementByTagName("NoteFont").InnerText != null ? xEx.GetFirstElementByTagName("NoteFont").InnerText : UserClass._FontFamily) : UserClass._FontFamily;
                        // An absent NoteText gives an empty string. InnerText resolves entity
                        // references, so characters that were escaped on save come back as plain
                        // characters here.
                        objNote.NoteText = common.CheckTagExists("NoteText", xEx) ? (xEx.GetFirstElementByTagName("NoteText").InnerText != null ? xEx.GetFirstElementByTagName("NoteText").InnerText : "") : "";
                        // The background text is kept exactly as stored. UpdateStationary finds
                        // notes by comparing against this same element text.
                        objNote.NoteBGColor = common.CheckTagExists("NoteBackgroundColor", xEx) ? (xEx.GetFirstElementByTagName("NoteBackgroundColor").InnerText != null ? xEx.GetFirstElementByTagName("NoteBackgroundColor").InnerText : "") : "";
                        // Convert.ToBoolean accepts only "True"/"False" in any case. Other text
                        // throws and the note is dropped.
                        objNote.IsTrashed = common.CheckTagExists("IsTrashed", xEx) ? (xEx.GetFirstElementByTagName("IsTrashed").InnerText != null && xEx.GetFirstElementByTagName("IsTrashed").InnerText != string.Empty ? Convert.ToBoolean(xEx.GetFirstElementByTagName("IsTrashed").InnerText) : false) : false;
                        // Unlike NoteFont, an empty NoteTextColor also falls back, here to
                        // UserClass._PenColor.
                        objNote.NoteTextColor = common.CheckTagExists("NoteTextColor", xEx) ? (xEx.GetFirstElementByTagName("NoteTextColor").InnerText != null && xEx.GetFirstElementByTagName("NoteTextColor").InnerText != string.Empty ? xEx.GetFirstElementByTagName("NoteTextColor").InnerText : UserClass._PenColor) : UserClass._PenColor;
                        // NoteStrokeImage holds the stroke image as a string that StringToImage
                        // decodes. An empty value gives a null image.
                        objNote.ImageFromStroke = common.CheckTagExists("NoteStrokeImage", xEx) ? (xEx.GetFirstElementByTagName("NoteStrokeImage").InnerText != null && xEx.GetFirstElementByTagName("NoteStrokeImage").InnerText != string.Empty ? CommonDataFunctions.StringToImage(xEx.GetFirstElementByTagName("NoteStrokeImage").InnerText) : null) : null;
                        // The file stores bare file names, and the full path is rebuilt here. For
                        // example "Voice_5.wav" becomes AudioPath + "\Voice_5.wav". SaveNote
                        // strips everything up to the last backslash when writing.
                        objNote.VoiceFileName = common.CheckTagExists("AudioInfo", xEx) ? (xEx.GetFirstElementByTagName("AudioInfo").InnerText != null && xEx.GetFirstElementByTagName("AudioInfo").InnerText != string.Empty ? CommonDataFunctions.AudioPath + @"\" + xEx.GetFirstElementByTagName("AudioInfo").InnerText : string.Empty) : string.Empty;
                        objNote.VideoFileName = common.CheckTagExists("VideoInfo", xEx) ? (xEx.GetFirstElementByTagName("VideoInfo").InnerText != null && xEx.GetFirstElementByTagName("VideoInfo").InnerText != string.Empty ? CommonDataFunctions.VideosPath + @"\" + xEx.GetFirstElementByTagName("VideoInfo").InnerText : string.Empty) : string.Empty;
                        // ImageInfo is not given a folder here, because the folder depends on
                        // NoteState, which is applied just below.
                        objNote.ImageFileName = common.CheckTagExists("ImageInfo", xEx) ? (xEx.GetFirstElementByTagName("ImageInfo").InnerText != null && xEx.GetFirstElementByTagName("ImageInfo").InnerText != string.Empty ? xEx.GetFirstElementByTagName("ImageInfo").InnerText : string.Empty) : string.Empty;
                        // Parsed with the same Convert.ToBoolean rule as IsTrashed, so text other
                        // than True or False, in any case, drops the note.
                        objNote.IsSmartLetExists = common.CheckTagExists("IsSmartLetExists", xEx) ? (xEx.GetFirstElementByTagName("IsSmartLetExists").InnerText != null && xEx.GetFirstElementByTagName("IsSmartLetExists").InnerText != string.Empty ? Convert.ToBoolean(xEx.GetFirstElementByTagName("IsSmartLetExists").InnerText) : false) : false;

                        if (objNote.ImageFileName.Trim() != string.Empty)
                        {
                            // Snap images live under ImagesPath. Every other state's image is
                            // looked up under VideosPath, alongside the video files.
                            objNote.ImageFileName = (objNote.NoteState == NoteObject.NoteType.Snap ? CommonDataFunctions.ImagesPath + @"\" + objNote.ImageFileName : CommonDataFunctions.VideosPath + @"\" + objNote.ImageFileName);
                        }

                        // The note is complete only after the image path step above, because that
                        // step depends on the NoteState read earlier.
                        return objNote;
                    }
                    else
                    {
                        // Null when no Note element carries this Id.
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }
            catch (Exception objEx)
            {
                ExceptionLogger.AppendToLog(objEx);
                // Logged and returned as null, so list callers can skip the note instead of
                // failing the whole listing.
                return null;
            }
        }

        /// <summary>
        /// Get the notes for the Portion of the Document in Graph View Layout
        /// </summary>
        /// <returns></returns>
        public List<NoteObject> GetNotesForMediumSmallView(int Count)
        {
            // Created before the try, so the catch can still return the notes gathered before a
            // failure.
            List<NoteObject> lstNotes = new List<NoteObject>();

            try
            {
                // Loaded here only to find the Ids of untrashed notes. Each note is then parsed by
                // GetNoteById, which loads the file again for every note.
                XmlDocument xdocNote = common.LoadXMLFile(CommonDataFunctions.NotesFile);
                int i = 0;
                if (xdocNote != null)
                {
                    XmlElement Xroot = xdocNote.DocumentElement;
                    // The match is on the literal text "False", so a note whose IsTrashed is
                    // missing or cased differently is left out.
                    XmlNodeList xNodes = Xroot.SelectNodes("/DataRoot/Note[IsTrashed=\"False\"]");
                    if (xNodes != null)
                    {
                        if (xNodes.Count > 0)
                        {
                            // Walks the matches in document order, which is the order notes were
                            // appended, not date order. This method does no sorting.
                            for (int j = 0; j <= xNodes.Count - 1; j++)
                            {
                                XmlElement El = (XmlElement)xNodes.Item(j);
                                // GetNoteById can return null, and that null is added to the list,
                                // so callers may receive null entries.
                                NoteObject objNote = GetNoteById(Convert.ToInt32(El.GetAttribute("Id")));

                                // The note is added before the recent-items update, so if that
                                // update throws, the catch still returns it. When the recent-items
                                // file loads, a null note throws there as soon as its Id is read,
                                // and the loop ends through the catch below.
                                lstNotes.Add(objNote);
                                // Each call reloads the recent-items file and saves it again when
                                // the note is new, which is one file write per unseen note.
                                SaveNotesInRecentCacheFile(objNote);
                                i++;
                            }
                        }
                    }
                }
                return lstNotes;
            }
            catch (Exception objEx)
            {
                ExceptionLogger.AppendToLog(objEx);
                // Returns the notes collected before the exception, which may be fewer than the
                // file holds.
                return lstNotes;
            }
        }

        /// <summary>
        /// Save the Notes ID, For Notes Tasks Number in Recent Tasks List.
        /// </summary>
        public void SaveNotesInRecentCacheFile(NoteObject objNote)
        {
            // There is no try in this method, so load and save errors reach the caller. SaveNote
            // and GetNotesForMediumSmallView both call it inside their own try blocks.
            XmlDocument doc = common.LoadXMLFile(CommonDataFunctions.RecentCacheFile);

            if (doc != null)
            {
                XmlElement rootElem = doc.DocumentElement;

                // Starts as the document element only as a placeholder. The lookup below replaces
                // it with the matching User element or with null.
                XmlElement userElem = doc.DocumentElement;
                // User 1001 is a fixed id. All recent notes are stored under it regardless of who
                // is logged on.
                userElem = (XmlElement)rootElem.SelectSingleNode("/DataRoot/User[@Id='" + CommonDataFunctions.familyID + "']");

                if (userElem == null)
                {
                    // The new element's Id is the literal "1001", while the lookup above uses
                    // familyID. The two must hold the same text for later calls to find this
                    // element instead of adding another User.
                    userElem = doc.CreateElement("User");
                    XmlAttribute attr = doc.CreateAttribute("Id");
                    attr.Value = "1001";
                    userElem.SetAttributeNode(attr);

                    // Appended directly under the document element, after any User elements
                    // already there.
                    rootElem.AppendChild(userElem);
                }

                // GetElementsByTagName searches all descendants of the User element, so Object
                // elements nested at any depth are checked.
                XmlNodeList XNodes = userElem.GetElementsByTagName("Object");
                Boolean recentElementExists = false;

                if (XNodes.Count > 0)
                {
                    for (int i = 0; i <= XNodes.Count - 1; i++)
                    {
                        // Every Object element must carry "id" and "type" attributes. A missing
                        // one throws here, and this method has no catch.
                        if (XNodes.Item(i).Attributes["id"].Value == objNote.NoteID.ToString())
                        {
                            if (XNodes.Item(i).Attributes["type"].Value == "Notes")
                            {
                                // The loop keeps scanning after a match. The flag only records
                                // that at least one Notes entry with this Id exists, and further
                                // matches change nothing.
                                recentElementExists = true;
                            }
                        }
                    }
                }

                // The file is saved only when an entry was added. A newly created User element
                // with nothing to add is not saved.
                if (!recentElementExists)
                {
                    //Prepare Object Using XML
                    XmlElement objectElement = doc.CreateElement("Object");
                    // The Id is written as plain decimal text, the same form DeleteNote builds
                    // when it searches for the entry to remove.
                    XmlAttribute id = doc.CreateAttribute("id");
                    id.Value = objNote.NoteID.ToString();
                    XmlAttribute type = doc.CreateAttribute("type");
                    type.Value = "Notes";

                    //Set Object Element Attributes with Nodes ID and Type
                    objectElement.SetAttributeNode(id);
                    objectElement.SetAttributeNode(type);

                    //Append Object Element to the Login Users Element in Recent Task File
                    userElem.AppendChild(objectElement);
                    // Saved immediately, so each note added to the recent list costs one full
                    // write of the recent-items file.
                    doc.Save(CommonDataFunctions.RecentCacheFile);
                }
            }
        }

        //Save the Notes
        public Boolean SaveNote(NoteObject objNote)
        {
            // Any exception outside the inner gadget block is logged and gives false, even when
            // the notes file was already written before it happened.
            try
            {
                //Loading the Notes / Events / Tasks File.
                XmlDocument xdocNote = common.LoadXMLFile(CommonDataFunctions.NotesFile);

                //if File is exist then We Update the Note By Selecting the Nodes using the NoteId
                if (xdocNote != null && objNote != null)
                {
                    //Update Note
                    XmlElement Xroot = xdocNote.DocumentElement;

                    // Update path. Each field either overwrites its existing tag or appends a new
                    // one, so older files missing a tag are upgraded on save.
                    Xroot = (XmlElement)Xroot.SelectSingleNode("/DataRoot/Note[@Id='" + Convert.ToInt32(objNote.NoteID) + "']");
                    // A matching Id means update. No match means the note is created in the else
                    // branch below with the caller's NoteID.
                    if (Xroot != null)
                    {
                        XmlElementEx xEx = new XmlElementEx(Xroot);
                        // X and Y are attributes, not child elements, so they are overwritten
                        // directly without the exists-or-append step used for the tags below.
                        Xroot.SetAttribute("X", common.ConvertPositionToString(objNote.PositionX));
                        Xroot.SetAttribute("Y", common.ConvertPositionToString(objNote.PositionY));
                        // The update date comes from the caller's object, not the clock. The
                        // caller must set NoteUpdatedDate before saving.
                        Xroot.SetAttribute("NoteUpdationDate", common.ConvertDateToString(objNote.NoteUpdatedDate));

                        if (common.CheckTagExists("AuthorName", xEx))
                        {
                            // An existing AuthorName is passed through ModifyString, but a newly
                            // created tag gets the raw name. The same value can be stored in two
                            // forms depending on whether the tag already existed.
                            xEx.GetFirstElementByTagName("AuthorName").InnerXml = CommonDataFunctions.ModifyString(objNote.AuthorName);
                        }
                        else
                        {
                            XmlNode ElemDes = xdocNote.CreateElement("AuthorName");
                            ElemDes.InnerXml = objNote.AuthorName;
                            Xroot.AppendChild(ElemDes);
                        }

                        if (common.CheckTagExists("NoteText", xEx))
                        {
                            // Text goes into InnerXml, so it must be passed through ModifyString
                            // before it can be stored.
                            xEx.GetFirstElementByTagName("NoteText").InnerXml = CommonDataFunctions.ModifyString(objNote.NoteText);
                        }
                        else
                        {
                            XmlNode ElemDes = xdocNote.CreateElement("NoteText");
                            ElemDes.InnerXml = CommonDataFunctions.ModifyString(objNote.NoteText);
                            Xroot.AppendChild(ElemDes);
                        }

                        if (common.CheckTagExists("NoteTextColor", xEx))
                        {
                            // Color and font are written to InnerXml unmodified. They must not
                            // contain markup characters, or the assignment throws.
                            xEx.GetFirstElementByTagName("NoteTextColor").InnerXml = objNote.NoteTextColor;
                        }
                        else
                        {
                            XmlNode ElemDes = xdocNote.CreateElement("NoteTextColor");
                            ElemDes.InnerXml = objNote.NoteTextColor;
                            Xroot.AppendChild(ElemDes);
                        }

                        if (common.CheckTagExists("NoteFont", xEx))
                        {
                            xEx.GetFirstElementByTagName("NoteFont").InnerXml = objNote.NoteFont;
                        }
                        else
                        {
                            XmlNode ElemDes = xdocNote.CreateElement("NoteFont");
                            ElemDes.InnerXml = objNote.NoteFont;
                            Xroot.AppendChild(ElemDes);
                        }

                        if (common.CheckTagExists("NoteBackgroundColor", xEx))
                        {
                            // In this update path the background is written without ModifyString,
                            // while the create path below passes it through ModifyString. The same
                            // background value can therefore be stored in two forms, depending on
                            // whether the tag already existed.
                            xEx.GetFirstElementByTagName("NoteBackgroundColor").InnerXml = (objNote.NoteBGColor == null ? string.Empty : Convert.ToString(objNote.NoteBGColor));
                        }
                        else
                        {
                            XmlNode ElemDes = xdocNote.CreateElement("NoteBackgroundColor");
                            ElemDes.InnerXml = (objNote.NoteBGColor == null ? string.Empty : Convert.ToString(objNote.NoteBGColor));
                            Xroot.AppendChild(ElemDes);
                        }

                        // Stored as decimal text, which the readers parse back with
                        // Convert.ToInt32.
                        if (common.CheckTagExists("NoteCreatedByUser", xEx))
                        {
                            xEx.GetFirstElementByTagName("NoteCreatedByUser").InnerXml = objNote.NoteCreatedByUser.ToString();
                        }
                        else
                        {
                            XmlNode ElemDes = xdocNote.CreateElement("NoteCreatedByUser");
                            ElemDes.InnerXml = objNote.NoteCreatedByUser.ToString();
                            Xroot.AppendChild(ElemDes);
                        }

                        if (common.CheckTagExists("NoteLastEditedBy", xEx))
                        {
                            xEx.GetFirstElementByTagName("NoteLastEditedBy").InnerXml = objNote.NoteLastEditedByUser.ToString();
                        }
                        else
                        {
                            XmlNode ElemDes = xdocNote.CreateElement("NoteLastEditedBy");
                            ElemDes.InnerXml = objNote.NoteLastEditedByUser.ToString();
                            Xroot.AppendChild(ElemDes);
                        }

                        // bool.ToString writes "True" or "False", which is exactly the text that
                        // the IsTrashed="False" queries in GetNotesForMediumSmallView and
                        // GetNotesCountForLastDay look for.
                        if (common.CheckTagExists("IsTrashed", xEx))
                        {
                            xEx.GetFirstElementByTagName("IsTrashed").InnerXml = objNote.IsTrashed.ToString();
                        }
                        else
                        {
                            XmlNode ElemDes = xdocNote.CreateElement("IsTrashed");
                            ElemDes.InnerXml = objNote.IsTrashed.ToString();
                            Xroot.AppendChild(ElemDes);
                        }

                        if (common.CheckTagExists("NoteState", xEx))
                        {
                            // The enum name written here is read back by the NoteState switch in
                            // the readers. A name that switch does not list loads as Ink.
                            xEx.GetFirstElementByTagName("NoteState").InnerXml = objNote.NoteState.ToString();
                        }
                        else
                        {
                            XmlNode ElemDes = xdocNote.CreateElement("NoteState");
                            ElemDes.InnerXml = objNote.NoteState.ToString();
                            Xroot.AppendChild(ElemDes);
                        }

                        StrokeCollectionConverter strConverter = new StrokeCollectionConverter();
                        // A null or empty stroke collection is handed to the converter as is. The
                        // string it returns is stored and read back through ConvertFrom on load.
                        String strStrokeCollection = strConverter.ConvertToString(objNote.StrokeCollections);

                        if (common.CheckTagExists("StrokeCollection", xEx))
                        {
                            xEx.GetFirstElementByTagName("StrokeCollection").InnerXml = strStrokeCollection;
                        }
                        else
                        {
                            XmlNode ElemDes = xdocNote.CreateElement("StrokeCollection");
                            ElemDes.InnerXml = strStrokeCollection;
                            Xroot.AppendChild(ElemDes);
                        }

                        // The same converter turns ImageStrokes into text for its own element.
                        strStrokeCollection = strConverter.ConvertToString(objNote.ImageStrokes);

                        if (common.CheckTagExists("ImageStrokes", xEx))
                        {
                            xEx.GetFirstElementByTagName("ImageStrokes").InnerXml = strStrokeCollection;
                        }
                        else
                        {
                            XmlNode ElemDes = xdocNote.CreateElement("ImageStrokes");
                            ElemDes.InnerXml = strStrokeCollection;
                            Xroot.AppendChild(ElemDes);
                        }

                        if (common.CheckTagExists("AudioInfo", xEx))
                        {
                            // Only the file name after the last backslash is stored. For example
                            // "D:\x\Voice_5.wav" is stored as "Voice_5.wav". A name with no
                            // backslash is kept whole, because LastIndexOf returns -1 and +1 gives
                            // 0.
                            xEx.GetFirstElementByTagName("AudioInfo").InnerXml = (objNote.VoiceFileName == null ? string.Empty : Convert.ToString(objNote.VoiceFileName.Substring(objNote.VoiceFileName.LastIndexOf(@"\") + 1)));
                        }
                        else
                        {
                            XmlNode ElemDes = xdocNote.CreateElement("AudioInfo");
                            ElemDes.InnerXml = (objNote.VoiceFileName == null ? string.Empty : Convert.ToString(objNote.VoiceFileName.Substring(objNote.VoiceFileName.LastIndexOf(@"\") + 1)));
                            Xroot.AppendChild(ElemDes);
                        }

                        if (common.CheckTagExists("AudioDuration", xEx))
                        {
                            // A TimeSpan is written in its constant format, so 90 seconds is
                            // stored as "00:01:30", which TimeSpan.Parse reads back on load.
                            xEx.GetFirstElementByTagName("AudioDuration").InnerXml = Convert.ToString(objNote.AudioDuration);
                        }
                        else
                        {
                            XmlNode ElemDes = xdocNote.CreateElement("AudioDuration");
                            ElemDes.InnerXml = Convert.ToString(objNote.AudioDuration);
                            Xroot.AppendChild(ElemDes);
                        }

                        if (common.CheckTagExists("VideoInfo", xEx))
                        {
                            // Same last-backslash rule as AudioInfo. A video at "D:\v\Video_5.wmv"
                            // is stored as "Video_5.wmv" and rebuilt under VideosPath on load.
                            xEx.GetFirstElementByTagName("VideoInfo").InnerXml = (objNote.VideoFileName == null ? string.Empty : Convert.ToString(objNote.VideoFileName.Substring(objNote.VideoFileName.LastIndexOf(@"\") + 1)));
                        }
                        else
                        {
                            XmlNode ElemDes = xdocNote.CreateElement("VideoInfo");
                            ElemDes.InnerXml = (objNote.VideoFileName == null ? string.Empty : Convert.ToString(objNote.VideoFileName.Substring(objNote.VideoFileName.LastIndexOf(@"\") + 1)));
                            Xroot.AppendChild(ElemDes);
                        }

                        if (common.CheckTagExists("VideoDuration", xEx))
                        {
                            xEx.GetFirstElementByTagName("VideoDuration").InnerXml = Convert.ToString(objNote.VideoDuration);
                        }
                        else
                        {
                            XmlNode ElemDes = xdocNote.CreateElement("VideoDuration");
                            ElemDes.InnerXml = Convert.ToString(objNote.VideoDuration);
                            Xroot.AppendChild(ElemDes);
                        }

                        if (common.CheckTagExists("ImageInfo", xEx))
                        {
                            // Stored without a folder. On load the folder is chosen by NoteState,
                            // so changing a note's state also changes where its image is looked
                            // for.
                            xEx.GetFirstElementByTagName("ImageInfo").InnerXml = (objNote.ImageFileName == null ? string.Empty : Convert.ToString(objNote.ImageFileName.Substring(objNote.ImageFileName.LastIndexOf(@"\") + 1)));
                        }
                        else
                        {
                            XmlNode ElemDes = xdocNote.CreateElement("ImageInfo");
                            ElemDes.InnerXml = (objNote.ImageFileName == null ? string.Empty : Convert.ToString(objNote.ImageFileName.Substring(objNote.ImageFileName.LastIndexOf(@"\") + 1)));
                            Xroot.AppendChild(ElemDes);
                        }

                        // Scales below 0.63 are raised to 0.63 on the caller's object as well as
                        // in the file, so the UI sees the clamped value after saving.
                        if (objNote.ScaleY < 0.63)
                        {
                            objNote.ScaleY = 0.63;
                        }

                        if (objNote.ScaleX < 0.63)
                        {
                            objNote.ScaleX = 0.63;
                        }

                        if (common.CheckTagExists("NoteScaleY", xEx))
                        {
                            // en-US formatting keeps a decimal point in the file whatever the
                            // machine culture, matching the en-US parse on load.
                            xEx.GetFirstElementByTagName("NoteScaleY").InnerXml = objNote.ScaleY.ToString(new CultureInfo("en-US"));
                        }
                        else
                        {
                            XmlNode ElemDes = xdocNote.CreateElement("NoteScaleY");
                            ElemDes.InnerXml = objNote.ScaleY.ToString(new CultureInfo("en-US"));
                            Xroot.AppendChild(ElemDes);
                        }

                        if (common.CheckTagExists("NoteScaleX", xEx))
                        {
                            xEx.GetFirstElementByTagName("NoteScaleX").InnerXml = objNote.ScaleX.ToString(new CultureInfo("en-US"));
                        }
                        else
                        {
                            XmlNode ElemDes = xdocNote.CreateElement("NoteScaleX");
                            ElemDes.InnerXml = objNote.ScaleX.ToString(new CultureInfo("en-US"));
                            Xroot.AppendChild(ElemDes);
                        }

                        if (common.CheckTagExists("NoteStrokeImage", xEx))
                        {
                            // ImageToString turns the stroke image into text, which the readers
                            // decode again with StringToImage.
                            xEx.GetFirstElementByTagName("NoteStrokeImage").InnerXml = CommonDataFunctions.ImageToString(objNote.ImageFromStroke);
                        }
                        else
                        {
                            XmlNode ElemDes = xdocNote.CreateElement("NoteStrokeImage");
                            ElemDes.InnerXml = CommonDataFunctions.ImageToString(objNote.ImageFromStroke);
                            Xroot.AppendChild(ElemDes);
                        }

                        // When the gadget has been removed from the host, IsSmartLetExists is
                        // forced to "False" and no gadget files are touched below.
                        string strIsSmartLetExists = string.Empty;

                        //It is added if the note ID is not greater than NoteID File(DatafileObjectIDAndUserNames.Xml)
                        if (BelreRio.CommonControls.Common.IsRemovedFromSmartCenter)
                        {
                            strIsSmartLetExists = "False";
                        }
                        else
                        {
                            // bool.ToString gives "True" or "False", so the test further down
                            // compares the lower-cased form against "true".
                            strIsSmartLetExists = objNote.IsSmartLetExists.ToString();
                        }

                        // In this update path the value stored is the one after the override
                        // above, so a gadget removed from the host is recorded as False here.
                        if (common.CheckTagExists("IsSmartLetExists", xEx))
                        {
                            xEx.GetFirstElementByTagName("IsSmartLetExists").InnerXml = strIsSmartLetExists;
                        }
                        else
                        {
                            XmlNode ElemDes = xdocNote.CreateElement("IsSmartLetExists");
                            ElemDes.InnerXml = strIsSmartLetExists;
                            Xroot.AppendChild(ElemDes);
                        }

                        // The notes file is saved before the gadget files are written. A failure
                        // in the gadget step is logged and still returns true, with the note
                        // already saved.
                        xdocNote.Save(CommonDataFunctions.NotesFile);
                        // The saved document becomes the cache at once, before any gadget file
                        // work, so GetAllNotes sees this save even if the gadget step fails.
                        xmlNotesDocument = xdocNote;

                        if (!string.IsNullOrEmpty(strIsSmartLetExists) && strIsSmartLetExists.ToLowerInvariant() == "true")
                        {
                            try
                            {
                                // This flag is raised while the gadget files are rewritten and
                                // lowered afterwards. The lowering is skipped when an exception
                                // reaches the catch below.
                                BelreRio.CommonControls.Common.IsSmartLetFileDeletedFromApp = true;

                                // SmartLetNoteID 0 means the gadget files are built from NoteID.
                                // Any other value means the files named by SmartLetNoteID are
                                // deleted and IsNewSmartLetFileNeeded is raised instead.
                                if (objNote.SmartLetNoteID == 0)
                                {
                                    // For NoteID 12 these are strSmartLetImagePath\Image_12.jpg
                                    // and strSmartLetPath\Note_12.xml. strImagefolder is replaced
                                    // below by the result of CreateSampleDataFile when that call
                                    // succeeds.
                                    string strImagefolder = CommonDataFunctions.strSmartLetImagePath + @"\Image_" + objNote.NoteID.ToString() + ".jpg";
                                    string strNotefolder = CommonDataFunctions.strSmartLetPath + @"\Note_" + objNote.NoteID.ToString() + ".xml";

                                    #region Create .xml File inside .smartlet folder

                                    // Declared outside the try so the finally block can close them
                                    // whatever happens inside.
                                    FileStream fs = null;
                                    StreamWriter sw = null;

                                    try
                                    {
                                        // The per-note gadget XML is deleted and recreated with a
                                        // blank sample root, so CreateSampleDataFile always starts
                                        // from an empty document for this note.
                                        if (File.Exists(strNotefolder))
                                        {
                                            // A per-note gadget file left by an earlier save of
                                            // this note is removed first.
                                            File.Delete(strNotefolder);
                                        }

                                        if (!File.Exists(strNotefolder))
                                        {
                                            // FileMode.Create creates the file, or truncates one
                                            // that still exists.
                                            fs = new FileStream(strNotefolder, FileMode.Create);
                                            sw = new StreamWriter(fs);
                                            // The writer is closed here so the file is flushed
                                            // before CreateSampleDataFile reopens it by path. The
                                            // finally block closes it again only if an exception
                                            // skipped this line.
                                            sw.Write(CommonDataFunctions.CreateSampleDataRoot());
                                            sw.Close();
                                        }

                                        // The return value is the image string produced from the
                                        // note's stroke image. It replaces the .jpg path and is
                                        // written as NoteStrokeImage below.
                                        strImagefolder = CreateSampleDataFile(strNotefolder, objNote);
                                    }
                                    catch
                                    {
                                    }
                                    finally
                                    {
                                        if (sw != null)
                                        {
                                            // Closing a writer that was already closed above has
                                            // no further effect, so this is harmless on the normal
                                            // path.
                                            sw.Close();
                                            sw = null;
                                        }
                                        if (fs != null)
                                        {
                                            // Closing the writer also closes fs, so this close
                                            // matters only when the writer was never created.
                                            fs.Close();
                                            fs = null;
                                        }
                                    }

                                    #endregion Create .xml File inside .smartlet folder

                                    // xdocNote now holds the gadget index file. The notes document
                                    // was already saved and cached above, so nothing of it is lost
                                    // by reusing the variable.
                                    xdocNote = common.LoadXMLFile(CommonDataFunctions.NotesSmartLetFile);

                                    if (xdocNote != null && objNote != null)
                                    {
                                        // CreateSampleDataFile has already written this note to
                                        // NotesSmartLetFile. This call updates that entry in
                                        // place.
                                        SaveXMLForSmartlet(xdocNote, objNote, CommonDataFunctions.NotesSmartLetFile, strImagefolder);
                                    }

                                    // Runs even when the load above returned null. The exception
                                    // that follows is logged by the outer catch.
                                    xdocNote.Save(CommonDataFunctions.NotesSmartLetFile);
                                }
                                else
                                {
                                    BelreRio.CommonControls.Common.IsNewSmartLetFileNeeded = true;
                                    // For SmartLetNoteID 4 the three files are Note_4.xml and
                                    // Note_4.xres in strSmartLetPath, and Image_4.jpg in
                                    // strSmartLetImagePath.
                                    string strImagefolder = CommonDataFunctions.strSmartLetImagePath + @"\Image_" + objNote.SmartLetNoteID.ToString() + ".jpg";
                                    string strNotefolder = CommonDataFunctions.strSmartLetPath + @"\Note_" + objNote.SmartLetNoteID.ToString() + ".xml";
                                    // The .xres and .jpg files share the SmartLetNoteID in their
                                    // names. All three must be removed together so the host
                                    // rebuilds them.
                                    string strResourceFile = CommonDataFunctions.strSmartLetPath + @"\Note_" + objNote.SmartLetNoteID.ToString() + ".xres";

                                    #region Delete .XML, .XRes Files and Image File from appData

                                    // The deletes run in the order xml, xres, image. The first one
                                    // that throws stops the rest, and the remaining files stay on
                                    // disk.
                                    try
                                    {
                                        if (File.Exists(strNotefolder))
                                        {
                                            File.Delete(strNotefolder);
                                        }

                                        if (File.Exists(strResourceFile))
                                        {
                                            File.Delete(strResourceFile);
                                        }

                                        if (File.Exists(strImagefolder))
                                        {
                                            File.Delete(strImagefolder);
                                        }
                                    }
                                    catch
                                    {
                                    }

                                    #endregion Delete .XML, .XRes Files and Image File from appData
                                }

                                //It is added if the note ID is not greater than NoteID File(DatafileObjectIDAndUserNames.Xml)
                                BelreRio.CommonControls.Common.IsSmartLetFileDeletedFromApp = false;
                            }
                            catch (Exception ex)
                            {
                                // Gadget errors are logged here and do not change the true result
                                // of the save.
                                ExceptionLogger.AppendToLog(ex);
                            }
                        }

                        return true;
                    }
                    else
                    {
                        //Creating New Note
                        XmlElement rootElem = xdocNote.DocumentElement;
                        // Create path. The note is added to the recent-items file before the notes
                        // file is written, so a failed save can leave a recent entry pointing at a
                        // missing note.
                        Xroot = xdocNote.CreateElement("Note");

                        // Called with the caller's object, so the recent entry uses objNote.NoteID
                        // exactly as it is about to be written.
                        SaveNotesInRecentCacheFile(objNote);

                        XmlAttribute NoteId = xdocNote.CreateAttribute("Id");
                        // The Id comes from the caller. This branch is reached only when the
                        // lookup above found no Note with it, so the new element does not
                        // duplicate an existing Id.
                        NoteId.Value = objNote.NoteID.ToString();
                        Xroot.SetAttributeNode(NoteId);

                        XmlAttribute PosX = xdocNote.CreateAttribute("X");
                        // Position text uses the same converter as the update path.
                        PosX.Value = common.ConvertPositionToString(objNote.PositionX);
                        Xroot.SetAttributeNode(PosX);

                        XmlAttribute PosY = xdocNote.CreateAttribute("Y");
                        PosY.Value = common.ConvertPositionToString(objNote.PositionY);
                        Xroot.SetAttributeNode(PosY);
                        // The creation date comes from the caller. The update date is always the
                        // current time for a new note.
                        Xroot.SetAttribute("NoteCreationDate", common.ConvertDateToString(objNote.NoteCreatedDate));
                        Xroot.SetAttribute("NoteUpdationDate", common.ConvertDateToString(DateTime.Now));

                        string strIsSmartLetExists = string.Empty;

                        // In this create path the override only decides whether gadget files are
                        // written below. The IsSmartLetExists element in the markup is taken from
                        // objNote directly.
                        if (BelreRio.CommonControls.Common.IsRemovedFromSmartCenter)
                        {
                            strIsSmartLetExists = "False";
                        }
                        else
                        {
                            strIsSmartLetExists = objNote.IsSmartLetExists.ToString();
                        }

                        StrokeCollectionConverter strConverter = new StrokeCollectionConverter();

                        // Both stroke strings are produced before the markup is assembled, so a
                        // conversion error throws before anything is appended or saved.
                        String strStrokeCollection = strConverter.ConvertToString(objNote.StrokeCollections);
                        String strImageStrokes = strConverter.ConvertToString(objNote.ImageStrokes);
                        // Only file names are stored, as in the update path. Null and empty both
                        // store an empty element.
                        string strAudioFilePath = objNote.VoiceFileName == null ? string.Empty : (objNote.VoiceFileName == string.Empty ? string.Empty : objNote.VoiceFileName.Substring(objNote.VoiceFileName.LastIndexOf(@"\") + 1));
                        string strVideoFilePath = objNote.VideoFileName == null ? string.Empty : (objNote.VideoFileName == string.Empty ? string.Empty : objNote.VideoFileName.Substring(objNote.VideoFileName.LastIndexOf(@"\") + 1));
                        string strImageFilePath = objNote.ImageFileName == null ? string.Empty : (objNote.ImageFileName == string.Empty ? string.Empty : objNote.ImageFileName.Substring(objNote.ImageFileName.LastIndexOf(@"\") + 1));

                        // The whole element body is built as one markup string. ModifyString is
                        // applied to author, text and background, but not to color, font or the
                        // stroke and image strings, which must already be markup-free. Element
                        // order here is the order readers see in new notes.
                        Xroot.InnerXml = "<NoteScaleY>" + objNote.ScaleY.ToString(new CultureInfo("en-US")) + "</NoteScaleY>"
                                    + "<NoteScaleX>" + objNote.ScaleX.ToString(new CultureInfo("en-US")) + "</NoteScaleX>"
                                    + "<AuthorName>" + CommonDataFunctions.ModifyString(objNote.AuthorName) + "</AuthorName>"
                                    + "<NoteText>" + CommonDataFunctions.ModifyString(objNote.NoteText) + "</NoteText>"
                                    + "<NoteTextColor>" + objNote.NoteTextColor + "</NoteTextColor>"
                                    + "<NoteFont>" + objNote.NoteFont + "</NoteFont>"
                                    + "<NoteBackgroundColor>" + CommonDataFunctions.ModifyString(objNote.NoteBGColor) + "</NoteBackgroundColor>"
                                    + "<NoteCreatedByUser>" + objNote.NoteCreatedByUser.ToString() + "</NoteCreatedByUser>"
                                    + "<NoteLastEditedBy>" + objNote.NoteLastEditedByUser.ToString() + "</NoteLastEditedBy>"
                                    + "<NoteState>" + objNote.NoteState.ToString() + "</NoteState>"
                                    + "<IsTrashed>" + objNote.IsTrashed.ToString() + "</IsTrashed>"
                                    + "<StrokeCollection>" + strStrokeCollection + "</StrokeCollection>"
                                    + "<ImageStrokes>" + strImageStrokes + "</ImageStrokes>"
                                    + "<NoteStrokeImage>" + CommonDataFunctions.ImageToString(objNote.ImageFromStroke) + "</NoteStrokeImage>"
                                    + "<AudioDuration>" + objNote.AudioDuration.ToString() + "</AudioDuration>"
                                    + "<VideoDuration>" + objNote.VideoDuration.ToString() + "</VideoDuration>"
                                    + "<AudioInfo>" + strAudioFilePath + "</AudioInfo>"
                                    + "<VideoInfo>" + strVideoFilePath + "</VideoInfo>"
                                    + "<ImageInfo>" + strImageFilePath + "</ImageInfo>"
                                    + "<IsSmartLetExists>" + objNote.IsSmartLetExists.ToString() + "</IsSmartLetExists>";

                        // Appended as the last child of the root. GetNewNoteID reads the Id of the
                        // last Note, so after this append it reads this note's Id.
                        rootElem.AppendChild(Xroot);
                        // The notes file is written only once the element is complete. The
                        // recent-items entry was already written earlier.
                        xdocNote.Save(CommonDataFunctions.NotesFile);
                        xmlNotesDocument = xdocNote;

                        // From here on, the gadget handling repeats the update path step by step.
                        // A change to one copy has to be made in the other.
                        if (!string.IsNullOrEmpty(strIsSmartLetExists) && strIsSmartLetExists.ToLowerInvariant() == "true")
                        {
                            try
                            {
                                BelreRio.CommonControls.Common.IsSmartLetFileDeletedFromApp = true;

                                if (objNote.SmartLetNoteID == 0)
                                {
                                    string strImagefolder = CommonDataFunctions.strSmartLetImagePath + @"\Image_" + objNote.NoteID.ToString() + ".jpg";
                                    string strNotefolder = CommonDataFunctions.strSmartLetPath + @"\Note_" + objNote.NoteID.ToString() + ".xml";

                                    #region Create .xml File inside .smartlet folder

                                    FileStream fs = null;
                                    StreamWriter sw = null;

                                    try
                                    {
                                        if (File.Exists(strNotefolder))
                                        {
                                            File.Delete(strNotefolder);
                                        }

                                        if (!File.Exists(strNotefolder))
                                        {
                                            fs = new FileStream(strNotefolder, FileMode.Create);
                                            sw = new StreamWriter(fs);
                                            sw.Write(CommonDataFunctions.CreateSampleDataRoot());
                                            sw.Close();
                                        }

                                        // As in the update path, the returned image string
                                        // replaces the .jpg path when the call succeeds.
                                        strImagefolder = CreateSampleDataFile(strNotefolder, objNote);
                                    }
                                    catch
                                    {
                                    }
                                    finally
                                    {
                                        if (sw != null)
                                        {
                                            sw.Close();
                                            sw = null;
                                        }
                                        if (fs != null)
                                        {
                                            fs.Close();
                                            fs = null;
                                        }
                                    }

                                    #endregion Create .xml File inside .smartlet folder

                                    xdocNote = common.LoadXMLFile(CommonDataFunctions.NotesSmartLetFile);

                                    if (xdocNote != null && objNote != null)
                                    {
                                        SaveXMLForSmartlet(xdocNote, objNote, CommonDataFunctions.NotesSmartLetFile, strImagefolder);
                                    }

                                    // Same save as in the update path, made after
                                    // SaveXMLForSmartlet has updated its entry in the index file.
                                    xdocNote.Save(CommonDataFunctions.NotesSmartLetFile);
                                }
                                else
                                {
                                    // Raised before the deletes, so the flag is set even when the
                                    // deletes fail.
                                    BelreRio.CommonControls.Common.IsNewSmartLetFileNeeded = true;
                                    string strImagefolder = CommonDataFunctions.strSmartLetImagePath + @"\Image_" + objNote.SmartLetNoteID.ToString() + ".jpg";
                                    string strNotefolder = CommonDataFunctions.strSmartLetPath + @"\Note_" + objNote.SmartLetNoteID.ToString() + ".xml";
                                    string strResourceFile = CommonDataFunctions.strSmartLetPath + @"\Note_" + objNote.SmartLetNoteID.ToString() + ".xres";

                                    #region Delete Note XML, .XRes File, Image File from the appData folder

                                    try
                                    {
                                        if (File.Exists(strNotefolder))
                                        {
                                            File.Delete(strNotefolder);
                                        }

                                        if (File.Exists(strResourceFile))
                                        {
                                            File.Delete(strResourceFile);
                                        }

                                        if (File.Exists(strImagefolder))
                                        {
                                            File.Delete(strImagefolder);
                                        }
                                    }
                                    catch
                                    {
                                    }

                                    #endregion Delete Note XML, .XRes File, Image File from the appData folder
                                }

                                //It is added if the note ID is not greater than NoteID File(DatafileObjectIDAndUserNames.Xml)
                                BelreRio.CommonControls.Common.IsSmartLetFileDeletedFromApp = false;
                            }
                            catch (Exception ex)
                            {
                                ExceptionLogger.AppendToLog(ex);
                            }
                        }

                        // Returns true once the notes file is saved, whatever the gadget step did.
                        return true;
                    }
                }
                else
                {
                    // False when the notes file did not load or no note was given. Nothing is
                    // written in that case.
                    return false;
                }
            }
            catch (Exception objEx)
            {
                ExceptionLogger.AppendToLog(objEx);
                // False here covers errors that happened before or during the notes file save.
                return false;
            }
        }

        /// <summary>
        /// Writes the stroke image as a JPEG named Note_&lt;id&gt;.jpg under the app data NoteFiles
        /// folder, only when the IsNoteImageRequired app setting is "true". A missing setting
        /// throws and is logged.
        /// </summary>
        private void SaveNoteImageToExport(NoteObject Note)
        {
            try
            {
                if (ConfigurationManager.AppSettings["IsNoteImageRequired"].ToLower() == "true")
                {
                    // Parent folders are created before the child, outermost first.
                    if (!Directory.Exists(CommonDataFunctions.strAppPelnoRexDataPath))
                    {
                        Directory.CreateDirectory(CommonDataFunctions.strAppPelnoRexDataPath);
                    }

                    if (!Directory.Exists(CommonDataFunctions.strAppDataPath))
                    {
                        Directory.CreateDirectory(CommonDataFunctions.strAppDataPath);
                    }

                    if (!Directory.Exists(CommonDataFunctions.strAppDataPath + @"\NoteFiles"))
                    {
                        Directory.CreateDirectory(CommonDataFunctions.strAppDataPath + @"\NoteFiles");
                    }

                    // For NoteID 12 the file is strAppDataPath\NoteFiles\Note_12.jpg.
                    string imgName = "Note_" + Note.NoteID.ToString() + ".jpg";
                    BitmapEncoder encoder = new JpegBitmapEncoder();
                    // ImageFromStroke must be a BitmapSource. Any other ImageSource becomes null
                    // here and BitmapFrame.Create throws, which is logged.
                    encoder.Frames.Add(BitmapFrame.Create((Note.ImageFromStroke) as BitmapSource));
                    string path = CommonDataFunctions.strAppDataPath + @"\NoteFiles\" + imgName;
                    // File.Create replaces an existing file of the same name, so each export
                    // overwrites the earlier image for the note.
                    using (Stream stream = File.Create(path))
                    {
                        // The encoder writes its single frame as JPEG into the stream, which the
                        // using block then closes.
                        encoder.Save(stream);
                    }
                }
            }
            catch (Exception objEx)
            {
                ExceptionLogger.AppendToLog(objEx);
            }
        }

        //Delete the Notes based on the NoteId
        public Boolean DeleteNote(Int32 NoteId)
        {
            try
            {
                // The notes file is loaded before any media is deleted.
                XmlDocument xdocNotes = common.LoadXMLFile(CommonDataFunctions.NotesFile);

                #region File Delete

                // Media deletion has its own try, so a file that cannot be deleted is logged and
                // the note is still removed from the XML.
                try
                {
                    // Only these fixed names are tried: Voice_<id>.wav, Video_<id>.wmv,
                    // Video_<id>.bmp and Image_<id>.bmp. For Id 9 the voice file is
                    // AudioPath\Voice_9.wav. Media stored under any other extension is left on
                    // disk by this overload.
                    if (File.Exists(CommonDataFunctions.AudioPath + "\\Voice_" + NoteId.ToString() + ".wav"))
                    {
                        FileInfo FInfo = new FileInfo(CommonDataFunctions.AudioPath + "\\Voice_" + NoteId.ToString() + ".wav");
                        // Clearing read-only first lets Delete succeed on a voice file marked
                        // read-only.
                        FInfo.Attributes = FileAttributes.Normal;
                        FInfo.Delete();
                        FInfo.Refresh();
                    }

                    if (File.Exists(CommonDataFunctions.VideosPath + "\\Video_" + NoteId.ToString() + ".wmv"))
                    {
                        File.Delete(CommonDataFunctions.VideosPath + "\\Video_" + NoteId.ToString() + ".wmv");
                    }

                    if (File.Exists(CommonDataFunctions.VideosPath + "\\Video_" + NoteId.ToString() + ".bmp"))
                    {
                        File.Delete(CommonDataFunctions.VideosPath + "\\Video_" + NoteId.ToString() + ".bmp");
                    }

                    if (File.Exists(CommonDataFunctions.ImagesPath + "\\Image_" + NoteId.ToString() + ".bmp"))
                    {
                        File.Delete(CommonDataFunctions.ImagesPath + "\\Image_" + NoteId.ToString() + ".bmp");
                    }
                }
                catch (Exception ex)
                {
                    ExceptionLogger.AppendToLog(ex);
                }

                #endregion File Delete

                #region Note Delete

                // The media files may already be gone when this returns false because the Id was
                // not in the file.
                if (xdocNotes != null)
                {
                    XmlElement Xroot = xdocNotes.DocumentElement;
                    // NoteId is an Int32, so the XPath text built here holds only digits inside
                    // the quotes.
                    XmlNode xNode = Xroot.SelectSingleNode("/DataRoot/Note[@Id='" + NoteId + "']");
                    if (xNode != null)
                    {
                        // RemoveChild on the root works because Note elements are direct children
                        // of DataRoot, which the XPath requires.
                        Xroot.RemoveChild(xNode);
                        // The notes file is written before the recent-items file is touched.
                        xdocNotes.Save(CommonDataFunctions.NotesFile);
                        // The cache is refreshed right after the save so GetAllNotes no longer
                        // returns the removed note.
                        xmlNotesDocument = xdocNotes;

                        //Load the RecentCacheFile
                        XmlDocument doc = common.LoadXMLFile(CommonDataFunctions.RecentCacheFile);

                        // rootElem and userElem start as the same document element. userElem is
                        // then replaced by the User lookup below.
                        XmlElement rootElem = doc.DocumentElement;
                        XmlElement userElem = doc.DocumentElement;
                        // The recent-items file must exist here. A null document throws, is
                        // logged, and gives false even though the note is already deleted from the
                        // notes file.
                        userElem = (XmlElement)rootElem.SelectSingleNode("/DataRoot/User[@Id='" + CommonDataFunctions.familyID + "']");
                        XmlElement objectElem = doc.DocumentElement;
                        // Matches an Object with this id and type "Notes" under any User. Removal
                        // then uses user 1001's element as the parent, which must be where it
                        // lives.
                        objectElem = (XmlElement)rootElem.SelectSingleNode("/DataRoot/User/Object[@id='" + NoteId + "'and @type='Notes']");

                        if (objectElem != null)
                        {
                            //Remove the Object
                            userElem.RemoveChild(objectElem);
                            // The recent-items file is saved only when an entry was actually
                            // removed.
                            doc.Save(CommonDataFunctions.RecentCacheFile);
                        }

                        // True even when there was no recent-items entry for the note.
                        return true;
                    }
                    else
                    {
                        // False when the Id is not in the notes file. Nothing is saved in that
                        // case.
                        return false;
                    }
                }
                else
                {
                    return false;
                }

                #endregion Note Delete
            }
            catch (Exception objEx)
            {
                ExceptionLogger.AppendToLog(objEx);
                // False also covers a failure after the notes file was already saved, for example
                // while reading the recent-items file.
                return false;
            }
        }

        //Delete the Notes based on the NoteId
        public Boolean DeleteNote(string VideoFileName, string ImageFileName, string VoiceFileName, Int32 NoteId)
        {
            try
            {
                #region File Delete

                try
                {
                    // Unlike the first overload, the extension comes from the names passed in, so
                    // media saved as .mp3 or .wma is found too. Only the extension is used, and
                    // the rest of the passed name is ignored.
                    if (!string.IsNullOrEmpty(VoiceFileName))
                    {
                        // For example "C:\a\clip.MP3" gives ".mp3". Files are looked up as
                        // AudioPath\Voice_<id>.mp3.
                        string strExtension = Path.GetExtension(VoiceFileName).Trim().ToLowerInvariant();

                        if (File.Exists(CommonDataFunctions.AudioPath + "\\Voice_" + NoteId.ToString() + strExtension))
                        {
                            FileInfo FInfo = new FileInfo(CommonDataFunctions.AudioPath + "\\Voice_" + NoteId.ToString() + strExtension);
                            FInfo.Attributes = FileAttributes.Normal;
                            FInfo.Delete();
                            FInfo.Refresh();
                        }
                    }

                    if (!string.IsNullOrEmpty(VideoFileName))
                    {
                        // Video uses the same rule: the extension of VideoFileName is applied to
                        // Video_<id> in VideosPath.
                        string strExtension = Path.GetExtension(VideoFileName).Trim().ToLowerInvariant();

                        if (File.Exists(CommonDataFunctions.VideosPath + "\\Video_" + NoteId.ToString() + strExtension))
                        {
                            File.Delete(CommonDataFunctions.VideosPath + "\\Video_" + NoteId.ToString() + strExtension);
                        }
                    }

                    if (!string.IsNullOrEmpty(ImageFileName))
                    {
                        // An image may sit in either the video folder (video thumbnail) or the
                        // images folder (snap), so both locations are tried with the same
                        // extension.
                        string strExtension = Path.GetExtension(ImageFileName).Trim().ToLowerInvariant();

                        if (File.Exists(CommonDataFunctions.VideosPath + "\\Video_" + NoteId.ToString() + strExtension))
                        {
                            File.Delete(CommonDataFunctions.VideosPath + "\\Video_" + NoteId.ToString() + strExtension);
                        }

                        if (File.Exists(CommonDataFunctions.ImagesPath + "\\Image_" + NoteId.ToString() + strExtension))
                        {
                            File.Delete(CommonDataFunctions.ImagesPath + "\\Image_" + NoteId.ToString() + strExtension);
                        }
                    }
                }
                catch (Exception)
                {
                }

                #endregion File Delete

                // In this overload the notes file is loaded after the media files are deleted.
                XmlDocument xdocNotes = common.LoadXMLFile(CommonDataFunctions.NotesFile);

                #region Note Delete

                if (xdocNotes != null)
                {
                    XmlElement Xroot = xdocNotes.DocumentElement;
                    // Same root-anchored lookup and removal as in the first overload.
                    XmlNode xNode = Xroot.SelectSingleNode("/DataRoot/Note[@Id='" + NoteId + "']");

                    if (xNode != null)
                    {
                        Xroot.RemoveChild(xNode);
                        xdocNotes.Save(CommonDataFunctions.NotesFile);
                        xmlNotesDocument = xdocNotes;

                        //Load the RecentCacheFile
                        XmlDocument doc = common.LoadXMLFile(CommonDataFunctions.RecentCacheFile);

                        XmlElement rootElem = doc.DocumentElement;
                        XmlElement userElem = doc.DocumentElement;
                        // Same recent-items lookup as in the first overload: the User element is
                        // found by familyID and the Object element by Id and type.
                        userElem = (XmlElement)rootElem.SelectSingleNode("/DataRoot/User[@Id='" + CommonDataFunctions.familyID + "']");
                        XmlElement objectElem = doc.DocumentElement;
                        objectElem = (XmlElement)rootElem.SelectSingleNode("/DataRoot/User/Object[@id='" + NoteId + "'and @type='Notes']");

                        if (objectElem != null)
                        {
                            //Remove the Object
                            userElem.RemoveChild(objectElem);
                            doc.Save(CommonDataFunctions.RecentCacheFile);
                        }

                        // True once the note is removed, whatever happened to its media files.
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }

                #endregion Note Delete
            }
            catch (Exception objEx)
            {
                ExceptionLogger.AppendToLog(objEx);
                return false;
            }
        }

        /// <summary>
        /// Delete SmartLet corresponds to the note id
        /// </summary>
        /// <param name="NoteId">Note Id</param>
        public Boolean DeleteSmartLetNote(Int32 NoteId)
        {
            try
            {
                #region DELETE THE NOTE SMARTLET ONLY WHEN AN ERROR OCCURRED WHILE WRITING TO .NODES FILE

                #region File Delete

                try
                {
                    string strNoteSmartLetFolder, strNoteXmlFolder, strNoteXresFolder, strNoteImgFolder;

                    // Raised around the file deletions and lowered after them. An exception in
                    // between leaves it raised, because the empty catch skips the reset.
                    BelreRio.CommonControls.Common.IsSmartLetFileDeletedFromApp = true;

                    // For Id 7 the four files are Note_7.smartlet, Note_7.xml and Note_7.XRes in
                    // strSmartLetPath, and Image_7.jpg in strSmartLetImagePath.
                    strNoteSmartLetFolder = CommonDataFunctions.strSmartLetPath + @"\Note_" + NoteId + ".smartlet";

                    if (!string.IsNullOrEmpty(strNoteSmartLetFolder))
                    {
                        if (File.Exists(strNoteSmartLetFolder))
                        {
                            // Each delete runs only when the file exists, so files that are
                            // already gone are passed over quietly.
                            File.Delete(strNoteSmartLetFolder);
                        }
                    }

                    strNoteXmlFolder = CommonDataFunctions.strSmartLetPath + @"\Note_" + NoteId + ".xml";

                    if (!string.IsNullOrEmpty(strNoteXmlFolder))
                    {
                        if (File.Exists(strNoteXmlFolder))
                        {
                            File.Delete(strNoteXmlFolder);
                        }
                    }

                    // The resource extension is written ".XRes" here but ".xres" in SaveNote.
                    // Windows file names ignore case, so both name the same file.
                    strNoteXresFolder = CommonDataFunctions.strSmartLetPath + @"\Note_" + NoteId + ".XRes";

                    if (!string.IsNullOrEmpty(strNoteXresFolder))
                    {
                        if (File.Exists(strNoteXresFolder))
                        {
                            File.Delete(strNoteXresFolder);
                        }
                    }

                    strNoteImgFolder = CommonDataFunctions.strSmartLetImagePath + @"\Image_" + NoteId + ".jpg";

                    if (!string.IsNullOrEmpty(strNoteImgFolder))
                    {
                        if (File.Exists(strNoteImgFolder))
                        {
                            File.Delete(strNoteImgFolder);
                        }
                    }

                    // Lowered only after all four checks have run.
                    BelreRio.CommonControls.Common.IsSmartLetFileDeletedFromApp = false;
                }
                catch (Exception)
                {
                }

                #endregion File Delete

                // The gadget index file holds one Note element per gadget note, keyed by Id as in
                // the main notes file.
                XmlDocument xdocNotesSmartLet = common.LoadXMLFile(CommonDataFunctions.NotesSmartLetFile);

                #region Delete the Node, Images File

                if (xdocNotesSmartLet != null)
                {
                    XmlElement Xroot = xdocNotesSmartLet.DocumentElement;
                    XmlNode xNode = Xroot.SelectSingleNode("/DataRoot/Note[@Id='" + NoteId + "']");
                    if (xNode != null)
                    {
                        // Only the gadget entry is removed. The main notes file and its
                        // IsSmartLetExists tag are not changed here, and ChangeNoteByID is the
                        // method here that writes False to that tag.
                        Xroot.RemoveChild(xNode);
                        xdocNotesSmartLet.Save(CommonDataFunctions.NotesSmartLetFile);
                        // True only when the gadget entry existed. The files above are deleted
                        // either way.
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }

                #endregion Delete the Node, Images File

                #endregion DELETE THE NOTE SMARTLET ONLY WHEN AN ERROR OCCURRED WHILE WRITING TO .NODES FILE
            }
            catch (Exception objEx)
            {
                ExceptionLogger.AppendToLog(objEx);
                return false;
            }
        }

        /// <summary>
        /// Delete SmartLet corresponds to the note id
        /// </summary>
        /// <param name="NoteId">Note Id</param>
        public Boolean DeleteSmartLetNoteAfterLaunch(Int32 NoteId)
        {
            try
            {
                #region DELETE THE NOTE SMARTLET IN 'SMARTLET' FILES

                #region File Delete

                try
                {
                    // Only two files are handled here. The .smartlet and .XRes files that
                    // DeleteSmartLetNote also removes are left in place.
                    string strNoteXmlFolder, strNoteImgFolder;

                    // Raised and lowered around the deletes as in DeleteSmartLetNote, with the
                    // same empty catch skipping the reset when a delete throws.
                    BelreRio.CommonControls.Common.IsSmartLetFileDeletedFromApp = true;

                    // For Id 7 this is strSmartLetPath\Note_7.xml, and the image below is
                    // strSmartLetImagePath\Image_7.jpg.
                    strNoteXmlFolder = CommonDataFunctions.strSmartLetPath + @"\Note_" + NoteId + ".xml";

                    if (!string.IsNullOrEmpty(strNoteXmlFolder))
                    {
                        if (File.Exists(strNoteXmlFolder))
                        {
                            File.Delete(strNoteXmlFolder);
                        }
                    }

                    strNoteImgFolder = CommonDataFunctions.strSmartLetImagePath + @"\Image_" + NoteId + ".jpg";

                    if (!string.IsNullOrEmpty(strNoteImgFolder))
                    {
                        if (File.Exists(strNoteImgFolder))
                        {
                            File.Delete(strNoteImgFolder);
                        }
                    }

                    BelreRio.CommonControls.Common.IsSmartLetFileDeletedFromApp = false;
                }
                catch (Exception)
                {
                }

                #endregion File Delete

                // The removal of the gadget entry below is the same as in DeleteSmartLetNote.
                XmlDocument xdocNotesSmartLet = common.LoadXMLFile(CommonDataFunctions.NotesSmartLetFile);

                #region Delete the Node, Images File

                if (xdocNotesSmartLet != null)
                {
                    XmlElement Xroot = xdocNotesSmartLet.DocumentElement;
                    XmlNode xNode = Xroot.SelectSingleNode("/DataRoot/Note[@Id='" + NoteId + "']");
                    if (xNode != null)
                    {
                        Xroot.RemoveChild(xNode);
                        xdocNotesSmartLet.Save(CommonDataFunctions.NotesSmartLetFile);
                        // Returns true only when the entry was found and removed.
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }

                #endregion Delete the Node, Images File

                #endregion DELETE THE NOTE SMARTLET IN 'SMARTLET' FILES
            }
            catch (Exception objEx)
            {
                ExceptionLogger.AppendToLog(objEx);
                return false;
            }
        }

        //Get the Note Details by NoteId
        public NoteObject GetNoteById(Int32 NoteId)
        {
            try
            {
                // The notes file is loaded on every call. The parse below repeats GetAllNotesById
                // step by step, so any change to how a field is read has to be made in both
                // methods.
                XmlDocument xdocNote = common.LoadXMLFile(CommonDataFunctions.NotesFile);

                if (xdocNote != null)
                {
                    NoteObject objNote = new NoteObject();

                    XmlElement Xroot = xdocNote.DocumentElement;
                    // Same root-anchored lookup as in GetAllNotesById. An Id not in the file gives
                    // null below.
                    Xroot = (XmlElement)Xroot.SelectSingleNode("/DataRoot/Note[@Id='" + NoteId + "']");

                    if (Xroot != null)
                    {
                        XmlElementEx xEx = new XmlElementEx(Xroot);
                        objNote.NoteID = Convert.ToInt32(Xroot.GetAttribute("Id"));
                        objNote.NoteName = "Note" + objNote.NoteID.ToString();

                        if (Xroot.GetAttribute("X") != string.Empty)
                        {
                            objNote.PositionX = common.ConvertStringToPosition(Xroot.GetAttribute("X").ToString());
                        }
                        else
                        {
                            // As in GetAllNotesById, X falls in 150..799 here and Y below in
                            // 150..599.
                            Random rnd = new Random();
                            double X = rnd.Next(150, 800);
                            objNote.PositionX = X;
                        }

                        if (Xroot.GetAttribute("Y") != string.Empty)
                        {
                            objNote.PositionY = common.ConvertStringToPosition(Xroot.GetAttribute("Y").ToString());
                        }
                        else
                        {
                            Random rnd = new Random();
                            double Y = rnd.Next(150, 600);
                            objNote.PositionY = Y;
                        }

                        if (common.CheckTagExists("AuthorName", xEx))
                        {
                            if (xEx.GetFirstElementByTagName("AuthorName").InnerText != null && xEx.GetFirstElementByTagName("AuthorName").InnerText != string.Empty)
                            {
                                objNote.AuthorName = xEx.GetFirstElementByTagName("AuthorName").InnerText;
                            }
                            else
                            {
                                objNote.AuthorName = CommonDataFunctions.ModifyString(Environment.UserName);
                            }
                        }

                        if (common.CheckTagExists("NoteScaleY", xEx))
                        {
                            if (xEx.GetFirstElementByTagName("NoteScaleY").InnerText != null && xEx.GetFirstElementByTagName("NoteScaleY").InnerText != string.Empty)
                            {
                                // en-US parse as in GetAllNotesById. Stored 0 and 0.28 are raised
                                // to 0.63, and an empty tag gives 100.
                                objNote.ScaleY = Convert.ToDouble(xEx.GetFirstElementByTagName("NoteScaleY").InnerText, new CultureInfo("en-US"));

                                if (objNote.ScaleY == 0 || objNote.ScaleY == 0.28)
                                {
                                    objNote.ScaleY = 0.63;
                                }
                            }
                            else
                            {
                                objNote.ScaleY = 100;
                            }
                        }

                        if (common.CheckTagExists("NoteScaleX", xEx))
                        {
                            if (xEx.GetFirstElementByTagName("NoteScaleX").InnerText != null && xEx.GetFirstElementByTagName("NoteScaleX").InnerText != string.Empty)
                            {
                                objNote.ScaleX = Convert.ToDouble(xEx.GetFirstElementByTagName("NoteScaleX").InnerText, new CultureInfo("en-US"));

                                if (objNote.ScaleX == 0 || objNote.ScaleX == 0.28)
                                {
                                    objNote.ScaleX = 0.63;
                                }
                            }
                            else
                            {
                                objNote.ScaleX = 100;
                            }
                        }

                        if (common.CheckTagExists("NoteCreatedByUser", xEx))
                        {
                            if (xEx.GetFirstElementByTagName("NoteCreatedByUser").InnerText != null && xEx.GetFirstElementByTagName("NoteCreatedByUser").InnerText != string.Empty)
                            {
                                // Non-numeric text throws, and the catch returns null for the
                                // note.
                                objNote.NoteCreatedByUser = Convert.ToInt32(xEx.GetFirstElementByTagName("NoteCreatedByUser").InnerText);
                            }
                            else
                            {
                                objNote.NoteCreatedByUser = common.GetFamilyID();
                            }
                        }
                        else
                        {
                            objNote.NoteCreatedByUser = common.GetFamilyID();
                        }

                        if (common.CheckTagExists("NoteLastEditedBy", xEx))
                        {
                            if (xEx.GetFirstElementByTagName("NoteLastEditedBy").InnerText != null && xEx.GetFirstElementByTagName("NoteLastEditedBy").InnerText != string.Empty)
                            {
                                objNote.NoteLastEditedByUser = Convert.ToInt32(xEx.GetFirstElementByTagName("NoteLastEditedBy").InnerText);
                            }
                            else
                            {
                                objNote.NoteLastEditedByUser = common.GetFamilyID();
                            }
                        }
                        else
                        {
                            objNote.NoteLastEditedByUser = common.GetFamilyID();
                        }

                        if (common.CheckTagExists("NoteState", xEx))
                        {
                            if (xEx.GetFirstElementByTagName("NoteState").InnerText != null)
                            {
                                String strState = xEx.GetFirstElementByTagName("NoteState").InnerText;
                                // Same name mapping as in GetAllNotesById. Any text not listed
                                // loads as Ink.
                                switch (strState)
                                {
                                    case "Ink": objNote.NoteState = NoteObject.NoteType.Ink;
                                        break;

                                    case "CollapseNote":
                                    case "Audio": objNote.NoteState = NoteObject.NoteType.Audio;
                                        break;

                                    case "record":
                                    case "Video": objNote.NoteState = NoteObject.NoteType.Video;
                                        break;

                                    case "Photo":
                                    case "image":
                                    case "Snap": objNote.NoteState = NoteObject.NoteType.Snap;
                                        break;

                                    default: objNote.NoteState = NoteObject.NoteType.Ink;
                                        break;
                                }
                            }
                            else
                            {
                                objNote.NoteState = NoteObject.NoteType.Ink;
                            }
                        }
                        else
                        {
                            objNote.NoteState = NoteObject.NoteType.Ink;
                        }

                        StrokeCollectionConverter strConverter = new StrokeCollectionConverter();
                        StrokeCollection strokeCollections = new StrokeCollection();
                        // An absent tag leaves the collection null, so callers of this method also
                        // have to handle null strokes.
                        if (common.CheckTagExists("StrokeCollection", xEx) && xEx.GetFirstElementByTagName("StrokeCollection").InnerText != null)
                        {
                            strokeCollections = (StrokeCollection)strConverter.ConvertFrom(xEx.GetFirstElementByTagName("StrokeCollection").InnerText);
                            objNote.StrokeCollections = strokeCollections;
                        }
                        else
                        {
                            objNote.StrokeCollections = null;
                        }

                        strokeCollections = new StrokeCollection();
                        if (common.CheckTagExists("ImageStrokes", xEx) && xEx.GetFirstElementByTagName("ImageStrokes").InnerText != null)
                        {
                            strokeCollections = (StrokeCollection)strConverter.ConvertFrom(xEx.GetFirstElementByTagName("ImageStrokes").InnerText);
                            objNote.ImageStrokes = strokeCollections;
                        }
                        else
                        {
                            objNote.ImageStrokes = null;
                        }

                        if (Xroot.GetAttribute("NoteCreationDate") != string.Empty)
                        {
                            //If the DateTime is the Default Datetime then changing the DateTime With the File Creation Date
                            if (common.ConvertDefaultStringToDate(Xroot.GetAttribute("NoteCreationDate")) == new DateTime(2008, 5, 1, 10, 0, 0))
                            {
                                // Every note carrying the default creation stamp takes the
                                // creation time of the notes file itself, so all such notes show
                                // the same creation date.
                                objNote.NoteCreatedDate = File.GetCreationTime(CommonDataFunctions.NotesFile);
                            }
                            else
                            {
                                objNote.NoteCreatedDate = common.ConvertStringToDate(Xroot.GetAttribute("NoteCreationDate"));
                            }
                        }
                        else
                        {
                            objNote.NoteCreatedDate = DateTime.Now;
                        }

                        if (Xroot.GetAttribute("NoteUpdationDate") != string.Empty)
                        {
                            objNote.NoteUpdatedDate = common.ConvertStringToDate(Xroot.GetAttribute("NoteUpdationDate"));
                        }
                        else
                        {
                            objNote.NoteUpdatedDate = DateTime.Now;
                        }

                        // An unparseable duration throws, and the whole note comes back null.
                        objNote.AudioDuration = common.CheckTagExists("AudioDuration", xEx) ? (xEx.GetFirstElementByTagName("AudioDuration").InnerText != null ? TimeSpan.Parse(xEx.GetFirstElementByTagName("AudioDuration").InnerText) : TimeSpan.Zero) : TimeSpan.Zero;
                        objNote.VideoDuration = common.CheckTagExists("VideoDuration", xEx) ? (xEx.GetFirstElementByTagName("VideoDuration").InnerText != null ? TimeSpan.Parse(xEx.GetFirstElementByTagName("VideoDuration").InnerText) : TimeSpan.Zero) : TimeSpan.Zero;
                        objNote.NoteFont = common.CheckTagExists("NoteFont", xEx) ? (xEx.GetFirstElementByTagName("NoteFont").InnerText != null ? xEx.GetFirstElementByTagName("NoteFont").InnerText : UserClass._FontFamily) : UserClass._FontFamily;
                        objNote.NoteText = common.CheckTagExists("NoteText", xEx) ? (xEx.GetFirstElementByTagName("NoteText").InnerText != null ? xEx.GetFirstElementByTagName("NoteText").InnerText : "") : "";
                        objNote.NoteBGColor = common.CheckTagExists("NoteBackgroundColor", xEx) ? (xEx.GetFirstElementByTagName("NoteBackgroundColor").InnerText != null ? xEx.GetFirstElementByTagName("NoteBackgroundColor").InnerText : "") : "";
                        objNote.IsTrashed = common.CheckTagExists("IsTrashed", xEx) ? (xEx.GetFirstElementByTagName("IsTrashed").InnerText != null && xEx.GetFirstElementByTagName("IsTrashed").InnerText != string.Empty ? Convert.ToBoolean(xEx.GetFirstElementByTagName("IsTrashed").InnerText) : false) : false;
                        objNote.NoteTextColor = common.CheckTagExists("NoteTextColor", xEx) ? (xEx.GetFirstElementByTagName("NoteTextColor").InnerText != null && xEx.GetFirstElementByTagName("NoteTextColor").InnerText != string.Empty ? xEx.GetFirstElementByTagName("NoteTextColor").InnerText : UserClass._PenColor) : UserClass._PenColor;
                        objNote.ImageFromStroke = common.CheckTagExists("NoteStrokeImage", xEx) ? (xEx.GetFirstElementByTagName("NoteStrokeImage").InnerText != null && xEx.GetFirstElementByTagName("NoteStrokeImage").InnerText != string.Empty ? CommonDataFunctions.StringToImage(xEx.GetFirstElementByTagName("NoteStrokeImage").InnerText) : null) : null;
                        // The full path is rebuilt from the bare name, so "Voice_5.wav" becomes
                        // AudioPath\Voice_5.wav.
                        objNote.VoiceFileName = common.CheckTagExists("AudioInfo", xEx) ? (xEx.GetFirstElementByTagName("AudioInfo").InnerText != null && xEx.GetFirstElementByTagName("AudioInfo").InnerText != string.Empty ? CommonDataFunctions.AudioPath + @"\" + xEx.GetFirstElementByTagName("AudioInfo").InnerText : string.Empty) : string.Empty;
                        objNote.VideoFileName = common.CheckTagExists("VideoInfo", xEx) ? (xEx.GetFirstElementByTagName("VideoInfo").InnerText != null && xEx.GetFirstElementByTagName("VideoInfo").InnerText != string.Empty ? CommonDataFunctions.VideosPath + @"\" + xEx.GetFirstElementByTagName("VideoInfo").InnerText : string.Empty) : string.Empty;
                        objNote.ImageFileName = common.CheckTagExists("ImageInfo", xEx) ? (xEx.GetFirstElementByTagName("ImageInfo").InnerText != null && xEx.GetFirstElementByTagName("ImageInfo").InnerText != string.Empty ? xEx.GetFirstElementByTagName("ImageInfo").InnerText : string.Empty) : string.Empty;
                        objNote.IsSmartLetExists = common.CheckTagExists("IsSmartLetExists", xEx) ? (xEx.GetFirstElementByTagName("IsSmartLetExists").InnerText != null && xEx.GetFirstElementByTagName("IsSmartLetExists").InnerText != string.Empty ? Convert.ToBoolean(xEx.GetFirstElementByTagName("IsSmartLetExists").InnerText) : false) : false;

                        if (objNote.ImageFileName.Trim() != string.Empty)
                        {
                            // The folder depends on NoteState: Snap notes use ImagesPath, and all
                            // other states use VideosPath.
                            objNote.ImageFileName = (objNote.NoteState == NoteObject.NoteType.Snap ? CommonDataFunctions.ImagesPath + @"\" + objNote.ImageFileName : CommonDataFunctions.VideosPath + @"\" + objNote.ImageFileName);
                        }

                        // A new object is built on every call. Changes to it are not written until
                        // SaveNote or another save method runs.
                        return objNote;
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }
            catch (Exception objEx)
            {
                ExceptionLogger.AppendToLog(objEx);
                // This null is what GetNotes and GetNotesForMediumSmallView receive for a note
                // that failed to parse.
                return null;
            }
        }

        //Get the NoteId for a new Note(It uses File "NotesFile.xml" to for getting LastNoteId).
        public int GetNewNoteID()
        {
            // There is no try here, so a failure loading or reading the file reaches the caller.
            XmlDocument xdocNote = common.LoadXMLFile(CommonDataFunctions.NotesFile);
            // Starts at 1, which is also the result for a file that loads but holds no Note
            // elements.
            Int32 NewNote = 1;

            if (xdocNote != null)
            {
                XmlElement xroot = xdocNote.DocumentElement;
                // Matches come back in document order, which is the order notes were appended.
                XmlNodeList xnodes = xroot.SelectNodes("/DataRoot/Note");
                if (xnodes != null)
                {
                    if (xnodes.Count > 0)
                    {
                        // This relies on notes being appended in rising Id order. Deleting the
                        // last note lets its Id be handed out again.
                        XmlNode lastNode = xnodes[xnodes.Count - 1];
                        // A last Note with no Id attribute throws. There is no catch in this
                        // method.
                        NewNote = Convert.ToInt32(lastNode.Attributes["Id"].Value);
                        // For a last Note with Id 41 this returns 42. This method writes nothing,
                        // so calling it twice without a save in between returns the same number.
                        NewNote++;
                    }
                }
                return NewNote;
            }
            // -1 is returned when the notes file did not load. Callers have to check for it before
            // using the value as an Id.
            return -1;
        }

        //Change the TrashState of the Note
        public void ChangeNoteTrashState(NoteObject Note, Boolean TrashState)
        {
            // There is no try here, so load and save errors reach the caller. An Id not in the
            // file leaves the file untouched and saves nothing.
            XmlDocument xdocNote = common.LoadXMLFile(CommonDataFunctions.NotesFile);

            if (xdocNote != null)
            {
                XmlElement Xroot = xdocNote.DocumentElement;
                Xroot = (XmlElement)Xroot.SelectSingleNode("/DataRoot/Note[@Id='" + Note.NoteID + "']");
                if (Xroot != null)
                {
                    XmlElementEx xEx = new XmlElementEx(Xroot);
                    if (common.CheckTagExists("IsTrashed", xEx))
                    {
                        // Written as "True" or "False", the text that the IsTrashed="False"
                        // queries and the readers expect.
                        xEx.GetFirstElementByTagName("IsTrashed").InnerXml = TrashState.ToString();
                    }
                    else
                    {
                        XmlNode ElemDes = xdocNote.CreateElement("IsTrashed");
                        ElemDes.InnerXml = TrashState.ToString();
                        Xroot.AppendChild(ElemDes);
                    }

                    // The update date is taken from Note, so the caller sets NoteUpdatedDate
                    // before calling if the change should sort as recent.
                    Xroot.SetAttribute("NoteUpdationDate", common.ConvertDateToString(Note.NoteUpdatedDate));
                    xdocNote.Save(CommonDataFunctions.NotesFile);
                    // The cache is replaced so GetAllNotes reflects the new trash state without
                    // reloading.
                    xmlNotesDocument = xdocNote;
                }
            }
        }

        //Delete all the Trashed notes
        public Boolean DeleteAllTrashNotes()
        {
            try
            {
                XmlDocument xdocNotes = common.LoadXMLFile(CommonDataFunctions.NotesFile);

                if (xdocNotes != null)
                {
                    XmlElement Xroot = xdocNotes.DocumentElement;
                    // All Note elements under DataRoot are examined, in document order.
                    XmlNodeList xList = Xroot.SelectNodes("/DataRoot/Note");
                    for (int i = 0; i < xList.Count; i++)
                    {
                        if (xList[i] != null)
                        {
                            XmlElementEx xEx = new XmlElementEx((XmlElement)xList[i]);

                            if (common.CheckTagExists("IsTrashed", xEx))
                            {
                                // The text is lower-cased before the test, so "True" and "TRUE"
                                // both count as trashed.
                                if (xEx.GetFirstElementByTagName("IsTrashed").InnerXml.ToString().ToLower() == "true")
                                {
                                    //Delete from the notes file
                                    Xroot.RemoveChild(xList[i]);
                                    // The file is saved after each removal, so clearing five
                                    // trashed notes writes the file five times.
                                    xdocNotes.Save(CommonDataFunctions.NotesFile);
                                    xmlNotesDocument = xdocNotes;
                                }
                            }
                        }
                    }

                    // True whenever the file loaded, including when no note was trashed.
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception objEx)
            {
                ExceptionLogger.AppendToLog(objEx);
                return false;
            }
        }

        //Save the Notes Size and Location
        public Boolean SaveNotesLocationSize(NoteObject note)
        {
            try
            {
                XmlDocument xdocNote = common.LoadXMLFile(CommonDataFunctions.NotesFile);
                if (xdocNote != null)
                {
                    XmlElement Xroot = xdocNote.DocumentElement;

                    // An Id not in the file leaves Xroot null. The calls below then throw, and the
                    // catch returns false.
                    Xroot = (XmlElement)Xroot.SelectSingleNode("/DataRoot/Note[@Id='" + note.NoteID + "']");

                    XmlElementEx xEx = new XmlElementEx(Xroot);
                    // Position is written here with en-US Convert.ToString instead of
                    // ConvertPositionToString. The two formats must stay readable by
                    // ConvertStringToPosition.
                    Xroot.SetAttribute("X", Convert.ToString(note.PositionX, new CultureInfo("en-US")));
                    Xroot.SetAttribute("Y", Convert.ToString(note.PositionY, new CultureInfo("en-US")));
                    // The update date comes from the caller's note, as in SaveNote.
                    Xroot.SetAttribute("NoteUpdationDate", common.ConvertDateToString(note.NoteUpdatedDate));

                    // Unlike SaveNote, no 0.63 floor is applied here, so the scale is stored
                    // exactly as given. The readers still raise a stored 0 or 0.28 to 0.63 on
                    // load.
                    if (common.CheckTagExists("NoteScaleY", xEx))
                    {
                        xEx.GetFirstElementByTagName("NoteScaleY").InnerXml = note.ScaleY.ToString(new CultureInfo("en-US"));
                    }
                    else
                    {
                        XmlNode ElemDes = xdocNote.CreateElement("NoteScaleY");
                        ElemDes.InnerXml = note.ScaleY.ToString(new CultureInfo("en-US"));
                        Xroot.AppendChild(ElemDes);
                    }

                    if (common.CheckTagExists("NoteScaleX", xEx))
                    {
                        xEx.GetFirstElementByTagName("NoteScaleX").InnerXml = note.ScaleX.ToString(new CultureInfo("en-US"));
                    }
                    else
                    {
                        XmlNode ElemDes = xdocNote.CreateElement("NoteScaleX");
                        ElemDes.InnerXml = note.ScaleX.ToString(new CultureInfo("en-US"));
                        Xroot.AppendChild(ElemDes);
                    }

                    // Saved and cached together, so GetAllNotes sees the new size and position.
                    xdocNote.Save(CommonDataFunctions.NotesFile);
                    xmlNotesDocument = xdocNote;
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception objEx)
            {
                ExceptionLogger.AppendToLog(objEx);
                return false;
            }
        }

        //Assign users
        public Boolean AssignUserNotes(NoteObject note)
        {
            try
            {
                // Assigned users live in their own file, with one Note element per note and UserId
                // children under it.
                XmlDocument xdocAssignedUsers = common.LoadXMLFile(CommonDataFunctions.NotesAssignedUserFile);
                if (xdocAssignedUsers != null)
                {
                    XmlElement Xroot = xdocAssignedUsers.DocumentElement;

                    Xroot = (XmlElement)Xroot.SelectSingleNode("/DataRoot/Note[@Id='" + note.NoteID + "']");

                    // Existing UserId children are removed before the new ones are appended, so
                    // repeated calls do not duplicate users.
                    if (Xroot != null)
                    {
                        //Remove all the currently present Elements
                        XmlNodeList ElemRemove = Xroot.SelectNodes("/DataRoot/Note[@Id='" + note.NoteID + "']/UserId");

                        for (int i = 0; i < ElemRemove.Count; i++)
                        {
                            Xroot.RemoveChild(ElemRemove[i]);
                        }
                    }
                    else
                    {
                        //If the User id, For event does't exist
                        Xroot = xdocAssignedUsers.DocumentElement;
                        // A note with no entry yet gets a new Note element at the end of the root.
                        XmlElement eventelement = xdocAssignedUsers.CreateElement("Note");
                        eventelement.SetAttribute("Id", note.NoteID.ToString());
                        xdocAssignedUsers.DocumentElement.AppendChild(eventelement);
                        // Reselected by Id so the loop below appends to the element just added.
                        Xroot = (XmlElement)Xroot.SelectSingleNode("/DataRoot/Note[@Id='" + note.NoteID + "']");
                    }

                    //Add new elements Based on the List
                    for (int i = 0; i < note.AssignTo.Count; i++)
                    {
                        XmlElement ElemDes = xdocAssignedUsers.CreateElement("UserId");
                        ElemDes.InnerText = note.AssignTo[i].Id.ToString();
                        Xroot.AppendChild(ElemDes);
                    }

                    // Saved once, after all users are written.
                    xdocAssignedUsers.Save(CommonDataFunctions.NotesAssignedUserFile);
                }

                // True also when the assigned-users file did not load and nothing was written.
                return true;
            }
            catch (Exception objEx)
            {
                ExceptionLogger.AppendToLog(objEx);
                return false;
            }
        }

        //Get the Email Address of the Note
        public List<EmailObject> GetEmailAddresses(Int32 NoteId)
        {
            try
            {
                // Addresses live in the notes e-mail file, with one Note element per note and
                // Email elements under it.
                XmlDocument xdocEmail = common.LoadXMLFile(CommonDataFunctions.NotesEmailFile);
                if (xdocEmail == null)
                {
                    // Null, not an empty list, when the file does not load.
                    return null;
                }

                XmlElement Xroot = xdocEmail.DocumentElement;
                Xroot = (XmlElement)Xroot.SelectSingleNode("/DataRoot/Note[@Id='" + NoteId + "']");

                List<EmailObject> lstEmailAddress = new List<EmailObject>();

                if (Xroot != null)
                {
                    //Get Email Addresses
                    XmlNodeList AssignedEmailAdd = Xroot.GetElementsByTagName("Email");

                    if (AssignedEmailAdd.Count > 0)
                    {
                        for (int i = 0; i < AssignedEmailAdd.Count; i++)
                        {
                            EmailObject objEmail = new EmailObject();
                            // The address is the element's text as stored.
                            objEmail.Content = AssignedEmailAdd.Item(i).InnerText;
                            objEmail.IsSelected = false;

                            // Only the first attribute is read. Any value other than "false" (any
                            // case) marks the address selected, and an Email with no attribute is
                            // unselected.
                            if (AssignedEmailAdd.Item(i).Attributes.Count > 0)
                            {
                                if (AssignedEmailAdd.Item(i).Attributes[0].Value.ToLower() != "false")
                                {
                                    objEmail.IsSelected = true;
                                }
                            }

                            lstEmailAddress.Add(objEmail);
                        }
                        // Entries keep the order they have in the file.
                        return lstEmailAddress;

                    }
                    else
                    {
                        // A note element with no Email children also gives null.
                        return null;
                    }
                }
                else
                {
                    // Null for a note with no entry in the file.
                    return null;
                }
            }
            catch (Exception objEx)
            {
                ExceptionLogger.AppendToLog(objEx);
                return null;
            }
        }

        /// <summary>
        /// Removes one address from the note. When it is the only Email, the whole Note element is
        /// removed without comparing the address. A missing file throws and gives false.
        /// </summary>
        public bool DeleteEmailAddress(string strEmailAddress, Int32 NoteId)
        {
            try
            {
                XmlDocument xdocEmail = common.LoadXMLFile(CommonDataFunctions.NotesEmailFile);

                XmlElement Xroot = xdocEmail.DocumentElement;
                bool bReturnVal = false;
                // The note element is looked up from the root by its numeric Id.
                XmlElement XNote = (XmlElement)Xroot.SelectSingleNode("/DataRoot/Note[@Id='" + NoteId + "']");
                if (XNote != null)
                {
                    //Get Email Addresses
                    XmlNodeList AssignedEmailAdd = XNote.GetElementsByTagName("Email");

                    if (AssignedEmailAdd.Count > 0)
                    {
                        // The single-address case returns true whether or not the text matched
                        // strEmailAddress.
                        if (AssignedEmailAdd.Count == 1)
                        {
                            //Zero is the only element
                            Xroot.RemoveChild(XNote);
                            bReturnVal = true;
                        }
                        else
                        {
                            // Only the first exact match is removed. CompareTo is
                            // culture-sensitive, and case still has to match.
                            string strEmail;
                            //Remove the EMail address
                            for (int i = 0; i < AssignedEmailAdd.Count; i++)
                            {
                                XmlElement xEmail = (XmlElement)AssignedEmailAdd.Item(i);
                                strEmail = xEmail.InnerText;
                                // A null strEmailAddress throws here, and the catch returns false.
                                if (strEmailAddress.CompareTo(strEmail) == 0)
                                {
                                    // Only the matching Email child is removed. The note's other
                                    // addresses stay.
                                    XNote.RemoveChild(xEmail);
                                    bReturnVal = true;
                                    break;
                                }
                            }
                        }
                        // Saved even when no address matched, in which case the method returns
                        // false.
                        xdocEmail.Save(CommonDataFunctions.NotesEmailFile);
                        // True only when an element was removed.
                        return bReturnVal;
                    }
                    else
                    {
                        // False for a note element with no Email children. Nothing is saved in
                        // that case.
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception objEx)
            {
                ExceptionLogger.AppendToLog(objEx);
                return false;
            }
        }

        /// <summary>
        /// Replaces the note's addresses: the old Note element is removed and a fresh one is built
        /// from LstEmail. A null or empty list leaves the note with no element, which
        /// GetEmailAddresses reports as null.
        /// </summary>
        public bool SaveEmailaddress(List<EmailObject> LstEmail, Int32 NoteId)
        {
            try
            {
                //Save the Email
                XmlDocument xdocEmail = common.LoadXMLFile(CommonDataFunctions.NotesEmailFile);

                // Starts as true and is set again below. Only a failed load makes it false.
                Boolean boolReturnValue = true;

                if (xdocEmail != null)
                {
                    //Clearing All the Details 
                    XmlElement Xroot;

                    XmlElement Xroot1 = xdocEmail.DocumentElement;
                    Xroot = (XmlElement)Xroot1.SelectSingleNode("/DataRoot/Note[@Id='" + NoteId + "']");
                    if (Xroot != null)
                    {

                        XmlNodeList xEmails;
                        xEmails = Xroot.GetElementsByTagName("Email");

                        for (int i = 0; i < xEmails.Count; i++)
                        {
                            Xroot.RemoveChild(xEmails[i]);
                        }

                        // Removing the Note element also removes any children still under it.
                        Xroot1.RemoveChild(Xroot);
                    }

                    //Create News
                    if (LstEmail != null)
                    {
                        if (LstEmail.Count > 0)
                        {
                            Xroot = xdocEmail.DocumentElement;
                            XmlElement eventelement = xdocEmail.CreateElement("Note");
                            // The new element takes NoteId as its Id, and the lookup below finds
                            // it again so the Email elements are added to it.
                            eventelement.SetAttribute("Id", NoteId.ToString());
                            xdocEmail.DocumentElement.AppendChild(eventelement);
                            Xroot = (XmlElement)Xroot.SelectSingleNode("/DataRoot/Note[@Id='" + NoteId + "']");

                            XmlElement xRoot;

                            for (int i = 0; i < LstEmail.Count; i++)
                            {
                                xRoot = xdocEmail.CreateElement("Email");
                                // Content must not be null, because ToString on a null Content
                                // throws and the catch returns false.
                                xRoot.InnerText = LstEmail[i].Content.ToString();
                                // Written as "True"/"False". GetEmailAddresses reads this
                                // attribute back by position as the first attribute.
                                xRoot.SetAttribute("IsChecked", LstEmail[i].IsSelected.ToString());
                                Xroot.AppendChild(xRoot);

                            }
                        }
                    }

                    // Saved even when the list is empty, so passing an empty list clears the
                    // note's addresses from the file.
                    xdocEmail.Save(CommonDataFunctions.NotesEmailFile);
                    boolReturnValue = true;
                }
                else
                {
                    // False only when the e-mail file did not load.
                    boolReturnValue = false;
                }

                return boolReturnValue;
            }
            catch (Exception objEx)
            {
                ExceptionLogger.AppendToLog(objEx);
                return false;
            }
        }

        /// <summary>
        /// Counts untrashed notes whose creation date is at most 24 hours before now. A creation
        /// date in the future gives a negative span and is also counted.
        /// </summary>
        public int GetNotesCountForLastDay()
        {
            try
            {
                XmlDocument xdocNote = common.LoadXMLFile(CommonDataFunctions.NotesFile);
                int Cnt = 0;
                if (xdocNote != null)
                {
                    XmlElement Xroot = xdocNote.DocumentElement;
                    // Only notes whose IsTrashed text is exactly "False" are counted.
                    XmlNodeList xNodes = Xroot.SelectNodes("/DataRoot/Note[IsTrashed=\"False\"]");
                    if (xNodes != null)
                    {
                        if (xNodes.Count > 0)
                        {
                            for (int i = 0; i < xNodes.Count; i++)
                            {
                                XmlElement El = (XmlElement)xNodes.Item(i);
                                // An unparseable date throws. The catch returns 0 for the whole
                                // count, not a partial count.
                                DateTime createdate = common.ConvertStringToDate(El.GetAttribute("NoteCreationDate"));
                                // A note created 23 hours ago gives a span of 23 hours and counts.
                                // One created 25 hours ago gives 25 and does not.
                                TimeSpan span = DateTime.Now.Subtract(createdate);
                                if (span.TotalHours <= 24)
                                {
                                    Cnt = Cnt + 1;
                                }
                            }
                        }
                    }
                }
                // 0 when the file did not load or no note matched.
                return Cnt;
            }
            catch (Exception objEx)
            {
                ExceptionLogger.AppendToLog(objEx);
                return 0;
            }
        }

        /// <summary>
        /// Copies an image into the stationery folder. Returns PathNotFound for a missing source
        /// and ImageNotSupported for an extension outside the list, compared in lower case. Other
        /// failures are rethrown to the caller.
        /// </summary>
        public NoteClass.AddStationaryImageOutput AddNewStationary(string ImagePath, bool boolOverwrite)
        {
            try
            {
                if (File.Exists(ImagePath))
                {
                    // The destination keeps the source's file name. For example "D:\pics\sky.jpg"
                    // becomes StationaryImagesPath + "\sky.jpg".
                    String strFilePath = CommonDataFunctions.StationaryImagesPath + @"\" + ImagePath.Substring(ImagePath.LastIndexOf(@"\") + 1);
                    // Lower-cased, so ".JPG" and ".jpg" are both accepted.
                    string extension = Path.GetExtension(ImagePath).ToLower();

                    // Only these seven extensions are accepted. Anything else returns
                    // ImageNotSupported without copying.
                    if (extension == ".jpg" || extension == ".png" || extension == ".gif" || extension == ".bmp" || extension == ".jpeg" || extension == ".tif" || extension == ".tiff")
                    {
                        if (boolOverwrite == true)
                        {
                            // With overwrite on, an existing file of the same name is replaced and
                            // Success is returned.
                            File.Copy(ImagePath, strFilePath, boolOverwrite);
                            return NoteClass.AddStationaryImageOutput.Success;
                        }
                        else
                        {
                            if (File.Exists(strFilePath))
                            {
                                // When the name is taken and overwriting is off, the copy gets a
                                // time suffix from currentdate, which is fixed when the singleton
                                // is created. "sky.jpg" at 03:04:05 becomes "sky_030405.jpg". The
                                // "hh" format is 12-hour, and a second clash in the same session
                                // throws because this copy does not overwrite.
                                File.Copy(ImagePath, CommonDataFunctions.StationaryImagesPath + "\\" + Path.GetFileNameWithoutExtension(strFilePath) + "_" + currentdate.ToString("hhmmss") + Path.GetExtension(strFilePath).ToString());
                                // Overwrite signals that a renamed copy was made. The existing
                                // file is left untouched.
                                return NoteClass.AddStationaryImageOutput.Overwrite;
                            }
                            else
                            {
                                // No name clash and no overwrite: a plain copy under the original
                                // name.
                                File.Copy(ImagePath, strFilePath);
                                return NoteClass.AddStationaryImageOutput.Success;
                            }
                        }
                    }
                    else
                    {
                        return NoteClass.AddStationaryImageOutput.ImageNotSupported;
                    }
                }
                else
                {
                    return NoteClass.AddStationaryImageOutput.PathNotFound;
                }
            }
            catch (Exception objEx)
            {
                throw objEx;
            }
        }

        /// <summary>
        /// Resets every note whose background equals strBackground to DefaultStationary, and
        /// returns each changed note's Id with its trash state. Used when a stationery image goes
        /// away.
        /// </summary>
        public List<NotesGenericType<int, bool>> UpdateStationary(string strBackground)
        {
            // Created before the try, so the catch can return the partial list.
            List<NotesGenericType<int, bool>> lstNotesGen = new List<NotesGenericType<int, bool>>();

            try
            {
                NotesGenericType<int, bool> objNotesGen;
                XmlDocument xdocNote = common.LoadXMLFile(CommonDataFunctions.NotesFile);
                if (xdocNote != null)
                {
                    XmlElement Xroot = xdocNote.DocumentElement;
                    // The quote character is chosen so a value containing an apostrophe still
                    // forms a valid XPath literal. A value containing both quote kinds cannot be
                    // expressed this way.
                    string strQuote = (strBackground != null && strBackground.Contains("'")) ? "\"" : "'";
                    // For "sky.jpg" the query is /DataRoot/Note[NoteBackgroundColor='sky.jpg'], an
                    // exact match on the element text.
                    XmlNodeList xNodes = Xroot.SelectNodes("/DataRoot/Note[NoteBackgroundColor=" + strQuote + strBackground + strQuote + "]");
                    if (xNodes != null)
                    {
                        if (xNodes.Count > 0)
                        {
                            for (int i = 0; i < xNodes.Count; i++)
                            {
                                XmlElement objNodes = (XmlElement)xNodes.Item(i);
                                XmlElementEx xEx = new XmlElementEx(objNodes);
                                objNotesGen = new NotesGenericType<int, bool>();
                                // Each result pairs the note Id with its trash state, read before
                                // the background is reset.
                                objNotesGen.Id = Convert.ToInt32(objNodes.GetAttribute("Id"));
                                // A matched note with no IsTrashed tag throws here. The catch
                                // returns the notes collected so far, and nothing is saved.
                                objNotesGen.Value = Convert.ToBoolean(xEx.GetFirstElementByTagName("IsTrashed").InnerText.ToString());
                                lstNotesGen.Add(objNotesGen);
                                // Reset to DefaultStationary in memory only. Nothing reaches the
                                // file until the save after the loop.
                                xEx.GetFirstElementByTagName("NoteBackgroundColor").InnerXml = CommonDataFunctions.DefaultStationary;
                            }
                        }
                        // Saved even when nothing matched, which rewrites the file unchanged.
                        xdocNote.Save(CommonDataFunctions.NotesFile);
                        // Cached after the save, so GetAllNotes shows the reset backgrounds.
                        xmlNotesDocument = xdocNote;
                    }
                }
                return lstNotesGen;
            }
            catch (Exception objEx)
            {
                ExceptionLogger.AppendToLog(objEx);
                return lstNotesGen;
            }
        }

        /// <summary>
        /// Replaces the stored stroke image of one note. The note must already have a
        /// NoteStrokeImage tag, otherwise the null element throws and the error is logged.
        /// </summary>
        public void UpdateStationary(Int32 Id, ImageSource Image)
        {
            try
            {
                XmlDocument xdocNote = common.LoadXMLFile(CommonDataFunctions.NotesFile);

                if (xdocNote != null)
                {
                    XmlElement Xroot = xdocNote.DocumentElement;

                    // Looked up by numeric Id. An Id not in the file changes nothing and saves
                    // nothing.
                    XmlNode objNodes = (XmlElement)Xroot.SelectSingleNode("/DataRoot/Note[@Id='" + Id + "']");
                    if (objNodes != null)
                    {
                        XmlElement XJaggNode = (XmlElement)objNodes;
                        XmlElementEx xEx = new XmlElementEx(XJaggNode);
                        // ImageToString gives the same text form SaveNote writes for
                        // NoteStrokeImage.
                        xEx.GetFirstElementByTagName("NoteStrokeImage").InnerXml = CommonDataFunctions.ImageToString(Image);
                        xdocNote.Save(CommonDataFunctions.NotesFile);
                        // The cache is refreshed after the save.
                        xmlNotesDocument = xdocNote;
                    }
                }
            }
            catch (Exception objEx)
            {
                ExceptionLogger.AppendToLog(objEx);
            }
        }

        public Boolean DeleteStationary(string ImagePath)
        {
            try
            {
                // False when the file does not exist. Nothing is deleted in that case.
                if (File.Exists(ImagePath))
                {
                    // The file is deleted by the full path as given.
                    File.Delete(ImagePath);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception objEx)
            {
                throw objEx;
            }
        }

        /// <summary>
        /// Method to Create the Sample Image .Xml File
        /// </summary>
        /// <param name="strXmlPath"></param>
        /// <returns></returns>
        public string CreateSampleDataFile(string strXmlPath, NoteObject objNote)
        {
            // Stays empty when the conversion below fails, and that empty string is what gets
            // written and returned.
            string strImageFromStroke = string.Empty;

            try
            {
                // Conversion errors are swallowed, and the gadget files are written with an empty
                // image.
                strImageFromStroke = CommonDataFunctions.ImageToStringForNoteSmartLet(objNote.ImageFromStroke, objNote.NoteID.ToString());
            }
            catch
            {
            }

            // Audio and video notes use the media layout, which appends a Collection element.
            // Other notes get a plain Note element.
            XmlDocument xdocImageNotes = common.LoadXMLFile(strXmlPath);

            //On saving the note in a Media Note, the created Data file for Media Notes is saved without saving the .xml file' objNote properties
            if (objNote.NoteState == NoteObject.NoteType.Video || objNote.NoteState == NoteObject.NoteType.Audio)
            {
                // The media layout appends to the per-note file that SaveNote created just before
                // this call.
                SaveXMLForMediaSmartlet(xdocImageNotes, objNote, strXmlPath, strImageFromStroke);
            }
            else
            {
                // When the per-note file holds no Note with this Id, SaveXMLForSmartlet takes its
                // create path, which saves to strXmlPath and sets IsSmartLetExists on the note to
                // true.
                SaveXMLForSmartlet(xdocImageNotes, objNote, strXmlPath, strImageFromStroke);
            }

            //Save the .xml for 'NotesSmartletFile'
            string strImageNotesFile = CommonDataFunctions.NotesSmartLetFile;

            // The gadget index file is loaded separately from the per-note file.
            XmlDocument xdocRootImageNotes = common.LoadXMLFile(strImageNotesFile);

            // For the index file, both paths of SaveXMLForSmartlet write to NotesSmartLetFile,
            // since that is both the update target and strImageNotesFile.
            SaveXMLForSmartlet(xdocRootImageNotes, objNote, strImageNotesFile, strImageFromStroke);

            //Update IsSmartletExists Value
            XmlDocument xdocNote = common.LoadXMLFile(CommonDataFunctions.NotesFile);

            // The main notes file is reloaded so the flag can be written without overwriting the
            // other fields.
            if (xdocNote != null && objNote != null)
            {
                XmlElement Xroot = xdocNote.DocumentElement;
                Xroot = (XmlElement)Xroot.SelectSingleNode("/DataRoot/Note[@Id='" + Convert.ToInt32(objNote.NoteID) + "']");
                if (Xroot != null)
                {
                    XmlElementEx xEx = new XmlElementEx(Xroot);

                    if (common.CheckTagExists("IsSmartLetExists", xEx))
                    {
                        // objNote.IsSmartLetExists has just been set to true by whichever writer
                        // created a new gadget entry, so this normally records True.
                        xEx.GetFirstElementByTagName("IsSmartLetExists").InnerXml = objNote.IsSmartLetExists.ToString();
                    }
                    else
                    {
                        XmlNode ElemDes = xdocNote.CreateElement("IsSmartLetExists");
                        ElemDes.InnerXml = objNote.IsSmartLetExists.ToString();
                        Xroot.AppendChild(ElemDes);
                    }
                }

                // Saved whenever the file loaded, even when the note was not found, and then
                // cached.
                xdocNote.Save(CommonDataFunctions.NotesFile);
                xmlNotesDocument = xdocNote;
            }

            // The returned text is what SaveNote passes on to SaveXMLForSmartlet for the index
            // file.
            return strImageFromStroke;
        }

        /// <summary>
        /// Save the XML in 'NotesSmartLet' File
        /// </summary>
        private void SaveXMLForSmartlet(XmlDocument xdocNote, NoteObject objNote, string strXmlPath, string strImageFromStroke)
        {
            // A null document or note makes this method do nothing.
            if (xdocNote != null && objNote != null)
            {
                //Update SmartLet
                XmlElement Xroot = xdocNote.DocumentElement;
                // The Id is matched in whichever document was passed in, either the per-note file
                // or the gadget index.
                Xroot = (XmlElement)Xroot.SelectSingleNode("/DataRoot/Note[@Id='" + Convert.ToInt32(objNote.NoteID) + "']");
                if (Xroot != null)
                {
                    XmlElementEx xEx = new XmlElementEx(Xroot);
                    // Position and update date are overwritten on each update, as in SaveNote.
                    Xroot.SetAttribute("X", common.ConvertPositionToString(objNote.PositionX));
                    Xroot.SetAttribute("Y", common.ConvertPositionToString(objNote.PositionY));
                    Xroot.SetAttribute("NoteUpdationDate", common.ConvertDateToString(objNote.NoteUpdatedDate));

                    // A null author would produce an empty tag, so it falls back to the Windows
                    // user name.
                    if (objNote.AuthorName == null)
                    {
                        objNote.AuthorName = CommonDataFunctions.ModifyString(Environment.UserName);
                    }

                    if (common.CheckTagExists("AuthorName", xEx))
                    {
                        // From here on, the fields are handled as in SaveNote's update path, but
                        // written into the gadget document.
                        xEx.GetFirstElementByTagName("AuthorName").InnerXml = CommonDataFunctions.ModifyString(objNote.AuthorName);
                    }
                    else
                    {
                        XmlNode ElemDes = xdocNote.CreateElement("AuthorName");
                        ElemDes.InnerXml = objNote.AuthorName;
                        Xroot.AppendChild(ElemDes);
                    }

                    if (common.CheckTagExists("NoteText", xEx))
                    {
                        xEx.GetFirstElementByTagName("NoteText").InnerXml = CommonDataFunctions.ModifyString(objNote.NoteText);
                    }
                    else
                    {
                        XmlNode ElemDes = xdocNote.CreateElement("NoteText");
                        ElemDes.InnerXml = CommonDataFunctions.ModifyString(objNote.NoteText);
                        Xroot.AppendChild(ElemDes);
                    }

                    if (common.CheckTagExists("NoteTextColor", xEx))
                    {
                        xEx.GetFirstElementByTagName("NoteTextColor").InnerXml = objNote.NoteTextColor;
                    }
                    else
                    {
                        XmlNode ElemDes = xdocNote.CreateElement("NoteTextColor");
                        ElemDes.InnerXml = objNote.NoteTextColor;
                        Xroot.AppendChild(ElemDes);
                    }

                    if (common.CheckTagExists("NoteFont", xEx))
                    {
                        xEx.GetFirstElementByTagName("NoteFont").InnerXml = objNote.NoteFont;
                    }
                    else
                    {
                        XmlNode ElemDes = xdocNote.CreateElement("NoteFont");
                        ElemDes.InnerXml = objNote.NoteFont;
                        Xroot.AppendChild(ElemDes);
                    }

                    if (common.CheckTagExists("NoteBackgroundColor", xEx))
                    {
                        xEx.GetFirstElementByTagName("NoteBackgroundColor").InnerXml = (objNote.NoteBGColor == null ? string.Empty : Convert.ToString(objNote.NoteBGColor));
                    }
                    else
                    {
                        XmlNode ElemDes = xdocNote.CreateElement("NoteBackgroundColor");
                        ElemDes.InnerXml = (objNote.NoteBGColor == null ? string.Empty : Convert.ToString(objNote.NoteBGColor));
                        Xroot.AppendChild(ElemDes);
                    }

                    if (common.CheckTagExists("NoteCreatedByUser", xEx))
                    {
                        xEx.GetFirstElementByTagName("NoteCreatedByUser").InnerXml = objNote.NoteCreatedByUser.ToString();
                    }
                    else
                    {
                        XmlNode ElemDes = xdocNote.CreateElement("NoteCreatedByUser");
                        ElemDes.InnerXml = objNote.NoteCreatedByUser.ToString();
                        Xroot.AppendChild(ElemDes);
                    }

                    if (common.CheckTagExists("NoteLastEditedBy", xEx))
                    {
                        xEx.GetFirstElementByTagName("NoteLastEditedBy").InnerXml = objNote.NoteLastEditedByUser.ToString();
                    }
                    else
                    {
                        XmlNode ElemDes = xdocNote.CreateElement("NoteLastEditedBy");
                        ElemDes.InnerXml = objNote.NoteLastEditedByUser.ToString();
                        Xroot.AppendChild(ElemDes);
                    }

                    if (common.CheckTagExists("IsTrashed", xEx))
                    {
                        xEx.GetFirstElementByTagName("IsTrashed").InnerXml = objNote.IsTrashed.ToString();
                    }
                    else
                    {
                        XmlNode ElemDes = xdocNote.CreateElement("IsTrashed");
                        ElemDes.InnerXml = objNote.IsTrashed.ToString();
                        Xroot.AppendChild(ElemDes);
                    }

                    if (common.CheckTagExists("NoteState", xEx))
                    {
                        xEx.GetFirstElementByTagName("NoteState").InnerXml = objNote.NoteState.ToString();
                    }
                    else
                    {
                        XmlNode ElemDes = xdocNote.CreateElement("NoteState");
                        ElemDes.InnerXml = objNote.NoteState.ToString();
                        Xroot.AppendChild(ElemDes);
                    }

                    StrokeCollectionConverter strConverter = new StrokeCollectionConverter();
                    String strStrokeCollection = strConverter.ConvertToString(objNote.StrokeCollections);

                    if (common.CheckTagExists("StrokeCollection", xEx))
                    {
                        xEx.GetFirstElementByTagName("StrokeCollection").InnerXml = strStrokeCollection;
                    }
                    else
                    {
                        XmlNode ElemDes = xdocNote.CreateElement("StrokeCollection");
                        ElemDes.InnerXml = strStrokeCollection;
                        Xroot.AppendChild(ElemDes);
                    }

                    strStrokeCollection = strConverter.ConvertToString(objNote.ImageStrokes);

                    if (common.CheckTagExists("ImageStrokes", xEx))
                    {
                        xEx.GetFirstElementByTagName("ImageStrokes").InnerXml = strStrokeCollection;
                    }
                    else
                    {
                        XmlNode ElemDes = xdocNote.CreateElement("ImageStrokes");
                        ElemDes.InnerXml = strStrokeCollection;
                        Xroot.AppendChild(ElemDes);
                    }

                    if (common.CheckTagExists("AudioInfo", xEx))
                    {
                        xEx.GetFirstElementByTagName("AudioInfo").InnerXml = (objNote.VoiceFileName == null ? string.Empty : Convert.ToString(objNote.VoiceFileName.Substring(objNote.VoiceFileName.LastIndexOf(@"\") + 1)));
                    }
                    else
                    {
                        XmlNode ElemDes = xdocNote.CreateElement("AudioInfo");
                        ElemDes.InnerXml = (objNote.VoiceFileName == null ? string.Empty : Convert.ToString(objNote.VoiceFileName.Substring(objNote.VoiceFileName.LastIndexOf(@"\") + 1)));
                        Xroot.AppendChild(ElemDes);
                    }

                    if (common.CheckTagExists("AudioDuration", xEx))
                    {
                        xEx.GetFirstElementByTagName("AudioDuration").InnerXml = Convert.ToString(objNote.AudioDuration);
                    }
                    else
                    {
                        XmlNode ElemDes = xdocNote.CreateElement("AudioDuration");
                        ElemDes.InnerXml = Convert.ToString(objNote.AudioDuration);
                        Xroot.AppendChild(ElemDes);
                    }

                    if (common.CheckTagExists("VideoInfo", xEx))
                    {
                        xEx.GetFirstElementByTagName("VideoInfo").InnerXml = (objNote.VideoFileName == null ? string.Empty : Convert.ToString(objNote.VideoFileName.Substring(objNote.VideoFileName.LastIndexOf(@"\") + 1)));
                    }
                    else
                    {
                        XmlNode ElemDes = xdocNote.CreateElement("VideoInfo");
                        ElemDes.InnerXml = (objNote.VideoFileName == null ? string.Empty : Convert.ToString(objNote.VideoFileName.Substring(objNote.VideoFileName.LastIndexOf(@"\") + 1)));
                        Xroot.AppendChild(ElemDes);
                    }

                    if (common.CheckTagExists("VideoDuration", xEx))
                    {
                        xEx.GetFirstElementByTagName("VideoDuration").InnerXml = Convert.ToString(objNote.VideoDuration);
                    }
                    else
                    {
                        XmlNode ElemDes = xdocNote.CreateElement("VideoDuration");
                        ElemDes.InnerXml = Convert.ToString(objNote.VideoDuration);
                        Xroot.AppendChild(ElemDes);
                    }

                    if (common.CheckTagExists("ImageInfo", xEx))
                    {
                        xEx.GetFirstElementByTagName("ImageInfo").InnerXml = (objNote.ImageFileName == null ? string.Empty : Convert.ToString(objNote.ImageFileName.Substring(objNote.ImageFileName.LastIndexOf(@"\") + 1)));
                    }
                    else
                    {
                        XmlNode ElemDes = xdocNote.CreateElement("ImageInfo");
                        ElemDes.InnerXml = (objNote.ImageFileName == null ? string.Empty : Convert.ToString(objNote.ImageFileName.Substring(objNote.ImageFileName.LastIndexOf(@"\") + 1)));
                        Xroot.AppendChild(ElemDes);
                    }

                    // The same 0.63 floor as SaveNote, applied to the caller's object too.
                    if (objNote.ScaleY < 0.63)
                    {
                        objNote.ScaleY = 0.63;
                    }

                    if (objNote.ScaleX < 0.63)
                    {
                        objNote.ScaleX = 0.63;
                    }

                    if (common.CheckTagExists("NoteScaleY", xEx))
                    {
                        xEx.GetFirstElementByTagName("NoteScaleY").InnerXml = objNote.ScaleY.ToString(new CultureInfo("en-US"));
                    }
                    else
                    {
                        XmlNode ElemDes = xdocNote.CreateElement("NoteScaleY");
                        ElemDes.InnerXml = objNote.ScaleY.ToString(new CultureInfo("en-US"));
                        Xroot.AppendChild(ElemDes);
                    }

                    if (common.CheckTagExists("NoteScaleX", xEx))
                    {
                        xEx.GetFirstElementByTagName("NoteScaleX").InnerXml = objNote.ScaleX.ToString(new CultureInfo("en-US"));
                    }
                    else
                    {
                        XmlNode ElemDes = xdocNote.CreateElement("NoteScaleX");
                        ElemDes.InnerXml = objNote.ScaleX.ToString(new CultureInfo("en-US"));
                        Xroot.AppendChild(ElemDes);
                    }

                    if (common.CheckTagExists("NoteStrokeImage", xEx))
                    {
                        // The update path re-encodes the image with ImageToString. The create path
                        // below stores strImageFromStroke as given.
                        xEx.GetFirstElementByTagName("NoteStrokeImage").InnerXml = CommonDataFunctions.ImageToString(objNote.ImageFromStroke);
                    }
                    else
                    {
                        XmlNode ElemDes = xdocNote.CreateElement("NoteStrokeImage");
                        ElemDes.InnerXml = CommonDataFunctions.ImageToString(objNote.ImageFromStroke);
                        Xroot.AppendChild(ElemDes);
                    }

                    if (common.CheckTagExists("IsSmartLetExists", xEx))
                    {
                        // In the update path the flag keeps the note's own value. Only the create
                        // path below sets it to true.
                        xEx.GetFirstElementByTagName("IsSmartLetExists").InnerXml = objNote.IsSmartLetExists.ToString();
                    }
                    else
                    {
                        XmlNode ElemDes = xdocNote.CreateElement("IsSmartLetExists");
                        ElemDes.InnerXml = objNote.IsSmartLetExists.ToString();
                        Xroot.AppendChild(ElemDes);
                    }

                    // The update path saves to NotesSmartLetFile whatever strXmlPath holds. Only
                    // the create path uses strXmlPath.
                    xdocNote.Save(CommonDataFunctions.NotesSmartLetFile);
                }
                else
                {
                    //Creating New Note
                    XmlElement rootElem = xdocNote.DocumentElement;
                    // Create path: a new Note element is built from scratch and appended to the
                    // root.
                    Xroot = xdocNote.CreateElement("Note");

                    XmlAttribute NoteId = xdocNote.CreateAttribute("Id");
                    NoteId.Value = objNote.NoteID.ToString();
                    Xroot.SetAttributeNode(NoteId);

                    XmlAttribute PosX = xdocNote.CreateAttribute("X");
                    PosX.Value = common.ConvertPositionToString(objNote.PositionX);
                    Xroot.SetAttributeNode(PosX);

                    XmlAttribute PosY = xdocNote.CreateAttribute("Y");
                    PosY.Value = common.ConvertPositionToString(objNote.PositionY);
                    Xroot.SetAttributeNode(PosY);
                    Xroot.SetAttribute("NoteCreationDate", common.ConvertDateToString(objNote.NoteCreatedDate));
                    // A new gadget entry takes the current time as its update date, while its
                    // creation date comes from the note.
                    Xroot.SetAttribute("NoteUpdationDate", common.ConvertDateToString(DateTime.Now));

                    StrokeCollectionConverter strConverter = new StrokeCollectionConverter();

                    String strStrokeCollection = strConverter.ConvertToString(objNote.StrokeCollections);
                    String strImageStrokes = strConverter.ConvertToString(objNote.ImageStrokes);
                    // Unlike the main notes file, new gadget entries store the full media paths,
                    // not bare file names.
                    string strAudioFilePath = objNote.VoiceFileName == null ? string.Empty : (objNote.VoiceFileName == string.Empty ? string.Empty : objNote.VoiceFileName);
                    string strVideoFilePath = objNote.VideoFileName == null ? string.Empty : (objNote.VideoFileName == string.Empty ? string.Empty : objNote.VideoFileName);
                    string strImageFilePath = objNote.ImageFileName == null ? string.Empty : (objNote.ImageFileName == string.Empty ? string.Empty : objNote.ImageFileName);

                    // Set before the markup is built so the new entry, and the caller's object,
                    // record that the gadget exists.
                    objNote.IsSmartLetExists = true;

                    #region Assign to Xroot.InnerXml

                    // The element body is assembled as markup and parsed once by InnerXml below.
                    // An unescaped markup character in any value written without ModifyString
                    // makes that parse throw.
                    StringBuilder strElements = new StringBuilder();

                    strElements.Append("<NoteScaleY>" + objNote.ScaleY.ToString(new CultureInfo("en-US")) + "</NoteScaleY>");
                    strElements.Append("<NoteScaleX>" + objNote.ScaleX.ToString(new CultureInfo("en-US")) + "</NoteScaleX>");
                    strElements.Append("<AuthorName>" + CommonDataFunctions.ModifyString(objNote.AuthorName) + "</AuthorName>");
                    strElements.Append("<NoteText>" + CommonDataFunctions.ModifyString(objNote.NoteText) + "</NoteText>");
                    strElements.Append("<NoteTextColor>" + objNote.NoteTextColor + "</NoteTextColor>");
                    strElements.Append("<NoteFont>" + objNote.NoteFont + "</NoteFont>");
                    strElements.Append("<NoteBackgroundColor>" + CommonDataFunctions.ModifyString(objNote.NoteBGColor) + "</NoteBackgroundColor>");
                    strElements.Append("<NoteCreatedByUser>" + objNote.NoteCreatedByUser.ToString() + "</NoteCreatedByUser>");
                    strElements.Append("<NoteLastEditedBy>" + objNote.NoteLastEditedByUser.ToString() + "</NoteLastEditedBy>");
                    strElements.Append("<NoteState>" + objNote.NoteState.ToString() + "</NoteState>");
                    strElements.Append("<IsTrashed>" + objNote.IsTrashed.ToString() + "</IsTrashed>");
                    strElements.Append("<StrokeCollection>" + strStrokeCollection + "</StrokeCollection>");
                    strElements.Append("<ImageStrokes>" + strImageStrokes + "</ImageStrokes>");
                    strElements.Append("<NoteStrokeImage>" + strImageFromStroke + "</NoteStrokeImage>");
                    strElements.Append("<AudioDuration>" + objNote.AudioDuration.ToString() + "</AudioDuration>");
                    strElements.Append("<VideoDuration>" + objNote.VideoDuration.ToString() + "</VideoDuration>");
                    strElements.Append("<AudioInfo>" + strAudioFilePath + "</AudioInfo>");
                    strElements.Append("<VideoInfo>" + strVideoFilePath + "</VideoInfo>");
                    strElements.Append("<ImageInfo>" + strImageFilePath + "</ImageInfo>");
                    // Written after IsSmartLetExists was set to true, so the new entry records
                    // True.
                    strElements.Append("<IsSmartLetExists>" + objNote.IsSmartLetExists.ToString() + "</IsSmartLetExists>");

                    // The parsed markup becomes the children of the new element.
                    Xroot.InnerXml = strElements.ToString();

                    #endregion Assign to Xroot.InnerXml

                    // Appended as the last child of the root.
                    rootElem.AppendChild(Xroot);
                    // Saved to the path the caller named, either the per-note file or the gadget
                    // index.
                    xdocNote.Save(strXmlPath);
                }
            }
        }

        /// <summary>
        /// To Save the XML in NotesSmartLet(Media) File.
        /// </summary>
        /// <param name="xdocNote">XML Document</param>
        /// <param name="objNote">NoteObject</param>
        /// <param name="strXmlPath">File path</param>
        /// <param name="strImageFromStroke">Image path</param>
        private void SaveXMLForMediaSmartlet(XmlDocument xdocNote, NoteObject objNote, string strXmlPath, string strImageFromStroke)
        {
            // Only the create layout exists here. Each call adds a new entry without looking for
            // an existing one.
            if (xdocNote != null && objNote != null)
            {
                //Update SmartLet
                XmlElement rootElem = xdocNote.DocumentElement;
                rootElem = xdocNote.DocumentElement;
                // Each call wraps the Note in its own Collection element, so calling it twice on
                // one file leaves two entries for the same note.
                XmlNode Collection = xdocNote.CreateElement("Collection");
                // The attributes match those of the other gadget writer: Id, X, Y and both dates.
                XmlElement Xroot = xdocNote.CreateElement("Note");
                XmlAttribute NoteId = xdocNote.CreateAttribute("Id");
                NoteId.Value = objNote.NoteID.ToString();
                Xroot.SetAttributeNode(NoteId);

                XmlAttribute PosX = xdocNote.CreateAttribute("X");
                PosX.Value = common.ConvertPositionToString(objNote.PositionX);
                Xroot.SetAttributeNode(PosX);

                XmlAttribute PosY = xdocNote.CreateAttribute("Y");
                PosY.Value = common.ConvertPositionToString(objNote.PositionY);
                Xroot.SetAttributeNode(PosY);
                Xroot.SetAttribute("NoteCreationDate", common.ConvertDateToString(objNote.NoteCreatedDate));
                // The update date is the current time, and the creation date comes from the note.
                Xroot.SetAttribute("NoteUpdationDate", common.ConvertDateToString(DateTime.Now));

                StrokeCollectionConverter strConverter = new StrokeCollectionConverter();

                String strStrokeCollection = strConverter.ConvertToString(objNote.StrokeCollections);
                String strImageStrokes = strConverter.ConvertToString(objNote.ImageStrokes);
                // Full media paths are stored, as in the create path of SaveXMLForSmartlet.
                string strAudioFilePath = objNote.VoiceFileName == null ? string.Empty : (objNote.VoiceFileName == string.Empty ? string.Empty : objNote.VoiceFileName);
                string strVideoFilePath = objNote.VideoFileName == null ? string.Empty : (objNote.VideoFileName == string.Empty ? string.Empty : objNote.VideoFileName);
                string strImageFilePath = objNote.ImageFileName == null ? string.Empty : (objNote.ImageFileName == string.Empty ? string.Empty : objNote.ImageFileName);

                // This layout writes no IsSmartLetExists element. The flag is set only on the
                // caller's object, which CreateSampleDataFile then writes to the main notes file.
                objNote.IsSmartLetExists = true;
                StringBuilder strElements = new StringBuilder();

                strElements.Append("<NoteScaleY>" + objNote.ScaleY.ToString(new CultureInfo("en-US")) + "</NoteScaleY>");
                strElements.Append("<NoteScaleX>" + objNote.ScaleX.ToString(new CultureInfo("en-US")) + "</NoteScaleX>");
                strElements.Append("<AuthorName>" + CommonDataFunctions.ModifyString(objNote.AuthorName) + "</AuthorName>");
                strElements.Append("<NoteText>" + CommonDataFunctions.ModifyString(objNote.NoteText) + "</NoteText>");
                strElements.Append("<NoteTextColor>" + objNote.NoteTextColor + "</NoteTextColor>");
                strElements.Append("<NoteFont>" + objNote.NoteFont + "</NoteFont>");
                strElements.Append("<NoteBackgroundColor>" + CommonDataFunctions.ModifyString(objNote.NoteBGColor) + "</NoteBackgroundColor>");
                strElements.Append("<NoteCreatedByUser>" + objNote.NoteCreatedByUser.ToString() + "</NoteCreatedByUser>");
                strElements.Append("<NoteLastEditedBy>" + objNote.NoteLastEditedByUser.ToString() + "</NoteLastEditedBy>");
                strElements.Append("<NoteState>" + objNote.NoteState.ToString() + "</NoteState>");
                strElements.Append("<IsTrashed>" + objNote.IsTrashed.ToString() + "</IsTrashed>");
                strElements.Append("<StrokeCollection>" + strStrokeCollection + "</StrokeCollection>");
                strElements.Append("<ImageStrokes>" + strImageStrokes + "</ImageStrokes>");
                strElements.Append("<NoteStrokeImage>" + strImageFromStroke + "</NoteStrokeImage>");
                strElements.Append("<AudioDuration>" + objNote.AudioDuration.ToString() + "</AudioDuration>");
                strElements.Append("<VideoDuration>" + objNote.VideoDuration.ToString() + "</VideoDuration>");
                strElements.Append("<AudioInfo>" + strAudioFilePath + "</AudioInfo>");
                strElements.Append("<VideoInfo>" + strVideoFilePath + "</VideoInfo>");
                strElements.Append("<ImageInfo>" + strImageFilePath + "</ImageInfo>");
                // StopVisibilty, IsChecked and LoadedBehavior are fixed starting values for the
                // media gadget's player state. The spelling of StopVisibilty is the element name
                // readers expect.
                strElements.Append("<StopVisibilty>" + "Collapsed" + "</StopVisibilty>");
                strElements.Append("<IsChecked>" + "False" + "</IsChecked>");
                strElements.Append("<LoadedBehavior>" + "Manual" + "</LoadedBehavior>");

                // Parsed once here, and the same markup-character rule as in the other writers
                // applies.
                Xroot.InnerXml = strElements.ToString();

                // The Note is placed inside Collection before Collection is attached to the
                // document.
                Collection.AppendChild(Xroot);

                try
                {
                    // Child 1 is taken to be the root element, after an XML declaration at child
                    // 0. If that node is missing the error is ignored and the document is saved
                    // without the new entry.
                    xdocNote.ChildNodes.Item(1).AppendChild(Collection);
                }
                catch
                {
                }

                // Saved whether or not the append succeeded.
                xdocNote.Save(strXmlPath);
            }
        }

        /// <summary>
        /// Marks the note's gadget as absent by writing IsSmartLetExists "False". Always returns
        /// true, even when the note is missing or the save failed.
        /// </summary>
        internal bool ChangeNoteByID(Int32 NoteID)
        {
            try
            {
                // Only the main notes file is changed here. The gadget files are not touched.
                XmlDocument xdocNote = common.LoadXMLFile(CommonDataFunctions.NotesFile);

                if (xdocNote != null)
                {
                    //Update SmartLet
                    XmlElement Xroot = xdocNote.DocumentElement;
                    // NoteID is an Int32, so the XPath text holds only digits.
                    Xroot = (XmlElement)Xroot.SelectSingleNode("/DataRoot/Note[@Id='" + Convert.ToInt32(NoteID) + "']");
                    if (Xroot != null)
                    {
                        XmlElementEx xEx = new XmlElementEx(Xroot);
                        if (common.CheckTagExists("IsSmartLetExists", xEx))
                        {
                            // "False" is written with the same capital letter that the readers'
                            // Convert.ToBoolean and the queries expect.
                            xEx.GetFirstElementByTagName("IsSmartLetExists").InnerXml = "False";
                        }
                        else
                        {
                            XmlNode ElemDes = xdocNote.CreateElement("IsSmartLetExists");
                            ElemDes.InnerXml = "False";
                            Xroot.AppendChild(ElemDes);
                        }

                        xdocNote.Save(CommonDataFunctions.NotesFile);
                        // Cached after the save, so GetAllNotes picks up the new flag.
                        xmlNotesDocument = xdocNote;
                    }
                }
            }
            catch (Exception objEx)
            {
                ExceptionLogger.AppendToLog(objEx);
            }

            return true;
        }
    }
}
