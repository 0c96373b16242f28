/*
 * Shop widget for one of three per-vehicle upgrades: engine, nitro or health. The price grows with
 * the upgrade level of the vehicle on gxCustomizeScreen and is worked out once in the constructor.
 * A tap spends profile cash to buy the upgrade. Static GetPrice and GetRefund expose the same
 * pricing, and GetRefund sums the costs of levels already bought.
 */
using Dragonfly;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace RenviRen {
	public class gxUpgradePurchaseWidget : gxPurchaseWidget {
		/// <summary>
		/// Index into the three static tables below, so the valid range is 0 to 2.
		/// </summary>
		public int UpgradeType;
		private static string[] _iconNames = new string[] {
			"icon_upgrade_engine",
			"icon_upgrade_nitro",
			"icon_upgrade_health"
		};
		private static string[] _titles = new string[] {
			"Turbo power",
			"Nitro boost",
			"Fortify"
		};

		private static string[] _descriptions = new string[] {
			"Upgrade your engine to get more speed",
			"Boost nitro duration and reduce recharge time",
			"Add extra health to your vehicle"
		};

		private static int[] _prices = new int[] { 12500, 7500, 17500 };

		private xSprite _iconSprite, _frameSprite;
		private int _price;

		public override Microsoft.Xna.Framework.Vector2 Position {
			get {
				return base.Position;
			}
			// Places the icon, frame and four text lines at fixed offsets from the widget origin;
			// the frame copies the icon position, so the icon is set first.
			set {
				_iconSprite.Position.X = value.X + 100f;
				_iconSprite.Position.Y = value.Y + 170f;
				_frameSprite.Position = _iconSprite.Position;
				_details[0].Position.X = value.X + 10f;
				_details[0].Position.Y = value.Y + 70f;
				_details[1].Position.X = value.X + 190f;
				_details[1].Position.Y = value.Y + 100f;
				_details[2].Position.X = value.X + 750f;
				_details[2].Position.Y = value.Y + 70f;
				_details[3].Position.X = value.X + 190f;
				_details[3].Position.Y = value.Y + 185f;
				base.Position = value;
			}
		}
		public gxUpgradePurchaseWidget(int upgradeType, xScreen screen) : base(screen, false) {
			UpgradeType = upgradeType;

			// Calculate price according to upgrade level
			var specs = gxVehicleIconWidget.GetSpecs(gxCustomizeScreen.VehicleType);
			// The level being bought is one more than the vehicle's current stat: type 0 reads
			// Speed, 1 reads Power, and any other type reads Strength.
			int level = 1;
			if (upgradeType == 0) {
				level += specs.Speed;
			} else if (upgradeType == 1) {
				level += specs.Power;
			} else {
				level += specs.Strength;
			}
			_price = GetPrice(upgradeType, level);

			_details.Add(new xTextSprite("mainfont_36", gxAssets.Common));
			_details.Add(new xTextSprite("mainfont_24", gxAssets.Common));
			_details.Add(new xTextSprite("mainfont_36", gxAssets.Common));
			_details.Add(new xTextSprite("mainfont_24", gxAssets.Common));

			for (int i = 0; i < _details.Count; i++) {
				_details[i].HorizontalAlignment = xHorizontalAlignment.Left;
				_details[i].VerticalAlignment = xVerticalAlignment.Top;
				_details[i].Color = Microsoft.Xna.Framework.Color.White;
				_details[i].Scale = 0.8f;
				_details[i].Layer = 0.8f;
				_details[i].MaxWidth = 450f;
				_details[i].IsTextWrapEnabled = true;
			}

			_details[0].Text = _titles[upgradeType];
			_details[1].Text = _descriptions[upgradeType];
			_details[2].Text = _price.ToString("$#,###", xCore.Culture);
			// The last line names the vehicle, since the upgrade applies only to it.
			_details[3].Text = "Buy to unlock this upgrade for the " + gxVehicleIconWidget.GetDisplayName(gxCustomizeScreen.VehicleType);

			_details[0].VerticalAlignment = xVerticalAlignment.Middle;
			_details[0].Color = new Microsoft.Xna.Framework.Color(50, 50, 50);
			_details[0].IsTextWrapEnabled = false;

			_details[2].HorizontalAlignment = xHorizontalAlignment.Right;
			_details[2].VerticalAlignment = xVerticalAlignment.Middle;
			_details[2].Color = new Microsoft.Xna.Framework.Color(50, 50, 50);

			_details[3].Scale = 0.8f;

			_iconSprite = xSprite.CreateFromSpritesheet(_iconNames[upgradeType], "ss_shop", screen.SharedAssets);
			_iconSprite.HorizontalAlignment = xHorizontalAlignment.Center;
			_iconSprite.VerticalAlignment = xVerticalAlignment.Middle;
			_iconSprite.Layer = 0.9f;

			_frameSprite = xSprite.CreateFromSpritesheet("icon_frame", "ss_shop", screen.SharedAssets);
			_frameSprite.HorizontalAlignment = xHorizontalAlignment.Center;
			_frameSprite.VerticalAlignment = xVerticalAlignment.Middle;
			_frameSprite.Layer = 0.5f;

			var vehicleData = gxProfile.Instance.GetVehicleData(gxCustomizeScreen.VehicleType);
			if (vehicleData.IsUpgradePurchased(UpgradeType))
				SetToPurchased(screen.SharedAssets);
		}

		public override void Draw(SpriteBatch sb) {
			_iconSprite.Draw(sb);
			_frameSprite.Draw(sb);
			base.Draw(sb);
		}

		/// <summary>
		/// The ownership check goes to the profile rather than the widget state. Cash is deducted
		/// only when it covers the price fixed at construction; otherwise the insufficient-cash
		/// message is shown.
		/// </summary>
		protected override void onButtonReleased(object sender, EventArgs e) {
			var vehicleData = gxProfile.Instance.GetVehicleData(gxCustomizeScreen.VehicleType);
			if (vehicleData.IsUpgradePurchased(UpgradeType))
				return;

			if (gxProfile.Instance.Cash >= _price) {
				gxProfile.Instance.Cash -= _price;
				gxProfile.Instance.PurchaseUpgrade(gxCustomizeScreen.VehicleType, UpgradeType);
				SetToPurchased(_screen.SharedAssets);
				gxAnalyticsManager.Instance.LogUpgradePurchase(UpgradeType, gxCustomizeScreen.VehicleType);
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
		/// Applies 1.5 times the base price per level, truncates to int, then rounds down to a
		/// multiple of 500. Type 0 at level 1 gives 18750, which becomes 18500.
		/// </summary>
		public static int GetPrice(int upgradeType, int upgradeLevel) {
			int result = (int)(_prices[upgradeType] * upgradeLevel * 1.5f);
			result -= result % 500;
			return result;
		}

		/// <summary>
		/// Adds up the prices of levels 2 through overLevel; level 1 is never added. For type 1 and
		/// overLevel 3 this is 22500 + 33500 = 56000. Any overLevel of 1 or less returns 0.
		/// </summary>
		public static int GetRefund(int upgradeType, int overLevel) {
			int level = overLevel - 1;
			int price;
			int cash = 0;
			for (int i = 0; i < level; i++) {
				price = GetPrice(upgradeType, i + 2);
				cash += price;
			}

			return cash;
		}
	}
}
