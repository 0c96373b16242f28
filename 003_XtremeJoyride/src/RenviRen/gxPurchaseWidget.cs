/*
 * Serves as the shared base for a shop entry. It lays out two background panels and one action
 * button, and keeps purchase state for subclasses. The constructor chooses an unlock button or a
 * buy-now button depending on the trial flag and whether the item needs the full game. The base
 * leaves _details empty and the button handler blank, so subclasses fill in the item text and the
 * purchase logic. SetToPurchased marks the item owned and changes the button to an "own it" look,
 * except in the trial case that still needs unlocking.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Dragonfly;

namespace RenviRen
{
    public class gxPurchaseWidget
    {
        #region properties

        protected xSpriteTouchButton _button;
        protected xScreen _screen;
        protected Vector2 _position;
        /// <summary>
        /// Marks an item that trial players cannot buy and must unlock by upgrading to the full
        /// game.
        /// </summary>
        protected bool _isUpgradeRequiredToUnlock;

        public virtual Vector2 Position
        {
            get
            {
                return _position;
            }

            set
            {
                _position = value;
                // The left panel is left-aligned at the widget origin and the right panel is
                // right-aligned 760 units to the right, both 70 units down. The button therefore
                // lands at (680, 170) relative to the origin.
                _bgSprites[0].Position = value + new Vector2(0, 70);
                _bgSprites[1].Position = value + new Vector2(760, 70);
                _button.Position = _bgSprites[1].Position + new Vector2(-80, 100);
            }
        }

        public bool IsPurchased { get; protected set; }

        public virtual bool IsUpgradeToUnlockRequired
        {
            get { return _isUpgradeRequiredToUnlock; }
        }

        #endregion
        #region creation

        protected xSprite[] _bgSprites = new xSprite[2];
        protected List<xTextSprite> _details = new List<xTextSprite>();

        public gxPurchaseWidget(xScreen screen, bool isUpgradeToUnlockRequired)
        {
            _isUpgradeRequiredToUnlock = isUpgradeToUnlockRequired;
            _bgSprites[0] = xSprite.CreateFromSpritesheet("ui_shop_bg0", "ss_shop", screen.SharedAssets);
            _bgSprites[0].HorizontalAlignment = xHorizontalAlignment.Left;
            _bgSprites[0].VerticalAlignment = xVerticalAlignment.Top;
            _bgSprites[0].Color = Color.White;
            _bgSprites[0].Layer = 0.95f;

            _bgSprites[1] = xSprite.CreateFromSpritesheet("ui_shop_bg1", "ss_shop", screen.SharedAssets);
            _bgSprites[1].HorizontalAlignment = xHorizontalAlignment.Right;
            _bgSprites[1].VerticalAlignment = xVerticalAlignment.Top;
            _bgSprites[1].Color = Color.White;
            _bgSprites[1].Layer = 0.95f;

            xSpritesheet ss = screen.SharedAssets.GetSpritesheet("ss_shop");
            // In trial mode an upgrade-only item gets the unlock button. Every other case gets buy
            // now.
            if (_isUpgradeRequiredToUnlock && xCore.IsTrialMode)
            {
                _button = new xSpriteTouchButton("button_unlock", ss, screen);
            }
            else
            {
                _button = new xSpriteTouchButton("button_buynow", ss, screen);
            }

            _button.HorizontalAlignment = xHorizontalAlignment.Center;
            _button.VerticalAlignment = xVerticalAlignment.Middle;
            _button.Released += new EventHandler(onButtonReleased);

            _screen = screen;
        }

        #endregion
        #region usage

        public virtual void Draw(SpriteBatch sb)
        {
            _bgSprites[0].Draw(sb);
            _bgSprites[1].Draw(sb);
            for (int i = 0; i < _details.Count; ++i) _details[i].Draw(sb);
            if (_button != null) _button.Draw(sb);
        }

        /// <summary>
        /// An empty hook. Subclasses override it to react when the action button is released.
        /// </summary>
        protected virtual void onButtonReleased(object sender, EventArgs e)
        {
        }

        public virtual void SetToPurchased(xAssetManager assets)
        {
            // A trial player owning an upgrade-only item changes nothing, and the unlock button
            // stays.
            if(xCore.IsTrialMode && _isUpgradeRequiredToUnlock)
            {
                return;
            }

            IsPurchased = true;
            _details[2].Text = String.Empty;
            _details[3].Text = String.Empty;
            // The position is saved and restored around the sprite swap so the button stays put.
            Vector2 pos = _button.Position;
            xSpritesheet ss = assets.GetSpritesheet("ss_shop");
            _button.ChangeNormalSprite("button_ownit", ss);
            _button.Position = pos;
        }

        public virtual void Refresh()
        {
        }

        protected void showInsufficientCashMessage()
        {
            // XNA's Guide throws if a message box is opened while the Guide is already showing, so
            // this check skips the message in that case.
            if (!Guide.IsVisible)
            {
                // Shows a single "ok" button with focus index 0 and no completion callback, so
                // closing it has no further effect.
                Guide.BeginShowMessageBox(
                        "Not Enough Cash",
                        "You don't have enough cash to buy this... Play a little more to earn some cash :)",
                        new[] { "ok" },
                        0,
                        MessageBoxIcon.Alert,
                        null,
                        null);
            }
        }

        #endregion
    }
}
