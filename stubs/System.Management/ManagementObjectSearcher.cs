// Stand-in for WMI (System.Management), which Mono does not implement. It answers
// "SELECT * FROM <class>" with the instances of that class held in the XML file named by the
// environment variable WMI_REPOSITORY: one element per instance, named after its class, whose
// attributes are its properties. No variable or no file: no instances.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace System.Management
{
    public class ManagementObjectSearcher : IDisposable
    {
        private readonly string _query;

        public ManagementObjectSearcher(string queryString)
        {
            _query = queryString;
        }

        /// <summary>
        /// The repository holds one namespace, so the scope only has to be a name.
        /// </summary>
        public ManagementObjectSearcher(string scope, string queryString)
            : this(queryString)
        {
        }

        public ManagementObjectCollection Get()
        {
            var className = _query.Split(new[] { " FROM " }, StringSplitOptions.None).Last().Trim();
            var repository = Environment.GetEnvironmentVariable("WMI_REPOSITORY");
            if (string.IsNullOrEmpty(repository) || !File.Exists(repository))
                return new ManagementObjectCollection(Enumerable.Empty<ManagementBaseObject>());

            // WMI class names are not case-sensitive.
            return new ManagementObjectCollection(XDocument.Load(repository).Root.Elements()
                .Where(e => string.Equals(e.Name.LocalName, className, StringComparison.OrdinalIgnoreCase))
                .Select(e => new ManagementBaseObject(e.Attributes().ToDictionary(a => a.Name.LocalName, a => a.Value)))
                .ToList());
        }

        /// <summary>
        /// The repository file is read and closed in Get, so there is nothing to release.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class ManagementObjectCollection : IEnumerable<ManagementBaseObject>, IDisposable
    {
        private readonly IEnumerable<ManagementBaseObject> _objects;

        internal ManagementObjectCollection(IEnumerable<ManagementBaseObject> objects)
        {
            _objects = objects;
        }

        public IEnumerator<ManagementBaseObject> GetEnumerator() => _objects.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>
        /// The instances are plain values, so there is nothing to release.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class ManagementBaseObject
    {
        private readonly IDictionary<string, string> _properties;

        internal ManagementBaseObject(IDictionary<string, string> properties)
        {
            _properties = properties;
        }

        /// <summary>
        /// A property the instance does not hold reads as null, as an unset WMI property does.
        /// </summary>
        public object this[string propertyName] =>
            _properties.TryGetValue(propertyName, out var value) ? value : null;
    }
}
