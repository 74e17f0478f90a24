// Stand-in for the TheArtOfDev.HtmlRenderer.Core namespace, which Agility imports and calls
// nothing from.
namespace TheArtOfDev.HtmlRenderer.Core
{
    internal static class NamespaceHolder
    {
    }
}
