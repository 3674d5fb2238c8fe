/*
 * Front layer for note data: each public method forwards to the NoteInteraction object held in
 * objNoteInteraction and hands back its result, usually unchanged. Some methods wrap the call in
 * try/catch, log the exception through ExceptionLogger and return null or false instead of
 * throwing; the rest let any exception reach the caller. Callers set CurrentNote before calling
 * SaveNote, which saves whatever note that property holds at that moment. AddNewStationary also
 * keeps the public currentdate field in step with the interaction's own currentdate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelreRio.Objects;
using BelreRio.DAL.Notes;
using System.Windows.Media;



namespace BelreRio.Classes
{
    /// <summary>
    /// Keeps no note data of its own beyond CurrentNote and currentdate; every query and change
    /// goes through objNoteInteraction.
    /// </summary>
    public class NoteClass
    {
        #region Private Members

        /// <summary>
        /// Read from NoteInteraction.Instance when the object is constructed; all methods below
        /// delegate to it.
        /// </summary>
        NoteInteraction objNoteInteraction = NoteInteraction.Instance;
        /// <summary>
        /// Null until CurrentNote is assigned; SaveNote passes it on as it stands.
        /// </summary>
        private NoteObject _currentNote = null;
        #endregion

        #region Enum Types

        //To Be Considered In Querying of Notes
        public enum NoteType
        {
            Audio = 0,
            Video,
            AudioVideo,
            AudioInk,
            VideoInk,
            Stationery,
            Photo,
            All,
            Others,
            Ink,
            ToDoList
        }

        //To Be Considered In Order
        public enum OrderBy
        {
            /// <summary>
            /// PublishDate is 0, UpdateDate 1 and None 2; the getters in this class all pass None.
            /// </summary>
            PublishDate = 0,
            UpdateDate,
            None
        }
        #endregion

        public NoteObject CurrentNote
        {
            get { return _currentNote; }
            set { _currentNote = value; }
        }

        #region Getter Methods


        /// <summary>
        /// Passes the same arguments as GetAllCorkBoardNotes: not trashed, Author 0, NoteType.All,
        /// OrderBy.None and Count -1; the not-found count is thrown away.
        /// </summary>
        public List<NoteObject> GetCorkBoardNotesByCreationDate()
        {
            int intNotesNotFound = 0;
            return GetNotes(false, 0, NoteType.All, OrderBy.None, -1, out intNotesNotFound);
        }

        // <summary>
        // Gets All The CorkBoardNotes Irrespective Of Its CreationDate and UpdationDate
        // </summary>
        public List<NoteObject> GetAllCorkBoardNotes()
        {
            int intNotesNotFound = 0;
            return GetNotes(false, 0, NoteType.All, OrderBy.None, -1, out intNotesNotFound);
        }
        // <summary>
        // Gets All The Trashed Notes Irrespective Of Its CreationDate and UpdationDate
        // </summary>
        public List<NoteObject> GetAllTrashNotes()
        {
            int intNotesNotFound = 0;
            // Differs from GetAllCorkBoardNotes only in passing TrashStatus true.
            return GetNotes(true, 0, NoteType.All, OrderBy.None, -1, out intNotesNotFound);
        }
        public List<NoteObject> GetNotes(bool TrashStatus, int Author, NoteType NoteType, OrderBy OrderBy, int Count, out int intNotesNotFound)
        {
            // Set first because an out parameter must be assigned on every path, including the
            // catch branch that returns null.
            intNotesNotFound = 0;
            try
            {
                List<NoteObject> _NoteCollection = new List<NoteObject>();
                // Replaces the empty list created above, so the caller receives exactly what
                // GetAllNotes returns.
                _NoteCollection = objNoteInteraction.GetAllNotes(TrashStatus, Author, NoteType, OrderBy, Count, out intNotesNotFound);
                return _NoteCollection;
            }
            catch (Exception ex)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
                // A failed query yields null rather than an empty list, so callers must check for
                // null.
                return null;
            }
        }

        /// <summary>
        /// No try/catch here, so any exception from the interaction reaches the caller.
        /// </summary>
        public List<NoteObject> GetLastDayCreatedNotes(int count)
        {
            return objNoteInteraction.GetNotesForMediumSmallView(count);
        }
        #endregion

        #region Updation Methods

        /// <summary>
        /// Because ImageAlreadyExists is an alias of Overwrite, both equal 1; the count then
        /// continues from 1, giving PathNotFound 2, ImageNotSupported 3 and ExceptionOccur 4.
        /// </summary>
        public enum AddStationaryImageOutput
        {
            Success = 0,
            Overwrite,
            ImageAlreadyExists = Overwrite,
            PathNotFound,
            ImageNotSupported,
            ExceptionOccur
        }

        public AddStationaryImageOutput AddNewStationary(string ImagePath, bool boolOverwite)
        {
            // The interaction's date is set to now before the call and copied back after it, so
            // this object's currentdate ends up with whatever value the interaction holds once the
            // image is added; if the call throws, the copy-back is skipped.
            objNoteInteraction.currentdate = DateTime.Now;
            AddStationaryImageOutput AddImage = objNoteInteraction.AddNewStationary(ImagePath, boolOverwite);
            currentdate = objNoteInteraction.currentdate;
            return AddImage;
        }
        /// <summary>
        /// Returns the interaction's list unchanged, with no exception handling.
        /// </summary>
        public List<NotesGenericType<int, bool>> UpdateStationary(string strBackground)
        {
            List<NotesGenericType<int, bool>> _lstNoteIds = objNoteInteraction.UpdateStationary(strBackground);
            return _lstNoteIds;
        }
        /// <summary>
        /// Overload taking an id and an ImageSource; it returns nothing and does not catch
        /// exceptions.
        /// </summary>
        public void UpdateStationary(int Id, ImageSource Image)
        {
            objNoteInteraction.UpdateStationary(Id, Image);
        }

        public bool DeleteStationary(string ImagePath)
        {
            bool _flag = objNoteInteraction.DeleteStationary(ImagePath);
            return _flag;
        }

        #endregion

        #region Notes Modifiers

        public int GetNewNoteID()
        {
            return objNoteInteraction.GetNewNoteID();
        }


        public bool DeleteSmartLetNote(int NoteId)
        {
            return objNoteInteraction.DeleteSmartLetNote(NoteId);
        }

        public bool DeleteSmartLetNoteAfterLaunch(int NoteId)
        {
            return objNoteInteraction.DeleteSmartLetNoteAfterLaunch(NoteId);
        }

        #region Save and Delete Notes
        /// <summary>
        /// Saves CurrentNote; any exception is logged and reported as false.
        /// </summary>
        public bool SaveNote()
        {
            try
            {
                bool _flag = objNoteInteraction.SaveNote(_currentNote);
                return _flag;
            }
            catch (Exception ex)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
                return false;
            }
        }
        // <summary>
        // Deleted The Notes Permenantly From the Trash 
        // </summary>
        public bool DeletedNote(int NoteID)
        {
            try
            {
                // Ids of 0 or below return false without calling the interaction.
                if (NoteID > 0)
                {
                    bool _flag = objNoteInteraction.DeleteNote(NoteID);
                    return _flag;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
                return false;
            }
        }
        /// <summary>
        /// Same id check and error handling as the overload above, with the three file names also
        /// passed to the interaction.
        /// </summary>
        public bool DeletedNote(string VideoFileName, string ImageFileName, string VoiceFileName, int NoteID)
        {
            try
            {
                if (NoteID > 0)
                {
                    bool _flag = objNoteInteraction.DeleteNote(VideoFileName, ImageFileName, VoiceFileName, NoteID);
                    return _flag;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
                return false;
            }
        }

        #endregion
        // <summary>
        // Puts The Notes in the Trash Or Removes from Trash Based on Its Current State
        // </summary>
        public void ChangeNoteTrashState(NoteObject Note, bool TrashState)
        {
            // Returns nothing and catches nothing, so callers learn of failure only through an
            // exception.
            objNoteInteraction.ChangeNoteTrashState(Note, TrashState);
        }
        // <summary>
        // Removes all trashed notes 
        // </summary>
        public bool DeleteAllTrashNotes()
        {
            try
            {
                bool _flag = objNoteInteraction.DeleteAllTrashNotes();
                return _flag;
            }
            catch (Exception ex)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
                return false;
            }
        }
        /// <summary>
        /// Saves the note passed in, not CurrentNote; exceptions become false.
        /// </summary>
        public bool SaveNotesLocationSize(NoteObject objNote)
        {
            try
            {
                bool _flag = objNoteInteraction.SaveNotesLocationSize(objNote);
                return _flag;
            }
            catch (Exception ex)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
                return false;
            }
        }

        #endregion

        #region Email Methods

        /// <summary>
        /// The three email methods forward directly with no try/catch.
        /// </summary>
        public bool DeleteEmailAddress(string strEmailAddress, int NoteId)
        {
            return objNoteInteraction.DeleteEmailAddress(strEmailAddress, NoteId);
        }
        public List<EmailObject> GetEmailAddresses(int NoteId)
        {
            return objNoteInteraction.GetEmailAddresses(NoteId);
        }
        public bool SaveEmailaddress(List<EmailObject> LstEmail, int NoteId)
        {
            return objNoteInteraction.SaveEmailaddress(LstEmail, NoteId);
        }

        #endregion

        #region [LIFEINFO]

        //Get Notes Count
        public int GetNotesCountForLastDay()
        {
            return objNoteInteraction.GetNotesCountForLastDay();
        }

        public string CreateSampleDataFile(string strXmlPath, NoteObject objNote)
        {
            return objNoteInteraction.CreateSampleDataFile(strXmlPath, objNote);
        }

        #endregion


        #region [NOTE END]

        /// <summary>
        /// Returns whatever GetNoteById gives, with no handling of a missing id here.
        /// </summary>
        public NoteObject GetNoteByID(int intNoteID)
        {
            return objNoteInteraction.GetNoteById(intNoteID);
        }

        public bool ChangeNoteByID(int Id)
        {
            return objNoteInteraction.ChangeNoteByID(Id);

        }
        #endregion
        /// <summary>
        /// Holds the construction time until AddNewStationary overwrites it with the interaction's
        /// date.
        /// </summary>
        public DateTime currentdate = DateTime.Now;
    }
}
