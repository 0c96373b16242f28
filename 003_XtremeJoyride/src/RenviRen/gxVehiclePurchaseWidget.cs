/*
 * Shop entry for one vehicle type, built on the shared purchase widget. It shows the vehicle icon,
 * name and price, plus three star ratings for speed, control and strength with supplementary stars
 * from the player's profile upgrades. Pressing the button does one of three things: it opens
 * customization for an owned vehicle, sends trial players to the upgrade screen when the vehicle
 * needs the full version, or buys the vehicle if the profile has enough cash. Refresh re-reads
 * upgrades and lock state after changes elsewhere.
 */
using System;
using System.Collections.Generic;
using Dragonfly;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace RenviRen
{
    public class gxVehiclePurchaseWidget : gxPurchaseWidget
    {
        public int Type;

        private gxVehicleIconWidget _icon;
        private List<gxRatingWidget> _ratings = new List<gxRatingWidget>();

        public gxVehicleBaseSpecs Details
        {
            get { return _icon.Specs; }
        }

        public override Vector2 Position
        {
            get { return _position; }
            set
            {
                // The base setter runs first. Everything after it is placed relative to
                // _bgSprites[0] rather than value, so it follows wherever the base put the
                // background.
                base.Position = value;
                _details[0].Position = value + new Vector2(0, 0);
                _details[1].Position = value + new Vector2(680, 20);
                _icon.Position = _bgSprites[0].Position + new Vector2(95, 100);
                _details[2].Position = _bgSprites[0].Position + new Vector2(380, 20);
                _details[3].Position = _bgSprites[0].Position + new Vector2(380, 75);
                _details[4].Position = _bgSprites[0].Position + new Vector2(380, 130);

                // Each rating sits 30 right of and 25 below its label: the labels are at y 20, 75
                // and 130, the ratings at 45, 100 and 155.
                _ratings[0].Position = _bgSprites[0].Position + new Vector2(410, 45);
                _ratings[1].Position = _bgSprites[0].Position + new Vector2(410, 100);
                _ratings[2].Position = _bgSprites[0].Position + new Vector2(410, 155);
            }
        }

        private const int _freeLimit = 15;

        private const int _trialLimit = 2;

        public gxVehiclePurchaseWidget(int type, xScreen screen, bool isUpgradeToUnlockRequired) :
            base(screen, isUpgradeToUnlockRequired)
        {
            Type = type;
            _icon = new gxVehicleIconWidget(type, 1f, screen.SharedAssets);
            _icon.IsLockSpriteEnabled = false;
            _icon.Position = new Vector2(40, 0);

            // _details comes from the base widget: 0 is the name, 1 the price (later "customize"),
            // and 2 to 4 the rating labels.
            _details.Add(new xTextSprite("mainfont_64", gxAssets.Common));
            _details.Add(new xTextSprite("mainfont_48", gxAssets.Common));
            _details.Add(new xTextSprite("mainfont_36", gxAssets.Common));
            _details.Add(new xTextSprite("mainfont_36", gxAssets.Common));
            _details.Add(new xTextSprite("mainfont_36", gxAssets.Common));
            for (int i = 0; i < _details.Count; ++i)
            {
                // Only the name is left-aligned. The labels (2 to 4) are white at full scale,
                // while the name and price are grey at 0.8 before the price is overridden below.
                _details[i].HorizontalAlignment = (i == 0) ? xHorizontalAlignment.Left : xHorizontalAlignment.Right;
                _details[i].VerticalAlignment = xVerticalAlignment.Bottom;
                _details[i].Color = (i >= 2) ? Color.White : new Color(50, 50, 50);
                _details[i].Scale = (i >= 2) ? 1f : 0.8f;
                _details[i].Layer = 0.8f;
                _details[i].MaxWidth = 600f;
            }
            
            _details[0].Text = _icon.Name;
            _details[2].Text = "top speed";
            _details[3].Text = "control";
            _details[4].Text = "Strength";
            _details[1].HorizontalAlignment = xHorizontalAlignment.Center;
            _details[1].Scale = 0.6f;
            // Formatted with xCore.Culture's group separator, e.g. 12500 becomes "$12,500".
            _details[1].Text = _icon.Specs.Price.ToString("$#,###", xCore.Culture);

            gxVehicleData data = gxProfile.Instance.GetVehicleData(type);
            _ratings.Add(new gxRatingWidget(_icon.Specs.Speed, screen.SharedAssets));
            _ratings.Add(new gxRatingWidget(_icon.Specs.Control, screen.SharedAssets));
            _ratings.Add(new gxRatingWidget(_icon.Specs.Strength, screen.SharedAssets));
            
            // Profile upgrade levels for this vehicle feed the supplementary star counts.
            _ratings[0].NumStarsSupplementary = data.SpeedUpgrade;
            _ratings[1].NumStarsSupplementary = data.ControlUpgrade;
            _ratings[2].NumStarsSupplementary = data.StrengthUpgrade;
        }

        public override void Draw(SpriteBatch sb)
        {
            base.Draw(sb);

            _icon.Draw(sb);

            for (int i = 0; i < _ratings.Count; ++i)
                _ratings[i].Draw(sb);
        }

        protected override void onButtonReleased(object sender, EventArgs e)
        {
            // Owned vehicles go to customization; the static VehicleType is how the customize
            // screen learns which vehicle.
            if (IsPurchased)
            {
                gxCustomizeScreen.VehicleType = Type;
                xCore.Screens.Goto("customize");
            }
            else if (xCore.IsTrialMode && _isUpgradeRequiredToUnlock)
            {
                // The upgrade screen is told which screen to return to.
                gxUpgradeScreen.PreviousScreen = _screen.ID;
                xCore.Screens.Goto("upgrade");
            }
            else
            {
                // Exact cash is enough: with 5000 cash and a 5000 price the purchase goes through
                // and leaves 0. Cash is deducted before the vehicle is recorded and the widget
                // switched to purchased.
                if (gxProfile.Instance.Cash >= _icon.Specs.Price)
                {
                    gxProfile.Instance.Cash -= _icon.Specs.Price;
                    gxProfile.Instance.PurchaseVehicle(Type);
                    SetToPurchased(_screen.SharedAssets);
                    gxAnalyticsManager.Instance.LogVehiclePurchase(Type);
                }
                else
                {
                    showInsufficientCashMessage();
                }
            }
        }

        public override void SetToPurchased(xAssetManager assets)
        {
            // In trial mode a vehicle that needs the full version is never marked purchased, so
            // its button keeps routing to the upgrade screen.
            if (xCore.IsTrialMode && _isUpgradeRequiredToUnlock)
                return;

            IsPurchased = true;
            _details[1].Text = "customize";
            // The button position is saved and restored around the sprite swap so the button stays
            // in place whatever the new sprite does to it.
            Vector2 buttonPosition = _button.Position;
            xSpritesheet ss = assets.GetSpritesheet("ss_shop");
            _button.ChangeNormalSprite("button_customize", ss);
            _button.Position = buttonPosition;
            _icon.Highlight();
        }

        public override void Refresh()
        {
            // Upgrade counts and lock state may have changed since construction, so both are
            // re-read.
            gxVehicleData data = gxProfile.Instance.GetVehicleData(_icon.Type);
            _icon.Refresh();
            _ratings[0].NumStarsSupplementary = data.SpeedUpgrade;
            _ratings[1].NumStarsSupplementary = data.ControlUpgrade;
            _ratings[2].NumStarsSupplementary = data.StrengthUpgrade;

            if (_icon.IsLocked)
                _icon.Dim();
            else
                _icon.Highlight();
        }

        /// <summary>
        /// Sort key equal to the plain list price.
        /// </summary>
        public int GetSortAdjustedPrice()
        {
            return Details.Price;
        }
    }
}
