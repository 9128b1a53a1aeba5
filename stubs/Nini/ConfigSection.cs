// Stand-in for the Nini library, written from the project's calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Nini.Config
{
    /// <summary>
    /// A section held in memory; the source writes it out.
    /// </summary>
    internal class ConfigSection : IConfig
    {
        private readonly XmlConfigSource _source;
        // Insertion order is kept so the file lists keys in the order they were first set.
        private readonly List<KeyValuePair<string, string>> _keys = new List<KeyValuePair<string, string>>();

        public ConfigSection(string name, XmlConfigSource source)
        {
            Name = name;
            _source = source;
        }

        public string Name { get; private set; }

        public IConfigSource ConfigSource
        {
            get { return _source; }
        }

        public string GetString(string key)
        {
            lock (_keys)
            {
                var index = _keys.FindIndex(k => k.Key == key);
                return index < 0 ? null : _keys[index].Value;
            }
        }

        public int GetInt(string key)
        {
            return int.Parse(GetValue(key), NumberStyles.Integer, CultureInfo.InvariantCulture);
        }

        public float GetFloat(string key)
        {
            return float.Parse(GetValue(key), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture);
        }

        public bool GetBoolean(string key)
        {
            return bool.Parse(GetValue(key));
        }

        public string[] GetKeys()
        {
            lock (_keys)
            {
                return _keys.Select(k => k.Key).ToArray();
            }
        }

        public void Set(string key, object value)
        {
            if (key == null) throw new ArgumentNullException("key");
            var text = value == null ? string.Empty : Convert.ToString(value, CultureInfo.InvariantCulture);
            lock (_keys)
            {
                var index = _keys.FindIndex(k => k.Key == key);
                if (index < 0)
                    _keys.Add(new KeyValuePair<string, string>(key, text));
                else
                    _keys[index] = new KeyValuePair<string, string>(key, text);
            }
            _source.OnSet();
        }

        internal KeyValuePair<string, string>[] GetPairs()
        {
            lock (_keys)
            {
                return _keys.ToArray();
            }
        }

        private string GetValue(string key)
        {
            var text = GetString(key);
            if (text == null) throw new ArgumentException("Value not found: " + key);
            return text;
        }
    }
}
