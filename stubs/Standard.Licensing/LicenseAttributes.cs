// Stand-in for Standard.Licensing (not served here): a named list of values in a license file
// (the additional attributes and the product features).
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Standard.Licensing
{
    /// <summary>
    /// The child elements of one list element, each with a "name" attribute and a text value, for
    /// example &lt;LicenseAttributes&gt;&lt;Attribute name="Product"&gt;...&lt;/Attribute&gt;&lt;/LicenseAttributes&gt;.
    /// </summary>
    public class LicenseAttributes
    {
        private readonly XElement _element;
        private readonly XName _childName;

        internal LicenseAttributes(XElement element, XName childName)
        {
            _element = element;
            _childName = childName;
        }

        /// <summary>
        /// The value of the named entry, or null when the license has none.
        /// </summary>
        public string Get(string name)
        {
            return Children().FirstOrDefault(e => (string)e.Attribute("name") == name)?.Value;
        }

        /// <summary>
        /// All entries by name; a repeated name keeps the last value.
        /// </summary>
        public IDictionary<string, string> GetAll()
        {
            var result = new Dictionary<string, string>();
            foreach (XElement child in Children())
            {
                string name = (string)child.Attribute("name");
                if (name != null)
                {
                    result[name] = child.Value;
                }
            }
            return result;
        }

        private IEnumerable<XElement> Children()
        {
            return _element?.Elements(_childName) ?? Enumerable.Empty<XElement>();
        }
    }
}
