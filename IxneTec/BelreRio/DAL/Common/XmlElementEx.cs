using System;
using System.Xml;
using System.Collections.Generic;

namespace BelreRio.DAL.Common
{
    /// <summary>
    /// Wraps an XmlElement and indexes every descendant element by tag name once, at construction,
    /// so later lookups do not walk the tree.
    /// </summary>
    public class XmlElementEx
    {
        XmlElement xmlElement;
        Dictionary<string, XmlNode> tagsDictionary = new Dictionary<string, XmlNode>();

        /// <summary>
        /// CTOR
        /// </summary>
        public XmlElementEx(XmlElement xmlElement)
        {
            this.xmlElement = xmlElement;
            // The index is built only here; changes made to the XML afterwards are not reflected.
            Initialize();
        }

        /// <summary>
        /// Gets First Element With the Specified Name
        /// </summary>
        public XmlNode GetFirstElementByTagName(string tagName)
        {
            // Throws ApplicationException instead of returning null, so callers that may meet a
            // missing tag should call CheckTagExists first.
            XmlNode xmlElement = null;
            if (!tagsDictionary.TryGetValue(tagName, out xmlElement))
                throw new ApplicationException(tagName + " Tag Not found");

            return xmlElement;
        }

        /// <summary>
        /// Builds A Dictionary Of Tag Names
        /// </summary>
        private void Initialize()
        {
            // "*" matches all descendant elements at any depth, not just direct children, and the
            // element itself is not included.
            XmlNodeList nodeTags = xmlElement.GetElementsByTagName("*");
            // On duplicate names the first match in document order is kept, so
            // GetFirstElementByTagName returns the earliest occurrence.
            foreach (XmlNode childnode in nodeTags)
            {
                //If Tag Name Doesn't Exist then Add the childnode to tagsDictionary
                if (!tagsDictionary.ContainsKey(childnode.Name))
                    tagsDictionary.Add(childnode.Name, childnode);
            }
        }
        /// <summary>
        /// Check Tag With Name Exist Or Not
        /// </summary>
        public bool CheckTagExists(string tagName)
        {
            if(!tagsDictionary.ContainsKey(tagName))
                return false;
            else
                return true;
        }
    }
}
