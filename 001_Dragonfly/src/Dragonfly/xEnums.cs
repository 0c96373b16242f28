namespace Dragonfly
{
	public enum xHorizontalAlignment
	{
		Left,
		Center,
		Right
	}

	public enum xVerticalAlignment
	{
		Top,
		Middle,
		Bottom
	}

	public enum xScreenState
	{
		Inactive,
		Active,
		Paused,
		Remove,
		Preview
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

	// One value per xAssetManager.Add method.
	public enum xAssetType
	{
		Spritesheet,
		Spritesheet_Legacy,
		Font,
		Song,
		SoundFx,
		Texture
	}

	public enum xOrientation
	{
		Horizontal,
		Vertical,
		Lateral
	}

	public enum xPlatformType
	{
		/// <summary>
		/// The only member, so it is also the default value of an unset field.
		/// </summary>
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
		/// <summary>
		/// Selected is distinct from Pressed only for a tap in its own frame.
		/// </summary>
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
