// Stand-in for ComponentOne C1.WPF (C1.WPF.Theming), written from the project's calls: the project
// imports this namespace and uses nothing from it, so it only has to exist.
namespace C1.WPF.Theming
{
    internal static class ThemingNamespace
    {
    }
}
