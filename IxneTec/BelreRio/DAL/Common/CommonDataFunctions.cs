/*
 * Static helper for a WPF notes, lists and calendar program. It keeps the folder and XML file
 * paths that the data layer reads and writes. It turns images into Base64 strings or image files
 * and back, builds localized "time ago" labels, encrypts and protects strings, loads XML data
 * files and stamps them with the running assembly version, and converts compact digit date strings
 * to DateTime values. The private constructor runs once, when the static singleton field is set,
 * and sets ApplicationAssemblyVersion, which GetDefaultXMLData and LoadXMLFile later write into
 * documents. ImageToStringForNoteSmartLet and DeleteSmartLetImage share the static strPath field
 * to carry the chosen file path between them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Media.Imaging;
using System.IO;
using System.Xml;
using System.Windows.Media;
using System.Security.Cryptography;
using System.Threading;
using System.Globalization;
using System.Reflection;
using System.Xml.XPath;
using BelreRio.Objects;
using LorvoVan.Common;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Controls;
using BelreRio.CommonControls;
using System.Windows.Media.Animation;
using System.Windows.Markup;

namespace BelreRio.DAL.Common
{    public class CommonDataFunctions
    {
        #region Members

        /// <summary>
        /// Used only by ConvertDateToString. It gives 14 digits: the first 8 are the date and the
        /// last 6 are the time. ConvertStringToDate expects exactly this layout when it inserts a T
        /// at index 8.
        /// </summary>
        private static string _strDateFormat = "yyyyMMddHHmmss";
        /// <summary>
        /// Starts as version 0.0 from the field initializer. The private constructor replaces it
        /// with the loaded assembly version, or with the fallback version.
        /// </summary>
        public static Version ApplicationAssemblyVersion = new Version();
        /// <summary>
        /// The initializer order matters. This field is declared after ApplicationAssemblyVersion,
        /// so the constructor's assignment runs after the new Version() initializer and its value
        /// is the one that remains.
        /// </summary>
        private static CommonDataFunctions commonDataFunctions = new CommonDataFunctions();

        // path exe floating calendar
        public static string CalendarPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) + "\\Velvito-Calmelix\\PelnoRex\\Calendar\\BelreRioCalendar.exe";

        /// <summary>
        /// A per-user path under local application data that ends in a fixed folder name.
        /// </summary>
        public static string strSmartLetLaunchNotesPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Hewlett-Calmelix\PelnoRex\SmartCenter\Messages\f572aad0-8de8-4d2a-8947-5911ea8a8d65";
        /// <summary>
        /// The smart-let note and image folders below are built from this root.
        /// ImageToStringForNoteSmartLet creates the image folder on demand.
        /// </summary>
        public static string strSmartLetPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Hewlett-Calmelix\PelnoRex\SmartCenter\SmartLets";
        public static string strSmartLetNotesPath = strSmartLetPath + "\\Notes";
        public static string strSmartLetImagePath = strSmartLetPath + "\\Notes\\Images";
        /// <summary>
        /// Machine-wide application data, so every Windows user on the machine shares it.
        /// strAppDataPath, strXMLPath and every XML data file below except Users.xml derive from
        /// this root.
        /// </summary>
        public static string strAppPelnoRexDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\PelnoRexData";
        public static string strAppDataPath = strAppPelnoRexDataPath + @"\Data";
        public static string strThemeDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Hewlett-Calmelix\PelnoRex\SmartCenter 2.0\Themes";
        /// <summary>
        /// Built from the LocalAppData environment variable instead of Environment.GetFolderPath.
        /// It resolves to the same per-user root only when that variable is set.
        /// </summary>
        public static string strBelreRioXmlPath = Environment.GetEnvironmentVariable("LocalAppData") + @"\Hewlett-Calmelix\PelnoRex\SmartCenter2.0\Messages";
        public static string strBelreRioNavigationXmlPath = Environment.GetEnvironmentVariable("LocalAppData") + @"\Hewlett-Calmelix\PelnoRex\SmartCenter 2.0\Requests";
        public static string strXMLPath = strAppDataPath + @"\XML";
        public static string XPSPath = strXMLPath + @"\XPS";
        /// <summary>
        /// Per-user local application data. This is unlike strAppDataPath, which is machine-wide,
        /// so Users.xml is kept separately for each Windows user.
        /// </summary>
        public static string UsersFilePath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\PelnoRexData\Data";
        public static string UsersFileXmlPath = UsersFilePath + @"\XML";
        public static string VideosPath = strAppDataPath + @"\Videos";
        public static string AudioPath = strAppDataPath + @"\Voices";
        public static string ImagesPath = strAppDataPath + @"\Images";
        public static string StationaryImagesPath = ImagesPath + @"\Stationary";

        // paths XML files
        public static string NotesFile = strXMLPath + "\\Notes.xml";
        public static string NotesSmartLetFile = strXMLPath + "\\NotesSmartLet.xml";
        public static string UsersFile = UsersFileXmlPath + "\\Users.xml";
        public static string EventsFile = strXMLPath + "\\Events.xml";
        /// <summary>
        /// Ends in a backslash so that tempReminderFile on the next line can be appended directly
        /// to form the full reminder file path.
        /// </summary>
        public static string tempReminderFileFolder = strXMLPath + "\\";
        public static string tempReminderFile = "ReminderEvents.xml";
        public static string ListFile = strXMLPath + "\\ToDoLists.xml";
        public static string ListSmartLetFile = strXMLPath + "\\ToDoListsSmartLet.xml";
        public static string NotesEmailFile = strXMLPath + "\\NotesEmail.xml";
        public static string UsersEmailFile = strXMLPath + "\\UsersEmail.xml";
        public static string ListsEmailFile = strXMLPath + "\\ListsEmail.xml";
        public static string ListItemFile = strXMLPath + "\\ToDoItems.xml";
        public static string NotesAssignedUserFile = strXMLPath + "\\NotesAssignedUsers.xml";
        public static string ListAssignedUserFile = strXMLPath + "\\ListAssignedUsers.xml";
        public static string EventsAssignedUserFile = strXMLPath + "\\EventAssignedUsers.xml";
        public static string CalendarsFile = strXMLPath + "\\Calendars.xml";
        public static string EventTypeFile = strXMLPath + "\\EventTypes.xml";
        public static string ProviderSettingsFile = strXMLPath + "\\ProviderSettings.xml";
        public static string DeletedEventsFile = strXMLPath + "\\DeletedEvents.xml";
        public static string RecentCacheFile = strXMLPath + "\\RecentCache.xml";

        /// <summary>
        /// Checks if the TouchScroll is scrolling
        /// </summary>
        public static bool IsTouchScrollerScrolling = false;

        /// <summary>
        /// Checks if the TouchScroll has scrolled
        /// </summary>
        public static bool HasScrolled = false;

        public static string CrumpleImagePath = "Crumple\\paper_crumple.png";

        /// <summary>
        /// Starts at 1001. GetFamilyID reads the Id from Users.xml and returns it without assigning
        /// this field.
        /// </summary>
        public static int familyID = 1001;
        /// <summary>
        /// Used by GetImageSource as the fallback picture. It is loaded from the Images folder of
        /// the application's pack resources.
        /// </summary>
        public static string DefaultStationary = "post-it_white.jpg";

        public static string strAppName = "VelvitoCalmelixCo-GartaLorCalendar-Version2.0";

        /// <summary>
        /// Shared by ImageToStringForNoteSmartLet and DeleteSmartLetImage. Because it is static,
        /// calls to either method from two threads at once overwrite each other's path.
        /// </summary>
        private static string strPath = string.Empty;

        #endregion
        #region Constructor

        /// <summary>
        /// The constructor is private, so instance members such as LoadXMLFile and the date
        /// converters are reached through this property.
        /// </summary>
        public static CommonDataFunctions Instance
        {
            get { return commonDataFunctions; }
        }

        /// <summary>
        /// Runs once, during type initialization, when the static commonDataFunctions field is
        /// created.
        /// </summary>
        private CommonDataFunctions()
        {
            try
            {
                // Loads the assembly named "IxneTec" in reflection-only context just to read its
                // version number. That number is later stamped into the data files.
                ApplicationAssemblyVersion = Assembly.ReflectionOnlyLoad("IxneTec").GetName().Version;
            }
            catch (Exception e)
            {
                // If the assembly cannot be loaded, a fixed version is used and the exception is
                // logged. LoadXMLFile compares data files against whichever value ends up here.
                ApplicationAssemblyVersion = new Version("2.7.0.1");
                ExceptionLogger.AppendToLog(e);
            }
        }
        #endregion
        #region Attachment Objects

        /// <summary>
        /// Only a RenderTargetBitmap is encoded. It becomes a single JPEG frame in memory, and the
        /// bytes are returned as Base64. A null source or any other ImageSource type returns an
        /// empty string.
        /// </summary>
        public static string ImageToString(ImageSource ImageSource)
        {
            if (ImageSource is RenderTargetBitmap)
            {
                RenderTargetBitmap rimgSource = (RenderTargetBitmap)ImageSource;
                BitmapEncoder encoder = new JpegBitmapEncoder();
                if (ImageSource != null)
                {
                    encoder.Frames.Add(BitmapFrame.Create(rimgSource));
                    MemoryStream ms = new MemoryStream();
                    encoder.Save(ms);
                    byte[] imageBytes = ms.GetBuffer();
                    ms.Close();
                    return Convert.ToBase64String(imageBytes);
                }
                else
                    return "";
            }
            return "";
        }

        /// <summary>
        /// Saves the image to Image_{ID}.jpg in the smart-let image folder and returns the path it
        /// used. A RenderTargetBitmap is written with the JPEG encoder. A BitmapImage is written
        /// with the BMP encoder to the same .jpg-named path. Any other source type only removes the
        /// old file and returns the path. Exceptions are swallowed, and the method then returns
        /// whatever strPath holds.
        /// </summary>
        public static string ImageToStringForNoteSmartLet(ImageSource ImageSource, string ID)
        {
            try
            {
                //Create folder for Smart Messages of Calendar
                if (!Directory.Exists(strSmartLetImagePath))
                {
                    // The folder must exist before File.Create or the FileStream below can open a
                    // file inside it.
                    Directory.CreateDirectory(strSmartLetImagePath);
                }
                strPath = strSmartLetImagePath + "\\Image_" + ID + ".jpg";
                // The flag is raised while the old image is deleted and the new one written, and
                // lowered afterwards. If an exception reaches the empty catch, the lowering step
                // is skipped and the flag stays true.
                BelreRio.CommonControls.Common.IsSmartLetFileDeletedFromApp = true;
                int Count = 1;
                // Deletes any existing image with this name. If the delete fails,
                // DeleteSmartLetImage picks a numbered alternative name, and that name is the path
                // written below.
                strPath = DeleteSmartLetImage(strPath, Count, ID);
                if (ImageSource is RenderTargetBitmap)
                {
                    RenderTargetBitmap rimgSource = (RenderTargetBitmap)ImageSource;
                    if (ImageSource != null)
                    {
                        BitmapEncoder encoder = new JpegBitmapEncoder();
                        encoder.Frames.Add(BitmapFrame.Create(rimgSource));
                        // File.Create truncates or replaces any file at strPath. The using block
                        // closes it after the encoder writes.
                        using (Stream stream = File.Create(strPath))
                            encoder.Save(stream);
                    }
                }
                else if (ImageSource is BitmapImage)
                {
                    if (ImageSource != null)
                    {
                        using (FileStream stream = new FileStream(strPath, FileMode.Create, FileAccess.ReadWrite))
                        {
                            BitmapEncoder encoder = new BmpBitmapEncoder();
                            encoder.Frames.Add(BitmapFrame.Create(ImageSource as BitmapSource));
                            encoder.Save(stream);
                        }
                    }
                }
                BelreRio.CommonControls.Common.IsSmartLetFileDeletedFromApp = false;
            }
            catch
            {
            }
            return strPath;
        }

        /// <summary>
        /// Tries to delete strPath1. If the delete throws, for example because the file is in use,
        /// it builds Image{Count}_{ID}.jpg and calls itself with Count + 1. This repeats as long as
        /// the deletes keep throwing. Example: Image_7.jpg is locked, so the next call tries
        /// Image1_7.jpg with Count 2. If that name is free, the result is Image1_7.jpg.
        /// </summary>
        public static string DeleteSmartLetImage(string strPath1, int Count, string ID)    // if one file name Generating issue that we wait till the previous generation and we try again
        {
            // The recursive call's return value is discarded. The result travels back through this
            // static field instead: each call sets it on entry, so after the recursion it holds
            // the last name that was tried.
            strPath = strPath1;
            try
            {
                if (File.Exists(strPath1))
                {
                    File.Delete(strPath1);
                }
            }
            catch
            {
                strPath1 = strSmartLetImagePath + "\\Image" + Count + "_" + ID + ".jpg";
                Count++;
                DeleteSmartLetImage(strPath1, Count, ID);
            }
            return strPath;
        }
        /// <summary>
        /// Decodes Base64 into a BitmapImage. Invalid Base64 throws FormatException from Convert,
        /// and this method does not catch it. BitmapCacheOption.OnLoad makes the image read all the
        /// bytes during EndInit.
        /// </summary>
        public static ImageSource StringToImage(string imageString)
        {
            byte[] imageBytes = Convert.FromBase64String(imageString);
            MemoryStream ms = new MemoryStream(imageBytes);
            BitmapImage bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.StreamSource = ms;
            bitmap.EndInit();
            return bitmap;
        }

        /// <summary>
        /// Next's upper bound is exclusive, so x ranges from 0 to 949 and y from 0 to 399. A new
        /// Random is created on every call.
        /// </summary>
        public static void GetRandomPosition(out double x, out double y)
        {
            Random r = new Random();
            x = r.Next(0, 950);
            y = r.Next(0, 400);
        }
        /// <summary>
        /// Loads a stationery picture from StationaryImagesPath plus relPath. OnLoad decodes the
        /// whole file during EndInit, so the stream can be closed right afterwards. Any exception,
        /// such as a missing file or an undecodable image, is caught and replaced by the
        /// DefaultStationary pack resource.
        /// </summary>
        public static ImageSource GetImageSource(string relPath)
        {
            BitmapImage img;
            try
            {
                Stream imageStreamSource = new FileStream(StationaryImagesPath + @"\" + relPath, FileMode.Open);
                img = new BitmapImage();
                img.BeginInit();
                img.CacheOption = BitmapCacheOption.OnLoad;
                img.StreamSource = imageStreamSource;
                img.EndInit();
                imageStreamSource.Close();
                if (img == null)
                    img = new BitmapImage(new Uri("pack://application:,,,/Images/" + DefaultStationary));
            }
            catch (Exception)
            {
                img = new BitmapImage(new Uri("pack://application:,,,/Images/" + DefaultStationary));
            }
            return img;
        }

        /// <summary>
        /// Returns null when the path is null, the file does not exist or the file is zero bytes
        /// long. If loading throws, the exception is logged and the BitmapImage object created at
        /// the start is returned.
        /// </summary>
        public static ImageSource GetNoteImageSource(string ImagePath)
        {
            Stream imageStreamSource;
            BitmapImage newImage = new BitmapImage();
            try
            {
                if (ImagePath != null && File.Exists(ImagePath))
                {
                    imageStreamSource = new FileStream(ImagePath, FileMode.Open, FileAccess.Read);
                    // A zero-length file is rejected before decoding. BitmapImage would otherwise
                    // have no data to decode.
                    if (imageStreamSource.Length != 0)
                    {
                        newImage.BeginInit();
                        newImage.CacheOption = BitmapCacheOption.OnLoad;
                        newImage.StreamSource = imageStreamSource;
                        newImage.EndInit();
                        imageStreamSource.Close();
                    }
                    else
                        newImage = null;
                }
                else
                    newImage = null;
            }
            catch (Exception e)
            {
                ExceptionLogger.AppendToLog(e);
            }
            return newImage;
        }

        /// <summary>
        /// No existence check is made here. The Uri goes straight to the BitmapImage constructor,
        /// so a bad path surfaces as that constructor's exception.
        /// </summary>
        public static ImageSource GetNoteImageSource(Uri ImagePath)
        {
            BitmapImage newImage = new BitmapImage(ImagePath);
            return newImage;
        }

        /// <summary>
        /// Note-Font-Behavior: create this method to get the max size for each font
        /// </summary>
        /// <param name="FontSource"></param>
        /// <returns></returns>
        public static double GetFontSizeFromName(string FontSource)
        {
            // The match is exact and case-sensitive, unlike the two methods below, which
            // lower-case the input. Any font source not listed returns 0, so callers receive 0 as
            // the size for unknown fonts.
            double intSize = 0;
            switch (FontSource)
            {
                case "/Resources/Fonts/#Arial":
                    intSize = 35;
                    break;
                case "/Resources/Fonts/#Futura-Condensed-Normal":
                    intSize = 35;
                    break;
                case "/Resources/Fonts/#Segoe Script":
                    intSize = 30;
                    break;
                case "/Resources/Fonts/#PMingLiU":
                    intSize = 40;
                    break;
                case "/Resources/Fonts/#Meiryo":
                    intSize = 30;
                    break;
                case "/Resources/Fonts/#Simsun":
                    intSize = 40;
                    break;
                case "/Resources/Fonts/#Malgun Gothic":
                    intSize = 35;
                    break;
            }
            return intSize;
        }

        /// <summary>
        /// VLabel-Font-Behavior: create this method to get the max text length for each font
        /// The value LabelFontLength should be at most (MaxTextLength + 1) because this will
        /// cause textbox to move its caret to the back after the spacing key hit.
        /// </summary>
        /// <param name="FontSource"></param>
        /// <returns></returns>
        public static int GetMaxLengthForTextBox(string FontSource)
        {
            // The input is lower-cased, so case does not matter. Only three fonts have a limit.
            // Every other font returns 0, and a null FontSource throws NullReferenceException at
            // ToLower.
            int intLength = 0;
            switch (FontSource.ToLower())
            {
                case "/resources/fonts/#arial":
                    intLength = 54;
                    break;
                case "/resources/fonts/#futura-condensed-normal":
                    intLength = 55;
                    break;
                case "/resources/fonts/#segoe script":
                    intLength = 45;
                    break;
            }
            return intLength;
        }

        public static double GetLineHeightForTextBox(string FontSource)
        {
            // Every case, including default, yields 60. The result is therefore 60 for any
            // non-null input, while null throws at ToLower.
            double dblHeight = 0;

            switch (FontSource.ToLower())
            {
                case "/resources/fonts/#arial":
                    dblHeight = 60;
                    break;
                case "/resources/fonts/#futura-condensed-normal":
                    dblHeight = 60;
                    break;
                case "/resources/fonts/#segoe script":
                    dblHeight = 60;
                    break;
                case "/resources/fonts/#pmingliu":
                    dblHeight = 60;
                    break;
                case "/resources/fonts/#simsun":
                    dblHeight = 60;
                    break;
                default:
                    dblHeight = 60;
                    break;
            }
            return dblHeight;
        }

        public static string GetObjectCreatedDurationOnCorkboard(object Item)
        {
            // Builds a label from the largest whole unit of at least 1: days, then hours, then
            // minutes, then seconds. Counts are truncated, and the singular resource is used only
            // when the count is exactly 1. Example: 1.96 days gives "1 " plus the CDF_Day_ago
            // text, and 90 minutes gives TotalHours 1.5, which becomes "1 " plus the CDF_Hour_ago
            // text. For an item that is neither a note nor a list, the span stays zero.
            string CreatedDuration = string.Empty;
            TimeSpan spanTime = new TimeSpan();
            if (Item is NoteObject)
            {
                NoteObject note = (NoteObject)Item;
                spanTime = DateTime.Now.Subtract(note.NoteCreatedDate);
            }
            else if (Item is ToDoListObject)
            {
                ToDoListObject toDoList = (ToDoListObject)Item;
                spanTime = DateTime.Now.Subtract(toDoList.ListCreatedDate);
            }
            // A created date in the future gives a negative span. It fails every threshold and
            // falls through to the seconds branch.
            if (spanTime.TotalDays >= 1)
            {
                string strDay = (int)spanTime.TotalDays == 1 ? ((string)Application.Current.FindResource("CDF_Day_ago")) : ((string)Application.Current.FindResource("CDF_Days_ago"));
                CreatedDuration = new StringBuilder().Append(((int)spanTime.TotalDays).ToString()).Append(" ").Append(strDay).ToString();
            }
            else if (spanTime.TotalHours >= 1)
            {
                string strHour = (int)spanTime.TotalHours == 1 ? ((string)Application.Current.FindResource("CDF_Hour_ago")) : ((string)Application.Current.FindResource("CDF_Hours_ago"));
                CreatedDuration = new StringBuilder().Append(((int)spanTime.TotalHours).ToString()).Append(" ").Append(strHour).ToString();
            }
            else if (spanTime.TotalMinutes >= 1)
            {
                string strMinute = (int)spanTime.TotalMinutes == 1 ? ((string)Application.Current.FindResource("CDF_Min_ago")) : ((string)Application.Current.FindResource("CDF_Mins_ago"));
                CreatedDuration = new StringBuilder().Append(((int)spanTime.TotalMinutes).ToString()).Append(" ").Append(strMinute).ToString();
            }
            else
            {
                // This method uses the short resource keys CDF_Min_ago and CDF_Sec_ago.
                // GetObjectCreatedDuration uses CDF_Minute_ago and CDF_Second_ago for the same
                // units.
                string strSecond = (int)spanTime.TotalSeconds == 1 ? ((string)Application.Current.FindResource("CDF_Sec_ago")) : ((string)Application.Current.FindResource("CDF_Secs_ago"));
                // Any span below one whole second, including zero and negative spans, is printed
                // as 0.
                CreatedDuration = (int)spanTime.TotalSeconds < 1 ? new StringBuilder().Append("0").Append(" ").Append(strSecond).ToString() : new StringBuilder().Append(((int)spanTime.TotalSeconds).ToString()).Append(" ").Append(strSecond).ToString();
            }
            return CreatedDuration;
        }

        public static string GetObjectCreatedDuration(object Item)
        {
            // Same thresholds and truncation as GetObjectCreatedDurationOnCorkboard, with a verb
            // prefix taken from resources. Audio and video notes get CDF_Recorded, snap notes get
            // CDF_Taken, and other notes and all lists get CDF_Written. Other item types get no
            // prefix. A missing resource key makes FindResource throw.
            string CreatedDuration = string.Empty;
            string Type = string.Empty;
            TimeSpan spanTime = new TimeSpan();
            if (Item is NoteObject)
            {
                NoteObject note = (NoteObject)Item;
                if (note.NoteState == NoteObject.NoteType.Audio || note.NoteState == NoteObject.NoteType.Video)
                {
                    // The trailing space separates the verb from the number appended in the return
                    // statement.
                    Type = new StringBuilder().Append((string)Application.Current.FindResource("CDF_Recorded")).Append(" ").ToString();
                }
                else if (note.NoteState == NoteObject.NoteType.Snap)
                {
                    Type = new StringBuilder().Append((string)Application.Current.FindResource("CDF_Taken")).Append(" ").ToString();
                }
                else
                {
                    Type = new StringBuilder().Append((string)Application.Current.FindResource("CDF_Written")).Append(" ").ToString();
                }
                spanTime = DateTime.Now.Subtract(note.NoteCreatedDate);
            }
            else if (Item is ToDoListObject)
            {
                ToDoListObject toDoList = (ToDoListObject)Item;
                Type = new StringBuilder().Append((string)Application.Current.FindResource("CDF_Written")).Append(" ").ToString();
                spanTime = DateTime.Now.Subtract(toDoList.ListCreatedDate);
            }
            if (spanTime.TotalDays >= 1)
            {
                string strDay = (int)spanTime.TotalDays == 1 ? ((string)Application.Current.FindResource("CDF_Day_ago")) : ((string)Application.Current.FindResource("CDF_Days_ago"));
                CreatedDuration = new StringBuilder().Append(((int)spanTime.TotalDays).ToString()).Append(" ").Append(strDay).ToString();
            }
            else if (spanTime.TotalHours >= 1)
            {
                string strHour = (int)spanTime.TotalHours == 1 ? ((string)Application.Current.FindResource("CDF_Hour_ago")) : ((string)Application.Current.FindResource("CDF_Hours_ago"));
                CreatedDuration = new StringBuilder().Append(((int)spanTime.TotalHours).ToString()).Append(" ").Append(strHour).ToString();
            }
            else if (spanTime.TotalMinutes >= 1)
            {
                string strMinute = (int)spanTime.TotalMinutes == 1 ? ((string)Application.Current.FindResource("CDF_Minute_ago")) : ((string)Application.Current.FindResource("CDF_Minutes_ago"));
                CreatedDuration = new StringBuilder().Append(((int)spanTime.TotalMinutes).ToString()).Append(" ").Append(strMinute).ToString();
            }
            else
            {
                string strSecond = (int)spanTime.TotalSeconds == 1 ? ((string)Application.Current.FindResource("CDF_Second_ago")) : ((string)Application.Current.FindResource("CDF_Seconds_ago"));
                CreatedDuration = (int)spanTime.TotalSeconds < 1 ? new StringBuilder().Append("0").Append(" ").Append(strSecond).ToString() : new StringBuilder().Append(((int)spanTime.TotalSeconds).ToString()).Append(" ").Append(strSecond).ToString();
            }
            // The prefix and the duration are joined directly. The prefix already ends in a space,
            // and it is empty for unrecognised item types.
            return Type + CreatedDuration;
        }
        #endregion
        #region Encryption Functions

        /// <summary>
        /// The key string is hashed with MD5, and the hash becomes the TripleDES key, with ECB mode
        /// and PKCS7 padding. The cipher bytes are returned as Base64. An empty or whitespace-only
        /// key returns an empty string without encrypting. Decryption must go through DecryptData
        /// with the same key string.
        /// </summary>
        public static string EncryptData(string key, string plainText)
        {
            string returnString = string.Empty;
            // A null key passes the first comparison and then throws NullReferenceException at
            // Trim.
            if (key != string.Empty && key.Trim() != "")
            {
                byte[] plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
                byte[] keyBytes;
                MD5CryptoServiceProvider mDCrypt = new MD5CryptoServiceProvider();
                // MD5 yields 16 bytes. TripleDES accepts a 16-byte key, so the hash can be
                // assigned to des.Key without resizing.
                keyBytes = mDCrypt.ComputeHash(System.Text.Encoding.UTF8.GetBytes(key));
                mDCrypt.Clear();
                TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider();
                des.Key = keyBytes;
                des.Mode = CipherMode.ECB;
                des.Padding = PaddingMode.PKCS7;
                ICryptoTransform cTransform = des.CreateEncryptor();
                // PKCS7 pads to the 8-byte TripleDES block. A 5-byte input becomes 8 cipher bytes,
                // and an 8-byte input becomes 16 because a whole padding block is added.
                byte[] resultsBytes = cTransform.TransformFinalBlock(plainTextBytes, 0, plainTextBytes.Length);
                des.Clear();
                returnString = Convert.ToBase64String(resultsBytes, 0, resultsBytes.Length);
            }
            return returnString;
        }
        public static string DecryptData(string key, string cipherString)
        {
            string returnString = string.Empty;
            // Returns an empty string for a null or empty key or cipher text. A whitespace-only
            // key passes this check, though EncryptData returns empty for it. Invalid Base64 or a
            // mismatched key makes the calls below throw, and this method does not catch that.
            if (key != null && key != string.Empty && cipherString != null && cipherString != string.Empty)
            {
                byte[] keyBytes;
                byte[] cipherBytes = Convert.FromBase64String(cipherString);
                MD5CryptoServiceProvider mDCrypt = new MD5CryptoServiceProvider();
                keyBytes = mDCrypt.ComputeHash(System.Text.Encoding.UTF8.GetBytes(key));
                mDCrypt.Clear();
                TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider();
                des.Key = keyBytes;
                des.Mode = CipherMode.ECB;
                des.Padding = PaddingMode.PKCS7;
                ICryptoTransform cTransform = des.CreateDecryptor();
                byte[] resultsBytes = cTransform.TransformFinalBlock(cipherBytes, 0, cipherBytes.Length);
                des.Clear();
                returnString = System.Text.Encoding.UTF8.GetString(resultsBytes);
            }
            return returnString;
        }

        /// <summary>
        /// Uses Windows DPAPI with CurrentUser scope, so only the same Windows user account can
        /// unprotect the result. The text is turned into bytes with Encoding.Default, and
        /// UnprotectData reads it back with the same encoding. Null or empty input is returned
        /// unchanged. A failure is logged and returns an empty string.
        /// </summary>
        public static string ProtectData(string strDataToProtect)
        {
            string protectedData = string.Empty;

            if (string.IsNullOrEmpty(strDataToProtect))
                return strDataToProtect;
            // UnprotectData must pass the same entropy bytes, or Unprotect fails.
            byte[] optionalEntropy = new byte[] { 0x0, 0x0, 0x0, 0x0, 0x0 };
            string returnString = string.Empty;
            try
            {
                byte[] bytesToProtect = System.Text.Encoding.Default.GetBytes(strDataToProtect);
                returnString = System.Convert.ToBase64String(System.Security.Cryptography.ProtectedData.Protect(bytesToProtect, optionalEntropy, System.Security.Cryptography.DataProtectionScope.CurrentUser));
            }
            catch (Exception e)
            {
                ExceptionLogger.AppendToLog(e);
            }
            return returnString;
        }
        /// <summary>
        /// Reverses ProtectData. Bad Base64, data protected by a different user, or different
        /// entropy throws inside the try. The exception is logged and an empty string is returned.
        /// </summary>
        public static string UnprotectData(string strProtectedData)
        {
            string protectedData = string.Empty;

            if (string.IsNullOrEmpty(strProtectedData))
                return strProtectedData;
            byte[] optionalEntropy = new byte[] { 0x0, 0x0, 0x0, 0x0, 0x0 };
            string returnString = string.Empty;
            try
            {
                byte[] bytesToProtect = System.Convert.FromBase64String(strProtectedData);

                returnString = System.Text.Encoding.Default.GetString(System.Security.Cryptography.ProtectedData.Unprotect(bytesToProtect, optionalEntropy, System.Security.Cryptography.DataProtectionScope.CurrentUser));
            }
            catch (Exception e)
            {
                ExceptionLogger.AppendToLog(e);
            }
            return returnString;

        }
        #endregion
        #region XML Handler Functions
        public string ConvertPositionToString(double position)
        {
            // A fixed en-US culture makes the decimal point '.' whatever the user's regional
            // settings are. This lets positions written here be read back by
            // ConvertStringToPosition on any machine. For example, 12.5 becomes "12.5" rather than
            // "12,5".
            return Convert.ToString(position, new CultureInfo("en-US"));
        }

        public double ConvertStringToPosition(string position)
        {
            // Parses with the same en-US rules as ConvertPositionToString. Non-numeric text throws
            // FormatException.
            return Convert.ToDouble(position, new CultureInfo("en-US"));
        }

        public static StringBuilder GetDefaultXMLData()
        {
            // Produces an empty DataRoot whose Version attribute is ApplicationAssemblyVersion.
            // LoadXMLFile uses this text to replace a file that cannot be parsed.
            try
            {
                StringBuilder stringXML = new StringBuilder();
                stringXML.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?><DataRoot Version=\"" + ApplicationAssemblyVersion.ToString() + "\"></DataRoot>");
                return stringXML;
            }
            catch (Exception e)
            {
                ExceptionLogger.AppendToLog(e);
                return null;
            }
        }

        /// <summary>
        /// Then XmDocument type of element to the DataRoot element
        /// </summary>
        /// <param name="XMLFileName">XML File Name</param>
        /// <returns>XmlDocument</returns>
        public XmlDocument LoadXMLFile(string XMLFileName)
        {
            // Returns null when the file does not exist or when loading ultimately fails. A
            // failure is logged by the outer catch. On success it makes sure the root has an
            // AppVersion attribute equal to ApplicationAssemblyVersion, changing the document in
            // memory only. It also sets IsRemoveImageStroke from that version. Callers must save
            // the document themselves for the stamp to reach disk.
            try
            {
                        if (File.Exists(XMLFileName))
                        {

                            XmlTextReader reader = new XmlTextReader(XMLFileName);

                            XmlDocument xmldocument = new XmlDocument();
                            try
                            {
                                xmldocument.Load(reader);
                            }
                            catch (Exception ex)
                            {
                                // An IOException, such as a file held by another writer, gets one
                                // retry after a one-second pause.
                                if (ex is IOException)
                                {
                                    Thread.Sleep(1000);
                                    // The retry reuses the same reader. A second failure escapes
                                    // to the outer catch, and the method returns null.
                                    xmldocument.Load(reader);
                                }
                                else
                                {
                                    // Malformed XML leads to a reset: the in-memory document
                                    // becomes the default DataRoot, and the file on disk is
                                    // overwritten with it. The file's previous content is
                                    // replaced. If that write fails, the empty catch keeps only
                                    // the in-memory default.
                                    if (ex is XmlException)
                                    {
                                        try
                                        {
                                            StringBuilder stringBuild = new StringBuilder();
                                            stringBuild = CommonDataFunctions.GetDefaultXMLData();
                                            xmldocument.LoadXml(stringBuild.ToString());
                                            FileStream fStream = new FileStream(XMLFileName, FileMode.Create);
                                            StreamWriter wStream = new StreamWriter(fStream);
                                            wStream.Write(stringBuild);
                                            wStream.Close();
                                            fStream.Close();
                                        }
                                        catch { }
                                    }
                                }
                            }
                            // Covers the case where nothing was loaded, for example after an
                            // exception that is neither IOException nor XmlException. The file is
                            // read again with a new reader, and a failure here goes to the outer
                            // catch.
                            if (xmldocument == null || xmldocument.DocumentElement == null)
                            {
                                reader = new XmlTextReader(XMLFileName);
                                xmldocument = new XmlDocument();
                                xmldocument.Load(reader);
                            }
                            reader.Close();
                            if ((xmldocument != null) && (xmldocument.DocumentElement != null))
                            {
                                if (!xmldocument.DocumentElement.HasAttribute("AppVersion"))
                                {
                                    XmlAttribute xmlAttri = xmldocument.CreateAttribute("AppVersion");
                                    xmlAttri.Value = ApplicationAssemblyVersion.ToString();
                                    xmldocument.DocumentElement.Attributes.Append(xmlAttri);
                                }
                                else
                                {
                                    // A malformed AppVersion value makes the Version constructor
                                    // throw. The outer catch then logs it and returns null.
                                    Version dataFileAppVersion = new Version(xmldocument.DocumentElement.GetAttribute("AppVersion").ToString());
                                    if (dataFileAppVersion != ApplicationAssemblyVersion)
                                    {
                                        xmldocument.DocumentElement.SetAttribute("AppVersion", ApplicationAssemblyVersion.ToString());
                                    }
                                }

                                // for removind the stroke from image paste on Note
                                Version dataFileVersion = new Version(xmldocument.DocumentElement.GetAttribute("AppVersion").ToString());
                                if (dataFileVersion.Major < 3)
                                    BelreRio.CommonControls.Common.IsRemoveImageStroke = true;
                                else
                                    BelreRio.CommonControls.Common.IsRemoveImageStroke = false;
                            }
                            return xmldocument;

                        }
                        else
                        {
                            return null;
                        }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
                return null;
            }
        }

        public bool CheckTagExists(string TagName, XmlElementEx xeleNode)
        {
            if (xeleNode != null)
            {
                XmlElementEx xTag = xeleNode;
                // Delegates to XmlElementEx.CheckTagExists on the given element.
                return xTag.CheckTagExists(TagName);

            }
            return xeleNode.CheckTagExists(TagName);
        }

        public static bool CheckIFTagIsEmpty(string TagName, XmlElementEx xeleNode)
        {
            // Returns the same CheckTagExists result as CheckTagExists above. It makes no
            // emptiness test of its own.
            if (xeleNode != null)
            {
                XmlElementEx xTag = xeleNode;
                return xTag.CheckTagExists(TagName);

            }
            return xeleNode.CheckTagExists(TagName);
        }

        public XmlNodeList GetXMLNodeList(string strXMLFileName, string strNodePath)
        {
            // Goes through LoadXMLFile, so the file gets the same repair and version stamping. The
            // XPath is evaluated from the root element, and an absolute path such as
            // "/DataRoot/User" still resolves from the document root. Returns null when the file
            // is missing or cannot be loaded.
            XmlDocument xmlDoc = LoadXMLFile(strXMLFileName);
            if (xmlDoc != null)
            {
                XmlElement rootElement = xmlDoc.DocumentElement;
                XmlNodeList lstNodes = rootElement.SelectNodes(strNodePath);
                return lstNodes;
            }
            else
                return null;
        }

        public DateTime ConvertStringToDate(string Date)
        {
            DateTime dtTime = DateTime.Now;
            // Expects a yyyyMMddHHmmss string and inserts T after the 8 date digits to match
            // ConvertToDateTimeFormat's input. Input shorter than 8 characters throws here,
            // outside the try, and null throws NullReferenceException.
            Date = Date.Insert(8, "T");
            try
            {
                // ConvertToDateTimeFormat catches its own errors and returns default(DateTime). A
                // bad date therefore comes back as that default rather than as DateTime.Now.
                dtTime = Convert.ToDateTime(ConvertToDateTimeFormat(Date));
            }
            catch { }
            ;
            return dtTime;
        }

        public DateTime ConvertDefaultStringToDate(string Date)
        {
            DateTime dtTime = DateTime.Now;
            // Same as ConvertStringToDate, but it goes through ConvertDefaultToDateTimeFormat,
            // which takes the year from the current culture's calendar.
            Date = Date.Insert(8, "T");
            try
            {
                dtTime = Convert.ToDateTime(ConvertDefaultToDateTimeFormat(Date));
            }
            catch { }
            ;
            return dtTime;
        }

        public static DateTime ConvertToDate(string Date)
        {
            // Parses with en-US rules, so month comes before day in numeric dates. Invalid text
            // throws FormatException.
            DateTime dtTime = DateTime.Parse(Date, new CultureInfo("en-US"));
            return dtTime;
        }

        public string ConvertDateToString(DateTime Date)
        {
            // No format provider is passed, so the yyyy digits come from the current culture's
            // calendar.
            string strOutput = Date.ToString(_strDateFormat);
            return strOutput;
        }

        public DateTime ConvertToDateTimeFormat(string Date)
        {
            // Input has the shape yyyyMMddTHHmmss. The date part gets '-' inserted at 4 and then
            // at 7: yyyyMMdd becomes yyyy-MMdd and then yyyy-MM-dd. The time part gets ':' at 2
            // and 5, turning HHmmss into HH:mm:ss. Both are parsed with the current culture, and
            // the result takes the date from the first and the time of day from the second. Any
            // failure returns default(DateTime).
            DateTime dtTime = default(DateTime);
            try
            {
                string[] strDate = Date.Split('T');
                string strDateValue = strDate[0];
                strDateValue = strDateValue.Insert(4, "-");
                strDateValue = strDateValue.Insert(7, "-");
                // Parsing the year digits as an integer sends non-numeric input straight to the
                // catch, which returns default(DateTime).
                int intDate = Convert.ToInt32(strDateValue.Split('-')[0]);
                // Used when there is no T part. This value's time of day is midnight, so such
                // input yields 00:00:00.
                string strTimeValue = CultureInfo.CurrentCulture.Calendar.MinSupportedDateTime.ToString();
                if (strDate.Length > 1)
                {
                    strTimeValue = strDate[1];
                    strTimeValue = strTimeValue.Insert(2, ":");
                    strTimeValue = strTimeValue.Insert(5, ":");
                }

                DateTime dateTime = Convert.ToDateTime(strDateValue);
                DateTime timeTime = Convert.ToDateTime(strTimeValue);

                // The time string carries only whole seconds, so Millisecond is 0 here.
                dtTime = Convert.ToDateTime(new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, timeTime.Hour, timeTime.Minute, timeTime.Second, timeTime.Millisecond));
            }
            catch (Exception)
            {
            }
            return dtTime;
        }

        public DateTime ConvertDefaultToDateTimeFormat(string Date)
        {
            // Same steps as ConvertToDateTimeFormat, except that the year comes from the current
            // culture's Calendar.GetYear. It is then used as the year of a Gregorian DateTime.
            // Under a Gregorian culture the result is identical to ConvertToDateTimeFormat.
            DateTime dtTime = default(DateTime);
            try
            {
                string[] strDate = Date.Split('T');
                string strDateValue = strDate[0];
                strDateValue = strDateValue.Insert(4, "-");
                strDateValue = strDateValue.Insert(7, "-");
                int intDate = Convert.ToInt32(strDateValue.Split('-')[0]);
                string strTimeValue = CultureInfo.CurrentCulture.Calendar.MinSupportedDateTime.ToString();
                if (strDate.Length > 1)
                {
                    strTimeValue = strDate[1];
                    strTimeValue = strTimeValue.Insert(2, ":");
                    strTimeValue = strTimeValue.Insert(5, ":");
                }

                DateTime dateTime = Convert.ToDateTime(strDateValue);
                DateTime timeTime = Convert.ToDateTime(strTimeValue);
                int CalIntYear = DateTimeFormatInfo.CurrentInfo.Calendar.GetYear(dateTime);

                dtTime = Convert.ToDateTime(new DateTime(CalIntYear, dateTime.Month, dateTime.Day, timeTime.Hour, timeTime.Minute, timeTime.Second, timeTime.Millisecond));

            }
            catch (Exception)
            {
            }
            return dtTime;
        }

        public string ConvertToGCalDateFormat(string Date)
        {
            // Splits a yyyyMMddHHmmss string into 8 date characters and the rest as time. It
            // inserts en-US separators, '/' for dates and ':' for times. DateTime.Parse, however,
            // uses the current culture. Input shorter than 8 characters throws at Substring.
            CultureInfo Culture = CultureInfo.GetCultureInfo("en-US");
            string strDate = Date.Substring(0, 8);
            string strTime = Date.Substring(8);
            string strDateSeperator = Culture.DateTimeFormat.DateSeparator;
            string strTimeSeperator = Culture.DateTimeFormat.TimeSeparator;
            strDate = strDate.Insert(4, strDateSeperator);
            strDate = strDate.Insert(7, strDateSeperator);
            strTime = strTime.Insert(2, strTimeSeperator);
            strTime = strTime.Insert(5, strTimeSeperator);
            DateTime Dated = DateTime.Parse(strDate);
            DateTime timeTime = DateTime.Parse(strTime);
            DateTime dtTime = new DateTime(Dated.Year, Dated.Month, Dated.Day, timeTime.Hour, timeTime.Minute, timeTime.Second, timeTime.Millisecond);
            // The T is placed at character index 10 of the current-culture ToString output. It
            // follows the date only when that culture's date part is exactly 10 characters long.
            return dtTime.ToString().Insert(10, "T"); ;
        }

        public string ConvertToWCalDateFormat(string Date)
        {
            // Turns yyyyMMddHHmmss into yyyyMMddTHHmmssZ. The Z suffix marks UTC, but no time zone
            // conversion happens, so the digits pass through unchanged.
            Date = Date.Insert(8, "T");
            Date = Date.Insert(Date.Length, "Z");
            return Date;
        }

        public DateTime GetCalendarLastUpdatedDate(string CalendarName)
        {
            // Returns the LastCalUpdated value of the first Calendars.xml entry whose Provider
            // attribute matches CalendarName, ignoring case. A missing file or no matching entry
            // gives the current calendar's minimum supported date.
            XmlDocument xmlDOC = LoadXMLFile(CalendarsFile);
            if (xmlDOC == null || xmlDOC.DocumentElement == null)
                return CultureInfo.CurrentCulture.Calendar.MinSupportedDateTime;
            XmlElement xEle = xmlDOC.DocumentElement;
            XmlElement xCalanderNode;
            string strDate = CultureInfo.CurrentCulture.Calendar.MinSupportedDateTime.ToString(new CultureInfo("en-US"));
            foreach (XmlNode xNode in xEle)
            {
                xCalanderNode = xNode as XmlElement;
                if (xCalanderNode.GetAttribute("Provider").ToLower() == CalendarName.ToLower())
                {
                    strDate = xCalanderNode.GetElementsByTagName("LastCalUpdated").Item(0).InnerXml;
                    // Stops at the first match, unlike GetApplicationLastUpdatedDate.
                    break;
                }
            }
            // The stored text is parsed with en-US rules. Text in another format throws
            // FormatException, which this method does not catch.
            DateTime dtTime = Convert.ToDateTime(strDate, new CultureInfo("en-US"));
            return Convert.ToDateTime(dtTime);
        }

        public DateTime GetApplicationLastUpdatedDate(string CalendarName)
        {
            // Reads LastAppUpdated by the same provider match as GetCalendarLastUpdatedDate. There
            // is no break, so if several entries match, the last one wins.
            XmlDocument xmlDOC = LoadXMLFile(CalendarsFile);
            if (xmlDOC == null || xmlDOC.DocumentElement == null)
                return CultureInfo.CurrentCulture.Calendar.MinSupportedDateTime;
            XmlElement xEle = xmlDOC.DocumentElement;
            XmlElement xCalanderNode;
            string strDate = CultureInfo.CurrentCulture.Calendar.MinSupportedDateTime.ToString(new CultureInfo("en-US"));
            foreach (XmlNode xNode in xEle)
            {
                xCalanderNode = xNode as XmlElement;
                if (xCalanderNode.GetAttribute("Provider").ToLower() == CalendarName.ToLower())
                {
                    strDate = xCalanderNode.GetElementsByTagName("LastAppUpdated").Item(0).InnerXml;
                }
            }
            DateTime dtTime = Convert.ToDateTime(strDate, new CultureInfo("en-US"));
            return Convert.ToDateTime(dtTime);
        }

        public XPathNodeIterator GetSortedList(string FileName, string SortExpression, XmlSortOrder SortOrder, XmlDataType DataType)
        {
            // Reads the file directly through XPathDocument, so LoadXMLFile's repair and version
            // stamping do not apply. The node path is chosen by exact string equality with the
            // Notes, List, Events or EventType file path fields, and only those four are
            // recognised. An empty SortExpression leaves the nodes in document order.
            XPathDocument doc = new XPathDocument(FileName);
            XPathNavigator nav = doc.CreateNavigator();
            XPathExpression expr = null;
            if (FileName == NotesFile)
            {
                expr = nav.Compile("DataRoot/Note");
            }
            else if (FileName == ListFile)
            {
                expr = nav.Compile("DataRoot/List");
            }
            else if (FileName == EventsFile)
            {
                expr = nav.Compile("DataRoot/Event");
            }
            else if (FileName == EventTypeFile)
            {
                expr = nav.Compile("DataRoot/EventType");
            }
            if (SortExpression != string.Empty)
            {
                expr.AddSort(SortExpression, SortOrder, XmlCaseOrder.None, "", DataType);
            }
            XPathNodeIterator nit = nav.Select(expr);
            return nit;
        }

        public XmlDocument GetSortedXMLData(string FileName, string SortExpression, XmlSortOrder SortOrder, XmlDataType DataType, DateTime StartDate, DateTime EndDate)
        {
            XmlDocument oDoc = new XmlDocument();
            // Selects nodes as GetSortedList does, but copies them into a new document with a
            // Document root. Events are also filtered by date range. Only the notes, lists and
            // events files are recognised here.
            XPathDocument doc = new XPathDocument(FileName);
            XPathNavigator nav = doc.CreateNavigator();
            XPathExpression expr = null;
            if (FileName == NotesFile)
            {
                expr = nav.Compile("DataRoot/Note");
            }
            else if (FileName == ListFile)
            {
                expr = nav.Compile("DataRoot/List");
            }
            else if (FileName == EventsFile)
            {
                // Strips '-', ' ' and ':' from EventDateFrom and EventDateTo, so a stored
                // "yyyy-MM-dd HH:mm" becomes 12 digits. These are compared numerically with
                // StartDate and EndDate formatted as yyyyMMddHHmm. The comparisons are strict, so
                // an event starting exactly at StartDate or ending exactly at EndDate is excluded.
                // A stored value with seconds would strip to 14 digits and compare far larger.
                expr = nav.Compile("DataRoot/Event[(number(translate(translate(translate(EventDateFrom,'-',''),' ',''),':',''))  >'" + Convert.ToInt64(StartDate.ToString("yyyyMMddHHmm")) + "' and number(translate(translate(translate(EventDateTo,'-',''),' ',''),':','')) <'" + Convert.ToInt64(EndDate.ToString("yyyyMMddHHmm")) + "')]");
            }
            if (SortExpression != string.Empty)
            {
                expr.AddSort(SortExpression, SortOrder, XmlCaseOrder.None, "", DataType);
            }
            XPathNodeIterator nit = nav.Select(expr);
            oDoc.InnerXml = "<Document></Document>";
            XmlElement oDApp = oDoc.DocumentElement;
            while (nit.MoveNext())
            {
                if (nit != null && nit.Current != null)
                {
                    // Each match's outer XML is appended in sorted order. Every += re-parses the
                    // root's entire inner XML built so far.
                    oDApp.InnerXml += nit.Current.OuterXml;
                }
            }
            return oDoc;
        }

        public static string ModifyString(string str)
        {
            // Escapes the five predefined XML entities. '&' is replaced first so that the
            // ampersands introduced by the later replacements are not escaped a second time. For
            // example, a<b becomes a&lt;b. Null and empty strings are returned unchanged.
            if (str != string.Empty && str != null)
            {
                str = str.Replace("&", "&amp;");
                str = str.Replace("<", "&lt;");
                str = str.Replace(">", "&gt;");
                str = str.Replace("'", "&apos;");
                str = str.Replace("\"", "&quot;");
            }
            return str;
        }

        public static string ModifyStringForPrint(string str)
        {
            // Turns the same five entities back into their characters for display or printing.
            // Null and empty strings are returned unchanged.
            if (str != string.Empty && str != null)
            {
                str = str.Replace("&amp;", "&");
                str = str.Replace("&lt;", "<");
                str = str.Replace("&gt;", ">");
                str = str.Replace("&apos;", "'");
                str = str.Replace("&quot;", "\"");
            }
            return str;
        }

        public string GetNewEventId()
        {
            // The 2 ms pause makes back-to-back calls read different clock values, so consecutive
            // IDs differ.
            Thread.Sleep(new TimeSpan(0, 0, 0, 0, 2));
            // Joins the 14-digit timestamp, the millisecond count (1 to 3 digits, not zero-padded)
            // and the tick count. Each part reads DateTime.Now separately. The Replace calls strip
            // separators so that only the characters of these parts remain.
            string strNewEventId = DateTime.Now.ToString("yyyyMMddHHmmss") + DateTime.Now.Millisecond.ToString() + DateTime.Now.Ticks.ToString();
            strNewEventId = strNewEventId.Replace("-", "");
            strNewEventId = strNewEventId.Replace(System.Globalization.DateTimeFormatInfo.CurrentInfo.TimeSeparator, "");
            strNewEventId = strNewEventId.Replace(" ", "");

            return strNewEventId;
        }

        /// <summary>
        /// This function validate null and blank condition
        /// </summary>
        /// <param name="Property">Pass the Property in string</param>
        /// <returns>True or False</returns>
        public bool ValidateEventObjectProperty(string Property)
        {
            // Returns false for null, for empty, and for "none" in any letter case.
            // Whitespace-only strings return true.
            if (Property != null && Property != string.Empty && Property != "" && Property.ToLower() != "none")
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public int GetFamilyID()
        {
            // Returns the Id attribute of the first User whose UserName text is exactly
            // "Everyone", with a case-sensitive comparison. Returns 0 if Users.xml is missing, has
            // no users, or has no such user. A non-numeric Id throws at Convert.ToInt32.
            XmlNodeList nodeList = GetXMLNodeList(UsersFile, "/DataRoot/User");

            int intFamilyID = 0;
            if (nodeList != null)
            {
                int intNodeCount = nodeList.Count;
                if (intNodeCount > 0)
                {
                    for (int i = 0; i < intNodeCount; i++)
                    {
                        XmlElement xEleUserNode = (XmlElement)nodeList.Item(i);
                        if (xEleUserNode.GetElementsByTagName("UserName").Item(0).InnerText == "Everyone")
                        {
                            intFamilyID = Convert.ToInt32(xEleUserNode.GetAttribute("Id"));
                            break;
                        }
                    }
                }
            }
            return intFamilyID;
        }

        public static bool IsProcessRunning(string processName)
        {
            string newProcessName = processName.ToLower();
            bool IsRunning = false;
            // GetProcessesByName matches the process name without its ".exe" extension. Callers
            // should pass, for example, "notepad" rather than "notepad.exe".
            Process[] processes = Process.GetProcessesByName(newProcessName);
            if (processes.Length >= 1)
            {
                IsRunning = true;
            }
            return IsRunning;
        }

        public static string CreateSampleDataRoot()
        {
            StringBuilder oStrBuilder = new StringBuilder();
            // An empty DataRoot that declares the xsi and xsd namespaces. Unlike
            // GetDefaultXMLData, it carries no Version attribute and ends with no declared
            // encoding beyond utf-8.
            oStrBuilder.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?><DataRoot xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" >");
            oStrBuilder.Append("</DataRoot>");
            return oStrBuilder.ToString();
        }

        public static void CreateExternalResourcesForSmartlet(Stream stream, string filename)
        {
            // Copies the source stream to a new or truncated file in 200-byte chunks until Read
            // returns 0. Only the bytes actually read are written, so the last partial chunk is
            // not padded. The source stream is left open for the caller.
            const int size = 200;
            byte[] bytes = new byte[size];
            using (FileStream fs = new FileStream(filename, FileMode.Create))
            {
                int read;
                while ((read = stream.Read(bytes, 0, bytes.Length)) > 0)
                    fs.Write(bytes, 0, read);
            }
        }

        public static void CreateExternalResourceImagesForSmartlet(Stream stream, string filename)
        {
            // Decodes the stream as a System.Drawing bitmap and saves it to filename. An
            // undecodable stream throws from the Bitmap constructor, and this method does not
            // catch it.
            System.Drawing.Image image = new System.Drawing.Bitmap(stream);
            image.Save(filename);
        }
        #endregion
    }
}
