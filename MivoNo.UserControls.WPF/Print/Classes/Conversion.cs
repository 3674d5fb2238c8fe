using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Collections.ObjectModel;
using System.Printing;
using System.IO;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml;
using MivoNo.UserControls.WPF.Print.BusinessObjects;
using System.Globalization;

namespace MivoNo.UserControls.WPF.Print.Classes
{
    /// <summary>
    /// Converts printing preferences between the print system's types, stored string settings and
    /// XML, and builds enum lists, page-size labels, print tickets and bitmaps for the print UI.
    /// </summary>
    static class Conversion
    {
        #region EnumConversion

        /// <summary>
        /// Converts an Enumeration collection to a collection of Strings
        /// </summary>
        /// <typeparam name="T">Enumeration Type</typeparam>
        /// <returns>Returns an observable collection of type string</returns>
        internal static ObservableCollection<string> ConvertEnumToCollectionOfStrings<T>()
        {
            //Get all the names from the enum using the Enum.GetNames method.
            //Tranform the Enum values to a ObservableCollection and return it
            return GetGenericCollectionOfStrings<T>();
        }

        /// <summary>
        /// Builds the list of names for enum T in order of numeric value, starting at 0.
        /// </summary>
        private static ObservableCollection<string> GetGenericCollectionOfStrings<T>()
        {
            ObservableCollection<string> arrayList = new ObservableCollection<string>();

            //Get all the names from the enum using the Enum.GetNames method
            Array enumValues = Enum.GetNames(typeof(T));
            int i = 0;

            //Transfrom the Enum values and store it in an arraylist
            if (enumValues != null)
            {
                foreach (string value in enumValues)
                {
                    // Each name is looked up by the counter used as a numeric value, so the list
                    // matches the declared names only when T's values run 0, 1, 2 … without gaps.
                    // A position with no matching value adds null.
                    arrayList.Add(Enum.GetName(typeof(T), i));
                    i++;
                }
            }

            //Return the arraylist
            return arrayList;
        }


        /// <summary>
        /// Converts an Enumeration collection to an ObservableCollection
        /// of type Enumeration
        /// </summary>
        /// <typeparam name="T">Enumeration Type</typeparam>
        /// <returns>Returns an observable collection of type Enumeration</returns>
        internal static ObservableCollection<T> ConvertEnumToCollectionOfTee<T>()
        {
            //Get represented values of the type from the Enum.GetValues method.
            //Transform the values to a ObservableCollection and return it
            return GetGenericCollectionOfTee<T>();
        }

        /// <summary>
        /// Returns every value of enum T in the order Enum.GetValues gives, which is sorted by
        /// numeric value.
        /// </summary>
        private static ObservableCollection<T> GetGenericCollectionOfTee<T>()
        {
            ObservableCollection<T> arrayList = new ObservableCollection<T>();

            //Get represented values from the Enum.GetValues method
            Array enumValues = Enum.GetValues(typeof(T));
            int i = 0;

            //Transfrom the values and store it in an arraylist
            if (enumValues != null)
            {
                foreach (T value in enumValues)
                {
                    arrayList.Add(value);
                    i++;
                }
            }

            //Return the arraylist
            return arrayList;
        }
        #endregion

        #region NativeToApplicationConversion
        /// <summary>
        /// Flattens print-system preferences into strings for storage. Printer and PaperMediaSize
        /// must be non-null, because both are dereferenced without a check.
        /// </summary>
        internal static PrintingPreferencesData ConvertToPrintingPreferenceData(PrintingPreferences preferences, string applicationId, string applicationName)
        {
            PrintingPreferencesData preferencesData = new PrintingPreferencesData();

            preferencesData.ApplicationId = applicationId;
            preferencesData.ApplicationName = applicationName;

            preferencesData.Printer = preferences.Printer.FullName.ToString();
            preferencesData.Orientation = preferences.PrintOrientation.ToString();
            preferencesData.Finishing = preferences.Duplexing.ToString();
            preferencesData.PrintCopies = Convert.ToString(preferences.PrintCopies);
            // A custom or driver-specific size has no name. It is stored as "Unknown" so that the
            // stored text is never empty.
            if (preferences.PaperMediaSize.PageMediaSizeName != null)
            {
                preferencesData.PaperMediaSize = preferences.PaperMediaSize.PageMediaSizeName.ToString();
            }
            else
            {
                preferencesData.PaperMediaSize = PageMediaSizeName.Unknown.ToString(); ;
            }
            // Only values above AutoSelect are kept as they are. AutoSelect itself and anything
            // below it, including an unset zero, are stored as "AutoSelect".
            if (preferences.InputTray > InputBin.AutoSelect)
            {
                preferencesData.PaperSource = preferences.InputTray.ToString();
            }
            else
            {
                preferencesData.PaperSource = InputBin.AutoSelect.ToString();
            }
            // An Unknown or unset quality is stored as "Normal" so that it reads back as a usable
            // setting.
            if (preferences.PrintQuality > OutputQuality.Unknown)
            {
                preferencesData.PrintQuality = preferences.PrintQuality.ToString();
            }
            else
            {
                preferencesData.PrintQuality = OutputQuality.Normal.ToString();
            }
            // An Unknown or unset media type is stored as "Plain".
            if (preferences.PaperMediaType > PageMediaType.Unknown)
            {
                preferencesData.PaperType = preferences.PaperMediaType.ToString();
            }
            else
            {
                preferencesData.PaperType = PageMediaType.Plain.ToString();
            }

            return preferencesData;
        }
        #endregion

        #region ApplicationToNativeConvertion
        /// <summary>
        /// Builds print-system preferences from the current selections in the NativePrintSupport
        /// singleton. Any setting whose list is empty or whose index is -1 keeps its type default.
        /// </summary>
        internal static PrintingPreferences ConvertToPrintingPreference()
        {
            //Get NativePrintSupport object from which the Printing Preferences are collected
            NativePrintSupport nativePrintSupport = NativePrintSupport.Instance;

            //Create a PrintingPreference object with a set of preferences
            PrintingPreferences preferences = new PrintingPreferences();

            preferences.PrintCopies = nativePrintSupport.CopiesToBePrinted;

            // ElementAt throws if the index is past the end of the list. Because of this, only the
            // -1 "nothing selected" case is guarded here.
            if (nativePrintSupport.NativePrintersCollection != null && nativePrintSupport.SelectedPrinterIndex != -1)
            {
                preferences.Printer = nativePrintSupport.NativePrintersCollection.ElementAt<PrintQueue>(nativePrintSupport.SelectedPrinterIndex);
            }

            preferences.PaperMediaSize = nativePrintSupport.SelectedPageMediaSize;

            if (nativePrintSupport.InputTrayCollection.Count > 0 && nativePrintSupport.SelectedPrinterIndex != -1)
            {
                // ElementAtOrDefault yields the enum's zero value when the index is out of range,
                // instead of throwing.
                preferences.InputTray = nativePrintSupport.InputTrayCollection.ElementAtOrDefault<InputBin>(nativePrintSupport.SelectedInputBinIndex);
            }

            if (nativePrintSupport.PageMediaTypeCollection.Count > 0 && nativePrintSupport.SelectedPageMediaTypeIndex != -1)
            {
                preferences.PaperMediaType = nativePrintSupport.PageMediaTypeCollection.ElementAtOrDefault<PageMediaType>(nativePrintSupport.SelectedPageMediaTypeIndex);
            }

            if (nativePrintSupport.PrintQualityCollection.Count > 0 && nativePrintSupport.SelectedPrintQualityIndex != -1)
            {
                preferences.PrintQuality = nativePrintSupport.PrintQualityCollection.ElementAtOrDefault<OutputQuality>(nativePrintSupport.SelectedPrintQualityIndex);
            }
            // Two-sided printing pairs portrait with long-edge binding and landscape with
            // short-edge binding. If neither orientation flag is set, both orientation and
            // duplexing keep their defaults.
            if (nativePrintSupport.IsPrintingDuplex)
            {
                if (nativePrintSupport.IsOrientationPortrait)
                {
                    preferences.PrintOrientation = PageOrientation.Portrait;
                    preferences.Duplexing = Duplexing.TwoSidedLongEdge;
                }
                else if (nativePrintSupport.IsOrientationLandscape)
                {
                    preferences.PrintOrientation = PageOrientation.Landscape;
                    preferences.Duplexing = Duplexing.TwoSidedShortEdge;
                }
            }
            else
            {
                if (nativePrintSupport.IsOrientationLandscape)
                {
                    preferences.PrintOrientation = PageOrientation.Landscape;
                }
                else if (nativePrintSupport.IsOrientationPortrait)
                {
                    preferences.PrintOrientation = PageOrientation.Portrait;
                }
                // One-sided is always set when not duplexing, even when no orientation flag is
                // set.
                preferences.Duplexing = Duplexing.OneSided;
            }

            return preferences;

        }


        #endregion

        #region ApplicationToXmlElement
        /// <summary>
        /// Converts an application specific printing preferences to Xml element
        /// </summary>
        /// <param name="xmlDocument">Xml document</param>
        /// <param name="preferences">Application specific printing preferences</param>
        /// <returns>Returns xml element, representing the application specific printing preferences</returns>
        internal static XmlElement ConvertToXmlElement(ref XmlDocument xmlDocument, PrintingPreferencesData preferences)
        {
            //Create an Xml element with Application tag and Id attribute
            XmlElement appElement = xmlDocument.CreateElement("Application");
            // Id and Name identify which application owns this block of preferences in the shared
            // document.
            appElement.SetAttribute("Id", preferences.ApplicationId);
            appElement.SetAttribute("Name", preferences.ApplicationName);

            //Create an Xml element containing printer element
            XmlElement printerElement = xmlDocument.CreateElement("Printer");
            printerElement.InnerText = preferences.Printer;

            //Create an Xml element containing paper size element
            XmlElement paperSizeElement = xmlDocument.CreateElement("PaperSize");
            paperSizeElement.InnerText = preferences.PaperMediaSize;

            //Create an Xml element containing print quality element
            XmlElement printQualityElement = xmlDocument.CreateElement("PrintQuality");
            printQualityElement.InnerText = preferences.PrintQuality;

            //Create an Xml element containing print copies element
            XmlElement printCopiesElement = xmlDocument.CreateElement("PrintCopies");
            printCopiesElement.InnerText = preferences.PrintCopies.ToString();

            //Create an Xml element containing paper source element
            XmlElement paperSourceElement = xmlDocument.CreateElement("PaperSource");
            paperSourceElement.InnerText = preferences.PaperSource;

            //Create an Xml element containing paper type element
            XmlElement paperTypeElement = xmlDocument.CreateElement("PaperType");
            paperTypeElement.InnerText = preferences.PaperType;

            //Create an Xml element containing orientationelement
            XmlElement orientationElement = xmlDocument.CreateElement("Orientation");
            orientationElement.InnerText = preferences.Orientation;

            //Create an Xml element containing finishing element
            XmlElement finishingElement = xmlDocument.CreateElement("Finishing");
            finishingElement.InnerText = preferences.Finishing;

            //Append the elements by preserving the order of their occurence.
            appElement.AppendChild(printerElement);
            // ConvertToPrintingPreferencesData reads the children by name, so the order here only
            // affects the layout of the saved XML.
            appElement.AppendChild(paperSizeElement);
            appElement.AppendChild(printQualityElement);
            appElement.AppendChild(printCopiesElement);
            appElement.AppendChild(paperSourceElement);
            appElement.AppendChild(paperTypeElement);
            appElement.AppendChild(orientationElement);
            appElement.AppendChild(finishingElement);

            return appElement;

        }

        #endregion

        #region XmlToApplicationConversion

        /// <summary>
        /// Converts an Xml element containing queried printing preferences
        /// to application specific printing data
        /// </summary>
        /// <param name="rawData">Xml element with queried document</param>
        /// <returns>Returns application specific printing data</returns>
        internal static PrintingPreferencesData ConvertToPrintingPreferencesData(XmlElement rawData)
        {
            // A null element yields null rather than an empty object, so callers can tell "not
            // stored" apart from "stored".
            PrintingPreferencesData preferencesData = null;
            if (rawData != null)
            {
                preferencesData = new PrintingPreferencesData();

                preferencesData.ApplicationId = rawData.GetAttribute("Id");
                preferencesData.ApplicationName = rawData.GetAttribute("Name");

                // SelectSingleNode returns null when a child is missing. Every child element must
                // therefore be present, or reading InnerText throws NullReferenceException.
                XmlElement printerTag = (XmlElement)rawData.SelectSingleNode("Printer");
                preferencesData.Printer = printerTag.InnerText;

                XmlElement paperSizeTag = (XmlElement)rawData.SelectSingleNode("PaperSize");
                preferencesData.PaperMediaSize = paperSizeTag.InnerText;

                XmlElement printQualityTag = (XmlElement)rawData.SelectSingleNode("PrintQuality");
                preferencesData.PrintQuality = printQualityTag.InnerText;

                XmlElement copyCountTag = (XmlElement)rawData.SelectSingleNode("PrintCopies");
                preferencesData.PrintCopies = copyCountTag.InnerText;

                XmlElement inputBinTag = (XmlElement)rawData.SelectSingleNode("PaperSource");
                preferencesData.PaperSource = inputBinTag.InnerText;

                XmlElement paperTypeTag = (XmlElement)rawData.SelectSingleNode("PaperType");
                preferencesData.PaperType = paperTypeTag.InnerText;

                XmlElement orientationTag = (XmlElement)rawData.SelectSingleNode("Orientation");
                preferencesData.Orientation = orientationTag.InnerText;

                XmlElement duplexTag = (XmlElement)rawData.SelectSingleNode("Finishing");
                preferencesData.Finishing = duplexTag.InnerText;
            }
            return preferencesData;
        }

        /// <summary>
        /// Converts an application specific printing preferences to a native printing preferences  
        /// </summary>
        /// <param name="preferencesData">Application specific printing preference.</param>
        /// <returns>Returns native printing preferences , mapped from the application specific preference</returns>
        internal static PrintingPreferences ConvertToPrintingPreferences(PrintingPreferencesData preferencesData)
        {
            // Null input gives null output. Each enum field falls back to a default when its
            // stored text is not a defined name.
            PrintingPreferences printingPreferences = null;
            if (preferencesData != null)
            {
                printingPreferences = new PrintingPreferences();
                // Enum.IsDefined matches names case-sensitively, even though Parse below ignores
                // case. Text stored in a different case is therefore replaced by the fallback
                // value.
                if (Enum.IsDefined(typeof(InputBin), preferencesData.PaperSource))
                {
                    printingPreferences.InputTray = (InputBin)Enum.Parse(typeof(InputBin), preferencesData.PaperSource, true);
                }
                else
                {
                    printingPreferences.InputTray = InputBin.AutoSelect;
                }
                if (Enum.IsDefined(typeof(Duplexing), preferencesData.Finishing))
                {
                    printingPreferences.Duplexing = (Duplexing)Enum.Parse(typeof(Duplexing), preferencesData.Finishing, true);
                }
                else
                {
                    printingPreferences.Duplexing = Duplexing.OneSided;
                }
                if (Enum.IsDefined(typeof(PageOrientation), preferencesData.Orientation))
                {
                    printingPreferences.PrintOrientation = (PageOrientation)Enum.Parse(typeof(PageOrientation), preferencesData.Orientation, true);
                }
                else
                {
                    printingPreferences.PrintOrientation = PageOrientation.Portrait;
                }
                if (Enum.IsDefined(typeof(PageMediaType), preferencesData.PaperType))
                {
                    printingPreferences.PaperMediaType = (PageMediaType)Enum.Parse(typeof(PageMediaType), preferencesData.PaperType, true);
                }
                else
                {
                    printingPreferences.PaperMediaType = PageMediaType.Plain;
                }
                if (Enum.IsDefined(typeof(OutputQuality), preferencesData.PrintQuality))
                {
                    printingPreferences.PrintQuality = (OutputQuality)Enum.Parse(typeof(OutputQuality), preferencesData.PrintQuality, true);
                }
                else
                {
                    printingPreferences.PrintQuality = OutputQuality.Normal;
                }

                PrinterLayer printerLayer = PrinterLayer.Instance;
                // The printer is resolved by its full name, and the page size is looked up on that
                // printer. Both are done in PrinterLayer.
                printingPreferences.Printer = printerLayer.GetPrinterByName(preferencesData.Printer);
                printingPreferences.PaperMediaSize = printerLayer.GetPageMediaSize(printingPreferences.Printer, preferencesData.PaperMediaSize);
                // Convert.ToInt32 returns 0 for null and throws FormatException for non-numeric
                // text.
                printingPreferences.PrintCopies = Convert.ToInt32(preferencesData.PrintCopies);
            }
            return printingPreferences;
        }
        #endregion

        #region ObservableCollectionConversion

        /// <summary>
        /// Copies a read-only collection into an ObservableCollection so it can be bound and
        /// changed. A null argument throws.
        /// </summary>
        internal static ObservableCollection<T> ConvertToObservableCollectionOfStrings<T>(ReadOnlyCollection<T> readOnlyCollection)
        {
            //Gets All the Collection Values One by one and add it to the  observable collection
            var oCollection = new ObservableCollection<T>();
            foreach (T item in readOnlyCollection)
            {
                oCollection.Add(item);
            }

            //Returns the Observable collection of Strings
            return oCollection;
        }
        #endregion

        #region UIConversion

        /// <summary>
        /// Converts a PageMediaSize object to a Page Media Size Dimension in mm or inches
        /// </summary>
        /// <param name="pageMediaSize">Page Media Size</param>
        /// <returns>Page Media Size Dimensions as a string</returns>
        internal static string ConvertToPageMediaSizeString(PageMediaSize pageMediaSize, List<PageMediaSize> northAmricanPaperSizes)
        {
            // Metric regions show millimetres and other regions show inches. North American paper
            // names always show inches.
            RegionInfo culture = new RegionInfo(CultureInfo.CurrentCulture.LCID);
            string stringDimention = string.Empty;
            Double correspondingNumericValue = 0;
            string metricWidth = string.Empty;
            if (culture.IsMetric)
            {
                // WPF lengths are in 1/96 inch, so one millimetre is 96 / 25.4 ≈ 3.779 units. For
                // example, an A4 width of 793.7 units gives 210.0 mm.
                correspondingNumericValue = 3.779;

                metricWidth = Application.Current.FindResource("str_Millimeter").ToString();
            }
            else
            {
                // There are 96 units per inch. For example, Letter at 816 × 1056 units shows as
                // 8.5 × 11 inches.
                correspondingNumericValue = 96;

                metricWidth = Application.Current.FindResource("str_Inches").ToString();
            }

            foreach (PageMediaSize paperSize in northAmricanPaperSizes)
            {

                // Names are compared case-insensitively. Reading .Value throws when either size
                // has no name.
                if (paperSize.PageMediaSizeName.Value.ToString().ToUpperInvariant() == pageMediaSize.PageMediaSizeName.Value.ToString().ToUpperInvariant())
                {
                    correspondingNumericValue = 96;
                    metricWidth = Application.Current.FindResource("str_Inches").ToString();
                    break;
                }
            }

            if (correspondingNumericValue != 0 && pageMediaSize.Height != null && pageMediaSize.Width != null)
            {
                // wDouble holds the height and hDouble holds the width. The label prints h before
                // w, so it reads "(width x height unit)".
                double wDouble = Convert.ToDouble(pageMediaSize.Height);
                double hDouble = Convert.ToDouble(pageMediaSize.Width);

                // Values are rounded to one decimal place using banker's rounding, so a value
                // exactly halfway between, such as 8.25, becomes 8.2.
                double w = Math.Round((wDouble / correspondingNumericValue), 1, MidpointRounding.ToEven);
                double h = Math.Round((hDouble / correspondingNumericValue), 1, MidpointRounding.ToEven);
                stringDimention = "(" + h + " x " + w + " " + metricWidth + ")";
            }
            return stringDimention;

        }

        #endregion

        #region End To End Conversion

        /// <summary>
        /// Converts the updated printticket in the printing preference object to the
        /// end to end printticket which would be used to submit to the native print
        /// subsystem that returns a print capa conforming to the printticket
        /// </summary>
        /// <returns>Print Ticket that has the exact print settings</returns>
        internal static PrintTicket ConvertToPrintTicket(PrintTicket printTicket)
        {
            // Copies the current UI selections onto the given ticket and changes it in place. It
            // returns the same instance.
            NativePrintSupport nativePrintSupport = NativePrintSupport.Instance;

            if (nativePrintSupport.CopiesCollection.Count > 0 && nativePrintSupport.SelectedCopyCountIndex != -1)
            {
                // Any setting whose list is empty or has no selection leaves the ticket's existing
                // value untouched.
                printTicket.CopyCount = nativePrintSupport.CopiesCollection.ElementAtOrDefault<Int32>(nativePrintSupport.SelectedCopyCountIndex);
            }

            if (nativePrintSupport.InputTrayCollection.Count > 0 && nativePrintSupport.SelectedInputBinIndex != -1)
            {
                printTicket.InputBin = nativePrintSupport.InputTrayCollection.ElementAtOrDefault<InputBin>(nativePrintSupport.SelectedInputBinIndex);
            }

            if (nativePrintSupport.PrintQualityCollection.Count > 0 && nativePrintSupport.SelectedPrintQualityIndex != -1)
            {
                printTicket.OutputQuality = nativePrintSupport.PrintQualityCollection.ElementAtOrDefault<OutputQuality>(nativePrintSupport.SelectedPrintQualityIndex);
            }

            if (nativePrintSupport.PageMediaSizeCollection.Count > 0 && nativePrintSupport.SelectedPageMediaSizeIndex != -1)
            {
                printTicket.PageMediaSize = nativePrintSupport.PageMediaSizeCollection.ElementAtOrDefault<PageMediaSize>(nativePrintSupport.SelectedPageMediaSizeIndex);
            }

            if (nativePrintSupport.PageMediaTypeCollection.Count > 0 && nativePrintSupport.SelectedPageMediaTypeIndex != -1)
            {
                printTicket.PageMediaType = nativePrintSupport.PageMediaTypeCollection.ElementAtOrDefault<PageMediaType>(nativePrintSupport.SelectedPageMediaTypeIndex);
            }

            // Orientation is always written, and it is Portrait unless landscape is selected.
            printTicket.PageOrientation = (nativePrintSupport.IsOrientationLandscape) ?
                PageOrientation.Landscape : PageOrientation.Portrait;

            return printTicket;
        }
        #endregion

        #region Bitmap Image Conversion

        /// <summary>
        /// Converts the URI  to Bitmap Image
        /// </summary>
        /// <param name="uri">URI</param>
        /// <returns>Bitmap Image</returns>
        internal static BitmapImage ConvertToBitmapImage(Uri uri)
        {
            //Create a new bitmap image
            BitmapImage image = new BitmapImage();

            //Begin the initialization of image
            image.BeginInit();

            //Get the Bitmap from the URI and store it in the cache upon load
            image.CacheOption = BitmapCacheOption.OnLoad;

            //Use a Uri instance to initialize the bitmap from its Uniform Resource Identifier 
            image.UriSource = uri;

            //End the initialization of image
            image.EndInit();

            // OnLoad decodes the whole image during EndInit, so the file or resource is not held
            // open afterwards.
            return image;
        }

        /// <summary>
        /// Re-encodes the source as BMP and decodes it again into a standalone BitmapImage.
        /// imageSource must be a BitmapSource; otherwise the cast gives null and BitmapFrame.Create
        /// throws.
        /// </summary>
        internal static BitmapImage ConvertToBitmapImage(ImageSource imageSource)
        {
            //Create a memory stream object to access the Image Source as stream
            MemoryStream memoryStream = new MemoryStream();

            //Add the image source to BMP encoder
            BitmapEncoder bmpEncoder = new BmpBitmapEncoder();
            bmpEncoder.Frames.Add(BitmapFrame.Create(imageSource as BitmapSource));

            //Save the bitmap encoder to memory stream
            bmpEncoder.Save(memoryStream);

            // The decoder reads from a fresh stream over a copy of the bytes, starting at position
            // 0. The encoder's stream is left at its end after saving.
            MemoryStream mStream = new MemoryStream(memoryStream.ToArray());

            //Create a new bitmap image
            BitmapImage image = new BitmapImage();

            //Begin the initialization of image
            image.BeginInit();

            //Get the Bitmap from the URI and store it in the cache upon load
            image.CacheOption = BitmapCacheOption.OnLoad;

            //Use a memory stream instance to initialize the bitmap 
            image.StreamSource = mStream;

            //Impose the user desired  dpi on image
            image.DecodePixelWidth = Convert.ToInt32(imageSource.Width);
            // Width and Height are in device-independent units but are used here as pixel counts.
            // At 96 DPI the two are equal.
            image.DecodePixelHeight = Convert.ToInt32(imageSource.Height);

            //End the initialization of image
            image.EndInit();

            return image;
        }
        #endregion

        #region Xml Conversion
        /// <summary>
        /// Writes each paper size as a PaperSize element with Name, Width and Height attributes.
        /// Any size with a null name, width or height throws when .Value is read.
        /// </summary>
        internal static XmlElement ConvertToXmlElement(ref XmlDocument xmlDocument, List<PageMediaSize> preferredPapersizes)
        {
            //Create an Xml element with PreferredPaperSizes tag
            XmlElement preferredPaperSizesElement = xmlDocument.CreateElement("PreferredPaperSizes");

            foreach (PageMediaSize mediaSize in preferredPapersizes)
            {
                // Create a new attribute
                XmlAttribute nameAttribute = xmlDocument.CreateAttribute("Name");
                nameAttribute.Value = mediaSize.PageMediaSizeName.Value.ToString();

                XmlAttribute widthAttribute = xmlDocument.CreateAttribute("Width");
                // The numbers are written with the current culture's decimal separator.
                widthAttribute.Value = mediaSize.Width.Value.ToString();

                XmlAttribute heightAttribute = xmlDocument.CreateAttribute("Height");
                heightAttribute.Value = mediaSize.Height.Value.ToString();

                XmlElement paperSize = xmlDocument.CreateElement("PaperSize");
                paperSize.Attributes.Append(nameAttribute);
                paperSize.Attributes.Append(widthAttribute);
                paperSize.Attributes.Append(heightAttribute);

                preferredPaperSizesElement.AppendChild(paperSize);
            }


            //Return the XML element
            return preferredPaperSizesElement;
        }
        #endregion

        #region Unit Conversion

        /// <summary>
        /// Loads the image and reports its size and resolution. The "DIP" outputs actually hold the
        /// pixel counts.
        /// </summary>
        internal static void ConvertToBitmapImageProperties(Uri uri,
             out double widthDIP,
             out double heightDIP,
             out double dpiHorizontal,
             out double dpiVertical)
        {
            BitmapImage bitmapImage = Conversion.ConvertToBitmapImage(uri);
            widthDIP = bitmapImage.PixelWidth;
            heightDIP = bitmapImage.PixelHeight;
            dpiHorizontal = bitmapImage.DpiX;
            dpiVertical = bitmapImage.DpiY;
        }
        #endregion

        #region Print Status Conversion

        /// <summary>
        /// Maps a status name to PrintQueueStatus. Matching is case-sensitive, and unknown or empty
        /// text gives None.
        /// </summary>
        internal static PrintQueueStatus ConvertToPrintQueueStatus(string printStatus)
        {
            PrintQueueStatus printQueueStatus = PrintQueueStatus.None;

            if (Enum.IsDefined(typeof(PrintQueueStatus), printStatus))
            {
                printQueueStatus = (PrintQueueStatus)Enum.Parse(typeof(PrintQueueStatus), printStatus, true);
            }
            return printQueueStatus;
        }
        #endregion
    }
}
