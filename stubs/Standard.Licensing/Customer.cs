// Stand-in for Standard.Licensing (not served here): the licensee element of a license file.
using System.Xml.Linq;

namespace Standard.Licensing
{
    /// <summary>
    /// The licensee, read from the &lt;Customer&gt; element of the license.
    /// </summary>
    public class Customer
    {
        private readonly XElement _element;

        internal Customer(XElement element)
        {
            _element = element;
        }

        public string Name => _element?.Element("Name")?.Value;

        public string Email => _element?.Element("Email")?.Value;
    }
}
