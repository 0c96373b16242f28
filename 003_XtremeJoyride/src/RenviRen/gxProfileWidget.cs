/*
 * Shows a player greeting with a tappable nickname, then cycles through five profile statistic
 * lines one at a time. Each line slides in over 0.5 seconds and is held for 2.5 seconds. It then
 * slides out over 0.5 seconds before the next line (index + 1, wrapping modulo 5) enters. A single
 * curve timer drives the cycle. Its completion handler moves the mode from Entering to Waiting to
 * Exiting and back to Entering, swapping the easing curve and duration at each step. Text is
 * rebuilt from the profile singleton whenever it loads or changes, and when the nickname is
 * tapped.
 */
using System;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Dragonfly;
using Dragonfly.Physics;

namespace RenviRen
{
    public class gxProfileWidget
    {
        #region properties/fields

        private xTouchButton _nickButton;
        private xTextSprite _nickSprite;
        /// <summary>
        /// Five statistic lines, only one of which is drawn at a time: the one at _animIndex.
        /// </summary>
        private xTextSprite[] _textSprites = new xTextSprite[5];
        private xCurveTimer _animTimer;
        /// <summary>
        /// Starting in Exiting, together with the 0.1 second timer in the constructor, makes the
        /// first completion move straight to Entering on the next line.
        /// </summary>
        private gxAnimationMode _animMode = gxAnimationMode.Exiting;
        /// <summary>
        /// Index of the line currently shown and animated.
        /// </summary>
        private int _animIndex;
        private Vector2 _position;
        /// <summary>
        /// Target colours per line. Update multiplies them by the curve progress to fade the line.
        /// </summary>
        private Color[] _textColors = new Color[]
        {
            Color.DarkGreen, new Color(80, 80, 80), new Color(80, 80, 80), new Color(80, 80, 80), new Color(80, 80, 80),
        };

        public Vector2 Position
        {
            set
            {
                int maxWidth = 0;

                for (int i = 0; i < _textSprites.Length; ++i)
                {
                    // Every line is placed 30 units below the nickname. Update then overrides X
                    // while a line slides.
                    _textSprites[i].Position = value + new Vector2(0, 30);
                    int width = (int)(_textSprites[i].Dimensions).X;
                    if (width > maxWidth)
                    { 
                        maxWidth = (int)(_textSprites[i].Dimensions).X; 
                    }
                }

                // The tap area uses the widest line's width and a fixed height of 70. refreshData
                // later resizes it to the nickname's width.
                _nickButton.SetHitRect((int)value.X, (int)value.Y, maxWidth, 70);
                _nickSprite.Position = value;
                _position = value;
            }
        }

        public float Opacity
        {
            set
            {
                _textSprites[0].Color = Color.Cyan * value;
            }
        }

        #endregion
        #region creation

        public gxProfileWidget(xScreen screen)
        {
            _nickButton = new xTouchButton(screen);
            _nickButton.Triggered += new EventHandler(onNicknameButtonTriggered);

            _nickSprite = new xTextSprite("mainfont_24", gxAssets.Common);
            _nickSprite.HorizontalAlignment = xHorizontalAlignment.Left;
            _nickSprite.VerticalAlignment = xVerticalAlignment.Top;
            _nickSprite.Color = Color.Black;

            for (int i = 0; i < _textSprites.Length; ++i)
            {
                _textSprites[i] = new xTextSprite("mainfont_24", gxAssets.Common);
                _textSprites[i].HorizontalAlignment = xHorizontalAlignment.Left;
                _textSprites[i].VerticalAlignment = xVerticalAlignment.Top;
                _textSprites[i].Color = Color.Black;
                // Lines start offset 50 to the right, which is where a line enters from.
                _textSprites[i].Position.X = _position.X + 50;
            }
            // These texts are placeholders. refreshData replaces every line's text.
            _textSprites[1].Text = "bank:";
            _textSprites[2].Text = "total distance:";

            _animTimer = new xCurveTimer(xBezier2D.EaseIn, 0.1f);
            _animTimer.Completed += new EventHandler(onAnimationTimerCompleted);
            // The timer starts immediately with a 0.1 second Exiting phase, so the first statistic
            // appears shortly after construction.
            _animTimer.Start();

            // Subscribing here means the text refreshes whenever the profile loads or changes.
            gxProfile.Instance.Loaded += new EventHandler(onProfileDataLoaded);
            gxProfile.Instance.DataChanged += new EventHandler(onProfileDataChanged);
        }

        #endregion
        #region usage
        public void Update()
        {
            if (_animTimer.IsActive)
            {
                xTextSprite textSprite = _textSprites[_animIndex];
                Color textColor = _textColors[_animIndex];
                // The progress is read before the timer advances below, so the value used lags by
                // one frame.
                float progress = _animTimer.Eval();
                switch (_animMode)
                {
                    case gxAnimationMode.Entering:
                        // For example, with progress 0.25 the line sits 50 × 0.75 = 37.5 units
                        // right of the anchor, and it reaches the anchor at progress 1.
                        textSprite.Position.X = _position.X + 50 * (1f - progress);
                        textSprite.Color = textColor * progress;
                        break;
                    case gxAnimationMode.Exiting:
                        // While exiting, the offset goes to the left of the anchor instead, by the
                        // same 50 × (1 − progress).
                        textSprite.Position.X = _position.X - 50 * (1f - progress);
                        textSprite.Color = textColor * progress;
                        break;
                }
            }

            _animTimer.Update();
        }

        public void Draw(SpriteBatch sb)
        {
            _nickSprite.Draw(sb);
            // Only the current line is drawn. The other four stay hidden.
            _textSprites[_animIndex].Draw(sb);
        }
       
        private void onNicknameButtonTriggered(object sender, EventArgs e)
        {
            gxProfile.Instance.ChangeNickname();
            // The text is rebuilt straight after the nickname change so the greeting and tap area
            // reflect the new name.
            this.refreshData();
        }

        private void onAnimationTimerCompleted(object sender, EventArgs e)
        {
            switch (_animMode)
            {
                case gxAnimationMode.Entering:
                    _animMode = gxAnimationMode.Waiting;
                    // Waiting keeps the line still for 2.5 seconds. Update has no case for
                    // Waiting, so position and colour stay as they were.
                    _animTimer.Restart(2.5f);
                    break;
                case gxAnimationMode.Waiting:
                    _animMode = gxAnimationMode.Exiting;
                    _animTimer.Curve.P = xBezier2D.EaseOut;
                    _animTimer.Restart(0.5f);
                    break;
                case gxAnimationMode.Exiting:
                    _animMode = gxAnimationMode.Entering;
                    // The index advances and wraps: 4 becomes 5, and 5 % 5 gives 0.
                    _animIndex = ++_animIndex % _textSprites.Length;
                    _animTimer.Curve.P = xBezier2D.EaseIn;
                    _animTimer.Restart(0.5f);
                    // The new line is moved to the right-hand start point before it appears, so it
                    // slides in from the right.
                    _textSprites[_animIndex].Position.X = _position.X + 50;
                    break;
            }
        }

        private void onProfileDataLoaded(object sender, EventArgs e)
        {
            refreshData();
        }

        private void onProfileDataChanged(object sender, EventArgs e)
        {
            refreshData();
        }

        /// <summary>
        /// Public entry point for forcing a rebuild of the displayed profile text.
        /// </summary>
        public void Refresh()
        {
            refreshData();
        }

        private void refreshData()
        {
            _nickSprite.Text = String.Format("Hi, {0}", gxProfile.Instance.Nickname);
            Int32 highscore = gxProfile.Instance.Highscore;
            Int32 cash = gxProfile.Instance.Cash;
            // Zero is special-cased because the "#,###" pattern prints no digits for 0. Otherwise
            // 12345 would format as "$12,345", using xCore.Culture separators.
            _textSprites[0].Text = String.Format(
                "bank: {0}",                
                (cash != 0) ?
                cash.ToString("$#,###", xCore.Culture) :
                "$0");
            _textSprites[1].Text = String.Format(
                "highscore: {0}", 
                (highscore != 0) ? 
                highscore.ToString("#,###m", xCore.Culture) : 
                "0m");

            gxTotalMetrics metrics = gxProfile.Instance.Data.OverallMetrics;
            Int32 distance = metrics.TotalDistance;
            Int32 jump = metrics.LongestJump;
            Int32 flips = metrics.MostFlips;
            _textSprites[2].Text = String.Format(
                "odo: {0}",
                (distance != 0) ?
                distance.ToString("#,###m", xCore.Culture) :
                "0m");
            _textSprites[3].Text = String.Format(
                "best jump: {0}",
                (jump != 0) ?
                jump.ToString("#,###m", xCore.Culture) :
                "0m");
            _textSprites[4].Text = String.Format(
                "most flips: {0}",
                (flips != 0) ?
                flips.ToString("#,###", xCore.Culture) :
                "0");

            //c. we need to update the nickname button accordingly:
            int width = (int)_nickSprite.Dimensions.X;
            // The tap area follows the nickname's current width, with a height of 70.
            _nickButton.SetHitRect((int)_nickSprite.Position.X, (int)_nickSprite.Position.Y, width, 70);
        }

        #endregion
        #region animation mode enum
        private enum gxAnimationMode
        {
            Waiting,
            Entering,
            Exiting,
        }
        #endregion
    }
}
