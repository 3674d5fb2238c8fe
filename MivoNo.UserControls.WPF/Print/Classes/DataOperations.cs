using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Globalization;
using System.Xml;
using System.Printing;
using MivoNo.UserControls.WPF.Print.BusinessObjects;

namespace MivoNo.UserControls.WPF.Print.Classes
{
    /// <summary>
    /// Manages the data creation and retrieval for the application
    /// </summary>
    internal class DataOperations
    {
        /// <summary>
        /// The data file lives under the machine-wide common application data folder, so every user
        /// on the machine shares one preferences file.
        /// </summary>
        private static string dataFileLocation = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\PelnoRexData\Smart Printing\Data\XML"; // Daten XML datei
        private static string dataFileName = "PrintingPreferences.xml"; // Dateiname
        private XmlDocument xmlDocument; // datendokument
        /// <summary>
        /// Built from the two static fields at construction, so changing either field after an
        /// instance exists does not move that instance's file.
        /// </summary>
        private string dataLocationFullPath = dataFileLocation + Path.DirectorySeparatorChar + dataFileName; //Dateipfad

        /// <summary>
        /// Starts/ Initializes the Xml Data file.
        /// Check if the file exists.
        /// If the file exists, then read the data from it. If the file is corrupted, delete it and re-create it.
        /// If the file doesn't exist, create a fresh file and read the data from it.
        /// </summary>
        internal void Initialize()
        {
            // A fresh document is needed before CreateFreshXML, which appends its declaration and
            // root to this.xmlDocument.
            this.xmlDocument = new XmlDocument(); // dokument instanziieren
            if (File.Exists(this.dataLocationFullPath)) // check ob datei exsitiert
            {
                try
                {
                    LoadXML(); // wenn vorhanden XML laden
                }
                catch (Exception ex)
                {
                    // Any load failure leaves an empty document here; only an XmlException deletes
                    // and rebuilds the file, so other failures (such as an access error) leave the
                    // instance with no DocumentElement and the getters below would then throw.
                    this.xmlDocument = new XmlDocument();
                    if (ex is XmlException) // wenn datei nicht richtig aufgebaut ist
                    {
                        File.Delete(this.dataLocationFullPath); //löschen
                        // Creating writes the file to disk, and the reload below replaces the
                        // in-memory document with what was actually saved.
                        CreateFreshXML(); // neu erstell
                       LoadXML();
                    }
                }
            }
            else // wenn datei nicht exsitert
            {
                CreateFreshXML(); // neue datei erstellen
                LoadXML(); // datei laden
            }
        }

        /// <summary>
        /// Creates a file with Root, XML Version and Encoding declaration 
        /// </summary>
        private void CreateFreshXML()
        {
            // CreateDirectory creates every missing parent folder, so the first run on a machine
            // works with no folders present.
            if (!Directory.Exists(DataOperations.dataFileLocation)) // wenn user ordner nicht exsitert erstellen
            {
                Directory.CreateDirectory(DataOperations.dataFileLocation);
            }
            XmlDeclaration docDeclaration = this.xmlDocument.CreateXmlDeclaration("1.0", "UTF-8", "yes"); // dokument deklarieren
            XmlElement docRootNode = this.xmlDocument.CreateElement("DataRoot"); // daten root Element mit version anhängen
            docRootNode.SetAttribute("Version", "1.0");
            // The declaration must be appended before the root element, because an XML declaration
            // is only valid as the first node of a document.
            this.xmlDocument.AppendChild(docDeclaration);
            this.xmlDocument.AppendChild(docRootNode);

            //Create the PaperSizes node and add it to the Data Root node
            XmlElement preferredPaperSizeNode = Conversion.ConvertToXmlElement(ref xmlDocument, this.preferredPaperSizeCollection);
            // North American sizes are stored as attribute strings copied straight from the "#$#"
            // list, while preferred sizes go through Conversion, so the two sections are produced
            // differently.
            XmlElement northAmericaPaperSizeNode = GetXmlElementForNorthAmericanPaperSizes(ref xmlDocument);

            docRootNode.AppendChild(preferredPaperSizeNode);
            docRootNode.AppendChild(northAmericaPaperSizeNode);
            // Save overwrites any file at this path.
            this.xmlDocument.Save(dataLocationFullPath); // daten speichern
        }
        
        /// <summary>
        /// Create the NorthAmerican PaperSizes node and add it to the Data Root node
        /// </summary>
        /// <param name="xmlDocument"></param>
        /// <returns></returns>
       private XmlElement GetXmlElementForNorthAmericanPaperSizes(ref XmlDocument xmlDocument)
        {
            XmlElement northAmericaPaperSizeNode = xmlDocument.CreateElement("NorthAmericanPaperSizes");
            foreach (String paperSizeInfo in this.northAmericanPaperSizeCollection)
            {
                // Each entry must hold at least three "#$#"-separated parts, name, width and
                // height, or the indexing below throws IndexOutOfRangeException; for example
                // "NorthAmerica4x6#$#384#$#576" gives Name=NorthAmerica4x6, Width=384, Height=576.
                String[] paperSizes = paperSizeInfo.Split(new string[] { "#$#" }, StringSplitOptions.None);
                XmlAttribute nameAttribute = xmlDocument.CreateAttribute("Name");
                nameAttribute.Value = paperSizes[0];
                XmlAttribute widthAttribute = xmlDocument.CreateAttribute("Width");
                widthAttribute.Value = paperSizes[1];
                XmlAttribute heightAttribute = xmlDocument.CreateAttribute("Height");
                heightAttribute.Value = paperSizes[2];
                XmlElement paperSizeElement = xmlDocument.CreateElement("PaperSize");
                paperSizeElement.Attributes.Append(nameAttribute);
                paperSizeElement.Attributes.Append(widthAttribute);
                paperSizeElement.Attributes.Append(heightAttribute);
                northAmericaPaperSizeNode.AppendChild(paperSizeElement);
            }
            return northAmericaPaperSizeNode;
        }
        
        /// <summary>
        /// Loads the XML file
        /// </summary>
        private void LoadXML()
        {
            XmlTextReader xmlReader = new XmlTextReader(this.dataLocationFullPath);

            try
            {
                // An XmlDataDocument is loaded here rather than a plain XmlDocument; it derives
                // from XmlDocument, so the field type still fits.
                this.xmlDocument = new XmlDataDocument();
                this.xmlDocument.Load(xmlReader);
            }
            finally
            {
                // The reader is closed even when Load throws, so the file is not held open when
                // Initialize deletes it after an XmlException.
                xmlReader.Close();
            }
        }

        /// <summary>
        /// Write Application PrintSetting into the print xml file
        /// </summary>
        /// <param name="preferences"></param>
        /// <param name="applicationId"></param>
        internal void WriteApplicationPrintSetting(PrintingPreferencesData preferences, string applicationId, string applicationName)
         {
            XmlElement applicationPrintSettingNode = Conversion.ConvertToXmlElement(ref this.xmlDocument, preferences);
            // The lookup runs before the null check below, which is fine because it returns null
            // itself when there is no document or root.
            XmlElement existingApplicationNode = GetXMLElementByApplicationAttributes(applicationId, applicationName);

            if (this.xmlDocument != null && this.xmlDocument.DocumentElement != null )
            {
                //Replace the xml element if it already exists
                if (existingApplicationNode != null)
                {
                    // Replacing in place keeps one Application element per Id/Name pair and keeps
                    // its position among the root's children.
                    this.xmlDocument.DocumentElement.ReplaceChild(applicationPrintSettingNode, existingApplicationNode);
                }
                //Otherwise add a fresh element
                else
                {
                    this.xmlDocument.DocumentElement.AppendChild(applicationPrintSettingNode);
                }
                // Every write saves the whole document to disk at once.
                this.xmlDocument.Save(this.dataLocationFullPath);
            }
        }

        /// <summary>
        /// Read Application PrintSettings (if exists) from XML 
        /// </summary>
        /// <param name="applicationId"></param>
        /// <param name="applicationName"></param>
        /// <returns></returns>
        internal PrintingPreferencesData ReadApplicationPrintSetting(string applicationId, string applicationName)
        {
            XmlElement existingApplicationNode = GetXMLElementByApplicationAttributes(applicationId, applicationName);
            return Conversion.ConvertToPrintingPreferencesData(existingApplicationNode);
        }

        /// <summary>
        /// Retrieve an xml element corresponding to the application with the given ID and name from the Xml document.
        /// </summary>
        /// <param name="applicationId"></param>
        /// <param name="applicationName"></param>
        /// <returns></returns>
        private XmlElement GetXMLElementByApplicationAttributes(string applicationId, string applicationName)
        {
            if (this.xmlDocument != null && this.xmlDocument.DocumentElement != null)
            {
                // A null id or name is matched as an empty string, so null and "" find the same
                // element.
                string id = applicationId ?? string.Empty;
                string name = applicationName ?? string.Empty;
                // Application elements are only searched for under a "DataRoot" root; a file with
                // any other root name never matches.
                if (this.xmlDocument.DocumentElement.Name == "DataRoot")
                {
                    foreach (XmlNode childNode in this.xmlDocument.DocumentElement.ChildNodes)
                    {
                        XmlElement applicationElement = childNode as XmlElement;
                        // Both Id and Name must be present and equal; the first match in document
                        // order is returned and any later duplicates are ignored.
                        if (applicationElement != null && applicationElement.Name == "Application"
                            && applicationElement.HasAttribute("Id") && applicationElement.GetAttribute("Id") == id
                            && applicationElement.HasAttribute("Name") && applicationElement.GetAttribute("Name") == name)
                        {
                            return applicationElement;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Retrieve the Preferred paper sizes from the Xml Document
        /// </summary>
        /// <returns></returns>
        internal List<PageMediaSize> GetPreferredPaperSizes()
        {
            List<PageMediaSize> paperSizeList = new List<PageMediaSize>();
            // Throws NullReferenceException if Initialize was not called or left the document
            // without a root element.
            XmlElement preferredPaperSizeNode = this.xmlDocument.DocumentElement.SelectSingleNode("/DataRoot/PreferredPaperSizes") as XmlElement;
            if (preferredPaperSizeNode != null)
            {
                // The absolute XPath searches from the document root, not from the node just
                // found, so it would also match PaperSize elements in any other
                // PreferredPaperSizes section directly under DataRoot.
                XmlNodeList preferredSizeList = preferredPaperSizeNode.SelectNodes("/DataRoot/PreferredPaperSizes/PaperSize");
                paperSizeList = GetPaperSizes(preferredSizeList, CultureInfo.CurrentCulture);
            }
            //The paper size node isn't there
            else
            {
                // A file missing this section is repaired with the default preferred sizes and
                // saved, so the next read finds it.
                XmlElement preferredPaperSizeElement = Conversion.ConvertToXmlElement(ref this.xmlDocument, this.preferredPaperSizeCollection);
                this.xmlDocument.DocumentElement.AppendChild(preferredPaperSizeElement);

                //Save it only if it doesn't already exist
                this.xmlDocument.Save(this.dataLocationFullPath);
                preferredPaperSizeNode = this.xmlDocument.DocumentElement.SelectSingleNode("/DataRoot/PreferredPaperSizes") as XmlElement;
                if (preferredPaperSizeNode != null)
                {
                    XmlNodeList preferredSizeList = preferredPaperSizeNode.SelectNodes("/DataRoot/PreferredPaperSizes/PaperSize");
                    paperSizeList = GetPaperSizes(preferredSizeList, CultureInfo.CurrentCulture);
                }
            }
            return paperSizeList;
        }

        /// <summary>
        /// Retrieve the North American paper sizes from the Xml Document
        /// </summary>
        /// <returns></returns>
        internal List<PageMediaSize> GetNorthAmericaPaperSizes()
        {
            List<PageMediaSize> paperSizeList = new List<PageMediaSize>();
            XmlElement northAmericanPaperSizeNode = this.xmlDocument.DocumentElement.SelectSingleNode("/DataRoot/NorthAmericanPaperSizes") as XmlElement;
            if (northAmericanPaperSizeNode != null)
            {
                XmlNodeList preferredSizeList = northAmericanPaperSizeNode.SelectNodes("/DataRoot/NorthAmericanPaperSizes/PaperSize");
                paperSizeList = GetPaperSizes(preferredSizeList, CultureInfo.InvariantCulture);
            }
            //In case the paper size node isn't there
            else
            {
                // As with the preferred sizes, a missing section is rebuilt from the built-in list
                // and saved before being read back.
                XmlElement northAmericaPaperSizeElement = GetXmlElementForNorthAmericanPaperSizes(ref this.xmlDocument);
                this.xmlDocument.DocumentElement.AppendChild(northAmericaPaperSizeElement);

                //Save it only if it doesn't already exist
                this.xmlDocument.Save(this.dataLocationFullPath);
                northAmericanPaperSizeNode = this.xmlDocument.DocumentElement.SelectSingleNode("/DataRoot/NorthAmericanPaperSizes") as XmlElement;
                if (northAmericanPaperSizeNode != null)
                {
                    XmlNodeList preferredSizeList = northAmericanPaperSizeNode.SelectNodes("/DataRoot/NorthAmericanPaperSizes/PaperSize");
                    paperSizeList = GetPaperSizes(preferredSizeList, CultureInfo.InvariantCulture);
                }
            }
            return paperSizeList;
        }

        /// <summary>
        /// Converts the XmlNodeList into a Paper Size Collection
        /// </summary>
        /// <param name="paperSizeList"></param>
        /// <param name="numberFormat">The culture the section's numbers were written in: the current one
        /// for the preferred sizes, which Conversion writes, and the invariant one for the built-in
        /// North American sizes.</param>
        /// <returns></returns>
        private List<PageMediaSize> GetPaperSizes(XmlNodeList paperSizeList, IFormatProvider numberFormat)
        {
            List<PageMediaSize> paperSizeCollection = new List<PageMediaSize>();
            if (paperSizeList != null)
            {
                // The foreach casts every node to XmlElement; the XPath selects only PaperSize
                // elements, so the cast holds.
                foreach (XmlElement paperSize in paperSizeList)
                {
                    try
                    {
                        string paperSizeName = paperSize.GetAttribute("Name");
                        string paperSizeWidth = paperSize.GetAttribute("Width");
                        string paperSizeHeight = paperSize.GetAttribute("Height");
                        double convertedWidth = Convert.ToDouble(paperSizeWidth, numberFormat);
                        double convertedHeight = Convert.ToDouble(paperSizeHeight, numberFormat);
                        // Sizes with a zero or negative dimension are skipped without an error.
                        if (convertedWidth > 0 && convertedHeight > 0)
                        {
                            // The name must match a PageMediaSizeName member, ignoring case; an
                            // unknown name throws and that entry is skipped by the catch below.
                            PageMediaSizeName convertedMediaSizeName = (PageMediaSizeName)Enum.Parse(typeof(PageMediaSizeName), paperSizeName, true);
                            PageMediaSize convertedPageMediaSize = new PageMediaSize(convertedMediaSizeName,
                                                                                 convertedWidth,
                                                                                 convertedHeight);
                            paperSizeCollection.Add(convertedPageMediaSize);
                        }
                    }
                    catch(Exception)
                    {
                        //No processing needed
                    }
                }
            }
            return paperSizeCollection;
        }

        /// <summary>
        /// Collection of the Preferred print Paper Sizes supported by the printer (also the phone layout)
        /// </summary>
        private List<PageMediaSize> preferredPaperSizeCollection = new List<PageMediaSize>()
        {
            new PageMediaSize(PageMediaSizeName.NorthAmerica4x6, 384, 576),
            new PageMediaSize(PageMediaSizeName.NorthAmerica5x7, 480, 672), //nicht drucker pixel, mediasize der oberfläche
            new PageMediaSize(PageMediaSizeName.ISOA4, 793.7007874015748, 1122.5196850393702), //ISOA4 793.7007874015748 1122.5196850393702
            new PageMediaSize(PageMediaSizeName.NorthAmericaLetter, 816, 1056) //NorthAmericaLetter 816 1056
        };

        /// <summary>
        /// Collection of the North American print paper sizes supported by the printer
        /// </summary>
        private List<string> northAmericanPaperSizeCollection = new List<string>()
        {
            "NorthAmericaLetter#$#816#$#1056",
            "NorthAmericaLetterExtra#$#912#$#1152",
            "NorthAmericaLetterPlus#$#816#$#1218.14173228346",
            "NorthAmericaLetterRotated#$#1056#$#816",
            "NorthAmericaLegal#$#816#$#1344",
            "NorthAmericaLegalExtra#$#912#$#1440",
            "NorthAmericaTabloid#$#1056#$#1632",
            "NorthAmericaTabloidExtra#$#1123#$#1728",
            "NorthAmericaExecutive#$#695.811023622047#$#1008",
            "NorthAmericaStatement#$#528#$#816",
            "NorthAmericaQuarto#$#812.59842519685#$#1039.37007874016",
            "NorthAmericaNote#$#816#$#1056",
            "NorthAmericaSuperA#$#857.952755905512#$#1345.51181102362",
            "NorthAmericaSuperB#$#1152.75590551181#$#1840.62992125984",
            "NorthAmerica4x6#$#384#$#576",
            "NorthAmerica4x8#$#384#$#768",
            "NorthAmerica5x7#$#480#$#672",
            "NorthAmerica8x10#$#768#$#960",
            "NorthAmerica9x11#$#864#$#1056",
            "NorthAmerica10x12#$#960#$#1152",
            "NorthAmerica10x11#$#960#$#1056",
            "NorthAmerica10x14#$#960#$#1344",
            "NorthAmerica11x17#$#1056#$#1632",
            "NorthAmerica14x17#$#1344#$#1632",
            "NorthAmericaCSheet#$#1632#$#2112",
            "NorthAmericaDSheet#$#2112#$#3264",
            "NorthAmericaESheet#$#3264#$#4224",
            "NorthAmericaNumber9Envelope#$#371.905511811024#$#851.905511811024",
            "NorthAmericaNumber10Envelope#$#395.716535433071#$#912",
            "NorthAmericaNumber10EnvelopeRotated#$#912#$#395.716535433071",
            "NorthAmericaNumber11Envelope#$#432#$#995.905511811024",
            "NorthAmericaNumber12Envelope#$#455.811023622047#$#1056",
            "NorthAmericaNumber14Envelope#$#480#$#1104",
            "NorthAmericaMonarchEnvelope#$#371.905511811024#$#720",
            "NorthAmericaPersonalEnvelope#$#347.716535433071#$#624",
            "NorthAmericaGermanStandardFanfold#$#816#$#1152",
            "NorthAmericaGermanLegalFanfold#$#816#$#1248",
            "NorthAmericaArchitectureESheet#$#3456#$#4608",
            "NorthAmericaArchitectureDSheet#$#2304#$#3456",
            "NorthAmericaArchitectureCSheet#$#1728#$#2304",
            "NorthAmericaArchitectureBSheet#$#1152#$#1728",
            "NorthAmericaArchitectureASheet#$#864#$#1152"
        };
    }
}
