/*
 * Declares the box-selection contract plus navigation and gradient enums; a MonoBehaviour meets
 * IBoxSelectable's transform member through its inherited transform property.
 */
namespace UnityEngine.UI.Extensions
{
    public interface IBoxSelectable
    {
        bool selected { get; set; }
        bool preSelected { get; set; }
        Transform transform { get; }
    }

    public enum NavigationMode
    {
        Auto,
        Manual
    }

    public enum GradientDir
    {
        Vertical,
        Horizontal,
        DiagonalLeftToRight,
        DiagonalRightToLeft
    }

    public enum GradientMode
    {
        Global,
        Local
    }
}
