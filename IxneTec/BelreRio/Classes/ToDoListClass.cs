using System;
using System.Collections.Generic;
using BelreRio.Objects;
using BelreRio.DAL.ToDoList;

namespace BelreRio.Classes
{
    public class ToDoListClass
    {
        private ToDoInteraction objToDoInteraction = new ToDoInteraction();

        /// <summary>
        /// PublishDate is 0, UpdateDate 1 and None 2.
        /// </summary>
        public enum OrderBy
        {
            PublishDate = 0,
            UpdateDate,
            None
        }

        /// <summary>
        /// Null until CurrentList is assigned; SaveList passes it on as it stands.
        /// </summary>
        private ToDoListObject _currentList;

        public ToDoListObject CurrentList
        {
            get { return _currentList; }
            set { _currentList = value; }
        }

        #region LIST METHODS

        public int GetNewListID()
        {
            return objToDoInteraction.GetNewListID();
        }

        public int GetNewListItemID()
        {
            return objToDoInteraction.GetNewListItemID();
        }

        /// <summary>
        /// Saves the list passed in; an exception is logged and reported as false.
        /// </summary>
        public bool SaveListLocationSize(ToDoListObject objList)
        {
            try
            {
                bool _flag = objToDoInteraction.SaveListLocationSize(objList);
                return _flag;
            }
            catch (Exception ex)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
                return false;
            }
        }

        /// <summary>
        /// No try/catch and no result, so failure surfaces only as an exception.
        /// </summary>
        public void ChangeListTrashState(ToDoListObject List, bool TrashState)
        {
            objToDoInteraction.ChangeListTrashState(List, TrashState);
        }

        public void SaveList(string strImagePathForSmartlet)
        {
            try
            {
                // The bool stays in a local and is not returned, so callers get no result either
                // way.
                bool _flag = objToDoInteraction.SaveList(_currentList, strImagePathForSmartlet);
            }
            catch (Exception ex)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
            }
        }

        public void SaveListImage(ToDoListObject List, string strImagePathForSmartlet)
        {
            try
            {
                // Same call as SaveList, but with the caller's list instead of CurrentList.
                bool _flag = objToDoInteraction.SaveList(List, strImagePathForSmartlet);
            }
            catch (Exception ex)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
            }
        }

        public void DeleteList(ToDoListObject List)
        {
            try
            {
                // As with SaveList, the result is kept locally and not returned.
                bool _flag = objToDoInteraction.DeleteList(List);
            }
            catch (Exception ex)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
            }
        }

        #endregion

        #region GETTER METHODS

        public List<ToDoListObject> GetAllToDoLists()
        {
            int intListsNotFound = 0;
            // Not trashed, Author 0, no ordering, Count -1; the not-found count is discarded.
            return GetToDoLists(false, 0, OrderBy.None, -1, out intListsNotFound);
        }

        public List<ToDoListObject> GetCorkBoardListsByCreationDate()
        {
            int intListsNotFound = 0;
            // Differs from GetAllToDoLists only in asking for OrderBy.PublishDate.
            return GetToDoLists(false, 0, OrderBy.PublishDate, -1, out intListsNotFound);
        }

        public List<ToDoListObject> GetTrashedLists()
        {
            int intListsNotFound = 0;
            // Differs from GetAllToDoLists only in passing TrashStatus true.
            return GetToDoLists(true, 0, OrderBy.None, -1, out intListsNotFound);
        }

        public List<ToDoListObject> GetToDoLists(bool TrashStatus, int Author, OrderBy OrderBy, int Count, out int intListsNotFound)
        {
            // Set first so the out parameter is assigned even when the catch branch returns null.
            intListsNotFound = 0;

            try
            {
                List<ToDoListObject> _ListCollection = new List<ToDoListObject>();
                _ListCollection = objToDoInteraction.GetAllToDoLists(TrashStatus, Author, OrderBy, Count, out intListsNotFound);
                return _ListCollection;
            }
            catch (Exception ex)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
                // A failed query gives null rather than an empty list.
                return null;
            }
        }

        public List<ToDoItemObject> GetItems(int ListId)
        {
            try
            {
                List<ToDoItemObject> _ItemCollection = new List<ToDoItemObject>();
                // The empty list above is replaced, so the caller gets exactly what GetToDoItems
                // returns; on an exception the method returns null.
                _ItemCollection = objToDoInteraction.GetToDoItems(ListId);
                return _ItemCollection;
            }
            catch (Exception ex)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
                return null;
            }
        }

        #endregion

        #region Items METHODS

        /// <summary>
        /// The list id is passed alongside the item; exceptions become false.
        /// </summary>
        public bool SaveItem(ToDoItemObject ToDoItem, int listId)
        {
            try
            {
                bool _flag = objToDoInteraction.SaveItem(ToDoItem, listId);
                return _flag;
            }
            catch (Exception ex)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
                return false;
            }
        }

        /// <summary>
        /// No try/catch; the item is identified only by its id.
        /// </summary>
        public void UpdateCompletionStatus(int ItemID, bool CompletionStatus)
        {
            objToDoInteraction.UpdateCompletionStatus(ItemID, CompletionStatus);
        }

        /// <summary>
        /// Exceptions are logged and reported as false.
        /// </summary>
        public bool DeleteItem(ToDoItemObject Item, int listId)
        {
            try
            {
                bool _flag = objToDoInteraction.DeleteItem(Item, listId);
                return _flag;
            }
            catch (Exception ex)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
                return false;
            }
        }

        #endregion

        #region Email region

        /// <summary>
        /// The email methods forward directly with no exception handling.
        /// </summary>
        public bool DeleteEmailAddress(string strEmailAddress, int ListId)
        {
            return objToDoInteraction.DeleteEmailAddress(strEmailAddress, ListId);
        }


        public List<EmailObject> GetEmailAddresses(int ListId)
        {
            return objToDoInteraction.GetEmailAddresses(ListId);
        }


        public bool SaveEmailaddress(List<EmailObject> LstEmail, int ListId)
        {
            return objToDoInteraction.SaveEmailaddress(LstEmail, ListId);
        }

        #endregion

        /// <summary>
        /// Passes the interaction's count straight through.
        /// </summary>
        public int GetListsCountForLastDay()
        {
            return objToDoInteraction.GetListsCountForLastDay();
        }

        /// <summary>
        /// Returns nothing; any exception from the interaction reaches the caller.
        /// </summary>
        public void CreateSampleDataFile(string strXmlPath, ToDoListObject objList,string strListImageFromStroke)
        {
            objToDoInteraction.CreateSampleDataFile(strXmlPath, objList,strListImageFromStroke);
        }
    }
}
