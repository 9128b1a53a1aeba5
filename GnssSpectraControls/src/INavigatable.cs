namespace GnssSpectraControls
{
    /// <summary>
    /// Stepping through a list of saved spectra. Numbers start at 0; CurrentNumber is -1 while
    /// nothing is loaded.
    /// </summary>
    public interface INavigatable
    {
        void Load(int number);

        void LoadFirst();

        void LoadLast();

        void LoadNext();

        void LoadPrevious();

        bool IsFirst();

        bool IsLast();

        int Count();

        int CurrentNumber();
    }
}
