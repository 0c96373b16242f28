namespace Dragonfly
{
    /// <summary>
    /// Screen that xScreenManager.BackgroundScreen updates and draws behind all the others;
    /// it is never in the manager's screen list.
    /// </summary>
    public abstract class xBackgroundScreen : xScreen
    {
        /// <summary>
        /// Every background screen is named "background".
        /// </summary>
        public xBackgroundScreen()
            : base("background")
        {
        }
    }
}
