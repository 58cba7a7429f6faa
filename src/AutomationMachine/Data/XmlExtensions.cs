/*
 * Rebuilds an XML document using only local names, which drops namespace prefixes and xmlns
 * declarations by recursively copying elements.
 */
using System.Linq;
using System.Xml.Linq;

namespace AutomationMachine.Data
{
    public static class XmlExtensions
    {
        private static XElement RemoveAllNamespaces(XElement element)
        {
            // Leaf elements keep their value and attributes, by local name and without the xmlns
            // declarations.
            if (!element.HasElements)
            {
                var leaf = new XElement(element.Name.LocalName)
                {
                    Value = element.Value
                };

                foreach (var attribute in element.Attributes().Where(a => !a.IsNamespaceDeclaration))
                {
                    leaf.Add(new XAttribute(attribute.Name.LocalName, attribute.Value));
                }

                return leaf;
            }
            // An element that has children keeps only its child elements. Its own attributes and
            // any mixed text are not copied, so <a:r id="1"><a:x>5</a:x></a:r> becomes
            // <r><x>5</x></r>.
            return new XElement(element.Name.LocalName, element.Elements().Select(RemoveAllNamespaces));
        }

        /// <summary>
        /// Only the root element is copied, so the declaration, comments and processing
        /// instructions do not carry over to the new document.
        /// </summary>
        public static XDocument RemoveAllNamespaces(this XDocument document)
        {
            var xml = new XDocument();

            xml.Add(RemoveAllNamespaces(document.Root));

            return xml;
        }
    }
}
