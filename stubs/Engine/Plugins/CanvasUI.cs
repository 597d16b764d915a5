// Stand-in for the D1 WebDisplay plugin's D1.WebDisplay.CanvasUI namespace: the scripts only import it
// (WebPageScroll.cs) and call nothing in it, so it holds one internal marker type.
namespace D1.WebDisplay.CanvasUI
{
    internal static class NamespaceMarker { }
}
