/*
 * Runs the vehicle garage: a slider widget picks a vehicle, an info widget shows it, and a start
 * button saves the choice to the profile and shows the loading screen. A slider change updates the
 * active type and the info, then refreshAvailability swaps the start and upgrade buttons, which
 * share one spot, by trial mode and whether the vehicle is unlocked for trial. Outside Traffic
 * mode, two text buttons switch between touch and tilt controls, with the chosen one drawn darker.
 * Horizontal drags feed the slider only while this screen is active.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Input;
using Dragonfly;

namespace RenviRen
{
    public class gxGarageScreen : xScreen
    {
        private gxVehicleSelectWidget _vehicleSlider;
        private gxVehicleInfoWidget _vehicleInfo;

        /// <summary>
        /// Type of the vehicle shown in the slider; saved as the profile's active vehicle when
        /// start is pressed.
        /// </summary>
        private int _activeVehicleType;
        
        //buttons
        private List<xSpriteTouchButton> _buttons = new List<xSpriteTouchButton>();
        /// <summary>
        /// Stays all null in Traffic mode; Draw checks element 0 and expects element 1 to be set
        /// whenever element 0 is.
        /// </summary>
        private xTextTouchButton[] _controlButtons = new xTextTouchButton[2]; 

        private List<xTextSprite> _data = new List<xTextSprite>();

        /// <summary>
        /// Last drag delta accepted as horizontal; only its X reaches the slider.
        /// </summary>
        private Vector2 _dragDelta;

        //constructor
        public gxGarageScreen()
            : base("garage")
        {
            _assetManifest.Add("ss_common", "SSXML", xAssetType.Spritesheet);
            _assetManifest.Add("ss_shop", "SSXML", xAssetType.Spritesheet);
            _assetManifest.Add("ss_objects", "SSXML", xAssetType.Spritesheet);

            // Subscribed once in the constructor, so the handler ignores drags unless this screen
            // is active.
            xCore.TouchInput.FreeDragGestureAvailable += onFreeDragGestureAvailable;
        }

        public override void Update()
        {
            //for start button
            if(_buttons.Count > 0)
            {
                // Pulses the start button: the sine term runs from -1 to 1, so the scale swings
                // from 1.00 to 1.10 around 1.05.
                _buttons[0].Sprite.Scale = 1.05f + (0.05f * (float)Math.Sin(xCore.TotalGameTime * 2f));
            }
            
        }

        public override void Draw(SpriteBatch sb)
        {
            sb.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied, null, null, null, null, xCore.Resolution.ScaleMatrix);

            for (int i = 0; i < _data.Count; i++)
            {
                _data[i].Draw(sb);
            }

            for(int i=0; i<_buttons.Count; i++)
            {
                _buttons[i].Draw(sb);
            }

            if(_controlButtons[0] != null)
            {
                _controlButtons[0].Draw(sb);
                _controlButtons[1].Draw(sb);
            }

            // Slider, info and back button are created in Load, so Draw needs Load to have run.
            _vehicleSlider.Draw(sb);
            _vehicleInfo.Draw(sb);
            _backButton.Draw(sb);
            sb.End();
        }

        public override void HandleInput()
        {
            if (xCore.Input.IsButtonTriggered(Buttons.Back))
            {
                xCore.Screens.Goto("main");
                if (!xCore.Settings.IsMuted)
                    gxSoundManager.Instance.PlayButton();
            }
        }

        private void onStartButtonReleased(object sender, EventArgs e)
        {
            // The choice is saved before the loading screen is shown, so the stored profile
            // already holds the new vehicle.
            gxProfile.Instance.Data.ActiveVehicle = _activeVehicleType;
            gxProfile.Instance.SaveProfile();

            gxLoadingScreen.Show();
        }

        private void onUpgradeButtonReleased(object sender, EventArgs e)
        {
            // Stores this screen's ID in the upgrade screen's PreviousScreen before going there.
            gxUpgradeScreen.PreviousScreen = ID;
            xCore.Screens.Goto("upgrade");
        }

        protected override void onBackButtonReleased(object sender, EventArgs e)
        {
            xCore.Screens.Goto("gameselect");
        }

        private void onVehicleSelectionChanged(object sender, gxVehicleChangedEventArgs e)
        {
            _activeVehicleType = e.Type;
            _vehicleInfo.SetVehicle(e.Type, _sharedAssetManager);
            // Availability depends on the new type, so it is refreshed after the type changes.
            refreshAvailability();

        }

        private void onFreeDragGestureAvailable(object sender, xGestureEventArgs e)
        {
            if (State == xScreenState.Active)
            {
                // A drag counts as horizontal when twice its X movement beats its Y movement; e.g.
                // delta (10, 15) gives 20 > 15 and slides, while (5, 15) gives 10 < 15 and is
                // ignored.
                if (Math.Abs(e.Gesture.Delta.X * 2) > Math.Abs(e.Gesture.Delta.Y))
                {
                    _dragDelta = e.Gesture.Delta;

                    _vehicleSlider.Slide(_dragDelta.X);
                }
            }
        }

        private void onTouchControlButtonTriggered(object sender, EventArgs e)
        {
            gxProfile.Instance.ChangeControlType(gxControlType.Touch);
            // The selected button gets an opaque dark gray, the other a lighter half-transparent
            // gray; Load sets the same pair from the current control type.
            _controlButtons[0].Enable(new Color(50, 50, 50, 255));
            _controlButtons[1].Enable(new Color(150, 150, 150, 150));
            
        }

        private void onTiltControlButtonTriggered(object sender, EventArgs e)
        {
            gxProfile.Instance.ChangeControlType(gxControlType.Tilt);
            _controlButtons[0].Enable(new Color(150, 150, 150, 150));
            _controlButtons[1].Enable(new Color(50, 50, 50, 255));
        }

        public override void Load()
        {
            _assetManifest.Load(_sharedAssetManager);

            //Vehicle selection slider
            int numVehicles = 1;
            int sliderY = 170;
            int infoY = 330;

            _vehicleSlider = new gxVehicleSelectWidget(numVehicles, this);
            _vehicleSlider.Select(0);
            _vehicleSlider.Position = sliderY;
            _vehicleSlider.SelectionChanged += onVehicleSelectionChanged;

            _vehicleInfo = new gxVehicleInfoWidget(0, _sharedAssetManager);
            _vehicleInfo.Position = infoY;

            xSpritesheet ss = _sharedAssetManager.GetSpritesheet("ss_common");

            int bbw = xCore.Settings.BackBufferWidth;
            int bbh = xCore.Settings.BackBufferHeight;

            _buttons.Add(new xSpriteTouchButton("button_start", ss, this));
            _buttons[0].HorizontalAlignment = xHorizontalAlignment.Center;
            _buttons[0].VerticalAlignment = xVerticalAlignment.Middle;
            _buttons[0].Enable(Color.White);
            // Disabled buttons become transparent, so only whichever of start and upgrade is
            // enabled shows at the shared spot.
            _buttons[0].DisabledColor = Color.Transparent;
           
            // Start sits 200 left of and 130 up from the bottom-right back-buffer corner; Traffic
            // mode moves it down to 100 up.
            _buttons[0].Position = new Vector2(bbw - 200, bbh - 130);

            // in trial, in the start button's place for a car of the full version
            _buttons.Add(new xSpriteTouchButton("button_upgrade", ss, this));
            _buttons[1].HorizontalAlignment = xHorizontalAlignment.Center;
            _buttons[1].VerticalAlignment = xVerticalAlignment.Middle;
            _buttons[1].DisabledColor = Color.Transparent;
            // Upgrade takes start's spot; every branch of refreshAvailability enables one of the
            // two and disables the other.
            _buttons[1].Position = _buttons[0].Position;

            loadBackButton("button_back", "ss_common");

            //events
            _buttons[0].Triggered += onStartButtonReleased;
            _buttons[1].Released += onUpgradeButtonReleased;

            //Control Type buttons
            if (gxLevelManager.Mode != gxGameModes.Traffic)
            {
                // Control buttons go 70 below the start sprite's Y, at 320 and 160 from the right
                // edge, aligned by their top-left corner.
                float y = _buttons[0].Sprite.Position.Y + 70;

                for (int i = 0; i < 2; i++)
                {
                    _controlButtons[i] = new xTextTouchButton("mainfont_36", gxAssets.Common, this);
                    _controlButtons[i].HorizontalAlignment = xHorizontalAlignment.Left;
                    _controlButtons[i].VerticalAlignment = xVerticalAlignment.Top;
                }
                _controlButtons[0].Text = "Touch";
                _controlButtons[1].Text = "Tilt";

                _controlButtons[0].Position = new Vector2(bbw - 320, y);
                _controlButtons[1].Position = new Vector2(bbw - 160, y);

                _controlButtons[0].Released += onTouchControlButtonTriggered;
                _controlButtons[1].Released += onTiltControlButtonTriggered;

                // The first highlight follows gxLevelManager.Control.
                if (gxLevelManager.Control == gxControlType.Touch)
                {
                    _controlButtons[0].Enable(new Color(50, 50, 50, 255));
                    _controlButtons[1].Enable(new Color(150, 150, 150, 150));
                }
                else
                {
                    _controlButtons[0].Enable(new Color(150, 150, 150, 150));
                    _controlButtons[1].Enable(new Color(50, 50, 50, 255));
                }
            }
            else
            {
                // Traffic mode has no control buttons, so start moves 30 lower and upgrade follows
                // it.
                _buttons[0].Position = new Vector2(bbw - 200, bbh - 100);
                if (_buttons.Count > 1)
                    _buttons[1].Position = _buttons[0].Position;
            }
        }

        public override void Unload()
        {
            base.Unload();

            _buttons.Clear();
            // Nulls the control buttons so Draw skips them until Load builds them again.
            Array.Clear(_controlButtons, 0, _controlButtons.Length);
        }

        public override void PreviewActivate()
        {
            //fade out the shade
            gxBackgroundScreen bg = xCore.Screens.BackgroundScreen as gxBackgroundScreen;
            if(bg.Shade.IsFadedIn)
            {
                bg.Shade.FadeOut();
            }

            // Each time the screen opens it reselects the profile's saved vehicle, slides the view
            // to it and refreshes the widget.
            _vehicleSlider.SelectByType(gxProfile.Instance.Data.ActiveVehicle);
            _vehicleSlider.SlideToSelected();
            _vehicleSlider.Refresh();
            
            base.PreviewActivate();
        }

        private void refreshAvailability()
        {
            // In trial mode start is enabled only for vehicles unlocked for trial, and upgrade
            // otherwise; in the full version start is enabled and upgrade disabled.
            if(xCore.IsTrialMode)
            {
                if(gxVehicleIconWidget.GetIsUnlockedForTrial(_activeVehicleType))
                {
                    _buttons[0].Enable();
                    _buttons[1].Disable();
                }
                else
                {
                    _buttons[0].Disable();
                    _buttons[1].Enable();
                }
            }
            else
            {
                _buttons[0].Enable();
                _buttons[1].Disable();
            }

            // The title follows the start button's resulting state.
            _vehicleInfo.Title = (_buttons[0].IsEnabled) ? "Select a vehicle" : "Not available in trial mode";
        }
    }
}
