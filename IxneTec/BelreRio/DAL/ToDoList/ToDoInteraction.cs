namespace BelreRio.DAL.ToDoList
{
    #region Namespace

    using System;
    using System.IO;
    using System.Text;
    using System.Windows.Ink;
    using System.Windows;
    using System.Globalization;
    using System.Collections.Generic;
    using System.Xml;
    using System.Xml.XPath;
    using BelreRio.DAL.Common;
    using LorvoVan.Common;
    using BelreRio.CommonControls;
    using BelreRio.Classes;
    using BelreRio.Objects;

    #endregion

    /// <summary>
    /// Holds no list data of its own. Apart from the helper reference and the static shared
    /// document, each call reads its files again, so separate instances see the same data.
    /// </summary>
    public class ToDoInteraction
    {
        #region Global declarations
        /// <summary>
        /// Shared copy of the list document. Every method that saves ListFile assigns its document
        /// here, so GetAllToDoLists can read item references without loading the file again. It is
        /// static, so all instances see the same copy.
        /// </summary>
        public static XmlDocument xmlToDoListDoument;
        /// <summary>
        /// Helper used for loading files, for tag checks and for date and position text. The file
        /// paths are static members of CommonDataFunctions and are not taken from this instance.
        /// </summary>
        private CommonDataFunctions common = CommonDataFunctions.Instance;
        #endregion

        #region methods

        #region Item supporting Methods
        private bool AddItem(ToDoItemObject ToDoItem, int listId)
        {
            //added listId for to access particular list

            #region Global declarations

            XmlElement xmlListItemElement;
            XmlDocument xmlListItemDocument = null;
            XmlElement xmlRootItemElement;

            XmlDocument xmlListDocument = null;
            XmlElement xmlRootInItemListElement;

            XmlElement xmlItemElement ;
            XmlAttribute xmlAttrItemId;
            #endregion
            try
            {
                xmlListItemDocument = common.LoadXMLFile(CommonDataFunctions.ListItemFile);
                xmlListDocument = common.LoadXMLFile(CommonDataFunctions.ListFile);
                // Both files must load before anything is written, so a missing file leaves both
                // untouched.
                if (xmlListItemDocument == null || xmlListDocument == null) return false;

                xmlRootInItemListElement = xmlListDocument.DocumentElement;

                xmlRootItemElement = xmlListItemDocument.DocumentElement;

                #region Create and add new user element

                // The new item element is created by the item document, so it can be appended to
                // that document's root. The list reference below is created separately by the list
                // document.
                xmlListItemElement = xmlListItemDocument.CreateElement("Item");

                xmlAttrItemId = xmlListItemDocument.CreateAttribute("Id");
                xmlAttrItemId.Value = ToDoItem.Id.ToString();
                
                xmlListItemElement.SetAttributeNode(xmlAttrItemId);
                // Creation and update dates both take the current time as text from
                // ConvertDateToString, so a fresh item has the two dates equal. SaveItem does not
                // change either date later.
                xmlListItemElement.SetAttribute("ItemCreationDate", common.ConvertDateToString(DateTime.Now));
                xmlListItemElement.SetAttribute("ItemUpdationDate", common.ConvertDateToString(DateTime.Now));

                //For Strokes
                StrokeCollectionConverter sc = new StrokeCollectionConverter();
                // Strokes are stored as the converter's string form. GetToDoItem reads them back
                // with the same converter.
                string strCollection = sc.ConvertToString(ToDoItem.Strokes);

                // This text is parsed as markup. Only Title passes through ModifyString; the
                // stroke text, font values and height are inserted as they are.
                xmlListItemElement.InnerXml = "<Title>"                 + (CommonDataFunctions.ModifyString(ToDoItem.Title)      )
                                            + "</Title><CompletionStatus>" + ((ToDoItem.ItemCompletionStatus)                       )
                                            + "</CompletionStatus><Author>" + (Convert.ToString(ToDoItem.Author) )
                                            + "</Author><StrokeCollection>" + (strCollection)
                                            + "</StrokeCollection><FontType>" + ToDoItem.FontType
                                            + "</FontType><FontColor>" + ToDoItem.FontColor
                                            + "</FontColor><ItemHeight>" + ToDoItem.ItemHeight
                                            + "</ItemHeight>";

                // The item is appended as the last child of the item file's root. SaveItem,
                // DeleteItem and GetToDoItem find it there again by Id, and GetNewListItemID reads
                // the last one to choose the next id.
                xmlRootItemElement.AppendChild(xmlListItemElement);

                // ListItemFile is saved before ListFile is touched. If the list lookup or append
                // below throws, the catch returns false while the new Item is already stored with
                // no reference from any list.
                xmlListItemDocument.Save(CommonDataFunctions.ListItemFile);
                #endregion

                // The absolute XPath selects the List whose Id text equals listId, for example the
                // List with Id '3' for 3. An unknown id leaves the variable null, and the append
                // further down throws into the catch.
                xmlRootInItemListElement = (XmlElement)xmlRootInItemListElement.SelectSingleNode("/DataRoot/List" + "[@Id='" + listId + "']");
                 xmlItemElement = xmlListDocument.CreateElement("Item"); 
                 xmlAttrItemId = xmlListDocument.CreateAttribute("Id"); 
                 xmlAttrItemId.Value = ToDoItem.Id.ToString(); 

                 xmlItemElement.SetAttributeNode(xmlAttrItemId);

                 xmlRootInItemListElement.GetElementsByTagName("ToDoItems").Item(0).AppendChild(xmlItemElement);

                 xmlListDocument.Save(CommonDataFunctions.ListFile);
                 // Keeps the shared copy in step with the file just written.
                 xmlToDoListDoument = xmlListDocument;
                return true;
            }
            catch (Exception Ex)
            {
                ExceptionLogger.AppendToLog(Ex);
                // Any exception is logged and reported as false, whether it comes from loading,
                // from markup parsing or from a missing list.
                return false;
            }
        }
        /// <summary>
        /// Updates the item if ListItemFile already holds its Id; otherwise it adds it through
        /// AddItem. A trashed item that exists is deleted instead of updated. A trashed item that
        /// does not exist is added like any other.
        /// </summary>
        public bool SaveItem(ToDoItemObject Item,int ListId)
        {
            #region Local declarations

            XmlDocument xmlToDoListItemsDocument = null;

            XmlElement xmlRootElement;
            XmlNode xmlNewNode;

            #endregion

            try
            {
                // Only ListItemFile is loaded up front. ListFile is loaded later by DeleteItem or
                // AddItem when those paths are taken.
                xmlToDoListItemsDocument = common.LoadXMLFile(CommonDataFunctions.ListItemFile);
                if (xmlToDoListItemsDocument == null) return false;

                xmlRootElement = xmlToDoListItemsDocument.DocumentElement;

                // The XPath is built from Item.Id as text. For example, Id 5 selects the Item with
                // Id '5' directly under DataRoot, the place AddItem puts it.
                xmlRootElement = (XmlElement)xmlRootElement.SelectSingleNode("/DataRoot/Item" + "[@Id='" + Item.Id + "']");

                // The lookup is by Id only; the list id is used just for delete and add.
                if (xmlRootElement != null)
                {
                    // The wrapper is built over the found item element, and every tag check and
                    // first-tag lookup below is asked of that wrapper.
                    XmlElementEx xmlExElement = new XmlElementEx(xmlRootElement);
                    #region Update Item

                    if (Item.IsTrashed)
                    {
                        // The result of DeleteItem is not checked. This branch returns true
                        // whether or not the delete succeeded.
                        DeleteItem(Item, ListId);                        
                    }
                    else
                    {

                        #region Title

                        // Each field is overwritten in place when its tag exists and appended when
                        // it does not, so items saved with fewer fields gain them on the next
                        // save.
                        if (common.CheckTagExists("Title", xmlExElement))
                        {
                            // Title goes through ModifyString here as in AddItem, so stored titles
                            // stay in the same form both ways.
                            xmlExElement.GetFirstElementByTagName("Title").InnerXml = (CommonDataFunctions.ModifyString(Item.Title));
                        }
                        else
                        {
                            xmlNewNode = xmlToDoListItemsDocument.CreateElement("Title");
                            xmlNewNode.InnerXml = (CommonDataFunctions.ModifyString(Item.Title));
                            xmlRootElement.AppendChild(xmlNewNode);
                        }

                        #endregion
                        #region CompletionStatus

                        if (common.CheckTagExists("CompletionStatus", xmlExElement))
                        {
                            // bool.ToString gives "True" or "False", the text GetToDoItem turns
                            // back into a bool with Convert.ToBoolean.
                            xmlExElement.GetFirstElementByTagName("CompletionStatus").InnerXml = Item.ItemCompletionStatus.ToString();
                        }
                        else
                        {
                            xmlNewNode = xmlToDoListItemsDocument.CreateElement("CompletionStatus");
                            xmlNewNode.InnerXml = Item.ItemCompletionStatus.ToString();
                            xmlRootElement.AppendChild(xmlNewNode);
                        }

                        #endregion

                        //For Strokes
                        StrokeCollectionConverter sc = new StrokeCollectionConverter();
                        // Strokes are converted once and used by both the replace branch and the
                        // append branch below. AddItem and GetToDoItem use the same converter, so
                        // the stored text round-trips.
                        string strCollection = sc.ConvertToString(Item.Strokes);
                        

                        #region Strokes
                        if (common.CheckTagExists("StrokeCollection", xmlExElement))
                        {
                            xmlExElement.GetFirstElementByTagName("StrokeCollection").InnerXml = (strCollection);
                        }
                        else
                        {
                            xmlNewNode = xmlToDoListItemsDocument.CreateElement("StrokeCollection");
                            xmlNewNode.InnerXml = (strCollection);
                            xmlRootElement.AppendChild(xmlNewNode);
                        }
                        #endregion
                            
                        #region FontType
                        if (common.CheckTagExists("FontType", xmlExElement))
                        {
                            // FontType and FontColor are set as InnerXml, as in AddItem, so their
                            // text is read as markup before it is stored. GetToDoItem reads back
                            // the resulting InnerText.
                            xmlExElement.GetFirstElementByTagName("FontType").InnerXml = (Item.FontType);
                        }
                        else
                        {
                            xmlNewNode = xmlToDoListItemsDocument.CreateElement("FontType");
                            xmlNewNode.InnerXml = Item.FontType;
                            xmlRootElement.AppendChild(xmlNewNode);
                        }
                        #endregion
                        #region FontColor
                        if (common.CheckTagExists("FontColor", xmlExElement))
                        {
                            xmlExElement.GetFirstElementByTagName("FontColor").InnerXml = (Item.FontColor);
                        }
                        else
                        {
                            xmlNewNode = xmlToDoListItemsDocument.CreateElement("FontColor");
                            xmlNewNode.InnerXml = Item.FontColor;
                            xmlRootElement.AppendChild(xmlNewNode);
                        }

                        
                        #endregion
                        #region ItemHeight
                        if (common.CheckTagExists("ItemHeight", xmlExElement))
                        {
                            xmlExElement.GetFirstElementByTagName("ItemHeight").InnerXml = Item.ItemHeight.ToString();
                        }
                        else
                        {
                            xmlNewNode = xmlToDoListItemsDocument.CreateElement("ItemHeight");
                            // A missing ItemHeight tag is filled with the fixed "62.0", not the
                            // item's height. This matches the 62 that GetToDoItem uses when the
                            // tag is absent.
                            xmlNewNode.InnerXml = "62.0";
                            xmlRootElement.AppendChild(xmlNewNode);
                        }
                        #endregion
                        
                        // Only the item file changes on update, so the shared list copy is not
                        // refreshed here.
                        xmlToDoListItemsDocument.Save(CommonDataFunctions.ListItemFile);
                    }
                    #endregion
                    // Reached after either the delete or the update, so a trashed item that
                    // existed also yields true.
                    return true;
                }
                else
                {
                    #region Add Item
                    // No Item with this Id exists yet, so AddItem writes both its body and a
                    // reference under ListId. Its result becomes this call's result.
                    return AddItem(Item,ListId);
                    #endregion
                }
            }
            catch (Exception Ex)
            {
                ExceptionLogger.AppendToLog(Ex);
                // Errors from loading, from the update steps or from markup parsing end here as
                // false. AddItem handles its own errors and returns false itself.
                return false;
            }
        }
        /// <summary>
        /// Removes an item's body from ListItemFile and then its reference from one list in
        /// ListFile. Returns true once the body was found and removed, even if the list holds no
        /// reference to it. Returns false when the body is missing, a file fails to load, or a step
        /// throws.
        /// </summary>
        public bool DeleteItem(ToDoItemObject Item, int listId)
        {

            //added listId for to access particular list

            #region Local declarations

            XmlDocument xmlToDoListItemsDocument = null;
            XmlElement xmlItemElement,xmlRootInItemElement;
            XmlDocument xmlToDoListsDocument = null;
            XmlElement xmlRootElement;
            XmlElement xmlItemsRootElement;
            XmlNode xmlItemNode;             
            // The Id is turned into text once, so it can be compared with each reference's Id
            // attribute in the loop below.
            string id = Item.Id.ToString();


            #endregion

            try
            {
                xmlToDoListItemsDocument = common.LoadXMLFile(CommonDataFunctions.ListItemFile);
                xmlToDoListsDocument = common.LoadXMLFile(CommonDataFunctions.ListFile);
                // Both files are loaded before the Id check below, so a file that fails to load
                // gives false even for an unsaved item with Id 0.
                if (xmlToDoListItemsDocument == null || xmlToDoListsDocument == null) return false;

                xmlRootElement = xmlToDoListsDocument.DocumentElement;
                xmlItemsRootElement = xmlToDoListItemsDocument.DocumentElement;

                // Id 0 counts as never saved, so it succeeds without touching either file.
                if (Item.Id == 0)
                {
                    return true;
                }

                // Selected from the document itself. With an absolute XPath this finds the same
                // node as selecting from the root.
                xmlItemNode = xmlToDoListItemsDocument.SelectSingleNode("/DataRoot/Item" + "[@Id='" + Item.Id + "']");

                if (xmlItemNode != null)
                {
                    // The body is removed and the item file saved before the list is searched. If
                    // the list step throws, the body stays deleted while the catch returns false.
                    xmlItemsRootElement.RemoveChild(xmlItemNode);
                    xmlToDoListItemsDocument.Save(CommonDataFunctions.ListItemFile);

                    // The list is found by listId rather than by searching every list, so a
                    // reference held by another list is left in place.
                    xmlRootInItemElement = (XmlElement)xmlToDoListsDocument.SelectSingleNode("/DataRoot/List" + "[@Id='" + listId + "']");
                    XmlElementEx xmlInListElement = new XmlElementEx(xmlRootInItemElement);
                    XmlNodeList xmlNodes = xmlInListElement.GetFirstElementByTagName("ToDoItems").ChildNodes;
                    for (int i = 0; i < (xmlNodes.Count); i++)
                    {
                        xmlItemElement = (XmlElement)xmlNodes.Item(i);
                        string strNodeIndex = xmlItemElement.GetAttribute("Id");

                        // Ids are compared as exact strings, so "7" and "07" do not match.
                        if (strNodeIndex.CompareTo(id) == 0)
                        {
                            XmlNode son = xmlInListElement.GetFirstElementByTagName("ToDoItems").SelectSingleNode("Item[@Id='" + strNodeIndex + "']");

                            if (son != null)
                            {
                                xmlInListElement.GetFirstElementByTagName("ToDoItems").RemoveChild(son);
                                xmlToDoListsDocument.Save(CommonDataFunctions.ListFile);
                                xmlToDoListDoument = xmlToDoListsDocument;
                            }

                            // Only the first matching reference is removed.
                            break;
                        }
                    }

                    // Reached whether or not a reference was removed, since the item body was
                    // already deleted.
                    return true;
                }

                // The Id was not in ListItemFile, so neither file is changed. DeleteList and
                // DeleteSmartLetList count this result as a failure.
                return false;
            }
            catch (Exception Ex)
            {
                ExceptionLogger.AppendToLog(Ex);
                return false;
            }

        }



        /// <summary>
        /// Returns the items referenced by one list, in reference order. Returns null, not an empty
        /// list, when the file fails to load, the list is missing, or it has no references.
        /// </summary>
        public List<ToDoItemObject> GetToDoItems(int ListId)
        {
            //Gets to do items based on which lis it belongs to

            #region Local declarations

            XmlDocument xmlToDoListsDocument = null;
            XmlElement xmlRootInListElement;
            // TDO holds each item returned by GetToDoItem in the loop below.
            ToDoItemObject TDO = new ToDoItemObject();  // local variable for ToDoItemObject
            List<ToDoItemObject> tdl = new List<ToDoItemObject>();
            #endregion

            try
            {
                // Only ListFile is loaded here. Item details are loaded per reference by
                // GetToDoItem.
                xmlToDoListsDocument = common.LoadXMLFile(CommonDataFunctions.ListFile);
                if (xmlToDoListsDocument == null) return null;

                xmlRootInListElement = xmlToDoListsDocument.DocumentElement;

                xmlRootInListElement = 
                    (XmlElement)xmlRootInListElement.SelectSingleNode("/DataRoot/List" + "[@Id='" + ListId + "']");

                if (xmlRootInListElement != null)
                {
                    
                    XmlElement xmlItemElement;
                    XmlNodeList xmlNodes = xmlRootInListElement.GetElementsByTagName("ToDoItems").Item(0).ChildNodes;

                    if (xmlNodes != null)
                    {
                        // Count is already an int, and the conversion leaves it as it is. Zero
                        // references fall through to the null return below.
                        int ItemListIn = Convert.ToInt32(xmlNodes.Count);
                        if (ItemListIn > 0)
                        {
                            for (int i = 0; i < ItemListIn; i++)
                            {
                                xmlItemElement = (XmlElement)xmlNodes.Item(i);
                                // The reference's Id is read as text and converted. GetToDoItem
                                // then loads ListItemFile again for it, so a list with 10
                                // references loads that file 10 times in one call.
                                string strNodeIndex = xmlItemElement.GetAttribute("Id");
                                // References whose item is missing from ListItemFile are skipped.
                                // A non-numeric Id throws, and the whole call returns null.
                                TDO = GetToDoItem(Convert.ToInt32(strNodeIndex));

                                if (TDO != null)
                                {
                                    tdl.Add(TDO);
                                }

                            }
                            // If references exist but none resolve, the result is an empty list
                            // rather than null.
                            return tdl;
                        }
                        return null;
                    }
                    return null;
                }
                return null;
            }
            catch (Exception Ex)
            {
                ExceptionLogger.AppendToLog(Ex);
                return null;
            }
        }
        /// <summary>
        /// Sets one item's CompletionStatus text to "True" or "False". An unknown ItemID leaves the
        /// content unchanged, but the file is still saved.
        /// </summary>
        public void UpdateCompletionStatus(int ItemID, bool CompletionStatus)
        {
            
            #region Local declarations

            XmlDocument xmlToDoListItemsDocument = null;

            XmlElement xmlRootElement;
            XmlNode xmlNewNode;

            #endregion

            try
            {
                // When the file fails to load, everything is skipped, and the caller gets no
                // signal because the method returns nothing.
                xmlToDoListItemsDocument = common.LoadXMLFile(CommonDataFunctions.ListItemFile);

                if (xmlToDoListItemsDocument != null)
                {
                    xmlRootElement = xmlToDoListItemsDocument.DocumentElement;

                    // This first wrapper over the root is replaced once the item is found, so the
                    // tag checks use the item's own wrapper.
                    XmlElementEx xmlExElement = new XmlElementEx(xmlRootElement);

                    // The item is found by Id with the same absolute XPath SaveItem uses. A
                    // missing Id leaves the variable null and skips the write.
                    xmlRootElement = (XmlElement)xmlRootElement.SelectSingleNode("/DataRoot/Item" + "[@Id='" + ItemID + "']");

                    if (xmlRootElement != null)
                    {
                        xmlExElement = new XmlElementEx(xmlRootElement);

                        if (common.CheckTagExists("CompletionStatus", xmlExElement))
                        {
                            // bool.ToString writes "True" or "False", the same text SaveItem
                            // stores, and GetToDoItem reads either one back.
                            xmlExElement.GetFirstElementByTagName("CompletionStatus").InnerXml = CompletionStatus.ToString();
                        }
                        else
                        {
                            xmlNewNode = xmlToDoListItemsDocument.CreateElement("CompletionStatus");
                            xmlNewNode.InnerXml = CompletionStatus.ToString();
                            xmlRootElement.AppendChild(xmlNewNode);
                        }
                    }

                    xmlToDoListItemsDocument.Save(CommonDataFunctions.ListItemFile);
                }
            }
            catch (Exception Ex)
            {
                // Errors are only logged. With no return value, a caller cannot tell whether the
                // status was stored.
                ExceptionLogger.AppendToLog(Ex);
            }
        }

        /// <summary>
        /// Builds an item from ListItemFile. Returns null if the file fails to load, the Id is
        /// absent, or any field fails to convert.
        /// </summary>
        private ToDoItemObject GetToDoItem(int itemId)
        {
            #region Local declarations

            XmlDocument xmlToDoListsDocument = null;
            XmlElement xmlRootElement;
            ToDoItemObject ToDoItem ;
            #endregion
            try
            {
                // Loads ListItemFile itself rather than taking a document, so it always sees the
                // last saved state of that file.
                xmlToDoListsDocument = common.LoadXMLFile(CommonDataFunctions.ListItemFile);

                if (xmlToDoListsDocument == null) return null;

                xmlRootElement = xmlToDoListsDocument.DocumentElement;
                // The Id is matched as text: 5 selects the Item whose Id attribute is exactly '5',
                // so a stored '05' would not match.
                xmlRootElement = (XmlElement)xmlRootElement.SelectSingleNode("/DataRoot/Item" + "[@Id='" + itemId + "']");

                if (xmlRootElement != null)
                {
                    #region Local declarations

                    XmlElementEx xmlElementExtended = new XmlElementEx(xmlRootElement);
                     ToDoItem = new ToDoItemObject();
                    #endregion

                    #region update item structure
                    // The lookup matched this attribute's text against itemId, so the value parsed
                    // here equals itemId.
                    ToDoItem.Id = xmlRootElement.HasAttribute("Id") ? Convert.ToInt32(xmlRootElement.GetAttribute("Id")) : 0;
                    // InnerText is never null for an element, so an existing Title tag always
                    // supplies its text, possibly empty. Only a missing tag falls to the empty
                    // string, and any markup inside the tag is flattened to its text.
                    ToDoItem.Title = common.CheckTagExists("Title", xmlElementExtended) ? (xmlElementExtended.GetFirstElementByTagName("Title").InnerText != null) ? xmlElementExtended.GetFirstElementByTagName("Title").InnerText : string.Empty : string.Empty ;
                    // A missing Author falls back to familyID. Author text that is not a whole
                    // number throws.
                    ToDoItem.Author = common.CheckTagExists("Author", xmlElementExtended) ? ((xmlElementExtended.GetFirstElementByTagName("Author").InnerText != null) ? Convert.ToInt32(xmlElementExtended.GetFirstElementByTagName("Author").InnerText) : CommonDataFunctions.familyID) : CommonDataFunctions.familyID;
                    // CompletionStatus text must be "True" or "False", in any case, for
                    // Convert.ToBoolean. Other text, including an empty tag, throws, and the whole
                    // item comes back null.
                    ToDoItem.ItemCompletionStatus = common.CheckTagExists("CompletionStatus", xmlElementExtended) ? ((xmlElementExtended.GetFirstElementByTagName("CompletionStatus").InnerText != null) ? Convert.ToBoolean(xmlElementExtended.GetFirstElementByTagName("CompletionStatus").InnerText) : false) : false;

                    StrokeCollectionConverter sc = new StrokeCollectionConverter();
                    // Starts empty and is replaced by the parsed collection when the tag is
                    // present.
                    StrokeCollection _strokeCollection = new StrokeCollection();


                    // Without a stroke tag, Strokes is null rather than an empty collection.
                    if (common.CheckTagExists("StrokeCollection", xmlElementExtended) && xmlElementExtended.GetFirstElementByTagName("StrokeCollection").InnerText != null)
                    {
                        // Because InnerText is never null, an existing tag always reaches
                        // ConvertFrom, even when it is empty. Any exception from the conversion
                        // returns null for the whole item.
                        _strokeCollection = (StrokeCollection)sc.ConvertFrom(xmlElementExtended.GetFirstElementByTagName("StrokeCollection").InnerText);
                        ToDoItem.Strokes = _strokeCollection;
                    }
                    else
                    {
                        ToDoItem.Strokes = null;
                    }


                    // Missing font type and colour take the current UserClass defaults.
                    ToDoItem.FontType = common.CheckTagExists("FontType", xmlElementExtended) ? ((xmlElementExtended.GetFirstElementByTagName("FontType").InnerText != null) ? xmlElementExtended.GetFirstElementByTagName("FontType").InnerText : UserClass._FontFamily) : UserClass._FontFamily;
                    ToDoItem.FontColor = common.CheckTagExists("FontColor", xmlElementExtended) ? ((xmlElementExtended.GetFirstElementByTagName("FontColor").InnerText != null) ? xmlElementExtended.GetFirstElementByTagName("FontColor").InnerText : UserClass._PenColor) : UserClass._PenColor;
                    // A missing height reads as 62. Height text that is present but not a number
                    // throws.
                    ToDoItem.ItemHeight = common.CheckTagExists("ItemHeight", xmlElementExtended) ?Convert.ToDouble(xmlElementExtended.GetFirstElementByTagName("ItemHeight").InnerText): 62;
                    
                    #endregion
                    // Fields are filled in a fixed order. A throw in any of them discards the
                    // partly built object through the catch.
                    return ToDoItem;
                }

                return null;
            }
            catch (Exception Ex)
            {
                ExceptionLogger.AppendToLog(Ex);
                return null;
            }
        }
        /// <summary>
        /// The next item id is the last Item's Id plus one, in document order, not the largest id.
        /// For example, ids 3, 7, 5 give 6. An empty file gives 1; a file that fails to load gives
        /// -1.
        /// </summary>
        public int GetNewListItemID()
        {
            // The file is loaded before the default is set, and a failed load returns -1 before
            // any node is read.
            XmlDocument xmlListDocument = common.LoadXMLFile(CommonDataFunctions.ListItemFile);
          
            Int32 intNewGreater = 1;
            if (xmlListDocument == null) return -1;

            XmlElement root = xmlListDocument.DocumentElement;
            // Only Item elements directly under DataRoot are counted, the place AddItem appends
            // them.
            XmlNodeList lstNodeList = root.SelectNodes("/DataRoot/Item");
            if (lstNodeList != null)
            {
                if (lstNodeList.Count > 0)
                {
                    XmlNode lastNode = lstNodeList[lstNodeList.Count - 1];
                    // Throws if the last Item has no Id attribute or a non-numeric one. This
                    // method has no exception handling.
                    intNewGreater = Convert.ToInt32(lastNode.Attributes["Id"].Value);
                    // For example, a last Item with Id 41 gives 42.
                    intNewGreater++;
                }
            }

            // The id is only computed, not reserved. Two calls with no save in between return the
            // same number.
            return intNewGreater;

        }
        #endregion


        /// <summary>
        /// Records the list once in the recent cache under the User element with Id 1001. The User
        /// element is created if absent. The file is saved only when a new Object is added.
        /// </summary>
        public void SaveNotesInRecentCacheFile(ToDoListObject ToDoList)
        {
            // There is no try block here, so an exception from the lookup or the save reaches the
            // caller. A file that fails to load makes the call do nothing.
            XmlDocument RecentstFile = common.LoadXMLFile(CommonDataFunctions.RecentCacheFile);

            if (RecentstFile != null)
            {
                XmlElement RootRecentstFile = RecentstFile.DocumentElement;

                // Starts as the root and is replaced on the next line by the lookup for User 1001.
                XmlElement XMLUserElement = RecentstFile.DocumentElement;

                XMLUserElement = (XmlElement)RootRecentstFile.SelectSingleNode("/DataRoot/User" + "[@Id='1001']");

                if (XMLUserElement == null)
                {
                    XMLUserElement = RecentstFile.CreateElement("User");
                    XmlAttribute xmlNewAttr = RecentstFile.CreateAttribute("Id");
                    xmlNewAttr.Value = "1001";
                    XMLUserElement.SetAttributeNode(xmlNewAttr);
                    // The new User is appended last under the root, where the absolute XPath above
                    // finds it on later calls.
                    RootRecentstFile.AppendChild(XMLUserElement);
                }

                // GetElementsByTagName finds Object elements at any depth below this User, not
                // only direct children.
                XmlNodeList objectLnodeist = XMLUserElement.GetElementsByTagName("Object");

                
                bool active=false;
                if (objectLnodeist.Count > 0)
                {
                    for (int i = 0; i <= objectLnodeist.Count - 1; i++)
                    {
                        // The lowercase id and type attributes are read. An Object lacking either
                        // one makes this access throw, and nothing is saved. The loop runs to the
                        // end after a match, so the flag only records whether any Object matched.
                        if (objectLnodeist.Item(i).Attributes["id"].Value == ToDoList.Id.ToString() && objectLnodeist.Item(i).Attributes["type"].Value == "Todo")
                        {
                           active = true;
                        }
                    
                    }
                }
                if (!active)
                {
                    XmlElement XMLNewObjectElement = RecentstFile.CreateElement("Object");
                    XmlAttribute xmlNewAttrID = RecentstFile.CreateAttribute("id");
                    xmlNewAttrID.Value = ToDoList.Id.ToString();


                    XmlAttribute xmlNewAttrType = RecentstFile.CreateAttribute("type");
                    xmlNewAttrType.Value = "Todo";

                    XMLNewObjectElement.SetAttributeNode(xmlNewAttrID);
                    XMLNewObjectElement.SetAttributeNode(xmlNewAttrType);

                    XMLUserElement.AppendChild(XMLNewObjectElement);

                    // Saved only in this branch. When the list is already recorded, the file is
                    // left as it was loaded.
                    RecentstFile.Save(CommonDataFunctions.RecentCacheFile);
                }
            }
        }

        //For Saving ToDo List as image
        public void SaveListImage(ToDoListObject ToDoList)
        {

            #region Local declarations

            // Writes only the ListImage of an existing List in ListFile. Other fields, items and
            // widget files are left alone.
            XmlDocument xmlToDoListsDocument = null;
            XmlDocument xmlRecentsDocument = null;

            XmlElement rootElement;
            XmlElement listElement;

            #endregion

            try
            {
                xmlToDoListsDocument = common.LoadXMLFile(CommonDataFunctions.ListFile);
                xmlRecentsDocument = common.LoadXMLFile(CommonDataFunctions.RecentCacheFile);

                // A null list or a ListFile that fails to load does nothing, and nothing is
                // logged.
                if (xmlToDoListsDocument != null && ToDoList != null)
                {
                    rootElement = xmlToDoListsDocument.DocumentElement;
                    rootElement = (XmlElement)rootElement.SelectSingleNode("/DataRoot/List" + "[@Id='" + ToDoList.Id + "']");

                    // An unknown list Id also leaves ListFile unchanged and unsaved.
                    if (rootElement != null)
                    {
                        XmlElementEx xmlExElement = new XmlElementEx(rootElement);

                        if (common.CheckTagExists("ListImage", xmlExElement))
                        {
                            // The image goes in as the text ImageToString returns and is parsed as
                            // markup. GetToDoList turns it back with StringToImage.
                            xmlExElement.GetFirstElementByTagName("ListImage").InnerXml =
                                CommonDataFunctions.ImageToString(ToDoList.ListImage);
                        }
                        else
                        {
                            listElement = xmlToDoListsDocument.CreateElement("ListImage");
                            listElement.InnerXml = CommonDataFunctions.ImageToString(ToDoList.ListImage);
                            rootElement.AppendChild(listElement);
                        }
                        xmlToDoListsDocument.Save(CommonDataFunctions.ListFile);
                        // Refreshes the shared copy, so GetAllToDoLists sees the new image without
                        // a reload.
                        xmlToDoListDoument = xmlToDoListsDocument;
                    }
                }
            }
            catch (Exception Ex)
            {
                ExceptionLogger.AppendToLog(Ex);
            }

        }

        //For Saving ToDo List
        public bool SaveList(ToDoListObject ToDoList, string strListImageForSmartlet)
        {

            // Updates the List with this Id when ListFile has one; otherwise it appends a new
            // List. Both paths then write widget copies when the stored flag is true, and finally
            // save the items. strListImageForSmartlet reaches SaveListXMLForSmartlet, which uses
            // it only when it creates a new widget entry.
            System.Xml.XmlDocument xmlToDoListsDocument = null;
            string strIsListSmartlet;
            bool status;
            int count;

            #region Save List

            try
            {
                xmlToDoListsDocument = common.LoadXMLFile(CommonDataFunctions.ListFile);

                if (xmlToDoListsDocument == null) return false;

                if (xmlToDoListsDocument != null && ToDoList != null)
                {
                    System.Xml.XmlElement rootElement = xmlToDoListsDocument.DocumentElement;
                    // The existing List is found by Id. When it is absent, control drops past this
                    // block to the new-list code.
                    rootElement =
                        (System.Xml.XmlElement)
                        rootElement.SelectSingleNode("/DataRoot/List" + "[@Id='" + ToDoList.Id + "']");

                    if (rootElement != null)
                    {
                        BelreRio.DAL.Common.XmlElementEx xmlExElement = new BelreRio.DAL.Common.XmlElementEx(rootElement);

                        // Position goes through ConvertPositionToString here, while the new-list
                        // branch formats with en-US. Both are read back with en-US rules.
                        rootElement.SetAttribute("X", common.ConvertPositionToString(ToDoList.PositionX));
                        rootElement.SetAttribute("Y", common.ConvertPositionToString(ToDoList.PositionY));
                        // Only the update date is rewritten. ListCreationDate keeps the value
                        // stored when the list was added.
                        rootElement.SetAttribute("ListUpdationDate", common.ConvertDateToString(ToDoList.ListUpdatedDate));


                        #region Title

                        if (common.CheckTagExists("Title", xmlExElement) == true)
                        {
                            // The InnerText setter escapes the text, so a title with & or < is
                            // stored as plain text and read back the same way through InnerText in
                            // GetToDoList.
                            xmlExElement.GetFirstElementByTagName("Title").InnerText =
                                ToDoList.Title == null ? string.Empty : ToDoList.Title;
                        }
                        else
                        {
                            System.Xml.XmlNode titleElement = xmlToDoListsDocument.CreateElement("Title");
                            titleElement.InnerText = ToDoList.Title;
                            rootElement.AppendChild(titleElement);
                        }

                        #endregion
                        #region ListLastEditedByUser

                        if (common.CheckTagExists("LastUpdatedBy", xmlExElement) == true)
                        {
                            // LastUpdatedBy is written with its default ToString. GetToDoList does
                            // not read it back.
                            xmlExElement.GetFirstElementByTagName("LastUpdatedBy").InnerXml =
                                ToDoList.ListLastEditedByUser.ToString();
                        }
                        else
                        {
                            System.Xml.XmlNode LastUpdatedByElement = xmlToDoListsDocument.CreateElement("LastUpdatedBy");
                            LastUpdatedByElement.InnerXml = ToDoList.ListLastEditedByUser.ToString();
                            rootElement.AppendChild(LastUpdatedByElement);
                        }

                        #endregion
                        #region ListScaleX
                        // Scale below 0.63 is raised to 0.63. The change is written back into the
                        // caller's object, so the caller sees the clamped value.
                        if (ToDoList.ScaleX < 0.63)
                        {
                            ToDoList.ScaleX = 0.63;
                        }
                        if (common.CheckTagExists("ScaleX", xmlExElement) == true)
                        {                            
                            // en-US formatting keeps a point as the decimal sign, so 0.7 is stored
                            // as "0.7" whatever the machine culture. This matches the en-US parse
                            // in GetToDoList.
                            xmlExElement.GetFirstElementByTagName("ScaleX").InnerXml = ToDoList.ScaleX.ToString(new CultureInfo("en-US"));
                        }
                        else
                        {
                            System.Xml.XmlNode ScaleXElement = xmlToDoListsDocument.CreateElement("ScaleX");
                            ScaleXElement.InnerXml = ToDoList.ScaleX.ToString(new CultureInfo("en-US"));
                            rootElement.AppendChild(ScaleXElement);
                        }
                        #endregion
                        #region ListScaleY
                        // The same clamp applies to ScaleY: 0.5 becomes 0.63 in both the object
                        // and the file, while 0.8 is kept.
                        if (ToDoList.ScaleY < 0.63)
                        {
                            ToDoList.ScaleY = 0.63;
                        }
                        if (common.CheckTagExists("ScaleY", xmlExElement) == true)
                        {
                            xmlExElement.GetFirstElementByTagName("ScaleY").InnerXml = ToDoList.ScaleY.ToString(new CultureInfo("en-US"));
                        }
                        else
                        {
                            System.Xml.XmlNode ScaleYElement = xmlToDoListsDocument.CreateElement("ScaleY");
                            ScaleYElement.InnerXml = ToDoList.ScaleY.ToString(new CultureInfo("en-US"));
                            rootElement.AppendChild(ScaleYElement);
                        }
                        
                        #endregion
                        #region ListImage

                        if (common.CheckTagExists("ListImage", xmlExElement) == true)
                        {
                            // Here the stored image comes from the list object. A widget entry
                            // created later for a new list takes strListImageForSmartlet instead.
                            xmlExElement.GetFirstElementByTagName("ListImage").InnerXml =
                                CommonDataFunctions.ImageToString(ToDoList.ListImage);
                        }
                        else
                        {
                            System.Xml.XmlNode listImageElement = xmlToDoListsDocument.CreateElement("ListImage");
                            listImageElement.InnerXml = CommonDataFunctions.ImageToString(ToDoList.ListImage);
                            rootElement.AppendChild(listImageElement);
                        }

                        #endregion
                        #region list smartlet exists
                        strIsListSmartlet = string.Empty;
                        
                        // When IsRemovedFromSmartCenter is set, the widget flag is stored as
                        // "False" whatever the list says. That also suppresses the widget files
                        // below.
                        if (BelreRio.CommonControls.Common.IsRemovedFromSmartCenter)
                        {
                            strIsListSmartlet = "False";
                        }
                        else
                        {
                            // bool.ToString gives "True" or "False", and the lower-case check
                            // below accepts "True".
                            strIsListSmartlet = ToDoList.IsSmartLetExists.ToString();
                        }
                        if (common.CheckTagExists("IsSmartLetExists", xmlExElement) == true)
                        {
                            xmlExElement.GetFirstElementByTagName("IsSmartLetExists").InnerXml = strIsListSmartlet;
                        }
                        else
                        {
                            System.Xml.XmlNode smartletElement = xmlToDoListsDocument.CreateElement("IsSmartLetExists");
                            smartletElement.InnerXml = strIsListSmartlet;
                            rootElement.AppendChild(smartletElement);
                        }
                        #endregion       
                        // ListFile is saved before the widget files and items are written. A
                        // failure after this point leaves the list fields already stored.
                        xmlToDoListsDocument.Save(CommonDataFunctions.ListFile);
                        // The shared copy is refreshed right after the save, before any widget
                        // step can throw.
                        xmlToDoListDoument = xmlToDoListsDocument;

                        #region for smartlet
                        // Widget copies are written only when the stored flag is true and
                        // IsNewSmartLetFileNeeded is false.
                        if (!string.IsNullOrEmpty(strIsListSmartlet) && strIsListSmartlet.ToLowerInvariant() == "true")
                        {
                            try
                            {
                                // When IsNewSmartLetFileNeeded is set, none of the widget files
                                // are touched on this path.
                                if (!BelreRio.CommonControls.Common.IsNewSmartLetFileNeeded)
                                {
                                    FileStream fs = null;
                                    StreamWriter stwrObj = null;
                                    try
                                    {
                                        // For list 12 the per-list file is NoteList_12.xml inside
                                        // strSmartLetPath.
                                        string strSmartletSourceFileName = CommonDataFunctions.strSmartLetPath + "\\NoteList_" + ToDoList.Id.ToString() + ".xml";
                                        // The per-list widget file is seeded with the sample root
                                        // only when it does not exist yet. CreateSampleDataFile
                                        // then fills it.
                                        if (!File.Exists(strSmartletSourceFileName))
                                        {
                                            fs = new FileStream(strSmartletSourceFileName, FileMode.Create);
                                            stwrObj = new StreamWriter(fs);
                                            stwrObj.Write(CommonDataFunctions.CreateSampleDataRoot());
                                            // The writer is closed here, so the file is released
                                            // before CreateSampleDataFile loads it. The finally
                                            // block closes it again, which StreamWriter and
                                            // FileStream allow.
                                            stwrObj.Close();
                                        }
                                        // Called whether the file was just seeded or already
                                        // existed, so an existing widget file is updated in place.
                                        // An exception here or in the seeding is dropped by the
                                        // empty catch without logging.
                                        CreateSampleDataFile(strSmartletSourceFileName, ToDoList, strListImageForSmartlet);
                                    }

                                    catch
                                    {
                                    }
                                    finally
                                    {
                                        if (stwrObj != null)
                                        {
                                            stwrObj.Close();
                                            stwrObj = null;
                                        }

                                        if (fs != null)
                                        {
                                            fs.Close();
                                            fs = null;
                                        }
                                    }

                                    // The shared widget file is loaded again after
                                    // CreateSampleDataFile has saved it, so when that call ran
                                    // through, this load sees its write.
                                    System.Xml.XmlDocument xmlListSmartletDocument = common.LoadXMLFile(CommonDataFunctions.ListSmartLetFile);
                                    if (xmlListSmartletDocument != null && ToDoList != null)
                                    {
                                        // When CreateSampleDataFile ran through, the entry already
                                        // exists here. This call then takes the update path and
                                        // rewrites the fields.
                                        SaveListXMLForSmartlet(xmlListSmartletDocument, ToDoList, CommonDataFunctions.ListSmartLetFile, strListImageForSmartlet);
                                        // SaveListXMLForSmartlet saves to this same path itself,
                                        // so this Save writes the same document a second time.
                                        xmlListSmartletDocument.Save(CommonDataFunctions.ListSmartLetFile);
                                    }
                                }

                            }
                            catch (Exception Ex)
                            {
                                // Errors from the widget files are logged here and do not change
                                // the result, which depends only on the items.
                                ExceptionLogger.AppendToLog(Ex);
                            }
                        }
                        #endregion
                        #region Save ToDo Items

                        // Item saving starts with true and can only turn false.
                        status = true;

                        //For getting the count of items in this list
                        count = ToDoList.ItemList.Count;

                        if (count > 0)
                        {
                            for (int i = 0; i < count; i++)
                            {
                                // Every item is saved even after one fails. The result is false if
                                // any save failed.
                                bool SaveItemStatus = SaveItem(ToDoList.ItemList[i], ToDoList.Id);

                                if (!SaveItemStatus)
                                {
                                    status = false;
                                }
                            }
                        }

                        // Returns true only if every SaveItem returned true. An empty ItemList
                        // gives true.
                        if (status) return true;

                        else return false;

                        #endregion
                    }

                    #region Add ToDoList if not exists

                    // From here on the list is new: no List with this Id exists in ListFile.
                    System.Xml.XmlElement root = xmlToDoListsDocument.DocumentElement;
                    

                    #region Create and add new user element

                    // New List element. The Id is set as an attribute node and the others through
                    // SetAttribute, with the same result in the file.
                    System.Xml.XmlElement listElement = xmlToDoListsDocument.CreateElement("List");

                    System.Xml.XmlAttribute xmlNewAttr = xmlToDoListsDocument.CreateAttribute("Id");
                    xmlNewAttr.Value = ToDoList.Id.ToString();
                    listElement.SetAttributeNode(xmlNewAttr);

                    // New positions are written with en-US formatting directly, for example 120.5
                    // as "120.5".
                    listElement.SetAttribute("X", ToDoList.PositionX.ToString(new CultureInfo("en-US")));
                    listElement.SetAttribute("Y", ToDoList.PositionY.ToString(new CultureInfo("en-US")));
                    // Both dates come from the object here, unlike AddItem, which stamps items
                    // with the current time.
                    listElement.SetAttribute("ListCreationDate", common.ConvertDateToString(ToDoList.ListCreatedDate));
                    listElement.SetAttribute("ListUpdationDate", common.ConvertDateToString(ToDoList.ListUpdatedDate));
                    strIsListSmartlet = string.Empty;
                    // A new list follows the same widget flag rule as the update branch.
                    if (BelreRio.CommonControls.Common.IsRemovedFromSmartCenter)
                    {
                        strIsListSmartlet = "False";
                    }
                    else
                    {
                        strIsListSmartlet  = ToDoList.IsSmartLetExists.ToString();
                    }
                    // These values are parsed as markup. Title is escaped first here, while
                    // items pass through ModifyString.
                    StringBuilder XmlString = new StringBuilder();
                    XmlString.Append("<Title>" + System.Security.SecurityElement.Escape(ToDoList.Title) + "</Title>");
                    // Author, LastUpdatedBy and IsTrashed are written with their default ToString.
                    // The bool becomes "True" or "False", which GetToDoList and the XPath in
                    // GetListsCountForLastDay expect.
                    XmlString.Append("<Author>" + ToDoList.Author + "</Author>");
                    XmlString.Append("<LastUpdatedBy>" + ToDoList.ListLastEditedByUser + "</LastUpdatedBy>");                   
                    XmlString.Append("<IsTrashed>" + ToDoList.IsTrashed + "</IsTrashed>");
                    XmlString.Append("<ScaleX>" + ToDoList.ScaleX.ToString(new CultureInfo("en-US")) + "</ScaleX>");
                    XmlString.Append("<ScaleY>" + ToDoList.ScaleY.ToString(new CultureInfo("en-US")) + "</ScaleY>");
                    // The image text is placed inside the markup string and parsed along with the
                    // other fields.
                    XmlString.Append("<ListImage>" + CommonDataFunctions.ImageToString(ToDoList.ListImage) +
                                     "</ListImage>");
                    XmlString.Append("<IsSmartLetExists>" + strIsListSmartlet + "</IsSmartLetExists>");
                    
                    System.Xml.XmlNode itemListNode = xmlToDoListsDocument.CreateElement("ToDoItems");

                    listElement.InnerXml = XmlString.ToString();
                    listElement.AppendChild(itemListNode);
                    // Appending at the end keeps the newest List last, the element GetNewListID
                    // reads to pick the next id.
                    root.AppendChild(listElement);

                    #endregion

                    xmlToDoListsDocument.Save(CommonDataFunctions.ListFile);
                    
                    xmlToDoListDoument = xmlToDoListsDocument;

                    #region for smartlet

                    // The widget steps below repeat those of the update branch, including the
                    // empty catch around the per-list file.
                    if (!string.IsNullOrEmpty(strIsListSmartlet) && strIsListSmartlet.ToLowerInvariant() == "true")
                    {
                        try
                        {
                            if (!BelreRio.CommonControls.Common.IsNewSmartLetFileNeeded)
                            {
                                FileStream fs = null;
                                StreamWriter stwrObj = null;
                                try
                                {
                                    string strSmartletSourceFileName = CommonDataFunctions.strSmartLetPath + "\\NoteList_" + ToDoList.Id.ToString() + ".xml";
                                    if (!File.Exists(strSmartletSourceFileName))
                                    {
                                        fs = new FileStream(strSmartletSourceFileName, FileMode.Create);
                                        stwrObj = new StreamWriter(fs);
                                        stwrObj.Write(CommonDataFunctions.CreateSampleDataRoot());
                                        stwrObj.Close();
                                    }
                                    CreateSampleDataFile(strSmartletSourceFileName, ToDoList, strListImageForSmartlet);
                                }

                                catch
                                {
                                }
                                finally
                                {
                                    if (stwrObj != null)
                                    {
                                        stwrObj.Close();
                                        stwrObj = null;
                                    }

                                    if (fs != null)
                                    {
                                        fs.Close();
                                        fs = null;
                                    }
                                }

                                System.Xml.XmlDocument xmlListSmartletDocument = common.LoadXMLFile(CommonDataFunctions.ListSmartLetFile);
                                if (xmlListSmartletDocument != null && ToDoList != null)
                                {
                                    SaveListXMLForSmartlet(xmlListSmartletDocument, ToDoList, CommonDataFunctions.ListSmartLetFile, strListImageForSmartlet);
                                    xmlListSmartletDocument.Save(CommonDataFunctions.ListSmartLetFile);
                                }
                            }
                        }
                        catch (Exception Ex)
                        {
                            ExceptionLogger.AppendToLog(Ex);
                        }
                    }
                    #endregion

                    #region Save ToDo Items

                    // Same status rule as the update branch, but item results come from AddItem.
                    status = true;

                    //For getting the count of items in this list
                    count = ToDoList.ItemList.Count;

                    if (count > 0)
                    {
                        for (int i = 0; i < count; i++)
                        {
                            // Trashed items and items with Id 0 or less are not written for a new
                            // list.
                            if (!(ToDoList.ItemList[i].IsTrashed))
                            {
                                if (ToDoList.ItemList[i].Id > 0)
                                {
                                    // AddItem appends without first looking up the Id, unlike
                                    // SaveItem, since the list has just been created.
                                    bool AddItemStatus = this.AddItem(ToDoList.ItemList[i], ToDoList.Id);

                                    if (!AddItemStatus)
                                    {
                                        status = false;
                                    }
                                }
                            }
                        }
                    }

                    #endregion
                    #region Save notes in recent cache file for Tag
                    // Only new lists are added to the recent cache; updates do not touch it.
                    SaveNotesInRecentCacheFile(ToDoList);
                    #endregion

                    // Returns true only if every AddItem that ran returned true. Skipped items do
                    // not affect the result.
                    if (status) return true;

                    else return false;

                    #endregion
                }

                return false;
            }
            catch (Exception Ex)
            {
                ExceptionLogger.AppendToLog(Ex);
                return false;
            }

            #endregion

        }

        //To Delete a list
        public bool DeleteList(ToDoListObject List)
        {

            // Deletes each of the list's items through DeleteItem, then the List element from
            // ListFile, then its recent cache Object. When any item fails, the List and cache
            // entry stay, but the items that were deleted are already gone.
            System.Xml.XmlDocument xmlToDoListsDocument = null;

            #region Delete List

            try
            {
                xmlToDoListsDocument = common.LoadXMLFile(CommonDataFunctions.ListFile);

                if (xmlToDoListsDocument == null) return false;

                System.Xml.XmlNode rootElement;
                System.Xml.XmlElement dataelement = xmlToDoListsDocument.DocumentElement;
                // The List is matched by Id from the document. An unknown Id skips all deletion
                // and returns false.
                rootElement = xmlToDoListsDocument.SelectSingleNode("/DataRoot/List" + "[@Id='" + List.Id + "']");

                bool status = true;

                #region Delete List & List Item

                if (rootElement != null)
                {
                    //For getting the count of items in this list
                    int count = List.ItemList.Count;

                    if (count > 0)
                    {
                        // The loop goes through every item even after a failure, so one missing
                        // body does not stop the others from being deleted.
                        for (int i = 0; i < count; i++)
                        {
                            // An item with Id 0 counts as success; an item missing from
                            // ListItemFile makes status false and keeps the list.
                            bool DeleteItemStatus = DeleteItem(List.ItemList[i], List.Id);

                            if (!DeleteItemStatus)
                            {
                                status = false;
                            }
                        }
                    }

                    if (status)
                    {

                        dataelement.RemoveChild(rootElement);

                        xmlToDoListsDocument.Save(CommonDataFunctions.ListFile);
                        //Start ThumbNail Logic
                        xmlToDoListDoument = xmlToDoListsDocument;

                        System.Xml.XmlDocument Recent = common.LoadXMLFile(CommonDataFunctions.RecentCacheFile);

                        // A recent cache file that fails to load makes this line throw after
                        // ListFile has already been saved, so the call returns false with the list
                        // already gone.
                        System.Xml.XmlElement RRecent = Recent.DocumentElement;
                        System.Xml.XmlElement p1 = Recent.DocumentElement;
                        // p1 is the User 1001 element that SaveNotesInRecentCacheFile writes into.
                        p1 = (System.Xml.XmlElement)RRecent.SelectSingleNode("/DataRoot/User" + "[@Id='1001']");
                        System.Xml.XmlElement p = Recent.DocumentElement;

                        p = (System.Xml.XmlElement)RRecent.SelectSingleNode("/DataRoot/User/Object" + "[@id='" + List.Id + "' and @type='Todo']");

                        if (p != null)
                        {
                            p1.RemoveChild(p);
                            // The cache file is saved only when an entry was found and removed.
                            Recent.Save(CommonDataFunctions.RecentCacheFile);
                        }

                        //End ThumbNail Logic

                        return true;
                    }
                    else return false;
                }

                #endregion

                // The List was not found in ListFile, so nothing is deleted.
                return false;
            }
            catch (Exception Ex)
            {
                ExceptionLogger.AppendToLog(Ex);
                return false;
            }

            #endregion
        }
        /// <summary>
        /// Deletes the widget files for the list, then its items and its entry in the widget list
        /// file. File deletion errors are logged and do not stop the rest.
        /// </summary>
        public bool DeleteSmartLetList(ToDoListObject List)
        {
            System.Xml.XmlDocument xmlToDoListsDocument = null;

            #region Delete List

            try
            {
                string strSmartletSourceFileName;
                string strSourceImageFileName;
                string SourceResourceFileName;


                #region delete smartlet issue
                // One try block covers all four deletions, so an error on one file skips the ones
                // after it, but the widget entry below is still handled.
                try
                {
                    // The four files are the widget file, its xml data, its resources and its
                    // image, all named from the list id.
                    strSmartletSourceFileName = CommonDataFunctions.strSmartLetPath + "\\NoteList_" + List.Id + ".smartlet";
                    if (!string.IsNullOrEmpty(strSmartletSourceFileName))
                    {
                        if (File.Exists(strSmartletSourceFileName))
                        {
                            File.Delete(strSmartletSourceFileName);
                        }
                    }

                    strSmartletSourceFileName = CommonDataFunctions.strSmartLetPath + "\\NoteList_" + List.Id + ".xml";
                    if (!string.IsNullOrEmpty(strSmartletSourceFileName))
                    {
                        if (File.Exists(strSmartletSourceFileName))
                        {
                            File.Delete(strSmartletSourceFileName);
                        }
                    }

                    SourceResourceFileName = CommonDataFunctions.strSmartLetPath + "\\NoteList_" + List.Id + ".XRes";
                    if (!string.IsNullOrEmpty(SourceResourceFileName))
                    {
                        if (File.Exists(SourceResourceFileName))
                        {
                            File.Delete(SourceResourceFileName);
                        }
                    }

                    // The image sits in strSmartLetImagePath with an ImageList_ prefix, for
                    // example ImageList_12.jpg for list 12.
                    strSourceImageFileName = CommonDataFunctions.strSmartLetImagePath + "\\ImageList_" + List.Id + ".jpg";
                    if (!string.IsNullOrEmpty(strSourceImageFileName))
                    {
                        if (File.Exists(strSourceImageFileName))
                        {
                            File.Delete(strSourceImageFileName);
                        }
                    }
                    
                }
                catch(Exception Ex)
                {
                    ExceptionLogger.AppendToLog(Ex);
                }
                #endregion

                // After the files, the shared widget file is loaded. A failed load returns false
                // although the files may already be deleted.
                xmlToDoListsDocument = common.LoadXMLFile(CommonDataFunctions.ListSmartLetFile);

                if (xmlToDoListsDocument == null) return false;

                XmlElement dataelement = xmlToDoListsDocument.DocumentElement;
                // Entries are looked up under DataRoot/Collection, where SaveListXMLForSmartlet
                // stores each one in a Collection of its own, which is removed with it.
                XmlNode rootElement = xmlToDoListsDocument.SelectSingleNode("/DataRoot/Collection/List" + "[@Id='" + List.Id + "']");

                bool status = true;

                #region Delete List & List Item

                if (rootElement != null)
                {
                    //For getting the count of items in this list
                    int count = List.ItemList.Count;

                    if (count > 0)
                    {
                        for (int i = 0; i < count; i++)
                        {
                            // DeleteItem works on ListItemFile and ListFile, so the list's items
                            // are removed from the main files here as well, not only from the
                            // widget file.
                            bool DeleteItemStatus = DeleteItem(List.ItemList[i], List.Id);

                            if (!DeleteItemStatus)
                            {
                                status = false;
                            }
                        }
                    }

                    if (status)
                    {
                        // The List's parent Collection is removed from the root, which takes the
                        // List with it.
                        dataelement.RemoveChild(rootElement.ParentNode);

                        xmlToDoListsDocument.Save(CommonDataFunctions.ListSmartLetFile);

                        // The List element in ListFile is not removed by this method. Only its
                        // items and the widget entry go.
                        return true;
                    }
                    else return false;
                }

                #endregion

                // There is no widget entry for this list, so nothing more is deleted and false is
                // returned, although the files above may already be gone.
                return false;
            }
            catch (Exception Ex)
            {
                ExceptionLogger.AppendToLog(Ex);
                return false;
            }

            #endregion
        }        
        /// <summary>
        /// Removes only the per-list xml and image files. Image deletion errors are swallowed by
        /// the inner catch, so they are not logged.
        /// </summary>
        public void DeleteSmartLetListAfterLaunch(int Id)
        {            

                string strSmartletSourceFileName;
                string strSourceImageFileName;

                #region delete smartlet issue
                try
                {
                    // Only the .xml file and the image are removed here. The .smartlet and .XRes
                    // files and the shared widget entry stay.
                    strSmartletSourceFileName = CommonDataFunctions.strSmartLetPath + "\\NoteList_" + Id + ".xml";
                    if (!string.IsNullOrEmpty(strSmartletSourceFileName))
                    {
                        if (File.Exists(strSmartletSourceFileName))
                        {
                            File.Delete(strSmartletSourceFileName);
                        }
                    }

                    try
                    {
                        strSourceImageFileName = CommonDataFunctions.strSmartLetImagePath + "\\ImageList_" + Id + ".jpg";
                        if (!string.IsNullOrEmpty(strSourceImageFileName))
                        {
                            if (File.Exists(strSourceImageFileName))
                            {
                                File.Delete(strSourceImageFileName);
                            }
                        }
                    }
                    catch
                    {
                    }
                }
                catch (Exception Ex)
                {
                    ExceptionLogger.AppendToLog(Ex);
                }
            #endregion
        }

        //For Getting the notes in Xml file
        public List<ToDoListObject> GetAllToDoLists(bool TrashStatus, int Author, ToDoListClass.OrderBy OrderBy, int Count, out int intListsNotFound)
        {
            // Returns lists in date order that match the trash state and author, with at most
            // Count of them. intListsNotFound is set to 0 here and is not changed afterwards.
            intListsNotFound = 0;
            try
            {                
                List<ToDoListObject> ToDoLists = new List<ToDoListObject>();
                string xpath = "";
                // counter counts the lists added, for comparison with Count.
                int counter = 0;
                ToDoListObject ToDoList;
                if (OrderBy == ToDoListClass.OrderBy.UpdateDate)
                {
                    // Update-date sorting uses the attribute that SaveList, ChangeListTrashState
                    // and SaveListLocationSize rewrite. Creation-date sorting uses the one set
                    // when a list is added.
                    xpath = "@ListUpdationDate";
                }
                else if (OrderBy == ToDoListClass.OrderBy.PublishDate)
                {
                    xpath = "@ListCreationDate";
                }
                
                // Lists are sorted ascending on the creation or update date attribute, compared as
                // numbers. For any other OrderBy value the sort expression is empty.
                XPathNodeIterator xlDocumentList = common.GetSortedList(CommonDataFunctions.ListFile, xpath,XmlSortOrder.Ascending, XmlDataType.Number);

                // code added for to optimize load time 
                // assign to public VARIABLE to access from outside the fuction
                if (xmlToDoListDoument == null)
                {
                    // The shared copy is filled from the iterator only when it is still null. Once
                    // it is set, only methods that save ListFile replace it.
                    xmlToDoListDoument = new XmlDocument();
                    xmlToDoListDoument.InnerXml = xlDocumentList.Current.InnerXml;
                }
                while (xlDocumentList.MoveNext())
                {
                    // added for optimisation
                    ToDoList = GetToDoList(Convert.ToInt32(xlDocumentList.Current.GetAttribute("Id", "")), -1, xmlToDoListDoument);

                    bool AddToList = false;
                    // A List that fails to read returns null and is skipped without counting
                    // toward Count.
                    if (ToDoList != null)
                    {
                        // The trash flag is compared as lower-case text, so only lists in the
                        // requested trash state pass.
                        if (TrashStatus.ToString().ToLower() == ToDoList.IsTrashed.ToString().ToLower())
                        {
                            // An Author of 0 matches every list. Any other value must equal the
                            // list's Author.
                            if (Convert.ToString(Author) == string.Empty || Author == 0 || (Convert.ToString(Author) != string.Empty && Author != 0 && Author == ToDoList.Author))
                            {
                                
                                // The limit is checked before the add, so at most Count lists are
                                // returned. A Count of -1 means no limit. A Count of 0 returns an
                                // empty list.
                                if (Count != -1 && counter == Count)
                                {
                                    break;
                                }

                                ToDoLists.Add(ToDoList);
                                counter++;

                            }
                        }
                    }
                }
                // An empty result means no List matched, while null is kept for errors.
                return ToDoLists;
            }
            catch (Exception Ex)
            {
                ExceptionLogger.AppendToLog(Ex);
                // Any error, including one from sorting, returns null instead of the lists
                // collected so far.
                return null; ;
            }
        }
        /// <summary>
        /// Reads one list from the given document if it has a root element; otherwise it loads
        /// ListFile. Item details always come from ListItemFile, one file load per item.
        /// </summary>
        private ToDoListObject GetToDoList(int ListId, int ItemCount, XmlDocument xdocList)
        {
            try
            {
                XmlDocument xmlToDoListsDocument;
                // The given document is used only if it has a root element. Null or an empty
                // document falls back to loading ListFile.
                if (xdocList != null && xdocList.DocumentElement != null)
                {
                    xmlToDoListsDocument = xdocList;

                }
                else
                {
                    xmlToDoListsDocument = common.LoadXMLFile(CommonDataFunctions.ListFile);
                }
            
                #region Local declarations

                if (xmlToDoListsDocument == null) return null;

                XmlElement xmlRootElement = xmlToDoListsDocument.DocumentElement;
                // The List is found by its Id text, the same way SaveList writes it.
                xmlRootElement = (XmlElement)xmlRootElement.SelectSingleNode("/DataRoot/List" + "[@Id='" + ListId + "']");
                #endregion

                if (xmlRootElement != null)
                {
                    #region Local declarations

                    XmlElementEx xmlElementExtended = new XmlElementEx(xmlRootElement);
                    ToDoListObject ToDoList = new ToDoListObject();
                    ToDoItemObject ToDoItem = new ToDoItemObject();
                    List<ToDoItemObject> lstToDoItems = new List<ToDoItemObject>();

                    #endregion


                    #region update toDoList structure

                    // A missing Id attribute yields 0. Name is always "List" followed by the id,
                    // for example "List12".
                    ToDoList.Id = xmlRootElement.HasAttribute("Id") ? Convert.ToInt32(xmlRootElement.GetAttribute("Id")) : 0;
                    ToDoList.Name = "List" + ToDoList.Id;
                    ToDoList.Title = common.CheckTagExists("Title", xmlElementExtended) ? ((xmlElementExtended.GetFirstElementByTagName("Title").InnerText != null) ? xmlElementExtended.GetFirstElementByTagName("Title").InnerText : string.Empty) : string.Empty;
                    ToDoList.Author = common.CheckTagExists("Author", xmlElementExtended) ? ((xmlElementExtended.GetFirstElementByTagName("Author").InnerText != null) ? Convert.ToInt32(xmlElementExtended.GetFirstElementByTagName("Author").InnerText) : CommonDataFunctions.familyID) : CommonDataFunctions.familyID;
                    // Positions are parsed with en-US rules, the reverse of the en-US text
                    // SaveList writes for new lists. A missing attribute gives 0.
                    ToDoList.PositionX = xmlRootElement.HasAttribute("X") ? Convert.ToDouble(xmlRootElement.GetAttribute("X"), new CultureInfo("en-US")) : 0;
                    ToDoList.PositionY = xmlRootElement.HasAttribute("Y") ? Convert.ToDouble(xmlRootElement.GetAttribute("Y"), new CultureInfo("en-US")) : 0;
                    // ScaleX falls back to 0.65 when the tag is missing or its text is exactly
                    // "0.24". Any other text is parsed with en-US rules, so "0.8" stays 0.8.
                    ToDoList.ScaleX = common.CheckTagExists("ScaleX", xmlElementExtended) ? ((xmlElementExtended.GetFirstElementByTagName("ScaleX").InnerText != null && xmlElementExtended.GetFirstElementByTagName("ScaleX").InnerText != "0.24") ? Convert.ToDouble(xmlElementExtended.GetFirstElementByTagName("ScaleX").InnerText, new CultureInfo("en-US")) : 0.65) : 0.65;
                    ToDoList.ScaleY = common.CheckTagExists("ScaleY", xmlElementExtended) ? ((xmlElementExtended.GetFirstElementByTagName("ScaleY").InnerText != null && xmlElementExtended.GetFirstElementByTagName("ScaleX").InnerText != "0.24") ? Convert.ToDouble(xmlElementExtended.GetFirstElementByTagName("ScaleY").InnerText, new CultureInfo("en-US")) : 0.65) : 0.65;
                    // Missing dates default to the current time, so such a list sorts and counts
                    // as if it were just created or updated.
                    ToDoList.ListCreatedDate = xmlRootElement.HasAttribute("ListCreationDate") ? common.ConvertStringToDate(xmlRootElement.GetAttribute("ListCreationDate")) : DateTime.Now;
                    ToDoList.ListUpdatedDate = xmlRootElement.HasAttribute("ListUpdationDate") ? common.ConvertStringToDate(xmlRootElement.GetAttribute("ListUpdationDate")) : DateTime.Now;
                    // An empty or missing IsTrashed reads as false. Any other text must be "True"
                    // or "False" in any case, or Convert throws and null is returned.
                    ToDoList.IsTrashed = common.CheckTagExists("IsTrashed", xmlElementExtended) ? ((xmlElementExtended.GetFirstElementByTagName("IsTrashed").InnerText != null && xmlElementExtended.GetFirstElementByTagName("IsTrashed").InnerText != string.Empty) ? Convert.ToBoolean(xmlElementExtended.GetFirstElementByTagName("IsTrashed").InnerText) : false) : false;
                    // An empty image tag gives a null ListImage rather than a decoded image.
                    ToDoList.ListImage = common.CheckTagExists("ListImage", xmlElementExtended) ? ((xmlElementExtended.GetFirstElementByTagName("ListImage").InnerText != null && xmlElementExtended.GetFirstElementByTagName("ListImage").InnerText != string.Empty) ? CommonDataFunctions.StringToImage(xmlElementExtended.GetFirstElementByTagName("ListImage").InnerText) : null) : null;
                    // IsSmartLetExists uses the same missing and empty rule as IsTrashed.
                    ToDoList.IsSmartLetExists = common.CheckTagExists("IsSmartLetExists", xmlElementExtended) ? ((xmlElementExtended.GetFirstElementByTagName("IsSmartLetExists").InnerText != null && xmlElementExtended.GetFirstElementByTagName("IsSmartLetExists").InnerText != string.Empty) ? Convert.ToBoolean(xmlElementExtended.GetFirstElementByTagName("IsSmartLetExists").InnerText) : false) : false;


                    #endregion

                    #region ToDo items mapping

                    XmlElement xmlItemElement;
                    XmlNodeList xmlNodes = xmlElementExtended.GetFirstElementByTagName("ToDoItems").ChildNodes;

                    // A positive ItemCount caps how many item references are read; otherwise all
                    // are read. For example, with 5 references, ItemCount 3 reads 3, ItemCount 8
                    // reads 5, and 0 or -1 reads all 5.
                    int itemLenght = ItemCount > 0 ? ItemCount : xmlNodes.Count;

                    if (xmlNodes.Count < itemLenght)
                    {
                        itemLenght = xmlNodes.Count;
                    }

                    for (int i = 0; i < itemLenght; i++)
                    {
                        xmlItemElement = (XmlElement)xmlNodes.Item(i);
                        string strNodeIndex = xmlItemElement.GetAttribute("Id");
                        // References whose body is missing are skipped, so ItemList can be shorter
                        // than the number of references read.
                        ToDoItem = GetToDoItem(Convert.ToInt32(strNodeIndex));

                        if (ToDoItem != null)
                        {
                            lstToDoItems.Add(ToDoItem);
                        }
                    }

                    #endregion

                    //add to do list items into a list
                    ToDoList.ItemList = lstToDoItems;

                    return ToDoList;
                }
                // No List with this Id exists in the chosen document.
                return null;
            }
            catch (Exception Ex)
            {
                ExceptionLogger.AppendToLog(Ex);
                return null; ;
            }
        }

        /// <summary>
        /// Public form of the list reader. It always loads ListFile from disk and ignores the
        /// shared copy.
        /// </summary>
        public ToDoListObject GetToDoList(int ListId, int ItemCount)
        {
            try
            {
                #region Local declarations
                XmlDocument xmlToDoListsDocument = common.LoadXMLFile(CommonDataFunctions.ListFile);

                if (xmlToDoListsDocument == null) return null;

                XmlElement xmlRootElement = xmlToDoListsDocument.DocumentElement;
                xmlRootElement = (XmlElement)xmlRootElement.SelectSingleNode("/DataRoot/List" + "[@Id='" + ListId + "']");
                #endregion

                if (xmlRootElement != null)
                {
                    #region Local declarations

                    XmlElementEx xmlElementExtended = new XmlElementEx(xmlRootElement);
                    ToDoListObject ToDoList = new ToDoListObject();
                    ToDoItemObject ToDoItem = new ToDoItemObject();
                    List<ToDoItemObject> lstToDoItems = new List<ToDoItemObject>();

                    #endregion


                    #region update toDoList structure

                    // Field mapping and defaults here match the private overload. A change in one
                    // should be made in the other.
                    ToDoList.Id = xmlRootElement.HasAttribute("Id") ? Convert.ToInt32(xmlRootElement.GetAttribute("Id")) : 0;
                    ToDoList.Name = "List" + ToDoList.Id;
                    ToDoList.Title = common.CheckTagExists("Title", xmlElementExtended) ? ((xmlElementExtended.GetFirstElementByTagName("Title").InnerText != null) ? xmlElementExtended.GetFirstElementByTagName("Title").InnerText : string.Empty) : string.Empty;
                    ToDoList.Author = common.CheckTagExists("Author", xmlElementExtended) ? ((xmlElementExtended.GetFirstElementByTagName("Author").InnerText != null) ? Convert.ToInt32(xmlElementExtended.GetFirstElementByTagName("Author").InnerText) : CommonDataFunctions.familyID) : CommonDataFunctions.familyID;
                    ToDoList.PositionX = xmlRootElement.HasAttribute("X") ? Convert.ToDouble(xmlRootElement.GetAttribute("X"), new CultureInfo("en-US")) : 0;
                    ToDoList.PositionY = xmlRootElement.HasAttribute("Y") ? Convert.ToDouble(xmlRootElement.GetAttribute("Y"), new CultureInfo("en-US")) : 0;
                    ToDoList.ScaleX = common.CheckTagExists("ScaleX", xmlElementExtended) ? ((xmlElementExtended.GetFirstElementByTagName("ScaleX").InnerText != null && xmlElementExtended.GetFirstElementByTagName("ScaleX").InnerText != "0.24") ? Convert.ToDouble(xmlElementExtended.GetFirstElementByTagName("ScaleX").InnerText, new CultureInfo("en-US")) : 0.65) : 0.65;
                    ToDoList.ScaleY = common.CheckTagExists("ScaleY", xmlElementExtended) ? ((xmlElementExtended.GetFirstElementByTagName("ScaleY").InnerText != null && xmlElementExtended.GetFirstElementByTagName("ScaleX").InnerText != "0.24") ? Convert.ToDouble(xmlElementExtended.GetFirstElementByTagName("ScaleY").InnerText, new CultureInfo("en-US")) : 0.65) : 0.65;
                    ToDoList.ListCreatedDate = xmlRootElement.HasAttribute("ListCreationDate") ? common.ConvertStringToDate(xmlRootElement.GetAttribute("ListCreationDate")) : DateTime.Now;
                    ToDoList.ListUpdatedDate = xmlRootElement.HasAttribute("ListUpdationDate") ? common.ConvertStringToDate(xmlRootElement.GetAttribute("ListUpdationDate")) : DateTime.Now;
                    ToDoList.IsTrashed = common.CheckTagExists("IsTrashed", xmlElementExtended) ? ((xmlElementExtended.GetFirstElementByTagName("IsTrashed").InnerText != null && xmlElementExtended.GetFirstElementByTagName("IsTrashed").InnerText != string.Empty) ? Convert.ToBoolean(xmlElementExtended.GetFirstElementByTagName("IsTrashed").InnerText) : false) : false;
                    ToDoList.ListImage = common.CheckTagExists("ListImage", xmlElementExtended) ? ((xmlElementExtended.GetFirstElementByTagName("ListImage").InnerText != null && xmlElementExtended.GetFirstElementByTagName("ListImage").InnerText != string.Empty) ? CommonDataFunctions.StringToImage(xmlElementExtended.GetFirstElementByTagName("ListImage").InnerText) : null) : null;
                    ToDoList.IsSmartLetExists = common.CheckTagExists("IsSmartLetExists", xmlElementExtended) ? ((xmlElementExtended.GetFirstElementByTagName("IsSmartLetExists").InnerText != null && xmlElementExtended.GetFirstElementByTagName("IsSmartLetExists").InnerText != string.Empty) ? Convert.ToBoolean(xmlElementExtended.GetFirstElementByTagName("IsSmartLetExists").InnerText) : false) : false;


                    #endregion

                    #region ToDo items mapping

                    XmlElement xmlItemElement;
                    XmlNodeList xmlNodes = xmlElementExtended.GetFirstElementByTagName("ToDoItems").ChildNodes;
                    
                    // Same item cap as the private overload: positive ItemCount limits the read,
                    // anything else reads all.
                    int itemLenght = ItemCount > 0 ? ItemCount : xmlNodes.Count;

                    if (xmlNodes.Count < itemLenght)
                    {
                        itemLenght = xmlNodes.Count;
                    }

                    for (int i = 0; i < itemLenght; i++)
                    {

                        xmlItemElement = (XmlElement)xmlNodes.Item(i);
                        string strNodeIndex = xmlItemElement.GetAttribute("Id");
                        // Each reference loads ListItemFile again through GetToDoItem, and
                        // unresolved references are left out.
                        ToDoItem = GetToDoItem(Convert.ToInt32(strNodeIndex));

                        if (ToDoItem != null)
                        {
                            lstToDoItems.Add(ToDoItem);
                        }
                    }

                    #endregion

                    //add to do list items into a list
                    ToDoList.ItemList = lstToDoItems;

                    return ToDoList;
                }
                // Null when the list Id is not found, as in the private overload.
                return null;
            }
            catch (Exception Ex)
            {
                ExceptionLogger.AppendToLog(Ex);
                return null; ;
            }
        }

        //Get New List ID method
        public int GetNewListID()
        {

            // Same rule as GetNewListItemID, applied to the List elements of ListFile: the last
            // List's Id plus one, 1 when there are none, -1 when the file fails to load. For
            // example, lists 4, 9, 2 give 3.
            XmlDocument xmlListDocument = common.LoadXMLFile(CommonDataFunctions.ListFile);
            Int32 intNewGreater = 1;
            if (xmlListDocument == null) return -1;

            XmlElement root = xmlListDocument.DocumentElement;
            XmlNodeList lstNodeList = root.SelectNodes("/DataRoot/List");
            if (lstNodeList != null)
            {
                if (lstNodeList.Count > 0)
                {
                    XmlNode lastNode = lstNodeList[lstNodeList.Count - 1];
                    // There is no exception handling here, so a last List without a numeric Id
                    // throws to the caller.
                    intNewGreater = Convert.ToInt32(lastNode.Attributes["Id"].Value);
                    intNewGreater++;
                }
            }

            return intNewGreater;
        }


        #region List Assign User
        /// <summary>
        /// Replaces the UserId entries of a list with the ids in list.AssignTo, creating the List
        /// element if needed. Returns true also when the file fails to load, in which case nothing
        /// is written.
        /// </summary>
        public bool AssignUserList(ToDoListObject list)
        {
            XmlDocument xdoc;
            XmlElement xelm;
            XmlElement xelm1;

            XmlNodeList listnodes;

            try
            {
                // The assigned-user file is separate from ListFile, so this method does not
                // refresh the shared copy.
                xdoc = common.LoadXMLFile(CommonDataFunctions.ListAssignedUserFile) ;

                if (xdoc != null)
                {

                    xelm1 = xdoc.DocumentElement;
                    xelm1 = (XmlElement)xelm1.SelectSingleNode("/DataRoot/List" + "[@Id='" + list.Id + "']");

                    if (xelm1 != null)
                    {
                        // The selection is a snapshot, not a live list, so removing nodes while
                        // looping over it is allowed.
                        listnodes = xelm1.SelectNodes("/DataRoot/List" + "[@Id='" + list.Id + "']" + "/UserId");

                        for (int i = 0; i < listnodes.Count; i++)
                        {
                            xelm1.RemoveChild(listnodes[i]);
                        }
                    }
                    else
                    {
                        xelm1 = xdoc.DocumentElement;
                        XmlElement listElement = xdoc.CreateElement("List");
                        listElement.SetAttribute("Id", list.Id.ToString());

                        xelm1.AppendChild(listElement);
                        // The List just appended is selected again by Id. No List had that Id
                        // before, so the search returns the new one.
                        xelm1 = (XmlElement)xelm1.SelectSingleNode("/DataRoot/List" + "[@Id='" + list.Id + "']");
                    }


                    int j;

                    // An empty AssignTo leaves the List with no UserId children. A null AssignTo
                    // throws, and the call returns false.
                    for (j = 0; j < list.AssignTo.Count; j++)
                    {
                        xelm = xdoc.CreateElement("UserId");
                        // Each user is stored by its Id as text, one UserId element per user, in
                        // AssignTo order.
                        xelm.InnerText = list.AssignTo[j].Id.ToString();
                        xelm1.AppendChild(xelm);
                    }

                    xdoc.Save(CommonDataFunctions.ListAssignedUserFile);
                }


                return true;
            }
            catch (Exception Ex)
            {
                ExceptionLogger.AppendToLog(Ex);
                return false;
            }
        }
        #endregion


        //Change Trash state of the note
        public void ChangeListTrashState(ToDoListObject List, bool TrashState)
        {
            // There is no exception handling, so a save error reaches the caller. A file that
            // fails to load or an unknown list Id changes nothing.
            XmlDocument xmlToDoListsDocument = common.LoadXMLFile(CommonDataFunctions.ListFile);

            if (xmlToDoListsDocument != null)
            {
                System.Xml.XmlElement rootElement = xmlToDoListsDocument.DocumentElement;
                rootElement = (XmlElement)rootElement.SelectSingleNode("/DataRoot/List" + "[@Id='" + List.Id + "']");
                if (rootElement != null)
                {
                    BelreRio.DAL.Common.XmlElementEx xmlExElement = new BelreRio.DAL.Common.XmlElementEx(rootElement);

                    #region Trashstate

                    if (common.CheckTagExists("IsTrashed", xmlExElement) == true)
                    {
                        // bool.ToString writes "True" or "False". GetToDoList reads either, and
                        // GetListsCountForLastDay's XPath matches the "False" text exactly.
                        xmlExElement.GetFirstElementByTagName("IsTrashed").InnerXml = TrashState.ToString();
                    }
                    else
                    {
                        System.Xml.XmlNode isTrashedElement = xmlToDoListsDocument.CreateElement("IsTrashed");
                        isTrashedElement.InnerXml = TrashState.ToString();
                        rootElement.AppendChild(isTrashedElement);
                    }

                    #endregion

                    // The update date comes from the caller's object, so the list moves in an
                    // update-date sort in GetAllToDoLists only if the caller changed that date.
                    rootElement.SetAttribute("ListUpdationDate", common.ConvertDateToString(List.ListUpdatedDate));

                    xmlToDoListsDocument.Save(CommonDataFunctions.ListFile);
                    xmlToDoListDoument = xmlToDoListsDocument;
                }
            }
        }



        /// <summary>
        /// Stores position, update date and scale of an existing list. Unlike SaveList, scale is
        /// not clamped to 0.63 here.
        /// </summary>
        public bool SaveListLocationSize(ToDoListObject list)
        {


            try
            {
                // A file that fails to load returns false, and nothing is logged.
                XmlDocument xdoc = common.LoadXMLFile(CommonDataFunctions.ListFile);
                if (xdoc != null)
                {
                    XmlElement xelm = xdoc.DocumentElement;
                    // An unknown list id leaves xelm null; the next line then throws and the call
                    // returns false.
                    xelm = (XmlElement)xelm.SelectSingleNode("/DataRoot/List" + "[@Id='" + list.Id + "']");

                    BelreRio.DAL.Common.XmlElementEx xmlExElement = new BelreRio.DAL.Common.XmlElementEx(xelm);



                    // Convert.ToString with en-US gives the same text as double.ToString with
                    // en-US, so positions read back through GetToDoList's en-US parse.
                    xelm.SetAttribute("X", Convert.ToString(list.PositionX, new CultureInfo("en-US")));
                    xelm.SetAttribute("Y", Convert.ToString(list.PositionY, new CultureInfo("en-US")));
                    xelm.SetAttribute("ListUpdationDate", common.ConvertDateToString(list.ListUpdatedDate));
                    
                    #region listscaleY
                    // ScaleY is handled before ScaleX. The order only decides where new tags are
                    // appended.
                    if (common.CheckTagExists("ScaleY", xmlExElement) == true)
                    {
                        xmlExElement.GetFirstElementByTagName("ScaleY").InnerXml = list.ScaleY.ToString(new CultureInfo("en-US"));
                    }
                    else
                    {
                        System.Xml.XmlNode ScaleYElement = xdoc.CreateElement("ScaleY");
                        ScaleYElement.InnerXml = list.ScaleY.ToString(new CultureInfo("en-US"));
                        xelm.AppendChild(ScaleYElement);
                    }

                    #endregion
                    #region listscaleX
                    if (common.CheckTagExists("ScaleX", xmlExElement) == true)
                    {
                        xmlExElement.GetFirstElementByTagName("ScaleX").InnerXml = list.ScaleX.ToString(new CultureInfo("en-US"));
                    }
                    else
                    {
                        System.Xml.XmlNode ScaleXElement = xdoc.CreateElement("ScaleX");
                        ScaleXElement.InnerXml = list.ScaleX.ToString(new CultureInfo("en-US"));
                        xelm.AppendChild(ScaleXElement);
                    }

                    #endregion

                    xdoc.Save(CommonDataFunctions.ListFile);
                    // The shared copy is refreshed, so GetAllToDoLists reads the new position and
                    // scale.
                    xmlToDoListDoument = xdoc;
                    return true;
                }

                return false;
            }
            catch (Exception Ex)
            {
                ExceptionLogger.AppendToLog(Ex);
                return false;
            }

        }

        #region added for notes email

        //Method to get Email Addresses
        public List<EmailObject> GetEmailAddresses(Int32 ListId)
        {
            // Reads the addresses of one list from ListsEmailFile. Returns null when the file
            // fails to load, the list has no entry, or the entry holds no Email elements, so
            // callers must treat null as an empty result.
            try
            {
                XmlDocument xdoc = common.LoadXMLFile(CommonDataFunctions.ListsEmailFile);
                if (xdoc == null)
                {
                    return null;
                }

                XmlElement root = xdoc.DocumentElement;
                root = (XmlElement)root.SelectSingleNode("/DataRoot/List" + "[@Id='" + ListId + "']");
                List<EmailObject> EmailAddress = new List<EmailObject>();

                if (root != null)
                {
                    // GetElementsByTagName finds Email elements at any depth below the List.
                    XmlNodeList Email1 = root.GetElementsByTagName("Email");

                    if (Email1.Count > 0)
                    {
                        EmailObject Email;

                        for (int i = 0; i < Email1.Count; i++)
                        {
                            Email = new EmailObject();
                            // Content is the element's text, the InnerText that SaveEmailaddress
                            // writes.
                            Email.Content = Email1.Item(i).InnerText;

                            if (Email1.Item(i).Attributes.Count > 0)
                            {
                                // Only the first attribute is checked. Any value other than
                                // "false", in any case, marks the address selected. No attribute
                                // leaves the default.
                                if (Email1.Item(i).Attributes[0].Value.ToLower() != "false")
                                {
                                    Email.IsSelected = true;
                                }
                            }
                            EmailAddress.Add(Email);
                        }
                        return EmailAddress;

                    }

                    return null;
                }

                return null;
            }
            catch (Exception Ex)
            {
                ExceptionLogger.AppendToLog(Ex);
                return null;
            }
        }


        //Delete list in Email.xml
        public bool DeleteEmailAddress(string strEmailAddress, int ListId)
        {

            // Removes one address from a list's entry. When the entry holds exactly one Email, the
            // whole List element is removed, whatever strEmailAddress is, and true is returned.
            try
            {

                XmlDocument EmailDocument = common.LoadXMLFile(CommonDataFunctions.ListsEmailFile);
                
                XmlElement root = EmailDocument.DocumentElement;
                bool found = false;

                // The entry is found by list Id. With no entry, nothing is saved and false is
                // returned.
                XmlElement element = (XmlElement)root.SelectSingleNode("/DataRoot/List" + "[@Id='" + ListId + "']");
                if (element != null)
                {
                    string id;
                    XmlNodeList nodes = element.GetElementsByTagName("Email");

                    if (nodes.Count > 0)
                    {
                        if (nodes.Count == 1)
                        {
                            root.RemoveChild(element);
                            found = true;
                        }
                        else
                        {
                            // Only the first Email whose text matches is removed, and later
                            // duplicates stay.
                            for (int i = 0; i < nodes.Count; i++)
                            {
                                XmlElement son = (XmlElement)nodes.Item(i);
                                id = son.InnerText;
                                // The comparison is ordinal on the exact text, so case and
                                // surrounding spaces must match.
                                if (strEmailAddress.CompareTo(id) == 0)
                                {
                                    element.RemoveChild(son);
                                    found = true;
                                    break;
                                }
                            }
                        }
                        // The file is saved even when no address matched, and found then stays
                        // false and is returned.
                        EmailDocument.Save(CommonDataFunctions.ListsEmailFile);
                        return found;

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


            }
            catch (Exception err)
            {
                ExceptionLogger.AppendToLog(err);
                return false;

            }
        }


        //Save Email addresses
        public bool SaveEmailaddress(List<EmailObject> LstEmail, int ListId)
        {
            // Replaces all addresses of a list. The old List element is removed and, when LstEmail
            // has entries, a new List is appended at the end of the root. A null or empty LstEmail
            // leaves the list with no entry, so GetEmailAddresses then returns null.
            try
            {

                XmlDocument EmailDocument = common.LoadXMLFile(CommonDataFunctions.ListsEmailFile);
                bool status = true;

                if (EmailDocument != null)
                {
                    XmlElement Root;
                    XmlElement parent = EmailDocument.DocumentElement;
                    Root = (XmlElement)parent.SelectSingleNode("/DataRoot/List" + "[@Id='" + ListId + "']");

                    XmlElement element1;
                    XmlNodeList nodeList;

                    if (Root != null)
                    {

                        nodeList = Root.GetElementsByTagName("Email");

                        for (int i = 0; i < nodeList.Count; i++)
                        {
                            Root.RemoveChild(nodeList[i]);
                        }

                        // Dropping the whole element also removes anything else stored under it,
                        // not only Email children.
                        parent.RemoveChild(Root);
                    }

                    if (LstEmail != null)
                    {
                        if (LstEmail.Count > 0)
                        {

                           
                            Root = EmailDocument.DocumentElement;

                            XmlElement listElement = EmailDocument.CreateElement("List");
                            listElement.SetAttribute("Id", ListId.ToString());

                            EmailDocument.DocumentElement.AppendChild(listElement);
                            // The new element is selected again by Id. The old one was removed
                            // above, so the search returns the new one.
                            Root = (XmlElement)Root.SelectSingleNode("/DataRoot/List" + "[@Id='" + ListId + "']");

                            
                            for (int i = 0; i < LstEmail.Count; i++)
                            {
                                element1 = EmailDocument.CreateElement("Email");
                                // Content and selection are written so that GetEmailAddresses
                                // reads IsSelected back from IsChecked.
                                element1.InnerText = LstEmail[i].Content.ToString();
                                // IsChecked holds "True" or "False". GetEmailAddresses reads the
                                // first attribute, which is IsChecked here.
                                element1.SetAttribute("IsChecked", LstEmail[i].IsSelected.ToString());
                                Root.AppendChild(element1);

                            }
                        }
                    }
                    // Saved whenever the file loaded, including when LstEmail is null.
                    EmailDocument.Save(CommonDataFunctions.ListsEmailFile);

                }
                else
                {
                    // A file that fails to load gives false, and nothing is written.
                    status = false;
                }

                return status;

            }
            catch (Exception err)
            {
                ExceptionLogger.AppendToLog(err);
                return false;

            }
        }

        /// <summary>
        /// Counts untrashed lists created within the last 24 hours. A list counts only if its
        /// IsTrashed text is exactly "False"; lists without the tag are left out.
        /// </summary>
        public int GetListsCountForLastDay()
        {
            try
            {
                XmlDocument xmlToDoListsDocument = common.LoadXMLFile(CommonDataFunctions.ListFile);

                int i = 0;

                if (xmlToDoListsDocument != null)
                {
                    System.Xml.XmlElement rootElement = xmlToDoListsDocument.DocumentElement;

                    // The XPath compares IsTrashed text with "False" exactly. SaveList and
                    // ChangeListTrashState write that text through bool.ToString.
                    XmlNodeList xmlListSelectNodeList = rootElement.SelectNodes("/DataRoot/List[IsTrashed=\"False\"]");

                    if (xmlListSelectNodeList != null)
                    {
                        if (xmlListSelectNodeList.Count > 0)
                        {
                            for (int j = 0; j < xmlListSelectNodeList.Count; j++)
                            {
                                System.Xml.XmlElement childNode = (System.Xml.XmlElement)xmlListSelectNodeList.Item(j);

                                // The stored creation date is turned back with
                                // ConvertStringToDate, the reverse of the ConvertDateToString used
                                // when the list is added.
                                DateTime dtTempListDate = common.ConvertStringToDate(childNode.GetAttribute("ListCreationDate"));
                                // A creation date in the future gives a negative span, which also
                                // passes the 24-hour test.
                                TimeSpan ts = DateTime.Now.Subtract(dtTempListDate);

                                // For example, a list created 23.5 hours ago counts and one
                                // created 24.5 hours ago does not.
                                if (ts.TotalHours <= 24)
                                {
                                    i = i + 1;
                                }
                            }
                        }
                    }
                }

                return i;
            }
            catch (Exception Ex)
            {
                ExceptionLogger.AppendToLog(Ex);
                // Any error, such as a date that fails to convert, gives 0 rather than the count
                // so far.
                return 0;
            }
        }
        #endregion

        #region SmartLet

        /// <summary>
        /// Writes one list into a widget document. An existing entry under DataRoot/Collection is
        /// updated field by field; otherwise a new Collection holding the List is appended.
        /// </summary>
        private void SaveListXMLForSmartlet(XmlDocument xdocList,
                                                    ToDoListObject ToDoList, string strXmlPath, string strListImageFromStroke)
        {
            // A null document, for example from a file that failed to load, or a null list leaves
            // everything unchanged and unsaved.
            if (xdocList != null && ToDoList != null)
            {
                XmlElement xelm = xdocList.DocumentElement;


                // Entries are looked up under DataRoot/Collection, not directly under DataRoot as
                // in ListFile.
                xelm = (XmlElement)xelm.SelectSingleNode("/DataRoot/Collection/List[@Id='" + ToDoList.Id + "']");

                #region If Element exists

                if (xelm != null)
                {
                    BelreRio.DAL.Common.XmlElementEx xmlExElement = new BelreRio.DAL.Common.XmlElementEx(xelm);

                    // Updated entries get position text from ConvertPositionToString, while new
                    // entries below get en-US text, the same split as in SaveList.
                    xelm.SetAttribute("X", common.ConvertPositionToString(ToDoList.PositionX));
                    xelm.SetAttribute("Y", common.ConvertPositionToString(ToDoList.PositionY));
                    // Only the update date changes on an existing entry. Top, Height, Width,
                    // Author, IsTrashed and the scroll flags keep their stored values.
                    xelm.SetAttribute("ListUpdationDate", common.ConvertDateToString(ToDoList.ListUpdatedDate));

                    #region List Title

                    if (common.CheckTagExists("Title", xmlExElement) == true)
                    {
                        xmlExElement.GetFirstElementByTagName("Title").InnerText = ToDoList.Title == null ? string.Empty : ToDoList.Title;
                    }
                    else
                    {
                        XmlNode Header = xdocList.CreateElement("Title");
                        Header.InnerText = ToDoList.Title;
                        xelm.AppendChild(Header);
                    }

                    #endregion

                    #region List LastUpdatedBy

                    if (common.CheckTagExists("LastUpdatedBy", xmlExElement) == true)
                    {
                        xmlExElement.GetFirstElementByTagName("LastUpdatedBy").InnerXml = ToDoList.ListLastEditedByUser.ToString();
                    }
                    else
                    {
                        XmlNode Footer = xdocList.CreateElement("LastUpdatedBy");
                        Footer.InnerXml = ToDoList.ListLastEditedByUser.ToString();
                        xelm.AppendChild(Footer);
                    }

                    #endregion
                    #region ListScaleX
                    // Clamped as in SaveList: 0.4 becomes 0.63 in the entry and in the caller's
                    // object.
                    if (ToDoList.ScaleX < 0.63)
                    {
                        ToDoList.ScaleX = 0.63;
                    }
                    if (common.CheckTagExists("ScaleX", xmlExElement) == true)
                    {
                        xmlExElement.GetFirstElementByTagName("ScaleX").InnerXml = ToDoList.ScaleX.ToString(new CultureInfo("en-US"));
                    }
                    else
                    {
                        System.Xml.XmlNode ScaleXElement = xdocList.CreateElement("ScaleX");
                        ScaleXElement.InnerXml = ToDoList.ScaleX.ToString(new CultureInfo("en-US"));
                        xelm.AppendChild(ScaleXElement);
                    }
                    #endregion
                    #region ListScaleY
                    if (ToDoList.ScaleY < 0.63)
                    {
                        ToDoList.ScaleY = 0.63;
                    }
                    if (common.CheckTagExists("ScaleY", xmlExElement) == true)
                    {
                        xmlExElement.GetFirstElementByTagName("ScaleY").InnerXml = ToDoList.ScaleY.ToString(new CultureInfo("en-US"));
                    }
                    else
                    {
                        System.Xml.XmlNode ScaleYElement = xdocList.CreateElement("ScaleY");
                        ScaleYElement.InnerXml = ToDoList.ScaleY.ToString(new CultureInfo("en-US"));
                        xelm.AppendChild(ScaleYElement);
                    }

                    #endregion
                    #region List Image

                    // The update branch stores ImageToString of the list image, while the
                    // new-entry branch stores the caller's strListImageFromStroke.
                    if (common.CheckTagExists("ListImage", xmlExElement) == true)
                    {
                        xmlExElement.GetFirstElementByTagName("ListImage").InnerXml =
                            CommonDataFunctions.ImageToString(ToDoList.ListImage);
                    }
                    else
                    {
                        System.Xml.XmlNode listElement = xdocList.CreateElement("ListImage");
                        listElement.InnerXml = CommonDataFunctions.ImageToString(ToDoList.ListImage);
                        xelm.AppendChild(listElement);
                    }

                    #endregion
                    #region list smartlet exists
                    
                    // The existing flag is copied from the list as it is. This branch does not set
                    // it to true.
                    if (common.CheckTagExists("IsSmartLetExists", xmlExElement) == true)
                    {
                        xmlExElement.GetFirstElementByTagName("IsSmartLetExists").InnerXml = ToDoList.IsSmartLetExists.ToString();
                    }
                    else
                    {
                        System.Xml.XmlNode smartletElement = xdocList.CreateElement("IsSmartLetExists");
                        smartletElement.InnerXml = ToDoList.IsSmartLetExists.ToString();
                        xelm.AppendChild(smartletElement);
                    }
                    #endregion       

                    // Saved to strXmlPath, the path the caller passes along with the document.
                    xdocList.Save(strXmlPath);
                }
                #endregion

                #region If Element not exists

                else
                {
                    XmlElement root = xdocList.DocumentElement;
                    

                    #region Create and add new user element


                    // A new Collection wraps just this List.
                    System.Xml.XmlNode recentDocumentElement = xdocList.CreateElement("Collection");

                    System.Xml.XmlElement listElement = xdocList.CreateElement("List");

                    System.Xml.XmlAttribute xmlNewAttr = xdocList.CreateAttribute("Id");
                    xmlNewAttr.Value = ToDoList.Id.ToString();
                    listElement.SetAttributeNode(xmlNewAttr);
                    listElement.SetAttribute("X", ToDoList.PositionX.ToString(new CultureInfo("en-US")));
                    listElement.SetAttribute("Y", ToDoList.PositionY.ToString(new CultureInfo("en-US")));
                    listElement.SetAttribute("ListCreationDate", common.ConvertDateToString(ToDoList.ListCreatedDate));
                    listElement.SetAttribute("ListUpdationDate", common.ConvertDateToString(ToDoList.ListUpdatedDate));
                    // New widget entries always set IsSmartLetExists on the caller's object.
                    // CreateSampleDataFile then copies that flag into ListFile.
                    ToDoList.IsSmartLetExists = true;                 
                    bool blnTagsAsListScroll;

                    // Scroll flags are off up to a height of 670 and on above it. Both directions
                    // get the same value.
                    if (BelreRio.CommonControls.Common.HeightofListItemForSmartlet <= 670)
                    {
                        blnTagsAsListScroll = false;
                    }
                    else
                    {
                        blnTagsAsListScroll = true;
                    }

                    StringBuilder XmlString = new StringBuilder();
                    // Title is escaped with SecurityElement.Escape before it enters the markup
                    // string, as in SaveList.
                    XmlString.Append("<Title>" + System.Security.SecurityElement.Escape(ToDoList.Title) + "</Title>");
                    XmlString.Append("<Author>" + ToDoList.Author + "</Author>");
                    XmlString.Append("<LastUpdatedBy>" + ToDoList.ListLastEditedByUser + "</LastUpdatedBy>");
                    XmlString.Append("<IsTrashed>" + ToDoList.IsTrashed + "</IsTrashed>");
                    XmlString.Append("<ScaleX>" + ToDoList.ScaleX.ToString(new CultureInfo("en-US")) + "</ScaleX>");
                    XmlString.Append("<ScaleY>" + ToDoList.ScaleY.ToString(new CultureInfo("en-US")) + "</ScaleY>");
                    XmlString.Append("<ListImage>" + strListImageFromStroke +
                                     "</ListImage>");
                    XmlString.Append("<IsSmartLetExists>" + ToDoList.IsSmartLetExists.ToString() + "</IsSmartLetExists>");
                    // New entries start at Top 0 with the current widget height and width.
                    XmlString.Append("<Top>" + "0" + "</Top>");
                    // Height and Width come from the static Common values at the time of the save,
                    // not from the list.
                    XmlString.Append("<Height>" + BelreRio.CommonControls.Common.HeightofListItemForSmartlet.ToString() + "</Height>");
                    XmlString.Append("<Width>" + BelreRio.CommonControls.Common.WidthofListItemForSmartlet.ToString() + "</Width>");
                    // Both scroll tags take the flag computed above.
                    XmlString.Append("<ListDownwardScrollable>" + blnTagsAsListScroll  + "</ListDownwardScrollable>");
                    XmlString.Append("<ListUpwardScrollable>" + blnTagsAsListScroll + "</ListUpwardScrollable>");
                    XmlNode itemListNode = xdocList.CreateElement("ToDoItems");

                    int count = ToDoList.ItemList.Count;
                    listElement.InnerXml = XmlString.ToString();
                    listElement.AppendChild(itemListNode);
                    recentDocumentElement.AppendChild(listElement);

                    #endregion

                    try
                    {
                        // The Collection is appended to the second child node of the document, for
                        // example the root after an XML declaration. A document without a second
                        // child skips the append silently but is still saved.
                        xdocList.ChildNodes.Item(1).AppendChild(recentDocumentElement);
                    }
                    catch
                    {
                    }

                    // Saved even if the append failed, which leaves the file content as it was
                    // loaded.
                    xdocList.Save(strXmlPath);
                }
                #endregion
            }
        }
        /// <summary>
        /// Fills the per-list widget file, then the shared widget file, then copies the widget flag
        /// into ListFile. The order matters because the new-entry path sets the flag that the last
        /// step stores.
        /// </summary>
        internal void CreateSampleDataFile(string strXmlPath, ToDoListObject ToDoList,string strListImageFromStroke)
        {
            XmlDocument xdoc = new XmlDocument();
            // A file that fails to load gives null, which SaveListXMLForSmartlet skips.
            xdoc = common.LoadXMLFile(strXmlPath);

            SaveListXMLForSmartlet(xdoc, ToDoList, strXmlPath, strListImageFromStroke);

            //Create Smart Letfile and dump info there
            string strSmartletFile = CommonDataFunctions.ListSmartLetFile;
            XmlDocument xmlSmartSamplePath = common.LoadXMLFile(strSmartletFile);
            // The shared widget file is loaded and saved inside SaveListXMLForSmartlet, so it
            // already holds the entry when SaveList loads it again.
            SaveListXMLForSmartlet(xmlSmartSamplePath, ToDoList, strSmartletFile, strListImageFromStroke);
            #region Sync list image into List.xml
            // ListFile is loaded again here, so it picks up the save SaveList made before calling
            // in.
            XmlDocument xmlListDocument = common.LoadXMLFile(CommonDataFunctions.ListFile);

            if (xmlListDocument != null && ToDoList != null)
            {
                XmlElement xmlRootElement = xmlListDocument.DocumentElement;
                xmlRootElement =
                    (XmlElement)xmlRootElement.SelectSingleNode("/DataRoot/List" + "[@Id='" + ToDoList.Id + "']");

                if (xmlRootElement != null)
                {
                    XmlElementEx xmlExElement = new XmlElementEx(xmlRootElement);

                    #region List Image

                    // The region is named List Image, but only the widget flag is written here.
                    if (common.CheckTagExists("IsSmartLetExists", xmlExElement) == true)
                    {
                        xmlExElement.GetFirstElementByTagName("IsSmartLetExists").InnerXml =
                                ToDoList.IsSmartLetExists.ToString();
                    }
                    else
                    {
                        XmlNode listElement = xmlListDocument.CreateElement("IsSmartLetExists");
                        listElement.InnerXml = ToDoList.IsSmartLetExists.ToString();
                        xmlRootElement.AppendChild(listElement);
                    }

                    #endregion

                }
                
                // ListFile is saved and the shared copy refreshed even when the list is not found.
                xmlListDocument.Save(CommonDataFunctions.ListFile);
                xmlToDoListDoument = xmlListDocument;
            }
            #endregion

        }

        /// <summary>
        /// Marks a list as having no widget by storing "false". Convert.ToBoolean reads this in any
        /// case. Every path returns false, including after a successful save.
        /// </summary>
        public bool ChangeToDoListByID(int Id)
        {
             try
            {
                XmlDocument xmlToDoListsDocument = common.LoadXMLFile(CommonDataFunctions.ListFile);
                if (xmlToDoListsDocument == null) return false; 
                    if (xmlToDoListsDocument != null)
                {
                    System.Xml.XmlElement rootElement = xmlToDoListsDocument.DocumentElement;
                    rootElement =
                        (System.Xml.XmlElement)
                        rootElement.SelectSingleNode("/DataRoot/List" + "[@Id='" + Id + "']");

                    // An unknown Id skips the write, so ListFile and the shared copy stay as they
                    // were.
                    if (rootElement != null)
                    {
                        BelreRio.DAL.Common.XmlElementEx xmlExElement = new BelreRio.DAL.Common.XmlElementEx(rootElement);
                       
                        #region list smartlet exists

                        if (common.CheckTagExists("IsSmartLetExists", xmlExElement) == true)
                        {
                            xmlExElement.GetFirstElementByTagName("IsSmartLetExists").InnerXml = "false";
                        }
                        else
                        {
                            System.Xml.XmlNode smartletElement = xmlToDoListsDocument.CreateElement("IsSmartLetExists");
                            smartletElement.InnerXml = "false";
                            rootElement.AppendChild(smartletElement);
                        }
                        #endregion

                        xmlToDoListsDocument.Save(CommonDataFunctions.ListFile);
                        // The shared copy is refreshed, so GetAllToDoLists reads the flag as false
                        // right away.
                        xmlToDoListDoument = xmlToDoListsDocument;

                       
                    }
                }
                 return false;
            }
             catch (Exception Ex)
             {
                 ExceptionLogger.AppendToLog(Ex);
                 return false;
             }
        }
        #endregion
        #endregion


    }
}
