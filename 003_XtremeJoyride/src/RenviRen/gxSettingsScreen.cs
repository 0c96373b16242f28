/*
 * Builds a scrollable settings screen of five tap buttons, each with a yellow caption under it,
 * plus a title and a cloud save ID label. Load creates the widgets in a fixed order and wires the
 * handlers by list index. refreshUI then fills the labels from the profile's settings, so both
 * depend on that order. Each button handler changes a setting through gxProfile or gxSoundManager,
 * saves, and relabels. The constructor pushes the stored settings into the level and sound
 * managers, waiting for the profile's Loaded event if the profile isn't loaded yet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Dragonfly;
using Android.Content;
using Android.Net;

namespace RenviRen
{
    public class gxSettingsScreen : xScreen
    {
        private gxCachedData _cachedData;
        private bool _isReadyToReloadFromCloud;

        /// <summary>
        /// Holds one caption per button at indexes 0-4, then the title at index 5 and the cloud
        /// save ID label at index 6; refreshUI and the drag bounds rely on this order.
        /// </summary>
        private List<xTextSprite> _textSprites = new List<xTextSprite>();
        private List<xTextTouchButton> _buttons = new List<xTextTouchButton>();

        public gxSettingsScreen() : base("settings")
        {
            _assetManifest.Add("ss_common", "SSXML", xAssetType.Spritesheet);           

            // attempting to acces the profile before it's loaded could result in a full profile wipe
            if (gxProfile.Instance.IsLoaded == false)
            {
                gxProfile.Instance.Loaded += new EventHandler(onProfileLoaded);
            }
            else
            {
                refreshSettings();
            }

            // The drag gesture event is raised for every screen, so the handler checks that this
            // screen is active before scrolling.
            xCore.TouchInput.FreeDragGestureAvailable += new EventHandler<xGestureEventArgs>(onFreeDragGestureAvailable);
        }

        public override void Update() { }

        public override void Draw(SpriteBatch sb)
        {
            // BackToFront sorts by each sprite's Layer, so the order of the loops below doesn't
            // decide what appears on top; the scale matrix maps design coordinates to the real
            // screen.
            sb.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied, null, null, null, null, xCore.Resolution.ScaleMatrix);

            for (int i = 0; i < _textSprites.Count; ++i)
            {
                _textSprites[i].Draw(sb);
            }

            for (int i = 0; i < _buttons.Count; ++i)
            {
                _buttons[i].Draw(sb);
            }

            sb.End();
        }

        public override void HandleInput()
        {
            // The hardware Back button returns to main and plays the click sound unless audio is
            // muted; onBackButtonReleased goes to the same screen without the sound.
            if (xCore.Input.IsButtonTriggered(Buttons.Back))
            {
                xCore.Screens.Goto("main");

                if (!xCore.Settings.IsMuted)
                {
                    gxSoundManager.Instance.PlayButton();
                }
            }
        }

        private void onFreeDragGestureAvailable(object sender, xGestureEventArgs e)
        {
            if (this.State == xScreenState.Active)
            {
                // Nothing is laid out before Load, and the bound checks below index into the list.
                if (_textSprites.Count < 1)
                {
                    return;
                }

                float dy = e.Gesture.Delta.Y;
                // Upward drag stops once the caption under the last button (index _buttons.Count -
                // 1, which is 4) rises above 100 units from the bottom; downward drag stops once
                // the first caption is below 160, its starting Y of 130 + 30.
                float lastBottom = xCore.Settings.BackBufferHeight - 100;
                float firstTop = 160;

                // Bounds are checked before moving, so one drag step can carry the content
                // slightly past either limit.
                if (dy < 0f && _textSprites[_buttons.Count - 1].Position.Y < lastBottom ||
                    dy > 0f && _textSprites[0].Position.Y > firstTop)
                {
                    return;
                }

                // Every text sprite moves, the title and cloud save ID label included, so the
                // whole page scrolls as one.
                for (int i = 0; i < _textSprites.Count; ++i)
                {
                    _textSprites[i].Position.Y += dy;
                }

                for (int i = 0; i < _buttons.Count; ++i)
                {
                    _buttons[i].Position = new Vector2(_buttons[i].Position.X, _buttons[i].Position.Y + dy);
                }
            }
        }

        #region Button Event Handlers
        private void onMusicButtonReleased(object sender, EventArgs e)
        {
            // Flips the live sound manager flag and then saves; refreshUI reads the profile's
            // Settings, not the sound manager, so it is called last.
            gxSoundManager.Instance.IsMusicEnabled = !gxSoundManager.Instance.IsMusicEnabled;
            gxProfile.Instance.SaveSettings();
            refreshUI();
        }

        private void onSoundButtonReleased(object sender, EventArgs e)
        {
            gxSoundManager.Instance.IsSoundFxEnabled = !gxSoundManager.Instance.IsSoundFxEnabled;
            gxProfile.Instance.SaveSettings();
            refreshUI();
        }

        private void onControlButtonReleased(object sender, EventArgs e)
        {
            // The level manager's current control type decides which way to switch.
            if (gxLevelManager.Control == gxControlType.Tilt)
            {
                gxProfile.Instance.ChangeControlType(gxControlType.Touch);
            }
            else
            {
                gxProfile.Instance.ChangeControlType(gxControlType.Tilt);
            }

            gxProfile.Instance.SaveSettings();
            refreshUI();
        }

        private void onNicknameButtonReleased(object sender, EventArgs e)
        {
            gxProfile.Instance.ChangeNickname();
            gxProfile.Instance.SaveSettings();
            refreshUI();
        }
                
        /// <summary>
        /// Handles settings for a screen built before the profile finished loading, so they are
        /// read only once the profile is ready.
        /// </summary>
        private void onProfileLoaded(object sender, EventArgs e)
        {
            refreshSettings();
        }

        private void onSupportButtonReleased(object sender, EventArgs e)
        {
            string email = "support@game-support.example";
            string subject = "Xtreme Joyride - Support Request";
            // The body ends with xCore.UserID under the ANONID label.
            string text = "I need help with... " + "\n\n" + "Here's some info that might help" +
                "\n" + "ANONID: " + xCore.UserID + "\n";

            // ACTION_SEND with type message/rfc822 asks Android for an email-capable app,
            // prefilled with recipient, subject and body; the recipient extra has to be a string
            // array.
            var intent = new Intent(Intent.ActionSend);
            intent.PutExtra(Intent.ExtraEmail, new string[] { email });
            intent.PutExtra(Intent.ExtraSubject, subject);
            intent.PutExtra(Intent.ExtraText, text);
            intent.SetType("message/rfc822");

            Game.Activity.StartActivity(intent);
        }
        #endregion

        /// <summary>
        /// The on-screen back control goes to main with no click sound, unlike the hardware Back
        /// path in HandleInput.
        /// </summary>
        protected override void onBackButtonReleased(Object sender, EventArgs e)
        {
            xCore.Screens.Goto("main");
        }

        public override void Load()
        {
            // load the shared assets/spritesheets
            _assetManifest.Load(_sharedAssetManager);

            // Five buttons, one for each handler wired at the end of Load; refreshUI and that
            // wiring index 0-4 directly, so changing the count means changing both.
            for (int i = 0; i < 5; ++i)
            {
                _buttons.Add(new xTextTouchButton("mainfont_36", gxAssets.Common, this));
            }

            int backBufferWidth = xCore.Settings.BackBufferWidth;

            for (int i = 0; i < _buttons.Count; ++i)
            {
                _buttons[i].HorizontalAlignment = xHorizontalAlignment.Center;
                _buttons[i].ConvertToTap();
                _buttons[i].VerticalAlignment = xVerticalAlignment.Middle;
                _buttons[i].Enable(new Color(220, 220, 220));
                // Buttons are centred and stacked 90 apart from y 130 (130, 220, 310, 400, 490);
                // each caption sits 30 below its button, from 160 to 520.
                _buttons[i].Position = new Vector2(backBufferWidth * 0.5f, 130 + i * 90);

                _textSprites.Add(new xTextSprite("mainfont_24", gxAssets.Common));
                _textSprites[i].HorizontalAlignment = xHorizontalAlignment.Center;
                _textSprites[i].VerticalAlignment = xVerticalAlignment.Middle;
                _textSprites[i].Color = Color.Yellow;
                _textSprites[i].Layer = 0.9f;
                _textSprites[i].Scale = 0.8f;
                _textSprites[i].Position.X = _buttons[i].Position.X;
                _textSprites[i].Position.Y = _buttons[i].Position.Y + 30;
            }

            // Title and cloud save ID sprites come after the captions, so they sit at offset (5)
            // and offset + 1 (6).
            _textSprites.Add(new xTextSprite("mainfont_64", gxAssets.Common));
            _textSprites.Add(new xTextSprite("mainfont_24", gxAssets.Common));

            int offset = _buttons.Count;

            for (int i = offset, j = _textSprites.Count; i < j; ++i)
            {
                _textSprites[i].HorizontalAlignment = xHorizontalAlignment.Left;
                _textSprites[i].VerticalAlignment = xVerticalAlignment.Bottom;
                _textSprites[i].Color = Color.White;
                _textSprites[i].Layer = 0.9f;
            }

            _textSprites[offset].Scale = 0.8f;
            _textSprites[offset].Position = new Vector2(20, 10);
            _textSprites[offset].Text = "Game Settings";

            _textSprites[offset + 1].HorizontalAlignment = xHorizontalAlignment.Right;
            _textSprites[offset + 1].Scale = 0.8f;
            _textSprites[offset + 1].Color = Color.Gray;
            // The ID label is right-aligned near the top-right, given in design coordinates passed
            // through TransformForResolution.
            _textSprites[offset + 1].Position = xEntity.TransformForResolution(new Vector2(790, 10));

            // With a negative CloudSaveID the label's Text is never set here.
            if (gxProfile.Instance.Data.CloudSaveID > -1)
            {
                _textSprites[offset + 1].Text = "CSID: " + gxProfile.Instance.Data.CloudSaveID;
            }

            // Handlers are bound by index, matching the labels refreshUI writes to the same
            // indexes.
            _buttons[0].Released += new EventHandler(onMusicButtonReleased);
            _buttons[1].Released += new EventHandler(onSoundButtonReleased);
            _buttons[2].Released += new EventHandler(onControlButtonReleased);
            _buttons[3].Released += new EventHandler(onNicknameButtonReleased);
            _buttons[4].Released += new EventHandler(onSupportButtonReleased);

            // Needs all five buttons and the first five text sprites to exist.
            refreshUI();
        }

        public override void Unload()
        {
            base.Unload();

            // Load appends to these lists, so clearing them keeps the indexes starting at 0 when
            // the screen loads again.
            _buttons.Clear();
            _textSprites.Clear();
        }

        public override void PreviewActivate()
        {
            var background = xCore.Screens.BackgroundScreen as gxBackgroundScreen;
            // Fades the shared background shade in behind this screen.
            background.Shade.FadeIn();

            base.PreviewActivate();
        }

        private void refreshSettings()
        {
            // Copies the saved control type and audio flags into the runtime managers.
            gxSettingsData data = gxProfile.Instance.Settings;

            gxLevelManager.Control = data.ControlType;
            gxSoundManager.Instance.IsMusicEnabled = data.IsMusicEnabled;
            gxSoundManager.Instance.IsSoundFxEnabled = data.IsSoundFxEnabled;
        }

        private void refreshUI()
        {
            gxSettingsData settings = gxProfile.Instance.Settings;

            // Each label offers the opposite of the current state; with music enabled the button
            // reads "Turn music off" and its caption "Touch to turn game music off".
            _buttons[0].Text = "Turn music " + (settings.IsMusicEnabled == false ? "on" : "off");
            _buttons[1].Text = "Turn sound fx " + (settings.IsSoundFxEnabled == false ? "on" : "off");
            // Any control type other than Tilt counts as touch, so the button offers tilt and the
            // caption reports touch.
            _buttons[2].Text = "Change to " + (settings.ControlType != gxControlType.Tilt ? "tilt control" : "touch control");
            _buttons[3].Text = "Change nickname";
            _buttons[4].Text = "Send support email";

            _textSprites[0].Text = "Touch to turn game music " + (settings.IsMusicEnabled == false ? "on" : "off");
            _textSprites[1].Text = "Touch to turn game sound fx " + (settings.IsSoundFxEnabled == false ? "on" : "off");
            _textSprites[2].Text = "The current control style is " + (settings.ControlType != gxControlType.Tilt ? "touch" : "tilt");
            _textSprites[3].Text = "Touch to change your nickname";
            _textSprites[4].Text = "Touch to email the developers for technical support";
        }
    }
}
