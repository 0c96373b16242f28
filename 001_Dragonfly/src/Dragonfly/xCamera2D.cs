using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Dragonfly
{
	/// <summary>
	/// Camera2 d.
	/// </summary>
	public class xCamera2D
	{
		/// <summary>
		/// The position.
		/// </summary>
		public Vector2 Position;
		/// <summary>
		/// The target position.
		/// </summary>
		public Vector2 TargetPosition;
		/// <summary>
		/// The linear speed.
		/// </summary>
		public float LinearSpeed = 1.0f;
		/// <summary>
		/// The rotation.
		/// </summary>
		public float Rotation;
		/// <summary>
		/// The target rotation.
		/// </summary>
		public float TargetRotation;
		/// <summary>
		/// The rotate speed.
		/// </summary>
		public float RotateSpeed = 0.1f;
		/// <summary>
		/// The zoom.
		/// </summary>
		public float Zoom = 1.0f;
		/// <summary>
		/// The target zoom.
		/// </summary>
		public float TargetZoom = 1.0f;
		/// <summary>
		/// The minimum zoom.
		/// </summary>
		public float MinimumZoom = 1.0f;
		/// <summary>
		/// The maximum zoom.
		/// </summary>
		public float MaximumZoom = 1.0f;
		/// <summary>
		/// The zoom speed.
		/// </summary>
		public float ZoomSpeed = 0.1f;
		/// <summary>
		/// The viewport.
		/// </summary>
		public Vector2 Viewport = new Vector2(1280.0f, 720.0f);
		/// <summary>
		/// The transform.
		/// </summary>
		public Matrix Transform = new Matrix();        
		/// <summary>
		/// Gets or sets a value indicating whether this instance is bound by limits.
		/// </summary>
		/// <value><c>true</c> if this instance is bound by limits; otherwise, <c>false</c>.</value>
		public bool IsBoundByLimits;
		/// <summary>
		/// The is position rounding enabled.
		/// </summary>
		public bool IsPositionRoundingEnabled;
		/// <summary>
		/// Gets or sets a value indicating whether this instance is debug view enabled.
		/// </summary>
		/// <value><c>true</c> if this instance is debug view enabled; otherwise, <c>false</c>.</value>
		public bool IsDebugViewEnabled;
		/// <summary>
		/// Gets or sets a value indicating whether this instance is scale matrix enabled.
		/// </summary>
		/// <value><c>true</c> if this instance is scale matrix enabled; otherwise, <c>false</c>.</value>
		public bool IsScaleMatrixEnabled;
		/// <summary>
		/// The Dv matrices are the same view at 1/100 scale. For example, Position (500, 300) gives
		/// a debug translation of (-5, -3).
		/// </summary>
		public Matrix ProjMatrix = new Matrix();
		public Matrix ViewMatrix = new Matrix();
		public Matrix DvProjMatrix = new Matrix();
		public Matrix DvViewMatrix = new Matrix();
		/// <summary>
		/// The rotation matrix.
		/// </summary>
		private Matrix _rotationMatrix = new Matrix();
		/// <summary>
		/// The scale matrix.
		/// </summary>
		public Matrix ScaleMatrix = new Matrix();
		/// <summary>
		/// _scaleMatrix holds Zoom. The public ScaleMatrix is a separate matrix, applied after
		/// Transform only when IsScaleMatrixEnabled is set.
		/// </summary>
		private Matrix _scaleMatrix = new Matrix();
		/// <summary>
		/// The translation matrix.
		/// </summary>
		private Matrix _translationMatrix = new Matrix();
		/// <summary>
		/// The viewport matrix.
		/// </summary>
		private Matrix _viewportMatrix = new Matrix();
		/// <summary>
		/// The limit center.
		/// </summary>
		private Vector2 _limitCenter;
		/// <summary>
		/// The limit dims.
		/// </summary>
		private Vector2 _limitDims;
		/// <summary>
		/// The lower limit.
		/// </summary>
		private Vector2 _lowerLimit;
		/// <summary>
		/// The upper limit.
		/// </summary>
		private Vector2 _upperLimit;
		/// <summary>
		/// The target offset.
		/// </summary>
		private Vector2 _targetOffset;
		/// <summary>
		/// The translation.
		/// </summary>
		private Vector3 _translation;
		/// <summary>
		/// Raised when the position snaps onto its target, and again whenever the limits clamp the
		/// position.
		/// </summary>
		public event EventHandler ReachedTargetPosition;
		/// <summary>
		/// Initializes a new instance of the <see cref="xCamera2D"/> class.
		/// </summary>
		public xCamera2D ()
		{
		}

		public void Update()
		{
			_targetOffset.X = Position.X - TargetPosition.X;
			_targetOffset.Y = Position.Y - TargetPosition.Y;

			// LinearSpeed is both the snap distance and the SmoothStep amount, which is clamped to
			// 0..1. At 0.5 the camera moves halfway each Update until it is within 0.5 units. At
			// the default 1.0 it reaches the target at once.
			if (_targetOffset.Length() > LinearSpeed)
			{
				Vector2.SmoothStep(ref Position, ref TargetPosition, LinearSpeed, out Position);

				if (IsPositionRoundingEnabled)
				{
					// Subtracting % 1 truncates toward zero, so 3.7 becomes 3 and -3.7 becomes -3.
					Position.X = Position.X - (Position.X % 1.0f);
					Position.Y = Position.Y - (Position.Y % 1.0f);
				}                
			}
			else if(Position != TargetPosition)
			{
				// Once Position equals TargetPosition this branch is skipped, so the event fires
				// once per arrival.
				if (IsPositionRoundingEnabled)
				{
					TargetPosition.X = TargetPosition.X - (TargetPosition.X % 1.0f);
					TargetPosition.Y = TargetPosition.Y - (TargetPosition.Y % 1.0f);
				}
				Position = TargetPosition;
				if (ReachedTargetPosition != null)
				{
					ReachedTargetPosition(this, null);
				}
			}

			// rotation
			if (Rotation != TargetRotation)
			{
				float delta = TargetRotation - Rotation;

				// Rotation moves at most RotateSpeed per Update. The difference is used as is,
				// with no wrap at 2π.
				if (Math.Abs(delta) > RotateSpeed)
				{
					Rotation += Math.Sign(delta) * RotateSpeed;
				}
				else
				{
					Rotation += delta;
				}
			}

			// zooming
			if (Zoom != TargetZoom)
			{
				float delta = TargetZoom - Zoom;

				if (Math.Abs(delta) > ZoomSpeed)
				{
					Zoom += Math.Sign(delta) * ZoomSpeed;
				}
				else
				{
					Zoom += delta;
				}

				// MinimumZoom and MaximumZoom both default to 1, so zoom stays at 1 until they are
				// widened. TargetZoom is clamped too, so the camera stops chasing an unreachable
				// zoom.
				if (Zoom < MinimumZoom || Zoom > MaximumZoom)
				{
					Zoom = MathHelper.Clamp(Zoom, MinimumZoom, MaximumZoom);
					TargetZoom = Zoom;
				}

				// Limits are recomputed only when zoom changes. Half the viewport in world units
				// is inset from each edge. For example, X bounds 0..2000 with a viewport 1280 wide
				// give 640..1360 at Zoom 1 and 320..1680 at Zoom 2.
				_lowerLimit.X = (_limitCenter.X - _limitDims.X) + Viewport.X * 0.5f / Zoom;
				_lowerLimit.Y = (_limitCenter.Y - _limitDims.Y) + Viewport.Y * 0.5f / Zoom;
				_upperLimit.X = (_limitCenter.X + _limitDims.X) - Viewport.X * 0.5f / Zoom;
				_upperLimit.Y = (_limitCenter.Y + _limitDims.Y) - Viewport.Y * 0.5f / Zoom;
			}

			if (IsBoundByLimits)
			{
				if (this.Position.X < _lowerLimit.X || 
				    this.Position.X > _upperLimit.X ||
				    this.Position.Y < _lowerLimit.Y ||
				    this.Position.Y > _upperLimit.Y)
				{
					this.Position.X = MathHelper.Clamp(this.Position.X, _lowerLimit.X, _upperLimit.X);
					this.Position.Y = MathHelper.Clamp(this.Position.Y, _lowerLimit.Y, _upperLimit.Y);
					// Resetting the target cancels any move past the edge.
					this.TargetPosition = Position;
					if (ReachedTargetPosition != null)
					{
						ReachedTargetPosition(this, null);
					}
				}
			}

			// camera transform
			_translation.X = -Position.X;
			_translation.Y = -Position.Y;
			Matrix.CreateTranslation(ref _translation, out _translationMatrix);
			Matrix.CreateRotationZ(Rotation, out _rotationMatrix);
			Matrix.CreateScale(Zoom, out _scaleMatrix);
			_translation.X = Viewport.X * 0.5f;
			_translation.Y = Viewport.Y * 0.5f;
			Matrix.CreateTranslation(ref _translation, out _viewportMatrix);
			// XNA uses row vectors, so the leftmost matrix applies first. This maps Position to
			// the viewport centre, then rotates and zooms about it.
			Transform = _translationMatrix * _rotationMatrix * _scaleMatrix * _viewportMatrix;

            if (IsScaleMatrixEnabled)
            {
                // The extra ScaleMatrix applies after the viewport offset, so it scales the centre
                // offset as well.
                Matrix.Multiply(ref Transform, ref ScaleMatrix, out Transform);
            }

			// camera matrices
			Matrix.CreateTranslation(-Position.X, -Position.Y, 0, out ViewMatrix);
			// Bottom is +Y/2Zoom and top is -Y/2Zoom, so y grows downward. For example, a 1280x720
			// viewport at Zoom 2 spans x -320..320 and y 180..-180.
			Matrix.CreateOrthographicOffCenter(-Viewport.X / (2.0f * Zoom), Viewport.X / (2.0f * Zoom), Viewport.Y / (2.0f * Zoom), -Viewport.Y / (2.0f * Zoom), 0.0f, 1.0f, out ProjMatrix);

            // debug views
            if (IsDebugViewEnabled)
            {
                Matrix.CreateTranslation(-Position.X / 100.0f, -Position.Y / 100.0f, 0, out DvViewMatrix);
                Matrix.CreateOrthographicOffCenter(-Viewport.X / (200.0f * Zoom), Viewport.X / (200.0f * Zoom), Viewport.Y / (200.0f * Zoom), -Viewport.Y / (200.0f * Zoom), 0.0f, 1.0f, out DvProjMatrix);
            }

		}

		/// <summary>
		/// Rebuilds the matrices without moving, rotating or zooming. The debug matrices are always
		/// built here, whatever IsDebugViewEnabled is.
		/// </summary>
		public void UpdateMatrices()
		{
			// camera transform
			_translation.X = -this.Position.X;
			_translation.Y = -this.Position.Y;
			Matrix.CreateTranslation(ref _translation, out _translationMatrix);
			Matrix.CreateRotationZ(Rotation, out _rotationMatrix);
			Matrix.CreateScale(Zoom, out _scaleMatrix);
			_translation.X = Viewport.X * 0.5f;
			_translation.Y = Viewport.Y * 0.5f;
			Matrix.CreateTranslation(ref _translation, out _viewportMatrix);
			Transform = _translationMatrix * _rotationMatrix * _scaleMatrix * _viewportMatrix;

            if (IsScaleMatrixEnabled)
            {
                Matrix.Multiply(ref Transform, ref ScaleMatrix, out Transform);
            }

			// camera matrices
			Matrix.CreateTranslation(-Position.X, -Position.Y, 0, out ViewMatrix);
			Matrix.CreateOrthographicOffCenter(-Viewport.X / (2.0f * Zoom), Viewport.X / (2.0f * Zoom), Viewport.Y / (2.0f * Zoom), -Viewport.Y / (2.0f * Zoom), 0.0f, 1.0f, out ProjMatrix);

			// debug views
			Matrix.CreateTranslation(-Position.X / 100.0f, -Position.Y / 100.0f, 0, out DvViewMatrix);
			Matrix.CreateOrthographicOffCenter(-Viewport.X / (200.0f * Zoom), Viewport.X / (200.0f * Zoom), Viewport.Y / (200.0f * Zoom), -Viewport.Y / (200.0f * Zoom), 0.0f, 1.0f, out DvProjMatrix);

		}

		/// <param name="position"></param>
		public void SetPosition(Vector2 position)
		{
			// Setting both fields means the next Update neither animates nor raises
			// ReachedTargetPosition.
			this.Position = position;
			this.TargetPosition = position;
		}

		/// <summary>
		/// Sets the boundary limits.
		/// </summary>
		/// <param name="lower">Lower.</param>
		/// <param name="upper">Upper.</param>
		public void SetBoundaryLimits(Vector2 lower, Vector2 upper)
		{
			// Stored as centre plus half extents. For example, lower (0, 0) and upper (2000, 1000)
			// give centre (1000, 500) and dims (1000, 500). The inset uses the current Zoom and
			// Viewport.
			_limitDims.X = (upper.X - lower.X) * 0.5f;
			_limitDims.Y = (upper.Y - lower.Y) * 0.5f;
			_limitCenter.X = lower.X + _limitDims.X;
			_limitCenter.Y = lower.Y + _limitDims.Y;

			_lowerLimit.X = (_limitCenter.X - _limitDims.X) + Viewport.X * 0.5f / Zoom;
			_lowerLimit.Y = (_limitCenter.Y - _limitDims.Y) + Viewport.Y * 0.5f / Zoom;
			_upperLimit.X = (_limitCenter.X + _limitDims.X) - Viewport.X * 0.5f / Zoom;
			_upperLimit.Y = (_limitCenter.Y + _limitDims.Y) - Viewport.Y * 0.5f / Zoom;

			this.IsBoundByLimits = true;
		}

		/// <summary>
		/// To the screen coordinates.
		/// </summary>
		/// <returns>The screen coordinates.</returns>
		/// <param name="world">World.</param>
		public Vector2 ToScreenCoordinates(Vector2 world)
		{
			Vector2 screen = Vector2.Zero;

			// Ignores Rotation and ScaleMatrix. For example, Position (1000, 500), Zoom 2 and
			// world (1010, 500) give screen (660, 360).
			screen.X = (world.X - this.Position.X) * this.Zoom + this.Viewport.X * 0.5f;
			screen.Y = (world.Y - this.Position.Y) * this.Zoom + this.Viewport.Y * 0.5f;

			return screen;
		}

		/// <summary>
		/// To the world coordinates.
		/// </summary>
		/// <returns>The world coordinates.</returns>
		/// <param name="screen">Screen.</param>
		public Vector2 ToWorldCoordinates(Vector2 screen)
		{
			Vector2 world = Vector2.Zero;

			// Inverse of ToScreenCoordinates, so (660, 360) maps back to (1010, 500). A Zoom of 0
			// divides by zero.
			world.X = this.Position.X + (screen.X - this.Viewport.X * 0.5f) / this.Zoom;
			world.Y = this.Position.Y + (screen.Y - this.Viewport.Y * 0.5f) / this.Zoom;
		
			return world;
		}
	}
}
