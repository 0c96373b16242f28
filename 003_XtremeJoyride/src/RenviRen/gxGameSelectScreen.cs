/*
 * Shows the mode choice: two text buttons, Classic and Rush Hour, each with a yellow caption under
 * it. Load places them at the horizontal centre of the back buffer, and either button sets the
 * level manager's mode before moving to the garage screen. Back and the back button both return to
 * the main screen. Unload empties the button and caption lists so the next Load starts fresh.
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
    public class gxGameSelectScreen : xScreen
    {

        //fields
        private List<xSprite> _sprites = new List<xSprite>();
        private List<xTextSprite> _textSprites = new List<xTextSprite>();
        private List<xTextTouchButton> _buttons = new List<xTextTouchButton>();

        //methods
        public gxGameSelectScreen()
            :base("gameselect")
        {

        }

        public override void Update()
        {
            
        }

        public override void Draw(SpriteBatch sb)
        {
            // Everything is scaled by the resolution matrix, and BackToFront orders items by each
            // one's Layer, not by list order.
            sb.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied, null, null, null, null, xCore.Resolution.ScaleMatrix);

            for(int i=0; i<_sprites.Count; i++)
            {
                _sprites[i].Draw(sb);
            }

            for(int i=0; i<_textSprites.Count; i++)
            {
                _textSprites[i].Draw(sb);
            }

            for (int i = 0; i < _buttons.Count; i++)
            {
                _buttons[i].Draw(sb);
            }

            sb.End();
        }
        
        public override void HandleInput()
        {
            if (xCore.Input.IsButtonTriggered(Buttons.Back))
            {
                xCore.Screens.Goto("main");
                // Goto runs first, and the click sound plays only when sound is not muted.
                if (!xCore.Settings.IsMuted)
                    gxSoundManager.Instance.PlayButton();
            }
        }

        private void onTrafficModeReleased(object sender, EventArgs e)
        {
            // The mode set here is read later, for example by the garage to decide whether control
            // buttons appear.
            gxLevelManager.Mode = gxGameModes.Traffic;
            xCore.Screens.Goto("garage");
        }

        private void onClassicModeReleased(object sender, EventArgs e)
        {
            gxLevelManager.Mode = gxGameModes.Classic;
            xCore.Screens.Goto("garage");
        }

        protected override void onBackButtonReleased(object sender, EventArgs e)
        {
            xCore.Screens.Goto("main");
        }

        public override void Load()
        {
            // Manifest assets go into the shared asset manager, the same one the garage and gift
            // screens read from.
            _assetManifest.Load(_sharedAssetManager);

            int bbw = xCore.Settings.BackBufferWidth;

            //create buttons
            _buttons.Add(new xTextTouchButton("mainfont_48", gxAssets.Common, this));
            _buttons.Add(new xTextTouchButton("mainfont_48", gxAssets.Common, this));

            // Each pass also creates the caption with the same index, so caption i pairs with
            // button i as long as both lists start empty, which Unload ensures.
            for (int i = 0; i < _buttons.Count; i++)
            {
                _buttons[i].HorizontalAlignment = xHorizontalAlignment.Center;
                _buttons[i].VerticalAlignment = xVerticalAlignment.Middle;
                _buttons[i].Enable(Color.White);

                // Buttons sit 160 apart from y 150: button 0 at 150 and button 1 at 310; each
                // caption goes 40 below, at 190 and 350.
                _buttons[i].Position = new Vector2(bbw * 0.5f, 150 + i * 160);

                //init text sprites
                _textSprites.Add(new xTextSprite("mainfont_24", gxAssets.Common));
                _textSprites[i].HorizontalAlignment = xHorizontalAlignment.Center;
                _textSprites[i].VerticalAlignment = xVerticalAlignment.Middle;
                _textSprites[i].Color = Color.Yellow;
                _textSprites[i].Layer = 0.9f;
                _textSprites[i].Scale = 0.8f;
                _textSprites[i].Position.X = _buttons[i].Position.X;
                _textSprites[i].Position.Y = _buttons[i].Position.Y + 40;
            }



            //Setup text
            _buttons[0].Text = "Classic Mode";
            _buttons[1].Text = "Rush Hour";

            _textSprites[0].Text = "Blaze through endless rolling hills";
            _textSprites[1].Text = "Tear through endless waves of traffic";


            //events
            _buttons[0].Released += onClassicModeReleased;
            _buttons[1].Released += onTrafficModeReleased;

        }

        public override void Unload()
        {
            base.Unload();

            _buttons.Clear();
            _textSprites.Clear();
        }

        public override void PreviewActivate()
        {
            //fade in the background shade
            gxBackgroundScreen bg = xCore.Screens.BackgroundScreen as gxBackgroundScreen;
            // Fades the shared background shade in; the game and garage screens fade it out when
            // they open.
            bg.Shade.FadeIn();

            base.PreviewActivate();
        }
    }
}
