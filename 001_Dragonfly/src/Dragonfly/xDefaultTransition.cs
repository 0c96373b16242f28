/*
 * Scales and fades the two transition sprites in opposite directions as the curve timer advances:
 * the entering sprite grows from StartScale to EndScale and becomes opaque, while the exiting
 * sprite shrinks and becomes transparent.
 */
namespace Dragonfly {
    public class xDefaultTransition : xTransitionManager {
		public float StartScale = 0.5f;
		public float EndScale = 1f;

        public xDefaultTransition() {}

        public override void Update() {
            if (_timer.IsActive) {
                _timer.Update();
                _enteringSprite.Scale = StartScale + (EndScale - StartScale) * _timer.Progress;
				_exitingSprite.Scale = EndScale - (EndScale - StartScale) * _timer.Progress;
                _enteringSprite.Color.A = (byte)(255f * _timer.Progress);
				_exitingSprite.Color.A = (byte)(255f * (1f-_timer.Progress));
            }
        }
    }
}
