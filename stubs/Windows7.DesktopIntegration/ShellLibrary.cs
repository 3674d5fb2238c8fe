// Stand-in for ShellLibrary of the Windows 7 desktop integration library (Windows7.DesktopIntegration.dll),
// which wraps the shell's IShellLibrary. A library is its *.library-ms XML file: each
// <searchConnectorDescription> holds one folder in <simpleLocation><url> (a path or
// "knownfolder:{id}"), and the one marked <isDefaultSaveLocation> is where new files go.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;

namespace Windows7.DesktopIntegration
{
    public class ShellLibrary
    {
        private readonly XmlDocument document;
        private readonly bool isWritable;

        private ShellLibrary(string fullName, XmlDocument document, bool isWritable)
        {
            FullName = fullName;
            this.document = document;
            this.isWritable = isWritable;
        }

        /// <summary>Reads the library file; only a library loaded writable can be changed.</summary>
        public static ShellLibrary Load(string path, bool isWritable)
        {
            XmlDocument document = new XmlDocument();
            document.Load(path);
            return new ShellLibrary(Path.GetFullPath(path), document, isWritable);
        }

        /// <summary>The library's display name, the file name without ".library-ms".</summary>
        public string Name
        {
            get { return Path.GetFileNameWithoutExtension(FullName); }
        }

        /// <summary>The path of the library file.</summary>
        public string FullName { get; private set; }

        /// <summary>The folder marked as the default save location, or "" when none is.</summary>
        public string DefaultSaveFolder
        {
            get
            {
                foreach (XmlElement connector in Connectors())
                {
                    if (string.Equals(ChildText(connector, "isDefaultSaveLocation"), "true", StringComparison.OrdinalIgnoreCase))
                        return ResolveUrl(ChildText(Child(connector, "simpleLocation"), "url")) ?? string.Empty;
                }
                return string.Empty;
            }
        }

        /// <summary>The library's folders, in file order; locations that cannot be resolved are skipped.</summary>
        public IList<string> GetFolders()
        {
            List<string> folders = new List<string>();
            foreach (XmlElement connector in Connectors())
            {
                string folder = ResolveUrl(ChildText(Child(connector, "simpleLocation"), "url"));
                if (!string.IsNullOrEmpty(folder))
                    folders.Add(folder);
            }
            return folders;
        }

        /// <summary>
        /// Adds a folder and saves the library file. The first folder of a library with no default
        /// save location becomes its default save location.
        /// </summary>
        public void AddFolder(string folderPath)
        {
            if (!isWritable)
                throw new InvalidOperationException("The library was loaded read-only.");
            string fullPath = Path.GetFullPath(folderPath);
            foreach (string folder in GetFolders())
            {
                if (string.Equals(folder.TrimEnd('\\'), fullPath.TrimEnd('\\'), StringComparison.OrdinalIgnoreCase))
                    return;
            }

            XmlElement root = document.DocumentElement;
            XmlElement list = Child(root, "searchConnectorDescriptionList");
            if (list == null)
                list = (XmlElement)root.AppendChild(NewElement("searchConnectorDescriptionList"));
            XmlElement connector = (XmlElement)list.AppendChild(NewElement("searchConnectorDescription"));
            if (DefaultSaveFolder.Length == 0)
                connector.AppendChild(NewElement("isDefaultSaveLocation")).InnerText = "true";
            XmlElement location = (XmlElement)connector.AppendChild(NewElement("simpleLocation"));
            location.AppendChild(NewElement("url")).InnerText = fullPath;
            document.Save(FullName);
        }

        private IEnumerable<XmlElement> Connectors()
        {
            XmlElement list = Child(document.DocumentElement, "searchConnectorDescriptionList");
            if (list == null)
                yield break;
            foreach (XmlNode node in list.ChildNodes)
            {
                XmlElement element = node as XmlElement;
                if (element != null && element.LocalName == "searchConnectorDescription")
                    yield return element;
            }
        }

        private XmlElement NewElement(string name)
        {
            return document.CreateElement(name, document.DocumentElement.NamespaceURI);
        }

        private static XmlElement Child(XmlElement parent, string localName)
        {
            if (parent == null)
                return null;
            foreach (XmlNode node in parent.ChildNodes)
            {
                if (node is XmlElement && node.LocalName == localName)
                    return (XmlElement)node;
            }
            return null;
        }

        private static string ChildText(XmlElement parent, string localName)
        {
            XmlElement child = Child(parent, localName);
            return child == null ? null : child.InnerText.Trim();
        }

        /// <summary>A location url as a folder path: "knownfolder:{id}" goes through the shell.</summary>
        private static string ResolveUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
                return null;
            const string knownFolderPrefix = "knownfolder:";
            if (!url.StartsWith(knownFolderPrefix, StringComparison.OrdinalIgnoreCase))
                return url;
            Guid folderId;
            IntPtr pathPointer;
            if (!Guid.TryParse(url.Substring(knownFolderPrefix.Length), out folderId))
                return null;
            int result = SHGetKnownFolderPath(folderId, 0, IntPtr.Zero, out pathPointer);
            try
            {
                return result < 0 ? null : Marshal.PtrToStringUni(pathPointer);
            }
            finally
            {
                Marshal.FreeCoTaskMem(pathPointer);
            }
        }

        [DllImport("shell32.dll")]
        private static extern int SHGetKnownFolderPath([MarshalAs(UnmanagedType.LPStruct)] Guid folderId, uint flags, IntPtr token, out IntPtr path);
    }
}
