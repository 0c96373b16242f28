// Stand-in for Xamarin.Android's Android.Views: the activity's window and the device's display.
using System.Collections.Generic;

namespace Android.Views
{
    public enum WindowFeatures
    {
        NoTitle = 1
    }

    [System.Flags]
    public enum WindowManagerFlags
    {
        Fullscreen = 0x400
    }

    public class Display
    {
        public Display(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; private set; }
        public int Height { get; private set; }
    }

    public interface IWindowManager
    {
        Display DefaultDisplay { get; }
    }

    internal class DeviceWindowManager : IWindowManager
    {
        public DeviceWindowManager(Display display)
        {
            DefaultDisplay = display;
        }

        public Display DefaultDisplay { get; private set; }
    }

    public class Window
    {
        private readonly List<WindowFeatures> _features = new List<WindowFeatures>();

        internal WindowManagerFlags Flags { get; private set; }

        /// <summary>
        /// Every request returns true in this stub and only records the feature, while Android's
        /// Window fails a request made after content has been added.
        /// </summary>
        internal bool RequestFeature(WindowFeatures featureId)
        {
            if (!_features.Contains(featureId))
                _features.Add(featureId);
            return true;
        }

        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask)
        {
            Flags = (Flags & ~mask) | (flags & mask);
        }
    }
}
