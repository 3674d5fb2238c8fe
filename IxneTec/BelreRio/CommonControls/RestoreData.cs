namespace BelreRio.CommonControls
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Windows;
    using System.Windows.Data;
    using System.Xml;
    using System.IO;
    using System.Security.AccessControl;
    using LorvoVan.Common;
    /// <summary>
    /// Class used to restore data in case if any user file was deleted
    /// </summary>
    public class RestoreData
    {
        /// <summary>
        /// Shared by the whole class and read by CheckAllDataFiles and CheckUserDataFile; it stays
        /// Unset until GetInstance is called with Notes or Calendar. It is declared before
        /// restoreData, and C# runs static field initializers in textual order, so it already holds
        /// Unset when the constructor below runs.
        /// </summary>
        private static fileFilter _fileCreationMode = fileFilter.Unset;
        /// <summary>
        /// Created eagerly during type initialization, so the first use of RestoreData starts the
        /// data folder watchers; Instance and GetInstance both return this one object.
        /// </summary>
        private static RestoreData restoreData = new RestoreData();
        /// <summary>
        /// Time of the last DataRestored or DataRestoredStationary raised from CheckFileDeletion;
        /// its default of DateTime.MinValue lets the first ten-second test pass.
        /// </summary>
        private DateTime LastRestoreTime;
        private DateTime LastRestoreTimeStationary;

        /// <summary>
        /// Signature of DataRestored; it carries no arguments, so subscribers learn only that files
        /// were rebuilt, not which ones.
        /// </summary>
        public delegate void DataRestoreHandler();
        /// <summary>
        /// Signature of DataRestoredStationary, raised from CheckFileDeletion when the deleted name
        /// contains stationary.
        /// </summary>
        public delegate void DataRestoreStationaryHandler();

        /// <summary>
        /// Raised when a smartlet was removed without going through the application,
        /// so that the app can update the state of the related note or list
        /// </summary>
        /// <param name="AppID"></param>
        /// <param name="NoteType"></param>
        public delegate void ChangeAppAfterSmartletDeletionHandler(string AppID, string NoteType);

        /// <summary>
        /// Raised when an app has to be launched from a smartlet
        /// </summary>
        /// <param name="AppID"></param>
        /// <param name="NoteType"></param>
        /// <param name="NoteState"></param>
        public delegate void LaunchAppFromSmartletHandler(string AppID, string NoteType, string NoteState);

        /// <summary>
        /// Data access helper whose LoadXMLFile reads the launch and smartlet files; LaunchNotes
        /// and CheckIfNeededToCreateNewSmartLet test the loaded document for null before using it.
        /// </summary>
        BelreRio.DAL.Common.CommonDataFunctions objCommon = BelreRio.DAL.Common.CommonDataFunctions.Instance;
        /// <summary>
        /// Retry count for CheckFileDeletion: each caught exception adds one and triggers a retry,
        /// and a call made while the count is 2 or more does nothing. The count returns to 0 only
        /// when a pass finishes without throwing.
        /// </summary>
        int intCounter = 0;
        /// <summary>
        /// One value per default XML data file; GetFilePath turns a value into its location on disk
        /// and GetFileData into its default content.
        /// </summary>
        public enum StrFileType
        {
            CalendarsFile,
            EventAssignedUserFile,
            EventsEmailFile,
            EventsFile,
            EventTypesFile,
            ListAssignedUserFile,
            ListsEmailFile,
            ListItemFile,
            NotesAssignedUserFile,
            NotesEmailFile,
            ToDoListFile,
            NotesFile,
            ProviderSettingsFile,
            UsersFile,
            UsersEmailFile,
            DeletedEventsFile,
            RecentCacheFile
        }

        /// <summary>
        /// Mode passed to GetInstance. Within this class only Unset, Notes and Calendar are tested:
        /// Unset disables both checks, Notes rebuilds the note, list and user files along with the
        /// media folders, and Calendar rebuilds the calendar files.
        /// </summary>
        public enum fileFilter
        {
            Unset,
            Notes,
            Calendar,
            Images,
            Videos,
            Audio,
            Stationary,
            NonWatermarkResources
        }

        /// <summary>
        /// Creates the single instance and starts watching the data files
        /// </summary>
        private RestoreData()
        {
            // Runs during static initialization while the mode is still Unset, so only watchers
            // are set up here and no file is rebuilt yet. AddFileWatcher does nothing when the XML
            // folder is absent; CheckAllDataFiles adds that watcher later, after it creates the
            // folder.
            AddFileWatcher();
            AddFileWatcherForUserFile();            
        }

        /// <summary>
        /// Gets the single instance of the class
        /// </summary>
        public static RestoreData Instance
        {
            get
            {
                return restoreData;
            }
        }

        /// <summary>
        /// Sets which data files are handled and returns the single instance
        /// </summary>
        /// <param name="FileFilter">Kind of data files to handle</param>
        /// <returns>The single instance</returns>
        public static RestoreData GetInstance(fileFilter FileFilter)
        {
            // Only Notes and Calendar choose the data files; the other values leave the mode as it is
            if (FileFilter == fileFilter.Notes || FileFilter == fileFilter.Calendar)
                _fileCreationMode = FileFilter;
            // The mode is static, so the change affects the single instance returned here and
            // every later check, whichever caller made it.
            return Instance;
        }

        #region Events and constructor
        /// <summary>
        /// Handles the Events that has to be occur for a particular file change
        /// </summary>
        public event DataRestoreHandler DataRestored;

        /// <summary>
        /// Raised from CheckFileDeletion when the deleted file name contains stationary; it shares
        /// LastRestoreTime with DataRestored, so raising either one holds back the other for ten
        /// seconds.
        /// </summary>
        public event DataRestoreStationaryHandler DataRestoredStationary;

        /// <summary>
        /// Raised when a note or list has to be launched from a smartlet
        /// </summary>
        public event LaunchAppFromSmartletHandler LaunchAppFromSmartlet;

        /// <summary>
        /// Raised by ChangeNotesStateAfterSmartLetRemoval with the id parsed from the file name and
        /// a type of List, Note or empty.
        /// </summary>
        public event ChangeAppAfterSmartletDeletionHandler ChangeAppAfterSmartletDeletion;
        #endregion

        /// <summary>
        /// Walks up the given path until an existing folder is found and stores that folder as the file path
        /// </summary>
        /// <param name="Path">Path to check</param>
        public void CheckIfFilePathExists(string Path)
        {
            // The recursion walks up one folder per call until a folder exists. For C:\a\b\c with
            // only C:\a present, it tries c, then b, and stores C:\a.
            if (!Directory.Exists(Path))
            {                
                // Cuts off the last segment after the platform separator. When no separator is
                // left, LastIndexOf gives -1 and Substring throws ArgumentOutOfRangeException to
                // the caller.
                string strPath = Path.Substring(0,Path.LastIndexOf(System.IO.Path.DirectorySeparatorChar));
                CheckIfFilePathExists(strPath);
            }
            else
            {
                // The result goes into shared Common state instead of being returned, so callers
                // read Common.FilePath after this call.
                Common.FilePath = Path;
            }
        }
        
        /// <summary>
        /// Adds a file watcher on the smartlet launch folder so that the notes are launched
        /// whenever a smartlet launch file is created there.
        /// </summary>
        public void AddFileWatcherForSmartlet()
        {
            try
            {
                // Creating the launch folder first lets the watcher start on a machine where the
                // folder did not exist yet.
                if (!Directory.Exists(BelreRio.DAL.Common.CommonDataFunctions.strSmartLetLaunchNotesPath))
                {
                    Directory.CreateDirectory(BelreRio.DAL.Common.CommonDataFunctions.strSmartLetLaunchNotesPath);
                }
                if (Directory.Exists(BelreRio.DAL.Common.CommonDataFunctions.strSmartLetLaunchNotesPath))
                {
                    System.IO.FileSystemWatcher fileWatcher = new System.IO.FileSystemWatcher();
                    // The watched path is lower-cased, and with IncludeSubdirectories, files
                    // created in any subfolder also reach chkXmlSmartLetLaunchFiles_Created.
                    fileWatcher = new System.IO.FileSystemWatcher(BelreRio.DAL.Common.CommonDataFunctions.strSmartLetLaunchNotesPath.ToLower());
                    // Add event handler.
                    fileWatcher.IncludeSubdirectories = true;
                    fileWatcher.EnableRaisingEvents = true;

                    // Only creation is watched; each new file under the launch folder is passed to
                    // LaunchNotes, which reads it as an XML launch request.
                    fileWatcher.Created += new System.IO.FileSystemEventHandler(chkXmlSmartLetLaunchFiles_Created);
                }
            }
            catch(Exception ex)
            {
                // Any error while creating the folder or the watcher is logged, and the app
                // carries on without smartlet launching.
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Reads the given smartlet launch file and raises LaunchAppFromSmartlet for the note or list it refers to.
        /// </summary>
        /// <param name="FileToLuanch"></param>
        public void LaunchNotes(string FileToLuanch)
        {
            // Stored in shared Common state before parsing, so other code can see which launch
            // file is being processed even if parsing throws.
            Common.FilePathofToLaunchFromSmartCenter = FileToLuanch;
            string strId = string.Empty;
            string strAppType = string.Empty;
            string NoteState = string.Empty;

            XmlDocument xmldoc = null;
            XmlElement xmlelement = null;

            // The event is raised only when this document loads, has a root element, and that root
            // has a non-empty Context attribute; otherwise the method returns without doing
            // anything.
            xmldoc = objCommon.LoadXMLFile(Common.FilePathofToLaunchFromSmartCenter);

            if (xmldoc != null)
            {
                xmlelement = xmldoc.DocumentElement;

                if ((xmlelement != null))
                {
                    string ContextElementValue = string.Empty;
                    // GetAttribute returns an empty string rather than null for a missing
                    // attribute, so this test covers both an absent and an empty Context.
                    if (!string.IsNullOrEmpty(xmlelement.GetAttribute("Context")))
                    {
                        ContextElementValue = xmlelement.GetAttribute("Context").ToString();
                    }

                    if (!string.IsNullOrEmpty(ContextElementValue))
                    {
                        // The quicksmartlet values request a new, empty item: id 0 with only the
                        // app type set. The match ignores case, so Context quicksmartlet:Photo
                        // yields id 0, PhotoNote and an empty note state.
                        if (ContextElementValue.ToLowerInvariant() == "quicksmartlet:note")
                        {
                            strId = "0";
                            strAppType = "StationeryNote";
                        }
                        else if (ContextElementValue.ToLowerInvariant() == "quicksmartlet:video")
                        {
                            strId = "0";
                            strAppType = "VideoNote";
                        }
                        else if (ContextElementValue.ToLowerInvariant() == "quicksmartlet:photo")
                        {
                            strId = "0";
                            strAppType = "PhotoNote";
                        }
                        else if (ContextElementValue.ToLowerInvariant() == "quicksmartlet:audio")
                        {
                            strId = "0";
                            strAppType = "AudioNote";
                        }
                        else if (ContextElementValue.ToLowerInvariant() == "quicksmartlet:list")
                        {
                            strId = "0";
                            strAppType = "List";
                        }
                        else
                        {
                            // Any other Context is taken as the path of a saved note or list XML
                            // file. If that file does not load, the id and type stay empty and the
                            // event below is still raised with empty values.
                            XmlDocument xmldocChild = objCommon.LoadXMLFile(ContextElementValue);
                            if (xmldocChild != null)
                            {
                                XmlElement xmlElementChild = xmldocChild.DocumentElement;
                                // Only the file name after the last backslash decides the kind. A
                                // Context ending in \MyList_5.xml contains list and is read as a
                                // list, whatever folders come before it.
                                String testStr = ContextElementValue.Substring(ContextElementValue.LastIndexOf(@"\") + 1);
                                if (testStr.ToLowerInvariant().Contains("list"))
                                {
                                    // List files keep the item under /DataRoot/Collection/List. If
                                    // that node is missing, the cast yields null and GetAttribute
                                    // throws NullReferenceException, which the launch watcher
                                    // handler logs.
                                    xmlElementChild = (XmlElement)xmlElementChild.SelectSingleNode(@"/DataRoot/Collection/List");
                                    if (!string.IsNullOrEmpty(xmlElementChild.GetAttribute("Id")))
                                    {
                                        strId = xmlElementChild.GetAttribute("Id").ToString();
                                        strAppType = "List";
                                    }
                                }
                                else
                                {
                                    // Note files are accepted in two layouts: the Note element
                                    // directly under DataRoot, or inside a Collection element.
                                    XmlElement xmlElementChildNode = (XmlElement)xmlElementChild.SelectSingleNode(@"/DataRoot/Note");
                                    if (xmlElementChildNode == null)
                                    {
                                        xmlElementChildNode = (XmlElement)xmlElementChild.SelectSingleNode(@"/DataRoot/Collection/Note");
                                    }
                                    // NoteState is looked up with the Collection layout first and
                                    // the direct layout second.
                                    XmlElement xmlElementChildNodeNoteState = (XmlElement)xmlElementChild.SelectSingleNode(@"/DataRoot/Collection/Note/NoteState");
                                    if (xmlElementChildNodeNoteState == null)
                                    {
                                        xmlElementChildNodeNoteState = (XmlElement)xmlElementChild.SelectSingleNode(@"/DataRoot/Note/NoteState");
                                    }

                                    // Every saved note is launched as StationeryNote, with
                                    // NoteState taken as the raw inner XML of the NoteState
                                    // element; if that element is missing, this step throws once
                                    // the id has been found.
                                    if (!string.IsNullOrEmpty(xmlElementChildNode.GetAttribute("Id")))
                                    {
                                        strId = xmlElementChildNode.GetAttribute("Id").ToString();
                                        strAppType = "StationeryNote";
                                        NoteState = xmlElementChildNodeNoteState.InnerXml;
                                    }
                                }
                            }
                        }

                        // Subscribers receive the id, the app type and the note state; the note
                        // state is filled only for saved notes, and with no subscriber the parsed
                        // values are dropped.
                        if (LaunchAppFromSmartlet != null)
                        {
                            LaunchAppFromSmartlet(strId, strAppType, NoteState);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Triggers the file watcher which will be on while for any change on the file at the path mentioned
        /// </summary>
        public void AddFileWatcher()
        {
            try
            {
                // The watcher is added only when the XML folder already exists, but it watches the
                // whole app data folder tree; CheckAllDataFiles calls this method again after
                // creating either folder.
                if (Directory.Exists(BelreRio.DAL.Common.CommonDataFunctions.strXMLPath))
                {
                    System.IO.FileSystemWatcher fileWatcher = new System.IO.FileSystemWatcher();
                    // With IncludeSubdirectories, event names are relative to this folder, which
                    // is why the handlers compare names such as xml\notes.xml instead of bare file
                    // names.
                    fileWatcher = new System.IO.FileSystemWatcher(BelreRio.DAL.Common.CommonDataFunctions.strAppPelnoRexDataPath.ToLower());
                    // Add event handler.
                    fileWatcher.IncludeSubdirectories = true;
                    fileWatcher.EnableRaisingEvents = true;
                    // Renames and deletions are both treated as loss of a data file. Created and
                    // changed events are not watched, so the files that the restore writes do not
                    // trigger the handlers again.
                    fileWatcher.Renamed += new System.IO.RenamedEventHandler(chkXmlFiles_Renamed);
                    fileWatcher.Deleted += new System.IO.FileSystemEventHandler(chkXmlFiles_Deleted);
                }
            }
            catch (Exception ex)
            {
                // A failure here only disables automatic restoring for the data folder; the error
                // is logged.
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Checks whether the files were deleted or not and depending on whether it deleted the specific files are created 
        /// either in the Calendar or the note where stationery was being used.
        /// </summary>
        /// <param name="strFileName"></param>
        private void CheckFileDeletion(string strFileName)
        {
            try
            {
                //If delete counter is more than 2, then exit from this function
                if (intCounter < 2)
                {
                    // Waits one second before checking the folders; this blocks the thread pool
                    // thread that delivered the watcher event.
                    System.Threading.Thread.Sleep(1000);
                    // Both checks recreate whatever is missing, whichever file was deleted; the
                    // file name only decides which event is raised. In Calendar mode
                    // CheckUserDataFile returns false, so the notes branch below cannot raise
                    // DataRestored.
                    bool AllFileRestored = CheckUserDataFile();
                    bool UserTempFileRestored = CheckAllDataFiles();
                    if (DataRestored != null)
                    {
                        if ((strFileName.ToLower().Contains("xml\\notes.xml")
                            || strFileName.ToLower().Contains("xml\\todo") && File.Exists(BelreRio.DAL.Common.CommonDataFunctions.NotesFile))
                            && UserTempFileRestored != false && AllFileRestored == true)
                        {
                            // Raises at most once per ten seconds, so deleting several data files
                            // in a burst gives one DataRestored; a deletion 5 seconds after the
                            // last raise rebuilds files but raises nothing.
                            if (DateTime.Now.Subtract(LastRestoreTime).TotalSeconds > 10)
                            {
                                LastRestoreTime = DateTime.Now;
                                DataRestored();
                            }
                        }

                        // This test is independent of the notes test above, but it sits inside the
                        // DataRestored null check, so it runs only while DataRestored has a
                        // subscriber.
                        if (strFileName.ToLower().Contains("stationary") && DataRestoredStationary != null)
                        {
                            if (DateTime.Now.Subtract(LastRestoreTime).TotalSeconds > 10)
                            {
                                LastRestoreTime = DateTime.Now;
                                DataRestoredStationary();
                            }
                        }
                    }

                    //Reset the delete counter in case file is deleted
                    intCounter = 0;
                }
            }
            catch(Exception ex)
            {
                // A failed pass is logged, counted and retried after half a second, by recursion
                // on the same thread: the first failure sets the counter to 1 and retries, the
                // second sets it to 2, and that retry returns at once.
                ExceptionLogger.AppendToLog(ex);
                intCounter++;
                System.Threading.Thread.Sleep(500);
                CheckFileDeletion(strFileName);
            }
        }

        /// <summary>
        /// Triggers the filewatcher for the user file path.
        /// </summary>
        public void AddFileWatcherForUserFile()
        {
            try
            {
                //if the user file deleted from the users file folder.
                if (Directory.Exists(BelreRio.DAL.Common.CommonDataFunctions.UsersFileXmlPath))
                {
                    System.IO.FileSystemWatcher fileWatcherUser = new System.IO.FileSystemWatcher();
                    // Watches the users XML folder tree, which is separate from the app data
                    // folder tree watched by AddFileWatcher.
                    fileWatcherUser = new FileSystemWatcher(BelreRio.DAL.Common.CommonDataFunctions.UsersFileXmlPath.ToLower());
                    // Add event handler.
                    fileWatcherUser.IncludeSubdirectories = true;
                    fileWatcherUser.EnableRaisingEvents = true;
                    // Renames go to chkUserXmlFiles_Renamed, and deletions go through the same
                    // CheckFileDeletion used by the data folder watcher.
                    fileWatcherUser.Renamed += new RenamedEventHandler(chkUserXmlFiles_Renamed);
                    fileWatcherUser.Deleted += new FileSystemEventHandler(chkUserXmlFiles_Deleted);
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// The final data that needs to be written in the xml file.
        /// </summary>
        /// <param name="File"></param>  
        /// <returns>This method returns the data into xml file.</returns>
        private string GetFileData(StrFileType File)
        {
            // The returned text becomes the whole file. For NotesFile it is empty when the sample
            // resource has no document.
            StringBuilder XMLBulder = new StringBuilder();
            string strAttributeValue;
            switch (File)
            {
                case StrFileType.CalendarsFile:
                    XMLBulder.Append(@"<?xml version=""1.0"" encoding=""UTF-8""?><DataRoot>");
                    // Both timestamps hold the earliest date supported by the current culture's
                    // calendar, formatted with en-US rules whatever the user's culture; for the
                    // Gregorian calendar this is DateTime.MinValue.
                    strAttributeValue = System.Globalization.CultureInfo.CurrentCulture.Calendar.MinSupportedDateTime.ToString(new System.Globalization.CultureInfo("en-US"));
                    // Two default calendar entries with ids 1 and 2, each carrying the same
                    // timestamp in LastAppUpdated and LastCalUpdated.
                    XMLBulder.Append(@"<Calendar Id=""1"" Provider=""Google""><Name>IXVEVO BelreRio</Name><URI>www.belrerio.example</URI><LastAppUpdated>" + strAttributeValue + @"</LastAppUpdated><LastCalUpdated>" + strAttributeValue + "</LastCalUpdated></Calendar>");
                    XMLBulder.Append(@"<Calendar Id=""2"" Provider=""Windows""><Name>IXVEVO BelreRio</Name><URI>www.belrerio.example</URI><LastAppUpdated>" + strAttributeValue + @"</LastAppUpdated><LastCalUpdated>" + strAttributeValue + "</LastCalUpdated></Calendar>");
                    XMLBulder.Append("</DataRoot>");
                    break;
                case StrFileType.EventAssignedUserFile:
                    // The event assignment, event email, events and deleted events files start as
                    // an empty DataRoot with no AppVersion attribute.
                    XMLBulder.Append(@"<?xml version=""1.0"" encoding=""UTF-8""?><DataRoot></DataRoot>");
                    break;
                case StrFileType.EventsEmailFile:
                    XMLBulder.Append(@"<?xml version=""1.0"" encoding=""UTF-8""?><DataRoot></DataRoot>");
                    break;
                case StrFileType.EventsFile:
                    XMLBulder.Append(@"<?xml version=""1.0"" encoding=""UTF-8""?><DataRoot>");
                    XMLBulder.Append("</DataRoot>");
                    break;
                case StrFileType.EventTypesFile:
                    // The other empty defaults carry AppVersion from ApplicationAssemblyVersion,
                    // written in single quotes inside the DataRoot tag.
                    XMLBulder.Append(@"<?xml version=""1.0"" encoding=""UTF-8""?><DataRoot AppVersion='" + BelreRio.DAL.Common.CommonDataFunctions.ApplicationAssemblyVersion.ToString() + "'></DataRoot>");
                    break;
                case StrFileType.ListAssignedUserFile:
                    XMLBulder.Append(@"<?xml version=""1.0"" encoding=""UTF-8""?><DataRoot AppVersion='" + BelreRio.DAL.Common.CommonDataFunctions.ApplicationAssemblyVersion.ToString() + "'></DataRoot>");
                    break;
                case StrFileType.ListItemFile:
                    XMLBulder.Append(@"<?xml version=""1.0"" encoding=""UTF-8""?><DataRoot AppVersion='" + BelreRio.DAL.Common.CommonDataFunctions.ApplicationAssemblyVersion.ToString() + "'></DataRoot>");
                    break;
                case StrFileType.ListsEmailFile:
                    XMLBulder.Append(@"<?xml version=""1.0"" encoding=""UTF-8""?><DataRoot AppVersion='" + BelreRio.DAL.Common.CommonDataFunctions.ApplicationAssemblyVersion.ToString() + "'></DataRoot>");
                    break;
                case StrFileType.NotesAssignedUserFile:
                    XMLBulder.Append(@"<?xml version=""1.0"" encoding=""UTF-8""?><DataRoot AppVersion='" + BelreRio.DAL.Common.CommonDataFunctions.ApplicationAssemblyVersion.ToString() + "'></DataRoot>");
                    break;
                case StrFileType.NotesEmailFile:
                    XMLBulder.Append(@"<?xml version=""1.0"" encoding=""UTF-8""?><DataRoot AppVersion='" + BelreRio.DAL.Common.CommonDataFunctions.ApplicationAssemblyVersion.ToString() + "'></DataRoot>");
                    break;
                case StrFileType.RecentCacheFile:
                    XMLBulder.Append(@"<?xml version=""1.0"" encoding=""UTF-8""?><DataRoot AppVersion='" + BelreRio.DAL.Common.CommonDataFunctions.ApplicationAssemblyVersion.ToString() + "'></DataRoot>");
                    break;
                case StrFileType.NotesFile:
                    // The default notes file comes from the Notes_SampleContent XmlDataProvider in
                    // the application resources, so this case needs a running WPF Application that
                    // holds the resource; FindResource throws when the key is not found.
                    XmlDataProvider p = (XmlDataProvider)System.Windows.Application.Current.FindResource("Notes_SampleContent");
                    if (p != null)
                    {
                        if (p.Document != null)
                        {
                            XmlElement elementRoot = p.Document.DocumentElement;
                            elementRoot = (XmlElement)elementRoot.SelectSingleNode(@"/DataRoot");
                            // AppVersion is set on the provider's own document before its InnerXml
                            // is copied, so the resource held in memory also carries the version
                            // afterwards.
                            elementRoot.SetAttribute("AppVersion", BelreRio.DAL.Common.CommonDataFunctions.ApplicationAssemblyVersion.ToString());
                            XMLBulder.Append(p.Document.InnerXml);
                        }
                    }
                    // Copies the sample audio clip next to the default notes, overwriting any
                    // existing copy; the relative res path resolves against the process working
                    // directory.
                    if (System.IO.File.Exists("res/Voice_7.wav"))
                    {
                        System.IO.File.Copy("res/Voice_7.wav", BelreRio.DAL.Common.CommonDataFunctions.AudioPath + "\\" + "Voice_7.wav", true);
                    }
                    break;
                case StrFileType.ProviderSettingsFile:
                    XMLBulder.Append(@"<?xml version=""1.0"" encoding=""UTF-8""?><DataRoot AppVersion='" + BelreRio.DAL.Common.CommonDataFunctions.ApplicationAssemblyVersion.ToString() + "'>");
                    // Two provider entries with ids 1 and 2, both enabled and marked default; only
                    // the second is marked for sync use.
                    XMLBulder.Append(@"<Provider Id=""1"" Name=""Google"" SMTPProvider=""smtp.gmail.com"" UseForIntCal=""True"" UserForEmailSetting=""True"" RequireAuthenication=""True"" IsDefault=""True"" IsEnabled=""True"" IsSynchUse=""False""/>");
                    XMLBulder.Append(@"<Provider Id=""2"" Name=""Windows"" SMTPProvider="""" UseForIntCal=""True"" UserForEmailSetting=""False"" RequireAuthenication=""False"" IsDefault=""True"" IsEnabled=""True"" IsSynchUse=""True"" />");
                    XMLBulder.Append("</DataRoot>");
                    break;
                case StrFileType.ToDoListFile:
                    XMLBulder.Append(@"<?xml version=""1.0"" encoding=""UTF-8""?><DataRoot AppVersion='" + BelreRio.DAL.Common.CommonDataFunctions.ApplicationAssemblyVersion.ToString() + "'></DataRoot>");
                    break;
                case StrFileType.UsersFile:
                    XMLBulder.Append(@"<?xml version=""1.0"" encoding=""UTF-8""?><DataRoot AppVersion='" + BelreRio.DAL.Common.CommonDataFunctions.ApplicationAssemblyVersion.ToString() + "'>");
                    // A single default user with id 1001, selected and marked as family, with
                    // empty name, email and credentials, and port 587 in both email sections.
                    XMLBulder.Append(@"<User Id=""1001"" isSameAsIntCal=""False"">");
                    XMLBulder.Append("<IsSelected>True</IsSelected>");
                    XMLBulder.Append(@"<UserName></UserName>");
                    XMLBulder.Append(@"<UserpenBrushColor>#FFAB5B00</UserpenBrushColor>");
                    XMLBulder.Append(@"<UserPenSize>10.53</UserPenSize>");
                    XMLBulder.Append(@"<UserPenBrushColor>Blue</UserPenBrushColor>");
                    XMLBulder.Append(@"<UserFont>Segoe Script</UserFont>");
                    XMLBulder.Append(@"<UserNoteBackgroundColor>cars.jpg</UserNoteBackgroundColor>");
                    XMLBulder.Append(@"<UserEmail></UserEmail>");
                    XMLBulder.Append(@"<DefaultWebCam></DefaultWebCam>");
                    XMLBulder.Append(@"<IsFamily>True</IsFamily>");
                    XMLBulder.Append(@"<UserIconImage></UserIconImage>");
                    XMLBulder.Append(@"<EmailSettings>");
                    XMLBulder.Append(@"<EmailSettingsForCalendar isCalSettingEnable=""True"" isCalSSLEnable=""True"">");
                    XMLBulder.Append(@"<Provider></Provider><UserName></UserName><Password></Password><Port>587</Port>");
                    XMLBulder.Append(@"</EmailSettingsForCalendar>");
                    XMLBulder.Append(@"<EmailSettingsForNotes isEmailSettingEnable=""True"" isSSLEnable=""True"" isSameAsCalendar=""False"">");
                    XMLBulder.Append(@"<Provider></Provider><UserName></UserName><Password></Password><Port>587</Port>");
                    XMLBulder.Append(@"</EmailSettingsForNotes></EmailSettings>");
                    XMLBulder.Append(@"<CalendarSettings isSameAsCal=""False"" isSettingsChanged=""False"">");
                    XMLBulder.Append(@"<Calendar></Calendar><CalendarUserName></CalendarUserName><CalendarPassword></CalendarPassword>");
                    XMLBulder.Append(@"</CalendarSettings></User>");
                    XMLBulder.Append("</DataRoot>");
                    break;
                case StrFileType.UsersEmailFile:
                    XMLBulder.Append(@"<?xml version=""1.0"" encoding=""UTF-8""?><DataRoot AppVersion='" + BelreRio.DAL.Common.CommonDataFunctions.ApplicationAssemblyVersion.ToString() + "'></DataRoot>");
                    break;
                case StrFileType.DeletedEventsFile:
                    XMLBulder.Append(@"<?xml version=""1.0"" encoding=""UTF-8""?><DataRoot></DataRoot>");
                    break;
            }
            return XMLBulder.ToString();
        }

        /// <summary>
        /// It checks all the data files inside the dedicated folder of the files
        /// </summary>
        /// <returns>True if the last checked data file was restored without errors</returns>
        public bool CheckAllDataFiles()
        {
            try
            {
                // Until GetInstance sets Notes or Calendar, nothing is created, and the false
                // result stops CheckFileDeletion and the rename handlers from raising events.
                if (_fileCreationMode == fileFilter.Unset)
                {
                    return false;
                }

                bool fileRestored = false;                
                // Shared data root under the all-users application data folder. When it is created
                // here, AddDirectorySecurity grants full control to Everyone, because the path is
                // not under the per-user local folder.
                string strUserTempDataPath = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\PelnoRexData";
                if (!Directory.Exists(strUserTempDataPath))
                {
                    Directory.CreateDirectory(strUserTempDataPath);
                    AddDirectorySecurity(strUserTempDataPath);
                }

                // create the App path if doesnt exists.
                if (!Directory.Exists(BelreRio.DAL.Common.CommonDataFunctions.strAppDataPath))
                {
                    Directory.CreateDirectory(BelreRio.DAL.Common.CommonDataFunctions.strAppDataPath);
                    AddDirectorySecurity(BelreRio.DAL.Common.CommonDataFunctions.strAppDataPath);

                    // AddFileWatcher sets up its watcher only if the XML folder existed at that
                    // moment, so it is called again here after the folder is created.
                    AddFileWatcher();
                }

                // check if the XML path exists or not
                if (!Directory.Exists(BelreRio.DAL.Common.CommonDataFunctions.strXMLPath))
                {
                    Directory.CreateDirectory(BelreRio.DAL.Common.CommonDataFunctions.strXMLPath);
                    AddDirectorySecurity(BelreRio.DAL.Common.CommonDataFunctions.strXMLPath);

                    AddFileWatcher();
                }
                
                // Notes mode rebuilds the media folders and the note files; Calendar mode takes
                // the else branch and rebuilds only the calendar files.
                if (_fileCreationMode == fileFilter.Notes)
                {

                    // check if images pat exists or not
                    if (!Directory.Exists(BelreRio.DAL.Common.CommonDataFunctions.ImagesPath))
                    {
                        Directory.CreateDirectory(BelreRio.DAL.Common.CommonDataFunctions.ImagesPath);
                        AddDirectorySecurity(BelreRio.DAL.Common.CommonDataFunctions.ImagesPath);
                    }

                    // check if skins path exists or not
                    if (!Directory.Exists(BelreRio.DAL.Common.CommonDataFunctions.StationaryImagesPath))
                    {
                        Directory.CreateDirectory(BelreRio.DAL.Common.CommonDataFunctions.StationaryImagesPath);
                        AddDirectorySecurity(BelreRio.DAL.Common.CommonDataFunctions.StationaryImagesPath);
                    }

                    // Fewer than 12 files in the stationery folder makes every file in
                    // res\Stationary be copied over, overwriting. With 11 files present, all
                    // bundled files are copied again; with 12 or more, nothing is copied, even if
                    // a bundled file is absent.
                    if (Directory.GetFiles(BelreRio.DAL.Common.CommonDataFunctions.StationaryImagesPath).Length < 12)
                    {
                        // Copy skins into skins folder if not found
                        if (Directory.Exists("res\\Stationary"))
                        {

                            string[] files = Directory.GetFiles(@"res\Stationary");
                            foreach (var file in files)
                            {
                                // The target name is the text after the last backslash of the
                                // source path, so res\Stationary\paper.png is saved as paper.png.
                                File.Copy(file, BelreRio.DAL.Common.CommonDataFunctions.StationaryImagesPath + @"\" + file.Substring(file.LastIndexOf(@"\") + 1), true);
                            }
                        }
                    }

                    // check if Video path exists or not
                    if (!Directory.Exists(BelreRio.DAL.Common.CommonDataFunctions.VideosPath))
                    {
                        Directory.CreateDirectory(BelreRio.DAL.Common.CommonDataFunctions.VideosPath);
                        AddDirectorySecurity(BelreRio.DAL.Common.CommonDataFunctions.VideosPath);
                    }

                    // check if Audio path exists or not
                    if (!Directory.Exists(BelreRio.DAL.Common.CommonDataFunctions.AudioPath))
                    {
                        Directory.CreateDirectory(BelreRio.DAL.Common.CommonDataFunctions.AudioPath);
                        AddDirectorySecurity(BelreRio.DAL.Common.CommonDataFunctions.AudioPath);
                    }

                    // Each call restores one file, and the variable is overwritten each time, so
                    // the return value reports only the last file: NotesFile here and
                    // DeletedEventsFile in Calendar mode. Failures of earlier files are still
                    // logged and passed to Common.HandleError inside RestoreDataFileIfNotExist.
                    fileRestored = RestoreDataFileIfNotExist(StrFileType.ListAssignedUserFile);
                    fileRestored = RestoreDataFileIfNotExist(StrFileType.ListItemFile);
                    fileRestored = RestoreDataFileIfNotExist(StrFileType.NotesAssignedUserFile);
                    fileRestored = RestoreDataFileIfNotExist(StrFileType.ToDoListFile);
                    fileRestored = RestoreDataFileIfNotExist(StrFileType.ProviderSettingsFile);
                    fileRestored = RestoreDataFileIfNotExist(StrFileType.UsersEmailFile);
                    fileRestored = RestoreDataFileIfNotExist(StrFileType.NotesEmailFile);
                    fileRestored = RestoreDataFileIfNotExist(StrFileType.ListsEmailFile);
                    fileRestored = RestoreDataFileIfNotExist(StrFileType.RecentCacheFile);
                    // NotesFile comes last; when it is rebuilt, GetFileData also copies the sample
                    // audio into AudioPath, which was created a few steps above.
                    fileRestored = RestoreDataFileIfNotExist(StrFileType.NotesFile);
                }
                else
                {
                    fileRestored = RestoreDataFileIfNotExist(StrFileType.CalendarsFile);
                    fileRestored = RestoreDataFileIfNotExist(StrFileType.EventAssignedUserFile);
                    fileRestored = RestoreDataFileIfNotExist(StrFileType.EventsFile);
                    fileRestored = RestoreDataFileIfNotExist(StrFileType.EventTypesFile);
                    fileRestored =  RestoreDataFileIfNotExist(StrFileType.DeletedEventsFile);
                }
                return fileRestored;
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
                // Any exception, such as a folder that cannot be created, is logged and reported
                // as false, which stops CheckFileDeletion from raising DataRestored.
                return false;
            }
        }

        /// <summary>
        /// Checks for the users xml file
        /// </summary>
        /// <returns>True if the users file was checked and restored without errors</returns>
        public bool CheckUserDataFile()
        {
            try
            {
                if (_fileCreationMode == fileFilter.Unset)
                {
                    return false;
                }
                bool fileRestored = false;

                // Per-user root under the local application data folder; for folders under it,
                // AddDirectorySecurity gives full control to the current account instead of
                // Everyone.
                string strUsersFilePath = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\PelnoRexData";
                if (!Directory.Exists(strUsersFilePath))
                {
                    Directory.CreateDirectory(strUsersFilePath);
                    AddDirectorySecurity(strUsersFilePath);
                }

                // If Application path doesnt exists, need to create it.
                if (!Directory.Exists(BelreRio.DAL.Common.CommonDataFunctions.UsersFilePath))
                {
                    Directory.CreateDirectory(BelreRio.DAL.Common.CommonDataFunctions.UsersFilePath);
                    AddDirectorySecurity(BelreRio.DAL.Common.CommonDataFunctions.UsersFilePath);
                }

                // If Application path doesnt exists, need to create it.
                if (!Directory.Exists(BelreRio.DAL.Common.CommonDataFunctions.UsersFileXmlPath))
                {
                    Directory.CreateDirectory(BelreRio.DAL.Common.CommonDataFunctions.UsersFileXmlPath);
                    AddDirectorySecurity(BelreRio.DAL.Common.CommonDataFunctions.UsersFileXmlPath);
                }

                // Only Notes mode restores the users file; in Calendar mode the folders are still
                // created, but the result stays false.
                if (_fileCreationMode == fileFilter.Notes)
                {
                    fileRestored = RestoreDataFileIfNotExist(StrFileType.UsersFile);
                }
                return fileRestored;
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
                return false;
            }
        }

        /// <summary>
        /// Function to add Directory Security to the folder passed
        /// </summary>
        /// <param name="FileName">File name of the directory</param>
        private void AddDirectorySecurity(string FileName)
        {
            try
            {
                // The shared data under the common application data folder stays open to every
                // account of the machine; the per-user folder with the users file is kept to the
                // current user.
                string user = FileName.StartsWith(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)) ? System.Security.Principal.WindowsIdentity.GetCurrent().Name : @"Everyone";
                // Full control is added as one more allow rule on the folder's existing access
                // list; the rules already there are kept.
                FileSystemRights rights = FileSystemRights.FullControl;
                AccessControlType controlType = AccessControlType.Allow;

                // Create a new DirectoryInfo object.
                DirectoryInfo dInfo = new DirectoryInfo(FileName);

                // Get a DirectorySecurity object that represents the 
                // current security settings.
                DirectorySecurity dSecurity = dInfo.GetAccessControl();

                // Add the FileSystemAccessRule to the security settings. 
                dSecurity.AddAccessRule(new FileSystemAccessRule(user, rights, controlType));

                // Set the new access settings.
                dInfo.SetAccessControl(dSecurity);
            }
            catch (Exception ex)
            {
                // Errors, for instance when the process is not allowed to change the access list,
                // are logged, and the caller goes on.
                ExceptionLogger.AppendToLog(ex);
            }
        }
        /// <summary>
        /// Recreates one data file when it is missing or empty, then clears its attributes. Returns
        /// false only when an exception escapes the outer block; errors while reading or rewriting
        /// an existing file are ignored by the inner catch and still give true. A missing
        /// ListItemFile, for example, gets the default DataRoot with AppVersion plus its access
        /// rule, and the result is true.
        /// </summary>
        private bool RestoreDataFileIfNotExist(StrFileType File)
        {
            bool flag = true;
            try
            {
                if (CheckFilePath(GetFilePath(File)))
                {

                    string strData = string.Empty;
                    try
                    {
                        // The whole file is read so that an empty file can be told apart from one
                        // with content; a file with any content is left untouched, even if it is
                        // not valid XML.
                        FileStream objRead1 = new FileStream(GetFilePath(File), FileMode.Open, FileAccess.Read);
                        StreamReader objSR1 = new StreamReader(objRead1);
                        strData = objSR1.ReadToEnd();
                        objSR1.Close();
                        objSR1.Dispose();

                        // Only an empty file is rewritten, and for an empty string the </DataRoot>
                        // test below is always true.
                        if (string.IsNullOrEmpty(strData))
                        {
                            StringBuilder ObjBuilderData = new StringBuilder();

                            if (!strData.Contains("</DataRoot>"))
                            {
                                // FileMode.Create truncates the file, and the default content from
                                // GetFileData replaces the empty one.
                                FileStream s = new FileStream(GetFilePath(File), FileMode.Create);
                                StreamWriter m_streamWriter = new StreamWriter(s);
                                m_streamWriter.Write(GetFileData(File));
                                m_streamWriter.Close();
                                s.Close();

                                AddDirectorySecurity(GetFilePath(File));
                            }
                        }
                    }
                    catch
                    {
                    }

                    // Setting FileAttributes.Normal clears attributes such as read-only or hidden
                    // on the existing file.
                    UpdateFilePermissions(GetFilePath(File), FileAttributes.Normal);
                }
                else
                {
                    // For a missing file, it is created with its default content; a missing parent
                    // folder makes FileStream throw, which the outer catch turns into false.
                    FileStream s = new FileStream(GetFilePath(File), FileMode.Create);
                    StreamWriter m_streamWriter = new StreamWriter(s);
                    m_streamWriter.Write(GetFileData(File));
                    m_streamWriter.Close();
                    s.Close();

                    AddDirectorySecurity(GetFilePath(File));
               }
                flag = true;
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
                flag = false;
                // Besides logging, the error is passed to Common.HandleError with this instance as
                // the source.
                Common.HandleError(ex, this);
            }
            return flag;
        }

        /// <summary>
        /// Function to check the file path exists or not
        /// </summary>
        /// <param name="Path">Path that has to be checked </param>
        /// <returns>True if path exist, else false</returns>
        private bool CheckFilePath(string Path)
        {
            // File.Exists returns false for a null path, for a folder and for a path that cannot
            // be accessed, so each of these counts as missing.
            if (System.IO.File.Exists(Path))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Updates the file attributes.
        /// </summary>
        /// <param name="FileName">The file path.</param>
        /// <param name="NewPermissions">The new permissions.</param>
        public void UpdateFilePermissions(string FileName, System.IO.FileAttributes NewPermissions)
        {
            try
            {
                if (CheckFilePath(FileName))
                {
                    // These are file attributes, not access rights; AddDirectorySecurity is the
                    // method that changes access rules.
                    System.IO.File.SetAttributes(FileName, NewPermissions);
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
        }

        /// <summary>
        /// Gets the file path.
        /// </summary>
        /// <param name="FileType">The file.</param>
        /// <returns>Returns the path of the given data file</returns>
        private string GetFilePath(StrFileType FileType)
        {
            // A type without a case returns null; EventsEmailFile has no case here, and
            // CheckAllDataFiles never asks for it.
            string strFilePath = null;
            switch (FileType)
            {
                case StrFileType.CalendarsFile:
                    strFilePath = BelreRio.DAL.Common.CommonDataFunctions.CalendarsFile;
                    break;
                case StrFileType.EventAssignedUserFile:
                    strFilePath = BelreRio.DAL.Common.CommonDataFunctions.EventsAssignedUserFile;
                    break;
                case StrFileType.EventsFile:
                    strFilePath = BelreRio.DAL.Common.CommonDataFunctions.EventsFile;
                    break;
                case StrFileType.EventTypesFile:
                    strFilePath = BelreRio.DAL.Common.CommonDataFunctions.EventTypeFile;
                    break;
                case StrFileType.ListAssignedUserFile:
                    strFilePath = BelreRio.DAL.Common.CommonDataFunctions.ListAssignedUserFile;
                    break;
                case StrFileType.ListItemFile:
                    strFilePath = BelreRio.DAL.Common.CommonDataFunctions.ListItemFile;
                    break;
                case StrFileType.ListsEmailFile:
                    strFilePath = BelreRio.DAL.Common.CommonDataFunctions.ListsEmailFile;
                    break;
                case StrFileType.NotesAssignedUserFile:
                    strFilePath = BelreRio.DAL.Common.CommonDataFunctions.NotesAssignedUserFile;
                    break;
                case StrFileType.NotesEmailFile:
                    strFilePath = BelreRio.DAL.Common.CommonDataFunctions.NotesEmailFile;
                    break;
                case StrFileType.NotesFile:
                    strFilePath = BelreRio.DAL.Common.CommonDataFunctions.NotesFile;
                    break;
                case StrFileType.ProviderSettingsFile:
                    strFilePath = BelreRio.DAL.Common.CommonDataFunctions.ProviderSettingsFile;
                    break;
                case StrFileType.ToDoListFile:
                    strFilePath = BelreRio.DAL.Common.CommonDataFunctions.ListFile;
                    break;
                case StrFileType.UsersFile:
                    strFilePath = BelreRio.DAL.Common.CommonDataFunctions.UsersFile;
                    break;
                case StrFileType.UsersEmailFile:
                    strFilePath = BelreRio.DAL.Common.CommonDataFunctions.UsersEmailFile;
                    break;
                case StrFileType.DeletedEventsFile:
                    strFilePath = BelreRio.DAL.Common.CommonDataFunctions.DeletedEventsFile;
                    break;
                case StrFileType.RecentCacheFile:
                    strFilePath = BelreRio.DAL.Common.CommonDataFunctions.RecentCacheFile;
                    break;
            }
            return strFilePath;
        }

        /// <summary>
        /// Extracts the smartlet libraries, templates and images from the resources of the given
        /// assembly into the smartlet notes folder when they are missing there
        /// </summary>
        /// <param name="myAssem"></param>
        public void CheckIfSmartletResourceExists(System.Reflection.Assembly myAssem)
        {
            Stream streamName;
            // Each step below checks one target under the smartlet notes folder and, only when it
            // is absent, copies the matching manifest resource of myAssem there, so existing files
            // are never overwritten. Resource names use the root name plus dotted folders; for
            // example, SmartletResources\Images\stop.png comes from the resource ending in
            // SmartletResources.Images.stop.png.
            string SmartletFileResourcePath = BelreRio.DAL.Common.CommonDataFunctions.strSmartLetNotesPath + "\\ExternalNotesLibrary.dll";
            
            if (!File.Exists(SmartletFileResourcePath))
            {
                streamName = myAssem.GetManifestResourceStream("IxneTec.Resources.Notes.ExternalNotesLibrary.dll");
                // A null stream means the assembly holds no resource under that name, and the file
                // is skipped without error.
                if (streamName!= null)
                {
                    BelreRio.DAL.Common.CommonDataFunctions.CreateExternalResourcesForSmartlet(streamName, SmartletFileResourcePath);
                }
            }

            SmartletFileResourcePath = BelreRio.DAL.Common.CommonDataFunctions.strSmartLetNotesPath + "\\ExternalNotesListLibrary.dll";
            
            if (!File.Exists(SmartletFileResourcePath))
            {
                streamName = myAssem.GetManifestResourceStream("IxneTec.Resources.Notes.ExternalNotesListLibrary.dll");
                if (streamName != null)
                {
                    BelreRio.DAL.Common.CommonDataFunctions.CreateExternalResourcesForSmartlet(streamName, SmartletFileResourcePath);
                }
            }

            SmartletFileResourcePath = BelreRio.DAL.Common.CommonDataFunctions.strSmartLetNotesPath + "\\ExternalAudioNoteSmartlet.xaml";
            
            if (!File.Exists(SmartletFileResourcePath))
            {
                // The XAML targets are stored as .txt resources and written out under .xaml names.
                streamName = myAssem.GetManifestResourceStream("IxneTec.Resources.Notes.ExternalAudioNoteSmartlet.txt");
                if (streamName != null)
                {
                    BelreRio.DAL.Common.CommonDataFunctions.CreateExternalResourcesForSmartlet(streamName, SmartletFileResourcePath);
                }
            }

            SmartletFileResourcePath = BelreRio.DAL.Common.CommonDataFunctions.strSmartLetNotesPath + "\\ExternalListSmartlet.xaml";
            
            if (!File.Exists(SmartletFileResourcePath))
            {
                streamName = myAssem.GetManifestResourceStream("IxneTec.Resources.Notes.ExternalListSmartlet.txt");
                if (streamName != null)
                {
                    BelreRio.DAL.Common.CommonDataFunctions.CreateExternalResourcesForSmartlet(streamName, SmartletFileResourcePath);
                }
            }

            SmartletFileResourcePath = BelreRio.DAL.Common.CommonDataFunctions.strSmartLetNotesPath + "\\ExternalNoteSmartlet.xaml";
            
            if (!File.Exists(SmartletFileResourcePath))
            {
                streamName = myAssem.GetManifestResourceStream("IxneTec.Resources.Notes.ExternalNoteSmartlet.txt");
                if (streamName != null)
                {
                    BelreRio.DAL.Common.CommonDataFunctions.CreateExternalResourcesForSmartlet(streamName, SmartletFileResourcePath);
                }
            }

            SmartletFileResourcePath = BelreRio.DAL.Common.CommonDataFunctions.strSmartLetNotesPath + "\\ExternalVideoNoteSmartlet.xaml";
            
            if (!File.Exists(SmartletFileResourcePath))
            {
                streamName = myAssem.GetManifestResourceStream("IxneTec.Resources.Notes.ExternalVideoNoteSmartlet.txt");
                if (streamName != null)
                {
                    BelreRio.DAL.Common.CommonDataFunctions.CreateExternalResourcesForSmartlet(streamName, SmartletFileResourcePath);
                }
            }

            // Images are written through CreateExternalResourceImagesForSmartlet instead of
            // CreateExternalResourcesForSmartlet, into the SmartletResources\Images subfolder of
            // the same notes folder.
            SmartletFileResourcePath = BelreRio.DAL.Common.CommonDataFunctions.strSmartLetNotesPath + "\\SmartletResources\\Images\\backward_sign.png";
            
            if (!File.Exists(SmartletFileResourcePath))
            {
                streamName = myAssem.GetManifestResourceStream("IxneTec.Resources.Notes.SmartletResources.Images.backward_sign.png");
                if (streamName != null)
                {
                    BelreRio.DAL.Common.CommonDataFunctions.CreateExternalResourceImagesForSmartlet(streamName, SmartletFileResourcePath);
                }
            }

            SmartletFileResourcePath = BelreRio.DAL.Common.CommonDataFunctions.strSmartLetNotesPath + "\\SmartletResources\\Images\\button_background.png";
             
            if (!File.Exists(SmartletFileResourcePath))
            {
                streamName = myAssem.GetManifestResourceStream("IxneTec.Resources.Notes.SmartletResources.Images.button_background.png");
                if (streamName != null)
                {
                    BelreRio.DAL.Common.CommonDataFunctions.CreateExternalResourceImagesForSmartlet(streamName, SmartletFileResourcePath);
                }
            }

            SmartletFileResourcePath = BelreRio.DAL.Common.CommonDataFunctions.strSmartLetNotesPath + "\\SmartletResources\\Images\\forward_sign.png";
             
            if (!File.Exists(SmartletFileResourcePath))
            {
                streamName = myAssem.GetManifestResourceStream("IxneTec.Resources.Notes.SmartletResources.Images.forward_sign.png");
                if (streamName != null)
                {
                    BelreRio.DAL.Common.CommonDataFunctions.CreateExternalResourceImagesForSmartlet(streamName, SmartletFileResourcePath);
                }
            }

            SmartletFileResourcePath = BelreRio.DAL.Common.CommonDataFunctions.strSmartLetNotesPath + "\\SmartletResources\\Images\\pause_sign.png";
             
            if (!File.Exists(SmartletFileResourcePath))
            {
                streamName = myAssem.GetManifestResourceStream("IxneTec.Resources.Notes.SmartletResources.Images.pause_sign.png");
                if (streamName != null)
                {
                    BelreRio.DAL.Common.CommonDataFunctions.CreateExternalResourceImagesForSmartlet(streamName, SmartletFileResourcePath);
                }
            }

            SmartletFileResourcePath = BelreRio.DAL.Common.CommonDataFunctions.strSmartLetNotesPath + "\\SmartletResources\\Images\\play_sign.png";
             
            if (!File.Exists(SmartletFileResourcePath))
            {
                streamName = myAssem.GetManifestResourceStream("IxneTec.Resources.Notes.SmartletResources.Images.play_sign.png");
                if (streamName != null)
                {
                    BelreRio.DAL.Common.CommonDataFunctions.CreateExternalResourceImagesForSmartlet(streamName, SmartletFileResourcePath);
                }
            }

            SmartletFileResourcePath = BelreRio.DAL.Common.CommonDataFunctions.strSmartLetNotesPath + "\\SmartletResources\\Images\\stop.png";
             
            if (!File.Exists(SmartletFileResourcePath))
            {
                streamName = myAssem.GetManifestResourceStream("IxneTec.Resources.Notes.SmartletResources.Images.stop.png");
                if (streamName != null)
                {
                    BelreRio.DAL.Common.CommonDataFunctions.CreateExternalResourceImagesForSmartlet(streamName, SmartletFileResourcePath);
                }
            }

            SmartletFileResourcePath = BelreRio.DAL.Common.CommonDataFunctions.strSmartLetNotesPath + "\\SmartletResources\\Images\\UpArrow.png";
             
            if (!File.Exists(SmartletFileResourcePath))
            {
                streamName = myAssem.GetManifestResourceStream("IxneTec.Resources.Notes.SmartletResources.Images.UpArrow.png");
                if (streamName != null)
                {
                    BelreRio.DAL.Common.CommonDataFunctions.CreateExternalResourceImagesForSmartlet(streamName, SmartletFileResourcePath);
                }
            }

            SmartletFileResourcePath = BelreRio.DAL.Common.CommonDataFunctions.strSmartLetNotesPath + "\\SmartletResources\\Images\\draggingLines.png";
             
            if (!File.Exists(SmartletFileResourcePath))
            {
                streamName = myAssem.GetManifestResourceStream("IxneTec.Resources.Notes.SmartletResources.Images.draggingLines.png");
                if (streamName != null)
                {
                    BelreRio.DAL.Common.CommonDataFunctions.CreateExternalResourceImagesForSmartlet(streamName, SmartletFileResourcePath);
                }
            }
        }

        /// <summary>
        /// Triggers the file watcher for the smartlet removal
        /// </summary>
        public void AddFileWatcherOnRemovalOfSmartlet()
        {
            // This setup has no catch, so failures while creating the folder or the watcher reach
            // the caller.
            if (!Directory.Exists(BelreRio.DAL.Common.CommonDataFunctions.strSmartLetPath))
            {
                Directory.CreateDirectory(BelreRio.DAL.Common.CommonDataFunctions.strSmartLetPath);
            }
            if (Directory.Exists(BelreRio.DAL.Common.CommonDataFunctions.strSmartLetPath))
            {
                System.IO.FileSystemWatcher fileWatcher = new System.IO.FileSystemWatcher();
                fileWatcher = new System.IO.FileSystemWatcher(BelreRio.DAL.Common.CommonDataFunctions.strSmartLetPath.ToLower());
                // Add event handler.
                fileWatcher.IncludeSubdirectories = true;
                fileWatcher.EnableRaisingEvents = true;
                // Only deletions are watched; chkXmlSmartLetRemoveFiles_Deleted skips deletions
                // made by the app itself and paths without .smartlet or without list or note.
                fileWatcher.Deleted += new System.IO.FileSystemEventHandler(chkXmlSmartLetRemoveFiles_Deleted);
            }
        }

        /// <summary>
        /// Raises ChangeAppAfterSmartletDeletion with the id and the type of the smartlet
        /// that was deleted from the desktop.
        /// </summary>
        /// <param name="FileToDelete"></param>
        private void ChangeNotesStateAfterSmartLetRemoval(string FileToDelete)
        {
            // Stored in shared Common state, as the launch path is in LaunchNotes.
            Common.FilePathofToDeleteFromSmartCenter = FileToDelete;
            string strId = string.Empty;
            string strAppType = string.Empty;
            string noteState = string.Empty;
            if (!string.IsNullOrEmpty(FileToDelete))
            {
                // The id is the text after the last underscore with .smartlet removed, so
                // ...\Note_42.smartlet gives 42. Without an underscore, LastIndexOf gives -1 and
                // the whole path minus .smartlet becomes the id. Replace matches case exactly, so
                // an upper-case extension stays in the id.
                strId = FileToDelete.Substring(FileToDelete.LastIndexOf("_") + 1);
                strId = strId.Replace(".smartlet", "");

                // The whole path is tested, folders included, and list is checked before note, so
                // ...\lists\Note_7.smartlet is reported as List; a path containing neither word
                // leaves the type empty.
                if (FileToDelete.ToLowerInvariant().Contains("list"))
                {
                    strAppType = "List";
                }
                else if (FileToDelete.ToLowerInvariant().Contains("note"))
                {
                    strAppType = "Note";
                }                
                // Raised only while a subscriber is attached; with none, the parsed id and type
                // are dropped.
                if (ChangeAppAfterSmartletDeletion != null)
                {
                    ChangeAppAfterSmartletDeletion(strId, strAppType);
                }
            }
            else
            {
                // An empty path only writes this text to the log, and no event is raised.
                ExceptionLogger.AppendToLog("chkXmlSmartLetLaunchFiles_Created null");
            }
        }

        /// <summary>
        /// Checks whether the category stored in the smartlet differs from the given note state
        /// </summary>
        /// <param name="SmartLetFilePath"></param>
        /// <param name="NoteState"></param>
        /// <returns></returns>
        public bool CheckIfNeededToCreateNewSmartLet(string SmartLetFilePath, string NoteState)
        {
            // Returns false when the file does not load or its first Category element is empty. If
            // there is no Category element, Item(0) is null and NullReferenceException reaches the
            // caller.
            XmlDocument SmartLetXmlDoc = objCommon.LoadXMLFile(SmartLetFilePath);
            bool Flag = false;
            if (SmartLetXmlDoc != null)
            {
                string strAppType = string.Empty;
                strAppType = SmartLetXmlDoc.DocumentElement.GetElementsByTagName("Category").Item(0).InnerXml;
                if (!string.IsNullOrEmpty(strAppType))
                {
                    // Category names are mapped to note state names before comparing: photo
                    // becomes Snap and stationery becomes Ink, while other values are compared as
                    // stored.
                    if (strAppType.ToLowerInvariant() == "photo")
                    {
                        strAppType = "Snap";
                    }
                    else if (strAppType.ToLowerInvariant() == "stationery")
                    {
                        strAppType = "Ink";
                    }
                    // The comparison ignores case, and true means the smartlet's category no
                    // longer matches. Category Photo with NoteState snap gives false; with
                    // NoteState Ink it gives true.
                    if (NoteState.ToLowerInvariant() == strAppType.ToLowerInvariant())
                    {
                        Flag = false;
                    }
                    else
                    {
                        Flag = true;
                    }
                }
            }
            return Flag;
        }
        /// <summary>
        /// Writes the image path into the first NoteStrokeImage element of the smartlet file and
        /// saves the file in place. InnerXml parses the value as markup, so a path containing &amp;
        /// or &lt; throws XmlException; a file that does not load, or that lacks the element, also
        /// throws, since no null checks are made here.
        /// </summary>
        public void UpdateImageInXML(string strImageResourcePath, string SmartLetXMLPath)
        {
            XmlDocument xmlDoc = objCommon.LoadXMLFile(SmartLetXMLPath);
            xmlDoc.DocumentElement.GetElementsByTagName("NoteStrokeImage").Item(0).InnerXml = strImageResourcePath;
            xmlDoc.Save(SmartLetXMLPath);
        }

        #region Events for file watchers

        /// <summary>
        /// Handles the Deleted event of the fileWatcher control.   
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.IO.FileSystemEventArgs"/> instance containing the event data.</param>
        private void chkXmlFiles_Deleted(object sender, FileSystemEventArgs e)
        {
            //xml file Deleted
            CheckFileDeletion(e.Name);
        }

        /// <summary>
        /// Launches the note described by the newly created smartlet launch file
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkXmlSmartLetLaunchFiles_Created(object sender, FileSystemEventArgs e)
        {
            try
            {
                // e.FullPath is the absolute path of the new file, which LaunchNotes loads as XML.
                Common.FilePathofToLaunchFromSmartCenter = e.FullPath;
                LaunchNotes(Common.FilePathofToLaunchFromSmartCenter);
            }
            catch (Exception exc)
            {
                // Any exception from parsing the launch file, including a missing node in a saved
                // note or list, is logged here, and the watcher keeps delivering later files.
                ExceptionLogger.AppendToLog(exc);
            }
        }

        /// <summary>
        /// Handles the Deleted event of the chkUserXmlFiles control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.IO.FileSystemEventArgs"/> instance containing the event data.</param>
        private void chkUserXmlFiles_Deleted(object sender, FileSystemEventArgs e)
        {
            // e.Name is relative to the users XML folder, so the name tests in CheckFileDeletion
            // see that relative name; the folder checks and file rebuilding run whatever the name
            // is.
            CheckFileDeletion(e.Name);
        }

        /// <summary>
        /// Handles the Renamed event of the chkUserXmlFiles control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.IO.RenamedEventArgs"/> instance containing the event data.</param>
        private void chkUserXmlFiles_Renamed(object sender, RenamedEventArgs e)
        {            
            // Both checks run on every rename in the users folder tree and rebuild anything
            // missing; this handler calls CheckAllDataFiles before CheckUserDataFile, the reverse
            // of the data folder handler.
            bool UserTempFileRestored = CheckAllDataFiles();
            bool AllFileRestored = CheckUserDataFile();
            if (DataRestored != null)
            {
                if (e.OldName.ToLower() == "xml\\users.xml" && UserTempFileRestored != false && AllFileRestored == true)
                {
                    DataRestored();
                }
            }
        }

        /// <summary>
        /// Handles the Renamed event of the chkXmlFiles control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.IO.RenamedEventArgs"/> instance containing the event data.</param>
        private void chkXmlFiles_Renamed(object sender, RenamedEventArgs e)
        {
            // Renaming xml\notes.xml away in the data folder tree is handled like losing it: the
            // checks recreate missing files, and DataRestored is raised without the ten-second
            // limit.
            bool AllFileRestored = CheckUserDataFile();
            bool UserTempFileRestored = CheckAllDataFiles();
            if (DataRestored != null)
            {
                if (e.OldName.ToLower() == "xml\\notes.xml" && UserTempFileRestored != false && AllFileRestored == true)
                {
                    DataRestored();
                }
            }
        }

        /// <summary>
        /// Handles the deletion of a smartlet file that was not removed by the application itself
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkXmlSmartLetRemoveFiles_Deleted(object sender, FileSystemEventArgs e)
        {
            try
            {
                // While Common.IsSmartLetFileDeletedFromApp is true, deletions are ignored, so
                // only removals made with the flag false reach ChangeAppAfterSmartletDeletion.
                if (!Common.IsSmartLetFileDeletedFromApp)
                {
                    Common.FilePathofToDeleteFromSmartCenter = e.FullPath;
                    // The lower-cased full path must contain .smartlet and either list or note, so
                    // C:\x\Note_3.smartlet qualifies, while C:\x\Other_3.smartlet does not.
                    if ((Common.FilePathofToDeleteFromSmartCenter.ToLowerInvariant().Contains("list") || Common.FilePathofToDeleteFromSmartCenter.ToLowerInvariant().Contains("note")) && Common.FilePathofToDeleteFromSmartCenter.ToLowerInvariant().Contains(".smartlet"))
                    {
                        ChangeNotesStateAfterSmartLetRemoval(Common.FilePathofToDeleteFromSmartCenter);
                    }
                }
            }
            catch (Exception exc)
            {
                // Errors while handling a removed smartlet are logged, and the watcher keeps
                // running for later deletions.
                ExceptionLogger.AppendToLog(exc);
            }
        }
        #endregion
    }
}
