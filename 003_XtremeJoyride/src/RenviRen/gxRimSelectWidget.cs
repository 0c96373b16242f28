/*
 * Builds two shop widgets for wheel rim packs, plus the event data one of them reports.
 * gxRimPurchaseWidget shows one pack's title, description, price and four rim previews, and a tap
 * spends the profile's cash to unlock the pack. gxRimSelectWidget is a tappable tile for one rim
 * of a pack, drawn over a wheel base in the current vehicle's colors with a lock overlay while its
 * pack is locked. Tapping an unlocked tile raises Selected with a gxRimSelectedEventArgs and
 * enlarges the tile. Both widgets read the vehicle from gxCustomizeScreen.VehicleType and the
 * unlock state from gxProfile.Instance.
 */
using Dragonfly;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace RenviRen {
	public class gxRimPurchaseWidget : gxPurchaseWidget {
		/// <summary>
		/// Index into the static _titles, _descriptions and _prices tables, so the valid range is 0
		/// to 5; it also picks the preview sprite names.
		/// </summary>
		public int PackType;

		private xSprite _iconSprite, _frameSprite, _wheelSprite;
		/// <summary>
		/// One preview per rim of the pack, placed at the four corners around the icon by the
		/// Position setter.
		/// </summary>
		private xSprite[] _rimSprites = new xSprite[4];
		/// <summary>
		/// Distance from the icon center to each rim preview on both axes, so the previews sit 67
		/// units apart horizontally and vertically.
		/// </summary>
		private Microsoft.Xna.Framework.Vector2 _wheelDelta = new Microsoft.Xna.Framework.Vector2(33.5f, 33.5f);

		public override Microsoft.Xna.Framework.Vector2 Position {
			get {
				return base.Position;
			}
			// Every sprite is placed relative to the new widget position. The rim previews are
			// placed from the icon position set just above, so the icon must be moved first.
			set {
				_iconSprite.Position.X = value.X + 100f;
				_iconSprite.Position.Y = value.Y + 170f;
				_frameSprite.Position = _iconSprite.Position;
				_details[0].Position.X = value.X + 10f;
				_details[0].Position.Y = value.Y + 70f;
				_details[1].Position.X = value.X + 190f;
				_details[1].Position.Y = value.Y + 100f;
				_details[2].Position.X = value.X + 760f;
				_details[2].Position.Y = value.Y + 70f;
				_details[3].Position.X = value.X + 190f;
				_details[3].Position.Y = value.Y + 185f;
				// Corners go top-left, top-right, bottom-right, bottom-left. With the icon at
				// (100,170) the first rim lands at (66.5,136.5).
				_rimSprites[0].Position.X = _iconSprite.Position.X - _wheelDelta.X;
				_rimSprites[0].Position.Y = _iconSprite.Position.Y - _wheelDelta.Y;
				_rimSprites[1].Position.X = _iconSprite.Position.X + _wheelDelta.X;
				_rimSprites[1].Position.Y = _iconSprite.Position.Y - _wheelDelta.Y;
				_rimSprites[2].Position.X = _iconSprite.Position.X + _wheelDelta.X;
				_rimSprites[2].Position.Y = _iconSprite.Position.Y + _wheelDelta.Y;
				_rimSprites[3].Position.X = _iconSprite.Position.X - _wheelDelta.X;
				_rimSprites[3].Position.Y = _iconSprite.Position.Y + _wheelDelta.Y;
				base.Position = value;
			}
		}
		/// <summary>
		/// Creates the four text lines, the icon, frame and shared wheel sprite, and one rim sprite
		/// per corner. It then marks the widget purchased if the profile already owns the pack.
		/// </summary>
		public gxRimPurchaseWidget(int packType, xScreen screen) : base(screen, false) {
			var vehicleData = gxProfile.Instance.GetVehicleData(gxCustomizeScreen.VehicleType);
			var rimData = vehicleData.WheelRimData;

			PackType = packType;

			_details.Add(new xTextSprite("mainfont_36", gxAssets.Common));
			_details.Add(new xTextSprite("mainfont_24", gxAssets.Common));
			_details.Add(new xTextSprite("mainfont_36", gxAssets.Common));
			_details.Add(new xTextSprite("mainfont_24", gxAssets.Common));

			// Shared text defaults; the title and price lines are adjusted after this loop.
			for (int i = 0; i < _details.Count; i++) {
				_details[i].HorizontalAlignment = xHorizontalAlignment.Left;
				_details[i].VerticalAlignment = xVerticalAlignment.Top;
				_details[i].Color = Microsoft.Xna.Framework.Color.White;
				_details[i].Scale = 0.8f;
				_details[i].Layer = 0.8f;
				_details[i].MaxWidth = 400f;
				_details[i].IsTextWrapEnabled = true;
			}

			_details[0].Text = _titles[packType];
			_details[1].Text = _descriptions[packType];
			// The price renders with a dollar sign and group separators from xCore.Culture, so
			// pack 1 shows 150000 as "$150,000" in a culture that uses commas.
			_details[2].Text = _prices[packType].ToString("$#,###", xCore.Culture);
			_details[3].Text = "Buy to unlock these rims for ALL vehicles";

			_details[0].VerticalAlignment = xVerticalAlignment.Middle;
			_details[0].Color = new Microsoft.Xna.Framework.Color(50, 50, 50);
			_details[0].IsTextWrapEnabled = false;

			_details[2].HorizontalAlignment = xHorizontalAlignment.Right;
			_details[2].VerticalAlignment = xVerticalAlignment.Middle;
			_details[2].Color = new Microsoft.Xna.Framework.Color(50, 50, 50);

			_details[3].Scale = 0.8f;

			_iconSprite = xSprite.CreateFromSpritesheet("icon_background", "ss_shop", screen.SharedAssets);
			_iconSprite.HorizontalAlignment = xHorizontalAlignment.Center;
			_iconSprite.VerticalAlignment = xVerticalAlignment.Middle;
			_iconSprite.Layer = 0.9f;

			_frameSprite = xSprite.CreateFromSpritesheet("icon_frame", "ss_shop", screen.SharedAssets);
			_frameSprite.HorizontalAlignment = xHorizontalAlignment.Center;
			_frameSprite.VerticalAlignment = xVerticalAlignment.Middle;
			_frameSprite.Layer = 0.5f;

			const float scale = 1f;

			_wheelSprite = xSprite.CreateFromSpritesheet("hi_obj_wheel_base", "ss_objects", screen.SharedAssets);
			_wheelSprite.HorizontalAlignment = xHorizontalAlignment.Center;
			_wheelSprite.VerticalAlignment = xVerticalAlignment.Middle;
			_wheelSprite.Layer = 0.3f;
			_wheelSprite.Scale = scale;
			_wheelSprite.Color = Microsoft.Xna.Framework.Color.Gray;

			// Sprite names combine pack and rim index, for example "hi_rim_pack_2_3" for the
			// fourth rim of pack 2. All four rims take the vehicle's current rim color.
			for (int i = 0; i < 4; i++) {
				_rimSprites[i] = xSprite.CreateFromSpritesheet("hi_rim_pack_" + packType + "_" + i, "ss_objects", screen.SharedAssets);
				_rimSprites[i].HorizontalAlignment = xHorizontalAlignment.Center;
				_rimSprites[i].VerticalAlignment = xVerticalAlignment.Middle;
				_rimSprites[i].Layer = 0.35f;
				_rimSprites[i].Scale = scale;
				_rimSprites[i].Color = vehicleData.WheelRimColor;
			}

			if (gxProfile.Instance.IsRimPackUnlocked(PackType))
				SetToPurchased(screen.SharedAssets);
		}

		/// <summary>
		/// A single gray wheel-base sprite serves all four rims: it is moved onto each rim's
		/// position and drawn again there.
		/// </summary>
		public override void Draw(Microsoft.Xna.Framework.Graphics.SpriteBatch sb) {
			_iconSprite.Draw(sb);
			_frameSprite.Draw(sb);
			for (int i = 0; i < 4; i++) {
				_rimSprites[i].Draw(sb);
				_wheelSprite.Position = _rimSprites[i].Position;
				_wheelSprite.Draw(sb);
			}
			base.Draw(sb);
		}

		/// <summary>
		/// Does nothing once the pack is purchased. Otherwise it deducts the pack price only when
		/// cash covers it, records the unlock, switches the widget to purchased and logs the
		/// purchase. When cash is short it shows the insufficient-cash message and leaves the
		/// profile untouched.
		/// </summary>
		protected override void onButtonReleased(object sender, EventArgs e) {
			if (IsPurchased)
				return;
			if (gxProfile.Instance.Cash >= _prices[PackType]) {
				gxProfile.Instance.Cash -= _prices[PackType];
				gxProfile.Instance.PurchaseRimPack(PackType);
				SetToPurchased(_screen.SharedAssets);
				gxAnalyticsManager.Instance.LogRimPackPurchase(PackType);
			} else {
				showInsufficientCashMessage();
			}
		}

		public override void SetToPurchased(xAssetManager assets) {
			base.SetToPurchased(assets);
		}

		public override void Refresh() {
			base.Refresh();
		}


		/// <summary>
		/// The tables are indexed together by pack type. Each holds six entries, matching
		/// gxRimSelectWidget.NumRimPacks.
		/// </summary>
		private static string[] _titles = new string[] {
			"Starter Rim pack",
			"Pro Rim Pack",
			"Elite Rim Pack",
			"Spikes rim pack",
			"Elite rim pack",
			"Master rim pack"
		};

		private static string[] _descriptions = new string[] {
			"The basic rim pack",
			"Four new rims to ride like a pro",
			"Stand out from the crowd with these rims",
			string.Empty,
			string.Empty,
			string.Empty
		};

		private static int[] _prices = new int[] { 50000, 150000, 300000, 350000, 450000, 550000 };
	}

	/// <summary>
	/// Selectable tile for one rim of one pack. The profile's current rim for the vehicle starts
	/// out selected, provided its pack is unlocked.
	/// </summary>
	public class gxRimSelectWidget {
		/// <summary>
		/// Copied into the event arguments so a listener can tell which tile in its list was
		/// tapped.
		/// </summary>
		public int Index { get; set; }
		public int PackType, RimType;
		/// <summary>
		/// When false, locked tiles are drawn without the lock overlay. Taps on locked tiles are
		/// still ignored.
		/// </summary>
		public bool IsLockSpriteEnabled = true;

		// Public constants
		public const int NumRimPacks = 6;

		private xTouchButton _button;
		protected xSprite _bgSprite, _frameSprite, _lockedSprite;
		/// <summary>
		/// Entries 0 and 1 are the rim image and entries 2 and 3 the wheel base. All four sit at
		/// the tile center, and the two pairs are recolored separately.
		/// </summary>
		protected xSprite[] _wheelSprites = new xSprite[4];
		protected float _spriteScale;
		private bool _isSelected;

		public xTouchButton Button {
			get {
				return _button;
			}
		}

		public virtual Microsoft.Xna.Framework.Vector2 Position {
			get {
				return _bgSprite.Position;
			}
			// Moves every sprite to the same center and rebuilds the tap area from the
			// background's unscaled source size. A 100x80 background centered at (200,150) gets
			// the hit rect (150,110,100,80).
			set {
				_bgSprite.Position = value;
				_lockedSprite.Position = value;
				_frameSprite.Position = value;
				_wheelSprites[0].Position = value;
				_wheelSprites[1].Position = value;
				_wheelSprites[2].Position = _wheelSprites[0].Position;
				_wheelSprites[3].Position = _wheelSprites[1].Position;

				int width = _bgSprite.SourceRectangle.Width;
				int height = _bgSprite.SourceRectangle.Height;
				_button.SetHitRect(
					(int)(_bgSprite.Position.X - width * 0.5f),
					(int)(_bgSprite.Position.Y - height * 0.5f),
					width,
					height
				);
			}
		}

		public Microsoft.Xna.Framework.Color WheelBaseColor {
			get {
				return _wheelSprites[2].Color;
			}
			set {
				_wheelSprites[2].Color = value;
				_wheelSprites[3].Color = value;
			}
		}

		public Microsoft.Xna.Framework.Color WheelRimColor {
			get {
				return _wheelSprites[0].Color;
			}
			set {
				_wheelSprites[0].Color = value;
				_wheelSprites[1].Color = value;
			}
		}

		public bool IsSelected {
			get {
				return _isSelected;
			}
			set {
				_isSelected = value;
				// The scale is chosen so the wheel is drawn 55 units wide when selected and 45
				// when not. For a 90-wide source this gives about 0.61 or 0.5. The background
				// turns orange-red while selected.
				float scale = _isSelected ? (55f / _wheelSprites[0].SourceRectangle.Width) : (45f / _wheelSprites[0].SourceRectangle.Width);
				_bgSprite.Color = _isSelected ? Microsoft.Xna.Framework.Color.OrangeRed : Microsoft.Xna.Framework.Color.White;
				_wheelSprites[0].Scale = scale;
				_wheelSprites[1].Scale = scale;
				_wheelSprites[2].Scale = scale;
				_wheelSprites[3].Scale = scale;
			}
		}

		public bool IsUnlocked { get; set; }

		/// <summary>
		/// Raised only for taps on unlocked tiles, and before the tile marks itself selected.
		/// </summary>
		public event EventHandler<gxRimSelectedEventArgs> Selected;


		public gxRimSelectWidget(int packType, int rimType, xScreen parent) {
			PackType = packType;
			RimType = rimType;

			_bgSprite = xSprite.CreateFromSpritesheet("icon_rim", "ss_shop", parent.SharedAssets);
			_bgSprite.HorizontalAlignment = xHorizontalAlignment.Center;
			_bgSprite.VerticalAlignment = xVerticalAlignment.Middle;
			_bgSprite.Layer = 0.9f;

			_button = new xTouchButton(parent);
			_button.ConvertToTap();
			_button.Released += onButtonReleased;

			string rimSpriteName = "hi_rim_pack_" + packType + "_" + rimType;
			var vehData = gxProfile.Instance.GetVehicleData(gxCustomizeScreen.VehicleType);

			for (int i = 0; i < 4; i++) {
				if (i < 2)
					_wheelSprites[i] = xSprite.CreateFromSpritesheet(rimSpriteName, "ss_objects", parent.SharedAssets);
				else
					_wheelSprites[i] = xSprite.CreateFromSpritesheet("hi_obj_wheel_base", "ss_objects", parent.SharedAssets);
				_wheelSprites[i].HorizontalAlignment = xHorizontalAlignment.Center;
				_wheelSprites[i].VerticalAlignment = xVerticalAlignment.Middle;
				_wheelSprites[i].Layer = i >= 2 ? 0.4f : 0.5f;
				// Each sprite is scaled so it draws 45 units wide regardless of its source size,
				// which matches the unselected size used by IsSelected.
				_wheelSprites[i].Scale = 45f / _wheelSprites[i].SourceRectangle.Width;
				_wheelSprites[i].Color = i >= 2 ? vehData.WheelBaseColor : vehData.WheelRimColor;
			}

			_lockedSprite = xSprite.CreateFromSpritesheet("icon_rim_lock", "ss_shop", parent.SharedAssets);
			_lockedSprite.HorizontalAlignment = xHorizontalAlignment.Center;
			_lockedSprite.VerticalAlignment = xVerticalAlignment.Middle;
			_lockedSprite.Layer = 0.25f;

			_frameSprite = xSprite.CreateFromSpritesheet("icon_rim_gloss", "ss_shop", parent.SharedAssets);
			_frameSprite.HorizontalAlignment = xHorizontalAlignment.Center;
			_frameSprite.VerticalAlignment = xVerticalAlignment.Middle;
			_frameSprite.Layer = 0.2f;

			// IsUnlocked must be set before the check below, because Select ignores locked tiles.
			IsUnlocked = gxProfile.Instance.IsRimPackUnlocked(packType);

			if (vehData.WheelRimData.PackType == packType && vehData.WheelRimData.RimType == rimType)
				Select();
		}

		public void Draw(SpriteBatch sb) {
			_bgSprite.Draw(sb);
			_frameSprite.Draw(sb);
			_wheelSprites[0].Draw(sb);
			_wheelSprites[1].Draw(sb);
			_wheelSprites[2].Draw(sb);
			_wheelSprites[3].Draw(sb);

			if (!IsUnlocked && IsLockSpriteEnabled)
				_lockedSprite.Draw(sb);
		}

		/// <summary>
		/// Taps on locked tiles are dropped. Otherwise listeners are told first, and then this tile
		/// marks itself selected.
		/// </summary>
		private void onButtonReleased(object sender, EventArgs e) {
			if (!IsUnlocked)
				return;

			if (Selected != null)
				Selected(this, new gxRimSelectedEventArgs(Index, PackType, RimType));

			Select();
		}

		/// <summary>
		/// Re-reads the vehicle's colors and the pack's unlock state, for example after a purchase.
		/// The selection state is left as it is.
		/// </summary>
		public void Refresh() {
			var vehData = gxProfile.Instance.GetVehicleData(gxCustomizeScreen.VehicleType);

			_wheelSprites[0].Color = vehData.WheelRimColor;
			_wheelSprites[1].Color = vehData.WheelRimColor;
			_wheelSprites[2].Color = vehData.WheelBaseColor;
			_wheelSprites[3].Color = vehData.WheelBaseColor;
			IsUnlocked = gxProfile.Instance.IsRimPackUnlocked(PackType);
		}

		/// <summary>
		/// Selects only unlocked tiles; it never clears a selection.
		/// </summary>
		public void Select() {
			if (IsUnlocked)
				IsSelected = true;
		}
	}

	/// <summary>
	/// Identifies the tapped tile by its list index and by the pack and rim it shows.
	/// </summary>
	public class gxRimSelectedEventArgs : EventArgs {
		public int Index;
		public int PackType, RimType;

		public gxRimSelectedEventArgs(int index, int packType, int rimType) {
			Index = index;
			PackType = packType;
			RimType = rimType;
		}
	}
}
