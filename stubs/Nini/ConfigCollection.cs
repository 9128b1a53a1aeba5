// Stand-in for the Nini library, written from the project's calls.
using System;
using System.Collections.Generic;

namespace Nini.Config
{
    /// <summary>
    /// The sections of a source, found by name.
    /// </summary>
    public class ConfigCollection
    {
        private readonly List<ConfigSection> _configs = new List<ConfigSection>();
        private readonly XmlConfigSource _source;

        internal ConfigCollection(XmlConfigSource source)
        {
            _source = source;
        }

        /// <summary>
        /// Returns null when no section has this name.
        /// </summary>
        public IConfig this[string name]
        {
            get
            {
                lock (_configs)
                {
                    return _configs.Find(c => c.Name == name);
                }
            }
        }

        /// <summary>
        /// Adds an empty section and returns it; a second section with the same name is refused.
        /// </summary>
        public IConfig Add(string name)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentNullException("name");
            lock (_configs)
            {
                if (_configs.Exists(c => c.Name == name))
                    throw new ArgumentException("An element with the same key already exists: " + name);
                var config = new ConfigSection(name, _source);
                _configs.Add(config);
                return config;
            }
        }

        internal ConfigSection[] ToArray()
        {
            lock (_configs)
            {
                return _configs.ToArray();
            }
        }
    }
}
