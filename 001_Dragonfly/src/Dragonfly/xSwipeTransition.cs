/*
 * Slides the entering sprite onto the screen from one edge while the exiting sprite slides off the
 * opposite edge and fades out. BeginTransition starts the base timer and then fixes the start and
 * end positions from the chosen direction. Update interpolates both sprites between those
 * positions each frame, using the timer's curved value. The offsets are fixed at 800 horizontally
 * and 480 vertically, and the resting position is the origin.
 */
using Microsoft.Xna.Framework;

namespace Dragonfly {
    public class xSwipeTransition : xTransitionManager {
        private Vector2 _enterStartPosition;
        private Vector2 _enterEndPosition;
        private Vector2 _exitStartPosition;
        private Vector2 _exitEndPosition;

        public xSwipeTransition() {
            // Both phases take half a second here, replacing the base defaults. Only
            // _enterDuration is handed to the timer by the base BeginTransition.
            _enterDuration = 0.5f;
            _exitDuration = 0.5f;
            _timer.CalculateProgressSquared = true;
        }

        public override void Update() {
            if (_timer.IsActive) {
                _timer.Update();
                // One value drives position and fade alike. With enter direction Left at 0.5, the
                // entering X is 800 + (0 - 800) * 0.5 = 400 and the exiting X is 0 + (-800 - 0) *
                // 0.5 = -400, so both sprites move left together.
                float progress = _timer.Eval();
                _enteringSprite.Position.X = _enterStartPosition.X + (_enterEndPosition.X - _enterStartPosition.X) * progress;
                _enteringSprite.Position.Y = _enterStartPosition.Y + (_enterEndPosition.Y - _enterStartPosition.Y) * progress;					
                _exitingSprite.Position.X = _exitStartPosition.X + (_exitEndPosition.X - _exitStartPosition.X) * progress;
                _exitingSprite.Position.Y = _exitStartPosition.Y + (_exitEndPosition.Y - _exitStartPosition.Y) * progress;
                // Only the exiting sprite fades; BeginTransition resets both colors to white, so
                // the entering sprite stays opaque.
                _exitingSprite.Color = Color.Lerp(Color.White, Color.Transparent, progress);
            }
        }

        private void setTransitionPositions(xSwipeTransitionDirection enterDirection) {
            // The exit uses the opposite direction so both sprites travel the same way on screen.
            // For example, entering Up starts below the screen at 480, and the leaving sprite ends
            // above it at -480.
            xSwipeTransitionDirection exitDirection = GetOpposite(enterDirection);

            setEnterTransitionPositions(enterDirection);
            setExitTransitionPositions(exitDirection);
        }

        private void setEnterTransitionPositions(xSwipeTransitionDirection direction) {
            // The direction names the way the sprite travels, so it starts on the opposite edge. A
            // value outside the four cases leaves the previous start position in place.
            switch (direction) {
                case xSwipeTransitionDirection.Up:
                    _enterStartPosition.X = _onscreenX;
                    _enterStartPosition.Y = _offscreenDown;
                    break;

                case xSwipeTransitionDirection.Down:
                    _enterStartPosition.X = _onscreenX;
                    _enterStartPosition.Y = _offscreenUp;
                    break;

                case xSwipeTransitionDirection.Left:
                    _enterStartPosition.X = _offscreenRight;
                    _enterStartPosition.Y = _onscreenY;
                    break;

                case xSwipeTransitionDirection.Right:
                    _enterStartPosition.X = _offscreenLeft;
                    _enterStartPosition.Y = _onscreenY;
                    break;
            }
            // Every entering sprite ends at the origin, whatever the direction.
            _enterEndPosition.X = _onscreenX;
            _enterEndPosition.Y = _onscreenY;
        }

        private void setExitTransitionPositions(xSwipeTransitionDirection direction) {
            // The direction arriving here has already been reversed by setTransitionPositions, so
            // Down ends at -480, above the screen.
            switch (direction) {
                case xSwipeTransitionDirection.Up:
                    _exitEndPosition.X = _onscreenX;
                    _exitEndPosition.Y = _offscreenDown;
                    break;

                case xSwipeTransitionDirection.Down:
                    _exitEndPosition.X = _onscreenX;
                    _exitEndPosition.Y = _offscreenUp;
                    break;

                case xSwipeTransitionDirection.Left:
                    _exitEndPosition.X = _offscreenRight;
                    _exitEndPosition.Y = _onscreenY;
                    break;

                case xSwipeTransitionDirection.Right:
                    _exitEndPosition.X = _offscreenLeft;
                    _exitEndPosition.Y = _onscreenY;
                    break;
            }
            _exitStartPosition.X = _onscreenX;
            _exitStartPosition.Y = _onscreenY;
        }

        /// <summary>
        /// A sprite placed at one of these offsets sits a full 800 or 480 units from the origin
        /// where the transition rests.
        /// </summary>
        private const float _offscreenLeft = -800f;
        private const float _offscreenRight = 800f;
        private const float _offscreenUp = -480f;
		private const float _offscreenDown = 480f;

        private const float _onscreenX = 0f;
        private const float _onscreenY = 0f;

        public void BeginTransition(xSprite enteringSprite, xSprite exitingSprite, xSwipeTransitionDirection enterDirection) {
            // The base call stores the sprites and starts the timer; positions are set immediately
            // after, before the next Update reads them. Calling the two-argument overload instead
            // skips direction setup and keeps the positions from the previous swipe.
            base.BeginTransition(enteringSprite,exitingSprite);

            setTransitionPositions(enterDirection);

            _enteringSprite.Color = Color.White;
            _exitingSprite.Color = Color.White;
        }

		/// <summary>
		/// Any value other than Left, Right or Up, including Down, maps to Up.
		/// </summary>
		public static xSwipeTransitionDirection GetOpposite(xSwipeTransitionDirection direction) {
			switch (direction) {
				case xSwipeTransitionDirection.Left: return xSwipeTransitionDirection.Right;
				case xSwipeTransitionDirection.Right: return xSwipeTransitionDirection.Left;
				case xSwipeTransitionDirection.Up: return xSwipeTransitionDirection.Down;
				default: return xSwipeTransitionDirection.Up;
			}
		}
    }
}
