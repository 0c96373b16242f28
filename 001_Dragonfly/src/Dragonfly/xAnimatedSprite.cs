/*
 * Plays a frame animation from a grid of equally sized frames in one texture. Update, called once
 * per frame, adds xCore.ElapsedGameTime to Elapsed. When FrameDuration is reached, it moves
 * SourceRectangle to the next grid cell, and Draw renders only that cell. Play, Stop, Pause and
 * Reset all work on the shared ActiveFrame, Elapsed and IsAnimationActive fields.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Dragonfly
{
    public class xAnimatedSprite : xSprite
    {
        #region Fields

        public bool    IsAnimationActive;
        public bool    IsRepeating;
        public int     FrameCount;
        /// <summary>
        /// Number of frame columns per row. It must not be zero, or the int % and / in Update throw
        /// DivideByZeroException.
        /// </summary>
        public int     FrameStride;
        public int     ActiveFrame;
        public float   Elapsed;
        public float   FrameDuration;
        public Vector2 FrameSize;
        public Vector2 FrameStart;

        #endregion

        #region Events

        public event System.EventHandler Completed;

        #endregion

        #region Constructors

        public xAnimatedSprite() { }

        /// <summary>
        /// The base constructor sizes the rectangle to the whole texture and sets Center/Middle
        /// alignment. The lines below shrink the rectangle to one frame, so RefreshOrigin centres
        /// the origin on a single frame.
        /// </summary>
        public xAnimatedSprite(Texture2D texture,
                              int frameCount,
                              int frameStride,
                              Vector2 frameSize,
                              float frameDuration) : base(texture)
        {
            FrameCount = frameCount;
            FrameStride = frameStride;
            FrameSize = frameSize;
            FrameDuration = frameDuration;
            FrameStart = Vector2.Zero;

            SourceRectangle.Width = (int)FrameSize.X;
            SourceRectangle.Height = (int)FrameSize.Y;
            RefreshOrigin();
        }

        #endregion

        #region Updating Loop

        public void Update()
        {
            if (IsAnimationActive)
            {
                // At most one frame is advanced per call, however much time has built up. The
                // overshoot is dropped because Elapsed is set to 0 rather than reduced.
                Elapsed += xCore.ElapsedGameTime;

                if (Elapsed >= FrameDuration)
                {
                    Elapsed = 0f;
                    ActiveFrame += 1;

                    // Past the last frame, a repeating animation goes back to frame 0 and keeps
                    // playing. Otherwise it stops with ActiveFrame equal to FrameCount and the
                    // rectangle still on the last frame, then raises Completed with null args.
                    if (ActiveFrame >= FrameCount)
                    {
                        if (IsRepeating)
                        {
                            Reset();
                            Play();
                        }
                        else
                        {
                            IsAnimationActive = false;
                            if (Completed != null) Completed(this, null);
                        }
                    }
                    else
                    {
                        // The index maps to column ActiveFrame % FrameStride and row ActiveFrame /
                        // FrameStride. Example: stride 4, 32x32 frames and frame 5 give column 1
                        // and row 1, so X = FrameStart.X + 32 and Y = FrameStart.Y + 32.
                        SourceRectangle.X = (int)(FrameStart.X + FrameSize.X * (ActiveFrame % FrameStride));
                        SourceRectangle.Y = (int)(FrameStart.Y + FrameSize.Y * (ActiveFrame / FrameStride));
                    }
                }
            }
        }

        public override void Draw(SpriteBatch sb)
        {
            sb.Draw(Texture,
                    Position,
                    SourceRectangle,
                    Color,
                    Rotation,
                    Origin,
                    Scale,
                    Effects,
                    Layer);
        }

        #endregion

        #region Instance Methods

        /// <summary>
        /// Always restarts from frame 0. To resume after Pause, set IsAnimationActive back to true
        /// instead.
        /// </summary>
        public void Play()
        {
            Reset();
            IsAnimationActive = true;
        }

        public void Stop()
        {
            IsAnimationActive = false;
            Reset();
        }

        public void Pause()
        {
            IsAnimationActive = false;
        }

        public void Reset()
        {
            Elapsed     = 0f;
            ActiveFrame = 0;

            SourceRectangle.X = (int)(FrameStart.X + FrameSize.X * ActiveFrame);
            SourceRectangle.Y = (int)FrameStart.Y;
        }

        #endregion

        #region Static Methods

        public static xAnimatedSprite CreateFromSpritesheet(string spriteName,
                                                           xSpritesheet spritesheet,
                                                           int frameCount,
                                                           int frameStride,
                                                           Vector2 frameSize,
                                                           float frameDuration)
        {
            // Only the named rectangle's top-left corner is used; frameSize supplies the size.
            Rectangle rect = spritesheet.SourceRects[spriteName];

            // No alignment is set here and the rectangle's X and Y stay 0 until Play or Reset
            // moves them to FrameStart.
            xAnimatedSprite anim = new xAnimatedSprite()
            {
                Texture       = spritesheet.Texture,
                FrameCount    = frameCount,
                FrameStride   = frameStride,
                FrameSize     = frameSize,
                FrameDuration = frameDuration,
                FrameStart    = new Vector2(rect.X, rect.Y)
            };

            anim.SourceRectangle.Width  = (int)anim.FrameSize.X;
            anim.SourceRectangle.Height = (int)anim.FrameSize.Y;

            return anim;
        }

        public static xAnimatedSprite CreateFromSpritesheet(string spriteName,
                                                           string spritesheetName,
                                                           xAssetManager assets,
                                                           int frameCount,
                                                           int frameStride,
                                                           Vector2 frameSize,
                                                           float frameDuration)
        {
            xSpritesheet sheet = assets.GetSpritesheet(spritesheetName);
            return CreateFromSpritesheet(spriteName, sheet, frameCount, frameStride, frameSize, frameDuration);
        }

        #endregion
    }
}
