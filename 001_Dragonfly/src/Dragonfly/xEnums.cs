// Dragonfly's files name the button state eButtonState, the game's name it xButtonState: one enum.
global using eButtonState = Dragonfly.xButtonState;

namespace Dragonfly
{
	// Aliases share the value of Dragonfly's own name, which is the one the sprites' alignment code handles.
	public enum xHorizontalAlignment
	{
		Left,
		Middle,
		Right,
		Center = Middle,
		CENTER = Middle,
		LEFT = Left
	}

	public enum xVerticalAlignment
	{
		Top,
		Center,
		Bottom,
		Middle = Center,
		CENTER = Center,
		MIDDLE = Center,
		BOTTOM = Bottom
	}

	public enum xScreenState
	{
		Inactive,
		Active,
		Paused,
		Remove,
		Preview,
		ACTIVE = Active,
		Idle = Active
	}

	public enum xVisibility
	{
		Hidden,
		Visible
	}

	public enum xScreenTransitionType
	{
		Swipe,
		MoveRight
	}

	public enum xSwipeTransitionDirection
	{
		Up,
		Down,
		Left,
		Right
	}

	public enum xTransitionDirection
	{
		Entering,
		Exiting
	}

	// One value per xAssetManager.Add method; the game's other names are all loaded as spritesheets.
	public enum xAssetType
	{
		Spritesheet,
		Spritesheet_Legacy,
		Font,
		Song,
		SoundFx,
		Texture,
		Local = Spritesheet,
		SPRITESHEET = Spritesheet,
		Texture2D = Spritesheet
	}

	public enum xOrientation
	{
		Horizontal,
		Vertical,
		Lateral
	}

	public enum xPlatformType
	{
		WP7
	}

	public enum xPurchaseType
	{
		AmazonPurchase
	}

	// Selected: a tap button in the frame it is tapped.
	public enum xButtonState
	{
		Released,
		Pressed,
		Selected
	}

	// Values of xBackShade.BlendMode, an int: 0 is its BlendAdd (colour x alpha).
	public static class xBlendMode
	{
		public const int HighAlphaOnly = 1;
	}

	public enum xAudioFadeMode
	{
		In,
		Out
	}
}
