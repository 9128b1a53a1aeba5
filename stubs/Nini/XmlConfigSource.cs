// Stand-in for the Nini library, written from the project's calls.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Nini.Config
{
    /// <summary>
    /// Settings kept in an XML file of the form
    /// &lt;Nini&gt;&lt;Section Name=".."&gt;&lt;Key Name=".." Value=".."/&gt;&lt;/Section&gt;&lt;/Nini&gt;.
    /// </summary>
    public class XmlConfigSource : IConfigSource
    {
        private readonly object _fileLocker = new object();
        private string _savePath;

        /// <summary>
        /// An empty source with no file; Save(path) gives it one.
        /// </summary>
        public XmlConfigSource()
        {
            Configs = new ConfigCollection(this);
        }

        /// <summary>
        /// Reads every section and key from the file; a missing or malformed file throws.
        /// </summary>
        public XmlConfigSource(string path) : this()
        {
            if (string.IsNullOrEmpty(path)) throw new ArgumentNullException("path");
            var root = XDocument.Load(path).Root;
            if (root == null || root.Name != "Nini")
                throw new ArgumentException("Did not find a Nini XML root element: " + path);
            foreach (var section in root.Elements("Section"))
            {
                var config = (ConfigSection)Configs.Add((string)section.Attribute("Name"));
                foreach (var key in section.Elements("Key"))
                    config.Set((string)key.Attribute("Name"), (string)key.Attribute("Value") ?? string.Empty);
            }
            _savePath = path;
        }

        public ConfigCollection Configs { get; private set; }

        public bool AutoSave { get; set; }

        /// <summary>
        /// Writes every section to the path, which becomes the file later saves go to.
        /// </summary>
        public void Save(string path)
        {
            if (string.IsNullOrEmpty(path)) throw new ArgumentNullException("path");
            var document = new XDocument(
                new XElement("Nini",
                    Configs.ToArray().Select(c => new XElement("Section",
                        new XAttribute("Name", c.Name),
                        c.GetPairs().Select(k => new XElement("Key",
                            new XAttribute("Name", k.Key),
                            new XAttribute("Value", k.Value)))))));
            lock (_fileLocker)
            {
                document.Save(path);
                _savePath = path;
            }
        }

        internal void OnSet()
        {
            // Sets made while the file is being read, before the path is known, are not saved.
            if (AutoSave && _savePath != null)
                Save(_savePath);
        }
    }
}
