    /*
     * Keeps a list of xBackgroundTimer objects and updates each once per Update call. _numTimers
     * tracks the list length, rising on each Add and falling only when Remove finds the timer.
     */
    using Microsoft.Xna.Framework.Graphics;
    using System.Collections.Generic;

namespace Dragonfly
{
     public class xTimerManager
    {
        private int _numTimers;
        private List<xBackgroundTimer> _timers = new List<xBackgroundTimer>();

        public xTimerManager()
        {}

        public void Update()
        {
            for (int i = 0; i < _numTimers; i++)
            {
                _timers[i].Update();
            }
        }

        public void Add(xBackgroundTimer timer)
        {
            _timers.Add(timer);
            _numTimers += 1;
        }

        public void Remove(xBackgroundTimer timer)
        {
            if (_timers.Remove(timer))
                _numTimers -= 1;
        }
    }
}
