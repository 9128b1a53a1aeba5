namespace Utilities.HelperClasses
{
    /// <summary>
    /// Holds the namespace Utilities.HelperClasses, which Gnss imports; a namespace is only seen
    /// from other assemblies through a type in it.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
