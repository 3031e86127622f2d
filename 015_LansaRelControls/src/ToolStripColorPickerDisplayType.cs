/*
 * Lists how a tool strip color picker shows itself: images, text, underline combinations, or
 * nothing.
 */
namespace LansaRel.Controls {
	public enum ToolStripColorPickerDisplayType {
		NormalImage, NormalImageAndText,
		UnderLineAndImage, UnderLineAndText, UnderLineTextAndImage,
		UnderLineOnly, None, Text
	}
}
