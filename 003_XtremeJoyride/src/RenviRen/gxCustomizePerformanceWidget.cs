/*
 * Shows one upgrade category for the chosen vehicle and sells its next level. UpgradeType, fixed
 * in the constructor, indexes the title, start-price and rate tables in the order control,
 * strength, fuel, nitro, speed. SetVehicle reads the vehicle's stored upgrades and base specs,
 * works out the level and next price, fills the text lines and enables or disables the buy button.
 * Releasing that button recomputes the price, spends profile cash if there is enough, records and
 * saves the upgrade, and calls SetVehicle again before raising UpgradePurchased. SetVehicle must
 * run before any purchase so that VehicleType names the intended vehicle.
 */
using System;
using System.Collections.Generic;
using Dragonfly;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace RenviRen
{
    public class gxCustomizePerformanceWidget
    {
        /// <summary>
        /// An index from 0 to 4 into _titles, _startPrices and _rates; any other value throws in
        /// the constructor.
        /// </summary>
        public int UpgradeType;
        /// <summary>
        /// The vehicle whose profile data is read and upgraded. SetVehicle writes it, and it stays
        /// 0 until then.
        /// </summary>
        public int VehicleType;

        private xSprite[] _bgSprites = new xSprite[2];
        /// <summary>
        /// Text lines by index: 0 title, 1 price, 2 next level, 3 label over the buy button, 4 and
        /// 5 effects of the upgrade, 6 current level.
        /// </summary>
        private List<xTextSprite> _details = new List<xTextSprite>();
        private xSpriteTouchButton _button;
        private SoundEffectInstance _purchaseSoundEffect;
        /// <summary>
        /// Indexed by UpgradeType, so this order must match the switch cases in SetVehicle and
        /// onButtonReleased.
        /// </summary>
        private string[] _titles = new string[] {"control", "Strenght", "fuel tank", "nitro tank", "speed"};
        /// <summary>
        /// A level's price is start + (int)(start × rate) × upgrades bought, rounded down to a
        /// multiple of 50.
        /// </summary>
        private int[] _startPrices = new int[] {2500, 3500, 4500, 5500, 6500};
        private float[] _rates = new float[] {2.5f, 3.5f, 1.5f, 4.5f, 4.5f};
        private xScreen _screen;

        public Vector2 Position
        {
            get { return _bgSprites[0].Position; }
            // Only the left background and the left-aligned lines follow value.X. The right
            // background, price line, buy label and button use fixed X positions (780 and 700) and
            // follow only value.Y.
            set
            {
                _bgSprites[0].Position = value;
                _bgSprites[1].Position = new Vector2(780, value.Y);
                _details[0].Position = new Vector2(value.X, value.Y - 210);
                _details[1].Position = new Vector2(780, value.Y - 178);
                _details[2].Position = new Vector2(value.X + 20, value.Y - 100);
                _details[3].Position = new Vector2(700, value.Y);
                _details[4].Position = new Vector2(value.X + 20, value.Y - 50);
                _details[5].Position = new Vector2(value.X + 20, value.Y);
                // Places the level label just after the title, 20 pixels back from its right edge.
                // This depends on the title text set in the constructor and on _details[0] having
                // been positioned first.
                _details[6].Position = new Vector2()
                {
                    X = _details[0].Position.X + _details[0].Dimensions.X - 20,
                    Y = value.Y - 175
                };
                // Uses the same X as the centered buy label in _details[3], so the label sits on
                // the button.
                _button.Position = new Vector2(700, value.Y - 20);
            }
        }

        /// <summary>
        /// Raised with null EventArgs after a successful purchase, once the profile is saved and
        /// the panel refreshed.
        /// </summary>
        public event EventHandler UpgradePurchased;

        public gxCustomizePerformanceWidget(int type, xScreen screen)
        {
            UpgradeType = type;

            _bgSprites[0] = xSprite.CreateFromSpritesheet("ui_shop_bg0", "ss_common", screen.SharedAssets);
            _bgSprites[0].HorizontalAlignment = xHorizontalAlignment.Left;
            _bgSprites[0].VerticalAlignment = xVerticalAlignment.Middle;
            _bgSprites[0].Color = Color.White;
            _bgSprites[0].Layer = 0.95f;

            _bgSprites[1] = xSprite.CreateFromSpritesheet("ui_shop_bg1", "ss_common", screen.SharedAssets);
            _bgSprites[1].HorizontalAlignment = xHorizontalAlignment.Right;
            _bgSprites[1].VerticalAlignment = xVerticalAlignment.Middle;
            _bgSprites[1].Color = Color.White;
            _bgSprites[1].Layer = 0.95f;

            _details.Add(new xTextSprite("mainfont_96", gxAssets.Common));
            _details.Add(new xTextSprite("mainfont_64", gxAssets.Common));
            _details.Add(new xTextSprite("mainfont_48", gxAssets.Common));
            _details.Add(new xTextSprite("mainfont_48", gxAssets.Common));
            _details.Add(new xTextSprite("mainfont_48", gxAssets.Common));
            _details.Add(new xTextSprite("mainfont_48", gxAssets.Common));
            _details.Add(new xTextSprite("mainfont_48", gxAssets.Common));

            for (int i = 0; i < _details.Count; i++)
            {
                // Only the price line is right-aligned, so it ends at X 780.
                _details[i].HorizontalAlignment = (i != 1) ? xHorizontalAlignment.Left : xHorizontalAlignment.Right;
                _details[i].VerticalAlignment = xVerticalAlignment.Bottom;
                // Title, price and level lines are dark; the rest are white.
                _details[i].Color = (i < 2 || i == 6) ? new Color(50, 50, 50) : Color.White;
                _details[i].Scale = (i < 2) ? 0.8f : 1.0f;
                _details[i].Layer = 0.8f;
                _details[i].MaxWidth = 600;
            }

            _details[0].Text = _titles[type];
            // The price, effect and level lines stay empty until SetVehicle fills them.
            _details[1].Text = string.Empty;
            _details[2].Text = "upgrade to level ";
            // Centers the buy label on the button, overriding the left alignment set in the loop.
            _details[3].HorizontalAlignment = xHorizontalAlignment.Center;
            _details[3].Color = Color.White;
            _details[3].Text = "buy";

            xSpritesheet ss = screen.SharedAssets.GetSpritesheet("ss_common");
            _button = new xSpriteTouchButton("ui_button_buy", ss, screen);
            _button.HorizontalAlignment = xHorizontalAlignment.Center;
            _button.VerticalAlignment = xVerticalAlignment.Middle;
            // The level cap is applied only in SetVehicle, which disables this button; the handler
            // has no cap check of its own.
            _button.Released += onButtonReleased;

            // One instance is created here and reused for every purchase.
            _purchaseSoundEffect = screen.SharedAssets.Get<SoundEffect>("cash").CreateInstance();
            _screen = screen;
        }

        public void Draw(SpriteBatch sb)
        {
            _bgSprites[0].Draw(sb);
            _bgSprites[1].Draw(sb);
            _button.Draw(sb);
            for (int i = 0; i < _details.Count; i++)
            {
                _details[i].Draw(sb);
            }
        }

        /// <summary>
        /// Recomputes the uncapped price the same way SetVehicle does, so the two formulas must be
        /// changed together. For example, speed with 2 upgrades costs 6500 + 29250 × 2 = 65000.
        /// </summary>
        private void onButtonReleased(Object sender, EventArgs e)
        {
            gxVehicleData vd = gxProfile.Instance.GetVehicleData(VehicleType);
            int type = UpgradeType;
            int price = _startPrices[type];

            switch (UpgradeType)
            {
                case 4:
                    {
                        price += (int)(_startPrices[type] * _rates[type]) * vd.SpeedUpgrade;
                        price = price - (price % 50);
                        break;
                    }
                case 0:
                    {
                        price += (int)(_startPrices[type] * _rates[type]) * vd.ControlUpgrade;
                        price = price - (price % 50);
                        break;
                    }
                case 1:
                    {
                        price += (int)(_startPrices[type] * _rates[type]) * vd.StrengthUpgrade;
                        price = price - (price % 50);
                        break;
                    }
                case 2:
                    {
                        price += (int)(_startPrices[type] * _rates[type]) * vd.FuelUpgrade;
                        price = price - (price % 50);
                        break;
                    }
                case 3:
                    {
                        price += (int)(_startPrices[type] * _rates[type]) * vd.NitroUpgrade;
                        price = price - (price % 50);
                        break;
                    }
            }

            // With too little cash the method returns without changing anything.
            if (gxProfile.Instance.Cash >= price)
            {
                // Cash is deducted and the upgrade recorded before the save, so the stored profile
                // holds both changes.
                gxProfile.Instance.Cash = gxProfile.Instance.Cash - price;
                gxProfile.Instance.PurchaseUpgrade(VehicleType, UpgradeType);
                gxProfile.Instance.SaveProfile();
                // Called after PurchaseUpgrade so the refresh reads the new upgrade count and
                // shows the next level and price, or the maximum state.
                SetVehicle(VehicleType);

                if (gxSoundManager.Instance.IsSoundFxEnabled)
                {
                    _purchaseSoundEffect.Play();
                }

                if (UpgradePurchased != null)
                {
                    UpgradePurchased(this, null);
                }
            }
        }

        /// <summary>
        /// Binds the panel to a vehicle and rebuilds its text. The level is the base value plus
        /// upgrades bought, and the next price follows the formula noted at _startPrices. A level
        /// of 6 or more sets the price to 0, which marks the category as maxed.
        /// </summary>
        public void SetVehicle(int vehicleType)
        {
            VehicleType = vehicleType;

            gxVehicleData vd = gxProfile.Instance.GetVehicleData(vehicleType);
            gxVehicleBaseSpecs specs = gxVehicleIconWidget.GetSpecs(vehicleType);

            int type = UpgradeType;
            int price = _startPrices[type];

            // statusBase comes from the vehicle's base specs for speed, control and strength, but
            // is fixed at 1 for fuel and nitro.
            int statusBase = 0;
            int statusUpgrades = 0;
            int statusTotal = 0;
            string levelText = "upgrade to level ";

            switch (UpgradeType)
            {
                // For example, speed with base 3 and 1 upgrade gives level 4, the text "upgrade to
                // level 5", and price 6500 + 29250 × 1 = 35750.
                case 4:
                    {
                        statusBase = specs.Speed;
                        statusUpgrades = vd.SpeedUpgrade;
                        statusTotal = statusBase + statusUpgrades;
                        price += (int)(_startPrices[type] * _rates[type]) * vd.SpeedUpgrade;
                        // Rounding down to 50 changes nothing with the current tables, because
                        // every start price and every start × rate product is already a multiple
                        // of 50.
                        price = price - (price % 50);
                        // Level 6 is the cap: at 6 or above the price becomes 0.
                        price = (statusTotal < 6) ? price : 0;
                        levelText += (statusTotal + 1).ToString(xCore.Culture);
                        _details[4].Text = "- faster base speed";
                        _details[5].Text = "- uses more fuel";
                        _details[6].Text = "level " + statusTotal.ToString(xCore.Culture);
                        break;
                    }
                case 0:
                    {
                        statusBase = specs.Control;
                        statusUpgrades = vd.ControlUpgrade;
                        statusTotal = statusBase + statusUpgrades;
                        price += (int)(_startPrices[type] * _rates[type]) * vd.ControlUpgrade;
                        price = price - (price % 50);
                        price = (statusTotal < 6) ? price : 0;
                        levelText += (statusTotal + 1).ToString(xCore.Culture);
                        _details[4].Text = "- better handling";
                        _details[5].Text = "- faster turns";
                        _details[6].Text = "level " + statusTotal.ToString(xCore.Culture);
                        break;
                    }
                case 1:
                    {
                        statusBase = specs.Strength;
                        statusUpgrades = vd.StrengthUpgrade;
                        statusTotal = statusBase + statusUpgrades;
                        price += (int)(_startPrices[type] * _rates[type]) * vd.StrengthUpgrade;
                        price = price - (price % 50);
                        price = (statusTotal < 6) ? price : 0;
                        levelText += (statusTotal + 1).ToString(xCore.Culture);
                        _details[4].Text = "- increases health";
                        // Strength has a single effect line, so the second line is cleared.
                        _details[5].Text = string.Empty;
                        _details[6].Text = "level " + statusTotal.ToString(xCore.Culture);
                        break;
                    }
                case 2:
                    {
                        statusBase = 1;
                        statusUpgrades = vd.FuelUpgrade;
                        statusTotal = statusBase + statusUpgrades;
                        price += (int)(_startPrices[type] * _rates[type]) * vd.FuelUpgrade;
                        price = price - (price % 50);
                        price = (statusTotal < 6) ? price : 0;
                        levelText += (statusTotal + 1).ToString(xCore.Culture);
                        _details[4].Text = "- more capacity";
                        _details[5].Text = "- slower consumption";
                        _details[6].Text = "level " + statusTotal.ToString(xCore.Culture);
                        break;
                    }
                case 3:
                    {
                        statusBase = 1;
                        statusUpgrades = vd.NitroUpgrade;
                        statusTotal = statusBase + statusUpgrades;
                        price += (int)(_startPrices[type] * _rates[type]) * vd.NitroUpgrade;
                        price = price - (price % 50);
                        price = (statusTotal < 6) ? price : 0;
                        levelText += (statusTotal + 1).ToString(xCore.Culture);
                        _details[4].Text = "- more capacity";
                        _details[5].Text = "- faster recharge";
                        _details[6].Text = "level " + statusTotal.ToString(xCore.Culture);
                        break;
                    }
            }

            // A price of 0 replaces the level and effect lines with the maximum message. Any price
            // not above 0 disables the button and clears the price and the buy label.
            if (price <= 0)
            {
                if (price == 0)
                {
                    _details[2].Text = string.Empty;
                    _details[4].Text = "upgraded to the maximum";
                    _details[5].Text = string.Empty;
                }
                _button.Disable();
                _details[1].Text = string.Empty;
                _details[3].Text = string.Empty;
            }
            else
            {
                // Formats with group separators from xCore.Culture, e.g. 35750 becomes $35,750
                // where the group separator is a comma.
                _details[1].Text = price.ToString("$#,###", xCore.Culture);
                _details[2].Text = levelText;
                // Re-enables the button, which an earlier vehicle at the cap may have disabled.
                _button.Enable();
                _details[3].Text = "buy";
            }
        }
    }
}
