/*
 * Parses an XML string into one header model and a list of step models by copying each attribute
 * onto the same-named property through reflection. The first Common element fills the header, and
 * every Step element, in document order, becomes one list entry.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using FENTEBEX.Model;

namespace FENTEBEX.BLL
{
    /// <summary>
    /// Reads the drawing's process XML: one Common element for the card, one Step element per
    /// process step, each attribute named after a property of its model.
    /// </summary>
    public class XmlUtil
    {
        /// <summary>
        /// Returns false on malformed XML or when there is no Common element; the outputs are still
        /// set, to an empty model and an empty list.
        /// </summary>
        public bool LoadCaxaXMLData(string xml, out GarviliaXMLDataModel info, out List<GarviliaXmlGXDataModel> steps)
        {
            info = new GarviliaXMLDataModel();
            steps = new List<GarviliaXmlGXDataModel>();
            XmlDocument doc = new XmlDocument();
            try
            {
                doc.LoadXml(xml);
            }
            catch (XmlException)
            {
                return false;
            }
            XmlNodeList common = doc.GetElementsByTagName("Common");
            if (common.Count == 0) return false;
            Fill(info, (XmlElement)common[0]);
            foreach (XmlElement e in doc.GetElementsByTagName("Step"))
            {
                GarviliaXmlGXDataModel step = new GarviliaXmlGXDataModel();
                Fill(step, e);
                steps.Add(step);
            }
            return true;
        }

        private static void Fill(object model, XmlElement e)
        {
            foreach (XmlAttribute a in e.Attributes)
            {
                // The name lookup is case-sensitive, and attributes without a matching public
                // property are skipped; any match is given the raw attribute string.
                PropertyInfo p = model.GetType().GetProperty(a.Name);
                if (p != null) p.SetValue(model, a.Value, null);
            }
        }
    }
}
