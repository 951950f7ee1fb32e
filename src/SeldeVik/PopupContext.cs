namespace SeldeVik
{
	// What a popup window needs to know about where it is shown.
	public class PopupContext
	{
		// Width of a popup that forces portrait mode.
		public static float portraitWidth = 500;

		public float availablePopupWidth { get; set; }
	}

	public enum WindowOrientation { WindowPortrait, WindowLandscape }

	// Unit of a popup element's width or height.
	public enum Unit { PX, PCT, MIN, FILL }
}

// Named by the visuals' 'using' only.
namespace SeldeVik.Popups { }
