/*
 * Shows a gift screen: a title image, a cash image, three vehicle icons in distinct chassis
 * colours, and two buttons leading to the showroom and the main menu. Load builds everything from
 * the shared asset manager after loading the four manifest spritesheets, and Unload clears the
 * lists so Load can build them again. Back goes to the settings screen rather than to either
 * button's target.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Input;
using Dragonfly;


namespace RenviRen
{
    public class gxGiftAwardedScreen : xScreen
    {

        //fields
        private List<xSprite> _sprites = new List<xSprite>();
        
        private List<xSpriteTouchButton> _buttons = new List<xSpriteTouchButton>();

        private List<gxVehicleIconWidget> _icons = new List<gxVehicleIconWidget>();

        //constructor
        public gxGiftAwardedScreen() 
            : base("gift")
        {
            _assetManifest.Add("ss_other", "SSXML", xAssetType.Spritesheet);
            _assetManifest.Add("ss_common", "SSXML", xAssetType.Spritesheet);
            _assetManifest.Add("ss_shop", "SSXML", xAssetType.Spritesheet);
            _assetManifest.Add("ss_objects", "SSXML", xAssetType.Spritesheet);
        }

        public override void Update()
        {
            
        }

        public override void Draw(SpriteBatch sb)
        {
            // Default Begin settings apply no resolution scale matrix, unlike the other screens,
            // so positions are raw pixels, and the default sort draws in call order: sprites, then
            // buttons, then icons.
            sb.Begin();

            int count = _sprites.Count;
            
            int i;
            for (i = 0; i < count; i++)
            {
                _sprites[i].Draw(sb);
            }

            count = _buttons.Count;

            for (i = 0; i < count; i++)
            {
                _buttons[i].Draw(sb);
            }

            count = _icons.Count;

            for (i = 0; i < count; i++)
            {
                _icons[i].Draw(sb);
            }

            sb.End();
        }

        public override void HandleInput()
        {
            if (xCore.Input.IsButtonTriggered(Buttons.Back))
            {
                xCore.Screens.Goto("settings");
            }
        }

        private void onMainMenuButtonReleased(object sender, EventArgs e)
        {
            xCore.Screens.Goto("main");
        }

        private void onShowroomButtonReleased(object sender, EventArgs e)
        {
            xCore.Screens.Goto("showroom");
        }

        public override void Load()
        {
            _assetManifest.Load(_sharedAssetManager);

            //create main assets
            _sprites.Add(xSprite.CreateFromSpritesheet("misc_gift_title", "ss_other", _sharedAssetManager));
            _sprites[0].HorizontalAlignment = xHorizontalAlignment.Center;
            _sprites[0].VerticalAlignment = xVerticalAlignment.Middle;
            _sprites[0].Layer = 0.9f;
            // Positions here are fixed pixel values centred on x 400, not derived from the
            // back-buffer width as on the select and garage screens.
            _sprites[0].Position = new Vector2(400, 60);

            _sprites.Add(xSprite.CreateFromSpritesheet("misc_gift_cash", "ss_other", _sharedAssetManager));
            _sprites[1].HorizontalAlignment = xHorizontalAlignment.Center;
            _sprites[1].VerticalAlignment = xVerticalAlignment.Top;
            _sprites[1].Layer = 0.9f;
            _sprites[1].Position = new Vector2(400, 360);

            xSpritesheet ss = _sharedAssetManager.GetSpritesheet("ss_other");

            // Showroom is left-aligned at x 50 and main menu right-aligned at x 750, so the pair
            // is mirrored about x 400.
            _buttons.Add(new xSpriteTouchButton("button_showroom", ss, this));
            _buttons[0].HorizontalAlignment = xHorizontalAlignment.Left;
            _buttons[0].VerticalAlignment = xVerticalAlignment.Top;
            _buttons[0].Position = new Vector2(50, 450);

            _buttons.Add(new xSpriteTouchButton("button_mainmenu", ss, this));
            _buttons[1].HorizontalAlignment = xHorizontalAlignment.Right;
            _buttons[1].VerticalAlignment = xVerticalAlignment.Top;
            _buttons[1].Position = new Vector2(750, 450);

            _buttons[0].Released += onShowroomButtonReleased;
            _buttons[1].Released += onMainMenuButtonReleased;


            //vehicle icons
            for (int i = 0; i < 3; i++)
            {
                // Icons use vehicle types 1 to 3, placed 200 apart at x 200, 400 and 600, all at y
                // 200.
                _icons.Add(new gxVehicleIconWidget(i + 1, _sharedAssetManager));
                _icons[i].Position = new Vector2(200 + (i * 200), 200);
            }

            //cool colors
            _icons[0].ChassisColor = Color.HotPink;
            _icons[1].ChassisColor = Color.LawnGreen;
            _icons[2].ChassisColor = Color.Yellow;
        }

        public override void Unload()
        {
            base.Unload();

            // Clearing all three lists keeps a second Load from stacking a duplicate set, since
            // Load addresses items by index from 0.
            _sprites.Clear();
            _buttons.Clear();
            _icons.Clear();
        }
    }
}
