/*
 * Lists the RGBA and HSV channels a picker edits, numbered 0 to 6.
 */
namespace UnityEngine.UI.Extensions.ColorPicker
{
	public enum ColorValues
	{
		R,
		G,
		B,
		A,
		Hue,
		Saturation,
		Value,
	}
}
