/*
 * Wraps an xImageBanner built from the "Graphics/x_ui_logo" texture and re-raises the banner's
 * entry, exit and translation events as EntryCompleted, ExitCompleted and MoveCompleted. Update
 * and Draw forward to the banner. MoveVertically and BeginExitAnimation start banner motions,
 * whose completion then arrives through those events.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Dragonfly
{
    public class xSplash
    {
        private xImageBanner _banner;

        public event System.EventHandler EntryCompleted;
        public event System.EventHandler ExitCompleted;
        public event System.EventHandler MoveCompleted;

        /// <summary>
        /// The content manager is used only to load the logo; duration goes to the banner
        /// unchanged.
        /// </summary>
        public xSplash(float duration, ContentManager content)
        {
            Texture2D texture = content.Load<Texture2D>("Graphics/x_ui_logo");
            _banner = new xImageBanner(texture, 110, 5, 5, new Vector2(640, 360), duration);
            _banner.EntryCompleted += onBannerEntryCompleted;
            _banner.ExitCompleted += onBannerExitCompleted;
            _banner.TranslationCompleted += onBannerTranslationCompleted;
        }

        /// <summary>
        /// Public, so the events can also be raised without the banner. Each On method does nothing
        /// when no handler is attached.
        /// </summary>
        public void OnEntryCompleted()
        {
            if (EntryCompleted != null)
            {
                EntryCompleted(this, null);
            }
        }

        public void OnExitCompleted()
        {
            if (ExitCompleted != null) ExitCompleted(this, null);
        }

        public void OnMoveCompleted()
        {
            if (MoveCompleted != null) MoveCompleted(this, null);
        }

        public void Update()
        {
            _banner.Update();
        }

        public void Draw(SpriteBatch sb)
        {
            _banner.Draw(sb);
        }

        void onBannerEntryCompleted(object sender, System.EventArgs e)
        {
            OnEntryCompleted();
        }

        void onBannerExitCompleted(object sender, System.EventArgs e)
        {
            OnExitCompleted();
        }

        void onBannerTranslationCompleted(object sender, System.EventArgs e)
        {
            OnMoveCompleted();
        }

        /// <summary>
        /// Moves only along Y; MoveCompleted follows once the banner reports the translation done.
        /// </summary>
        public void MoveVertically(float delta)
        {
            _banner.Translate(new Vector2(0, delta));
        }

        public void BeginExitAnimation()
        {
            _banner.BeginExitAnimation();
        }
    }
}
