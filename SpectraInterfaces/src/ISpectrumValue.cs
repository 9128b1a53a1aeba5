namespace SpectraInterfaces
{
    /// <summary>
    /// Marker of one spectrum sample passed through IDynSpectraInterface.SpecAction;
    /// receivers cast it back to the concrete type.
    /// </summary>
    public interface ISpectrumValue
    {
    }
}
