using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using System.Printing;
using MivoNo.UserControls.WPF.Print.BusinessObjects;
using System.Xml.Serialization;

/****************************************************************************
 * This file has all the data operations (read and write) for Print Preferences.(Common code for WIn7 and WIN8)
 * It takes care of any exceptions that might be raised while reading and writing that
 * might potentially affect other applications and keeps the
 * user experience from spoiling. 
 * Also, it does not affects the main lib code in anyway
 * ************************************************************************/
/*************************************************************
 *This file takes care of calling necessary methods to save and read print preferrences for Applications.
 ****************************************************************/
namespace MivoNo.UserControls.WPF.Print.Classes
{
    /// <summary>
    /// This is the application printing preferences data layer class.
    /// the data operations function is responsible for interacting with the 
    /// data layer functions and write/read the print preferences data.
    /// If there are any exceptions raised or no data present, then the default data
    /// is retreived from the data layer
    /// </summary>
    class DataLayer
    {
        /// <summary>
        /// tHis is the data layer object
        /// </summary>
        private DataOperations dataOperations;
        /// <summary>
        /// parameter less constructor
        /// </summary>
        public DataLayer()
        {
            // Constructing a DataLayer always creates and initializes its own DataOperations
            // instance.
            this.dataOperations = new DataOperations();

            //initialize data layer
            this.dataOperations.Initialize();
        }


        /// <summary>
        /// This function is responsible for saving application specific preferences.
        /// The application specific settings are stored in the 
        /// hkey_current_user under software/name of the application/printpreferences/name of the user sid/
        /// </summary>
        /// <param name="applicationId">the application id</param>
        /// <param name="applicationName">the application name</param>
        internal void SaveApplicationPrintPreferences(string applicationId, string applicationName)
        {
            //convert from printing preferences from lib to 
            //printing preference that app wants to print with
            PrintingPreferences printingPreference = Conversion.ConvertToPrintingPreference();

            //convert the printing preferences to preference that will save it into the registry
            PrintingPreferencesData preferencesData =
                Conversion.ConvertToPrintingPreferenceData(printingPreference, applicationId, applicationName);

            //write print setting
            this.dataOperations.WriteApplicationPrintSetting(preferencesData, applicationId, applicationName);
        }

        /// <summary>
        /// This function is responsible for retrieving application specific preferences.
        /// First we check if the registry is present and then if the data is present for that
        /// particular user. If none of these is present, then the default printing preferences
        /// are returned. 
        /// </summary>
        /// <param name="applicationId">the application id</param>
        /// <param name="applicationName">the application name</param>
        /// <returns>the printing preferrences object</returns>
        internal PrintingPreferences GetApplicationPrintPreferences(string applicationId,string applicationName)
        {
            //read the print setting
            PrintingPreferencesData printPreferenceData =  this.dataOperations.ReadApplicationPrintSetting(applicationId, applicationName);

            //convert this to printing preferrence
            return Conversion.ConvertToPrintingPreferences(printPreferenceData);
        }

        /// <summary>
        /// This function returns the preferred paper sizes
        /// </summary>
        /// <returns>preferred paper size</returns>
        internal List<PageMediaSize> GetPreferredPaperSize()
        {
            //return the preferred paper size
            return this.dataOperations.GetPreferredPaperSizes();
        }

        /// <summary>
        /// This function returns the north america paper size
        /// </summary>
        /// <returns>paper size north america</returns>
        internal List<PageMediaSize> GetNorthAmericaPaperSizes()
        {
            //return the north america paper size
            return this.dataOperations.GetNorthAmericaPaperSizes();
        }
    }
}
