namespace LocalResources
{
    /// <summary>
    /// Marker class of the resource assembly; the texts are in <see cref="Properties.Resources"/>.
    /// </summary>
    public class Resources
    {
    }
}
