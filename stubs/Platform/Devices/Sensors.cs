// Stand-in for Windows Phone's Microsoft.Devices.Sensors accelerometer. The desktop has none: the device
// is held level, screen up, and tilts while the keyboard's Left or Right arrow key is held.
using System;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Devices.Sensors
{
    public class AccelerometerReading
    {
        // In g, along the device's axes: X across the screen in portrait, Y along it, Z out of the screen.
        public Vector3 Acceleration { get; internal set; }
    }

    public class SensorReadingEventArgs<T> : EventArgs
    {
        public T SensorReading { get; internal set; }
    }

    public class Accelerometer
    {
        // How far an arrow key tilts the device about its long axis; the signs are those with which the game's
        // controller turns the car as its rotate button on that side of the screen does.
        private const float KeyTilt = MathHelper.Pi / 6f;

        private Timer _timer;

        public TimeSpan TimeBetweenUpdates { get; set; } = TimeSpan.FromMilliseconds(20);

        public event EventHandler<SensorReadingEventArgs<AccelerometerReading>> CurrentValueChanged;

        public void Start()
        {
            if (_timer == null)
                _timer = new Timer(onTimer, null, TimeBetweenUpdates, TimeBetweenUpdates);
        }

        private void onTimer(object state)
        {
            KeyboardState keys;
            try
            {
                keys = Keyboard.GetState();
            }
            catch (InvalidOperationException)
            {
                // the game's thread changed the pressed keys while this one read them: no reading this time
                return;
            }

            float tilt = 0f;
            if (keys.IsKeyDown(Keys.Left))
                tilt -= KeyTilt;
            if (keys.IsKeyDown(Keys.Right))
                tilt += KeyTilt;

            AccelerometerReading reading = new AccelerometerReading();
            reading.Acceleration = new Vector3(0f, (float)Math.Sin(tilt), -(float)Math.Cos(tilt));

            EventHandler<SensorReadingEventArgs<AccelerometerReading>> handler = CurrentValueChanged;
            if (handler != null)
                handler(this, new SensorReadingEventArgs<AccelerometerReading> { SensorReading = reading });
        }
    }
}
