/*
 * Runs the cash store screen. Load places a heading and five purchase widgets 300 pixels apart.
 * Each widget gets the matching SKU detail from the billing manager, or null when there is none. A
 * free-drag gesture, subscribed in the constructor, scrolls the heading and widgets vertically
 * together within fixed limits. Draw renders text, widgets and buttons in one scaled pass, Back
 * returns to "main", and Unload empties every list so the next Load rebuilds them.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Dragonfly;
using play.billing.v3;

namespace RenviRen
{
    public class gxMoreCashScreen : xScreen
    {
        //-----------------------------------------------------------------
        // Data Members
        //-----------------------------------------------------------------

        private List<xSpriteTouchButton> _buttons = new List<xSpriteTouchButton>();
        /// <summary>
        /// Index 0 is the "Cash Store" heading; every entry scrolls with the widgets.
        /// </summary>
        private List<xTextSprite> _data = new List<xTextSprite>();
        /// <summary>
        /// Always five widgets after Load; the drag handler reads the first and last, so it relies
        /// on the list being filled.
        /// </summary>
        private List<gxCashPurchaseWidget> _cashPurchases = new List<gxCashPurchaseWidget>();

        //-----------------------------------------------------------------
        // Methods
        //-----------------------------------------------------------------

        public gxMoreCashScreen() : base("morecash")
        {
            _assetManifest.Add("ss_common", "SSXML", xAssetType.Spritesheet);
            _assetManifest.Add("ss_shop", "SSXML", xAssetType.Spritesheet);
           
            // Subscribed once per instance, so the handler also fires while this screen is not
            // shown; its State check ignores those gestures.
            xCore.TouchInput.FreeDragGestureAvailable += new EventHandler<xGestureEventArgs>(onFreeDragGestureAvailable);
        }

        //-----------------------------------------------------------------
        // Implementation of the KeyboardInput abstract methods (required)
        //-----------------------------------------------------------------

        public override void Update()
        {

        }

        //-----------------------------------------------------------------

        public override void Draw(SpriteBatch sb)
        {
            // One pass in resolution-scaled coordinates with non-premultiplied alpha; BackToFront
            // ordering follows each sprite's Layer.
            sb.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied, null, null, null,
                null, xCore.Resolution.ScaleMatrix);

            for (int i = 0; i < _data.Count; i++)
            {
                _data[i].Draw(sb);
            }

            for (int i = 0; i < _cashPurchases.Count; i++)
            {
                _cashPurchases[i].Draw(sb);
            }

            for (int i = 0; i < _buttons.Count; i++)
            {
                _buttons[i].Draw(sb);
            }

            sb.End();

        }

        //-----------------------------------------------------------------

        public override void HandleInput()
        {
            if ((xCore.Input.IsButtonTriggered(Buttons.Back)))
            {
                xCore.Screens.Goto("main");

                if (!xCore.Settings.IsMuted)
                {
                    gxSoundManager.Instance.PlayButton();
                }
            }
        }

        //-----------------------------------------------------------------

        protected override void onBackButtonReleased(object sender, EventArgs e)
        {
            // The on-screen back button goes to "main" without the click sound that hardware Back
            // plays.
            xCore.Screens.Goto("main");
        }

        //-----------------------------------------------------------------

        private void onFreeDragGestureAvailable(object sender, xGestureEventArgs e)
        {
            if (State == xScreenState.Active)
            {
                float incrY = e.Gesture.Delta.Y;

                // Dragging up is refused once the last widget is above height - 320, and dragging
                // down once the first is below y = 120, its starting row; the check runs before
                // moving, so one step can pass a limit by its delta.
                float limitY = xCore.Settings.BackBufferHeight - 320;
                if (incrY < 0 && _cashPurchases[_cashPurchases.Count - 1].Position.Y < limitY)
                {
                    return;
                }

                if (incrY > 0 && _cashPurchases[0].Position.Y > 120)
                {
                    return;
                }

                for (int i = 0; i < _data.Count; i++)
                {
                    // Text positions are changed in place while widgets get a new Vector2, so both
                    // move by the same delta.
                    _data[i].Position.Y += incrY;
                }

                for (int i = 0; i < _cashPurchases.Count; i++)
                {
                    _cashPurchases[i].Position = new Vector2()
                    {
                        X = _cashPurchases[i].Position.X,
                        Y = _cashPurchases[i].Position.Y + incrY
                    };
                }
            }
        }

        //-----------------------------------------------------------------
        // Switch screen methods (usually optional)
        //-----------------------------------------------------------------

        public override void Load()
        {
            _assetManifest.Load(_sharedAssetManager);

            // Centres a 760-wide column: on an 800-wide buffer x = 20.
            float x = (xCore.Settings.BackBufferWidth - 760) / 2f;

            _data.Add(new xTextSprite("mainfont_64", gxAssets.Common));
            _data[0].HorizontalAlignment = xHorizontalAlignment.Left;
            _data[0].VerticalAlignment = xVerticalAlignment.Middle;
            _data[0].Color = Color.Black;
            _data[0].Layer = 0.5f;
            _data[0].Text = "Cash Store";
            _data[0].Position = new Vector2(x, 20);

            // Stays null when the billing manager has no details yet, so every widget gets null.
            List<SkuDetail> skus = null;
            if (gxBillingManager.Instance.SkuDetails.Count > 0)
            {
                skus = gxBillingManager.Instance.SkuDetails;
            }

            // Widget i gets SKU i if one exists, otherwise null, and sits at y = 120 + 300 × i, so
            // the fifth starts at 1320.
            for (int i = 0; i < 5; i++)
            {
                _cashPurchases.Add(new gxCashPurchaseWidget(i, this));
                _cashPurchases[i].SetDetails(skus != null && i < skus.Count ? skus[i] : null);
                _cashPurchases[i].Position = new Vector2()
                {
                    X = x,
                    Y = 120 + i * 300,
                };
            }
           
        }

        //-----------------------------------------------------------------

        public override void Unload()
        {
            base.Unload();

            // Emptied here because Load appends with Add; otherwise a reload would stack a second
            // heading and five more widgets.
            _data.Clear();
            _cashPurchases.Clear();
            _buttons.Clear();
        }

        //-----------------------------------------------------------------

        public override void PreviewActivate()
        {
            base.PreviewActivate();
        }
    }
}
