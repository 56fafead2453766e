/*
 * Loads every definition element under the root of an XML file and looks definitions up by name.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace TransferEng
{
    class XMLDescriptorMgr
    {
        #region Members
        Dictionary<string,XMLDescriptor> m_dictXMLDescriptor = new Dictionary<string,XMLDescriptor>();

        #endregion


        #region Public Methods

        /// <summary>
        /// The lookup is case-sensitive and throws KeyNotFoundException for an unknown name.
        /// </summary>
        public XMLDescriptor GetDefinition(string sName)
        {
            return m_dictXMLDescriptor[sName];
        }
        
        /// <summary>
        /// XmlResolver is null, so external DTDs and entities are not fetched. Only direct children
        /// of the root count, and a repeated definition name makes Dictionary.Add throw
        /// ArgumentException.
        /// </summary>
        public void LoadXMLDescriptors(string sXmlFile)
        {
            XmlDocument xd = new XmlDocument();
            xd.XmlResolver = null;
            xd.Load(sXmlFile);
            XmlElement root = xd.DocumentElement;

            foreach (XmlNode xn in root.ChildNodes) 
            {
                if (xn.NodeType == XmlNodeType.Element && xn.Name.ToLower().Equals("definition"))
                {
                    XMLDescriptor descrip = new XMLDescriptor();
                    descrip.Load(xn);
                    m_dictXMLDescriptor.Add(descrip.Name, descrip);
                }
            }
        }

        #endregion
    }
}
