/*
 * Looks up a localized string by ID in file-based Importer resources under the application's
 * StringTables folder, using the current thread's UI culture.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Resources;

namespace Importer
{
    internal class StringResourceFileReader
    {
        #region Methods
        
        public static string Read (String ResourceID)
        {
            ResourceManager manager;
            CultureInfo cultureInfo;
            string resourcePath;

            resourcePath = AppDomain.CurrentDomain.BaseDirectory;
            // A new manager is built on every call, reading Importer.resources files and their
            // culture-specific variants from the StringTables folder under the application base
            // directory.
            manager = ResourceManager.CreateFileBasedResourceManager("Importer", resourcePath+"StringTables", null);
            cultureInfo = Thread.CurrentThread.CurrentUICulture;
            
            // Falls back through parent cultures to the neutral file and returns null for an ID
            // that none of them contains.
            return manager.GetString (ResourceID,cultureInfo);
        }
        #endregion;
    }
}
