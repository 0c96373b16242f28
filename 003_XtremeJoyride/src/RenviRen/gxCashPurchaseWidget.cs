/*
 * Shows one of the store's five products as a shop row. The row has an icon with a short label,
 * the store's title, description and price, and a note on what the product gives. Index picks the
 * product in gxBillingManager's order, and through the static tables it also picks the label and
 * the note. The row reads "Not available" until SetDetails is handed the store's listing.
 * Releasing the button starts a purchase only when a listing is present and the row is not yet
 * purchased. Products the billing manager reports as owned are shown as purchased.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Dragonfly;
using play.billing.v3;

namespace RenviRen
{
    public class gxCashPurchaseWidget : gxPurchaseWidget
    {
        /// <summary>
        /// Position in the product order shared with gxBillingManager: 0 to 2 are cash packs, 3 and
        /// 4 are the multipliers.
        /// </summary>
        public int Index;

        // what each of gxBillingManager's products gives
        private static string[] _labels = new string[] { "$100K", "$500K", "$1.5M", "x2", "x3" };

        /// <summary>
        /// Indexed the same way as _labels.
        /// </summary>
        private static string[] _notes = new string[]
        {
            "The cash goes straight to your bank",
            "The cash goes straight to your bank",
            "The cash goes straight to your bank",
            "Earn double cash on every run",
            "Earn triple cash on every run"
        };

        private xSprite _iconSprite, _frameSprite;
        private xTextSprite _labelSprite;
        /// <summary>
        /// The listing last given to SetDetails; while it is null, releasing the button does
        /// nothing.
        /// </summary>
        private SkuDetail _skuDetail;

        public override Vector2 Position
        {
            get { return base.Position; }
            set
            {
                // All sprites are placed relative to the widget's position. The icon, frame and
                // label share one center, 100 right and 170 down.
                _iconSprite.Position.X = value.X + 100; _iconSprite.Position.Y = value.Y + 170;
                _frameSprite.Position = _iconSprite.Position;
                _labelSprite.Position = _iconSprite.Position;

                // Details: 0 is the title and 2 the right-aligned price, both 70 down. 1 is the
                // description and 3 the note, both beside the icon.
                _details[0].Position.X = value.X + 10; _details[0].Position.Y = value.Y + 70;
                _details[1].Position.X = value.X + 190; _details[1].Position.Y = value.Y + 100;
                _details[2].Position.X = value.X + 750; _details[2].Position.Y = value.Y + 70;
                _details[3].Position.X = value.X + 190; _details[3].Position.Y = value.Y + 185;

                base.Position = value;
            }
        }

        public gxCashPurchaseWidget(int index, xScreen screen)
            : base(screen, false)
        {
            Index = index;

            _details.Add(new xTextSprite("mainfont_36", gxAssets.Common));
            _details.Add(new xTextSprite("mainfont_24", gxAssets.Common));
            _details.Add(new xTextSprite("mainfont_36", gxAssets.Common));
            _details.Add(new xTextSprite("mainfont_24", gxAssets.Common));

            // Shared style comes first; the title and price are then given their own alignment and
            // a dark grey color.
            for (int i = 0; i < _details.Count; i++)
            {
                _details[i].HorizontalAlignment = xHorizontalAlignment.Left;
                _details[i].VerticalAlignment = xVerticalAlignment.Top;
                _details[i].Color = Color.White;
                _details[i].Scale = 0.8f;
                _details[i].Layer = 0.8f;
                _details[i].MaxWidth = 450;
                _details[i].IsTextWrapEnabled = true;
            }

            _details[0].VerticalAlignment = xVerticalAlignment.Middle;
            _details[0].Color = new Color(50, 50, 50);
            // The title stays on one line, while the other texts wrap at 450 pixels.
            _details[0].IsTextWrapEnabled = false;
            _details[2].HorizontalAlignment = xHorizontalAlignment.Right;
            _details[2].VerticalAlignment = xVerticalAlignment.Middle;
            _details[2].Color = new Color(50, 50, 50);
            _details[3].Text = _notes[index];

            _iconSprite = xSprite.CreateFromSpritesheet("icon_background", "ss_shop", screen.SharedAssets);
            _iconSprite.HorizontalAlignment = xHorizontalAlignment.Center;
            _iconSprite.VerticalAlignment = xVerticalAlignment.Middle;
            _iconSprite.Layer = 0.9f;

            _frameSprite = xSprite.CreateFromSpritesheet("icon_frame", "ss_shop", screen.SharedAssets);
            _frameSprite.HorizontalAlignment = xHorizontalAlignment.Center;
            _frameSprite.VerticalAlignment = xVerticalAlignment.Middle;
            _frameSprite.Layer = 0.5f;

            _labelSprite = new xTextSprite("mainfont_48", gxAssets.Common);
            _labelSprite.HorizontalAlignment = xHorizontalAlignment.Center;
            _labelSprite.VerticalAlignment = xVerticalAlignment.Middle;
            _labelSprite.Color = Color.DarkGreen;
            _labelSprite.Layer = 0.7f;
            _labelSprite.Text = _labels[index];

            // The row starts in its "Not available" state until the store's listing arrives
            // through SetDetails.
            SetDetails(null);

            // Only a bought multiplier counts as owned, so cash-pack rows never start as
            // purchased.
            if (gxBillingManager.Instance.IsOwned(Index))
            {
                SetToPurchased(screen.SharedAssets);
            }
        }

        public override void Draw(SpriteBatch sb)
        {
            _iconSprite.Draw(sb);
            _frameSprite.Draw(sb);
            _labelSprite.Draw(sb);
            base.Draw(sb);
        }

        // the store's listing of this product; null when the store does not list it
        public void SetDetails(SkuDetail detail)
        {
            _skuDetail = detail;

            if (detail != null)
            {
                _details[0].Text = detail.Title;
                _details[1].Text = detail.Description;
                // A purchased row shows no price.
                _details[2].Text = IsPurchased ? String.Empty : detail.Price;
            }
            else
            {
                _details[0].Text = "Not available";
                _details[1].Text = "The store can't be reached right now";
                _details[2].Text = String.Empty;
            }
        }

        protected override void onButtonReleased(object sender, EventArgs e)
        {
            if (IsPurchased || _skuDetail == null)
            {
                return;
            }

            // If the profile already records the product as owned when Purchase returns, the row
            // is switched to purchased straight away.
            gxBillingManager.Instance.Purchase(Index);

            if (gxBillingManager.Instance.IsOwned(Index))
            {
                SetToPurchased(_screen.SharedAssets);
            }
        }
    }
}
