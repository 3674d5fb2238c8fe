/*
 * Builds display items from the recent-cache XML file. For each User element it walks the Object
 * entries from the last one backwards, loads the note or to-do list each one names, and keeps
 * those that exist and are not trashed. DisplayCount sets how many entries per user are examined,
 * and each skipped entry widens that window by one so an entry further back can take its place.
 * Any exception is logged and yields null; a file that does not load yields an empty list.
 */
using System;
using System.Collections.Generic;
using System.Text;using LorvoVan.Common;
using System.Xml;
using BelreRio.Objects;
using BelreRio.DAL.Notes;
using BelreRio.DAL.Common;
using BelreRio.DAL.ToDoList;

namespace BelreRio.DAL.MediumViewDisplay
{
    public class MediumViewDisplayInteraction
    {
        #region Public Methods
        public List<MediumViewDisplayObject> GetRecentCache(int DisplayCount)
        {
            try
            {
                CommonDataFunctions objCommon = CommonDataFunctions.Instance;
                List<MediumViewDisplayObject> mViewList = new List<MediumViewDisplayObject>();
                NoteInteraction objNote = NoteInteraction.Instance;
                ToDoInteraction objToDo = new ToDoInteraction();
               
                XmlDocument xDocument = objCommon.LoadXMLFile(CommonDataFunctions.RecentCacheFile);
                if (xDocument != null)
                {

                    XmlElement xRootElement = xDocument.DocumentElement;
                    XmlNodeList xNodeListUserDetails = xRootElement.SelectNodes("/DataRoot/User");

                    if (xNodeListUserDetails != null)
                    {
                        if (xNodeListUserDetails.Count > 0)
                        {
                            // Users run from the last User element to the first, and objects
                            // within each user from last to first, so entries later in the file
                            // come first in the result.
                            for (int UserCout = xNodeListUserDetails.Count - 1; UserCout >= 0; UserCout--)
                            {

                                XmlElement xObjectElement = (XmlElement)xNodeListUserDetails.Item(UserCout);
                                XmlNodeList xObjectNodeList = xObjectElement.SelectNodes("Object");

                                if (xObjectNodeList != null)
                                {
                                    for (int ObjCout = xObjectNodeList.Count - 1; ObjCout >= 0; ObjCout--)
                                    {
                                        // Stops once the index drops below count - DisplayCount.
                                        // With 5 objects and DisplayCount 3 it reads indices 4, 3
                                        // and 2 and breaks at 1, since 1 < 2; a DisplayCount of 0
                                        // or less breaks at once.
                                        if (ObjCout < xObjectNodeList.Count - DisplayCount)
                                        {
                                            break;
                                        }
                                        // A missing id or type attribute throws here, and the
                                        // catch makes the whole call return null.
                                        string strObjID = xObjectNodeList.Item(ObjCout).Attributes["id"].Value.ToString();
                                        string strObjType = xObjectNodeList.Item(ObjCout).Attributes["type"].Value.ToString();
                                        
                                        // Any type text other than "Notes" is treated as a to-do
                                        // list id.
                                        if (strObjType == "Notes")
                                        {
                                            NoteObject Note = objNote.GetNoteById(Convert.ToInt32(strObjID));
                                            if (Note != null && !Note.IsTrashed )
                                            {
                                                MediumViewDisplayObject objMediumView = new MediumViewDisplayObject();
                                                objMediumView.Content = Note;
                                                objMediumView.MediumViewDisplayObjectType = MediumViewDisplayObject.ObjectType.Note;
                                                objMediumView.ObjectID = strObjID;
                                                mViewList.Add(objMediumView);
                                            }
                                            else
                                            {
                                                // Raising DisplayCount moves the cut-off one entry
                                                // further back: in the example above, a trashed
                                                // entry at index 3 raises it to 4, so index 1 is
                                                // read too. The raised value carries over to the
                                                // next User element rather than resetting.
                                                DisplayCount++;
                                            }
                                        }
                                        else
                                        {
                                            ToDoListObject toDoList = objToDo.GetToDoList(Convert.ToInt32(strObjID), 10);
                                            if (toDoList != null && !toDoList.IsTrashed)
                                            {
                                                MediumViewDisplayObject objMediumView = new MediumViewDisplayObject();
                                                objMediumView.Content = toDoList;
                                                objMediumView.MediumViewDisplayObjectType = MediumViewDisplayObject.ObjectType.Todo;
                                                objMediumView.ObjectID = strObjID;
                                                mViewList.Add(objMediumView);
                                            }
                                            else
                                            {
                                                DisplayCount++;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // The limit applies per User element, so with several users the list can hold more
                // items than the DisplayCount passed in.
                return mViewList;
            }
            catch (Exception dataEx)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(dataEx);
                return null;
            }
        }
        #endregion

  }
}
