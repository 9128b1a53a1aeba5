using System;
using System.IO;
using System.Linq;
using SpectraInterfaces;

namespace GnssSpectraControls
{
    /// <summary>
    /// Steps through the saved spectra (*.spm) of one folder in name order, which is time order for
    /// the UTC-stamped names the program writes. The file list is read once, when the navigation
    /// is made; nothing is loaded until one of the Load methods is called.
    /// </summary>
    public class SpectrumsNavigation : INavigatable
    {
        private const string SpectrumExtension = ".spm";

        private readonly IFileLoader _loader;

        private readonly string[] _files;

        private int _current = -1;

        public SpectrumsNavigation(IFileLoader loader, string folder)
        {
            _loader = loader ?? throw new ArgumentNullException(nameof(loader));

            // A missing folder gives an empty list.
            _files = Directory.Exists(folder)
                ? Directory.GetFiles(folder, "*" + SpectrumExtension)
                    .Where(f => string.Equals(Path.GetExtension(f), SpectrumExtension, StringComparison.OrdinalIgnoreCase))
                    .OrderBy(f => Path.GetFileName(f), StringComparer.Ordinal)
                    .ToArray()
                : new string[0];
        }

        /// <summary>
        /// A number outside the list loads nothing and keeps the current spectrum.
        /// </summary>
        public void Load(int number)
        {
            if (number < 0 || number >= _files.Length)
                return;

            _current = number;
            _loader.LoadFromFile(_files[number]);
        }

        public void LoadFirst()
        {
            Load(0);
        }

        public void LoadLast()
        {
            Load(_files.Length - 1);
        }

        public void LoadNext()
        {
            Load(_current + 1);
        }

        public void LoadPrevious()
        {
            // With nothing loaded there is no previous spectrum.
            if (_current <= 0)
                return;

            Load(_current - 1);
        }

        public bool IsFirst()
        {
            return _files.Length > 0 && _current == 0;
        }

        public bool IsLast()
        {
            return _files.Length > 0 && _current == _files.Length - 1;
        }

        public int Count()
        {
            return _files.Length;
        }

        public int CurrentNumber()
        {
            return _current;
        }

        /// <summary>
        /// Null while nothing is loaded.
        /// </summary>
        public string CurrentPath()
        {
            return _current < 0 ? null : _files[_current];
        }
    }
}
