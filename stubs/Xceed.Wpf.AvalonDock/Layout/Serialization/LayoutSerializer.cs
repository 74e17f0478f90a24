// Stand-in for AvalonDock's Layout.Serialization namespace, which Agility only imports: no
// layout is saved or loaded, so it holds nothing callable.
namespace Xceed.Wpf.AvalonDock.Layout.Serialization
{
    internal static class LayoutSerializer
    {
    }
}
