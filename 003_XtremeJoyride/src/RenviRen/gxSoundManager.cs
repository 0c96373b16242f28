/*
 * Plays menu, game and pause music and one-shot or looped sound effects through a single instance
 * that Initialize creates. Music takes two paths: Songs played through MediaPlayer as the active
 * theme, fetched by name from an asset manager, and a menu theme kept as a looping
 * SoundEffectInstance stored in gxAssets.MenuAudio. The music and effects toggles are taken from
 * the profile when it loads, and changing the music toggle starts or stops whichever path is
 * current. The PlayTheme, ForcePlayTheme and PlayMainTheme calls first refresh whether the game
 * has control of MediaPlayer and do nothing without it. LoadAssets must run before effects or
 * themes that use the screen asset manager.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using Dragonfly;

namespace RenviRen
{
    public class gxSoundManager
    {
        /// <summary>
        /// Private, so the instance comes from Initialize. It takes the current MediaPlayer volume
        /// as the starting music volume and subscribes to the profile's Loaded event, so
        /// gxProfile.Instance must exist first.
        /// </summary>
        private gxSoundManager()
        {
            // Timer of _fadeTime (0.25) that PlayTheme starts when a different song is already
            // active.
            _timer = new xTimer(_fadeTime);
            _timer.Completed += onTimerCompleted;

            _initialVolume = MediaPlayer.Volume;
            _musicVolume = _initialVolume;

			gxProfile.Instance.Loaded += onProfileLoaded;
        }

        /// <summary>
        /// Must run before Instance is used; until then Instance returns null.
        /// </summary>
        public static void Initialize()
        {
            _singleton = new gxSoundManager();
        }

        public void Update()
        {
        }

		private void onProfileLoaded(object sender, EventArgs e)
		{
			// Goes through the property rather than the field, so the saved setting starts or
			// stops music at once.
			IsMusicEnabled = gxProfile.Instance.Settings.IsMusicEnabled;
			IsSoundFxEnabled = gxProfile.Instance.Settings.IsSoundFxEnabled;
		}

        private void onTimerCompleted(object sender, EventArgs e)
        {
        }

        public void LoadAssets(xAssetManager screenAssets)
        {
            _assets = screenAssets;
        }

        public void UnloadGameTheme()
        {
            _activeTheme = null;
        }

        public void LoadMenuAudio()
        {
			xAssetManager assets = gxAssets.MenuAudio;

			// The presence of "purchase" marks menu audio as already loaded, so a second call adds
			// nothing and keeps the existing _menuTheme.
			if (!assets.Contains("purchase"))
			{
				assets.AddSoundFx("purchase", "Common/Sounds");
                // The menu theme is loaded as a SoundEffect, not a Song, so it plays through its
                // own looping instance and not through MediaPlayer.
                var sfx = assets.Content.Load<SoundEffect>("Sounds/menu_theme");
                _menuTheme = sfx.CreateInstance();
                _menuTheme.IsLooped = true;
                assets.Add("menu_theme", _menuTheme);
			}
        }

        public void UnloadMenuAudio()
        {
			gxAssets.MenuAudio.Unload();
        }

        public void PlayTheme(string name, xAssetManager assets)
        {
            // Refreshed on each call because the user may have taken over MediaPlayer with their
            // own music since the last one.
            _gameHasControl = MediaPlayer.GameHasControl;
            if (false == IsMusicEnabled || false == GameHasControl)
            {
                return;
            }

            // Asking for the song that is already active returns early, so it is not restarted.
            if (_activeTheme != null && _activeTheme == assets.GetSong(name))
            {
                return;
            }

            // With a song already active, the new name is stored and the fade timer is started
            // instead of switching at once. For example, going from game_theme to pause sets
            // _nextSong to "pause" and _mode to Out.
            if (_activeTheme != null)
            {
                _nextSong = name;
                _mode = xAudioFadeMode.Out;
                _timer.Start();
            }
            else 
            {
                _activeTheme = assets.GetSong(name);
                MediaPlayer.IsRepeating = true;
                MediaPlayer.Play(_activeTheme);
            }
        }

        /// <summary>
        /// Same checks as PlayTheme, but it switches straight to the new song without the fade
        /// timer.
        /// </summary>
        public void ForcePlayTheme(string name, xAssetManager assets)
        {
            _gameHasControl = MediaPlayer.GameHasControl;
            if (false == IsMusicEnabled || false == GameHasControl)
            {
                return;
            }

            if (_activeTheme != null && _activeTheme == assets.GetSong(name))
            {
                return;
            }

            _activeTheme = assets.GetSong(name);
            MediaPlayer.IsRepeating = true;
            MediaPlayer.Play(_activeTheme);
        }

		public void PlayEffect(string name)
		{
			PlayEffect(name, _sfxVolume, _assets);
		}

		public void PlayCommonEffect(string name)
		{
			PlayEffect(name, _sfxVolume, gxAssets.Common);
		}

        public void PlayEffect(string name, float volume, xAssetManager assets)
        {
			PlayEffect(name, volume, assets, false);
        }

        /// <summary>
        /// Each call creates a new instance, so overlapping plays of one effect can sound together;
        /// when effects are disabled it returns silently.
        /// </summary>
        public void PlayEffect(string name, float volume, xAssetManager assets, bool isLoop)
        {
            if (IsSoundFxEnabled)
            {
                var sfx = assets.GetSoundFx(name).CreateInstance();
                sfx.IsLooped = isLoop;
                sfx.Volume = volume;
                sfx.Play();
            }
        }

        public void PlayMainTheme()
        {
            _gameHasControl = MediaPlayer.GameHasControl;
            if (false == IsMusicEnabled || false == GameHasControl)
            {
                return;
            }

            // Loads menu audio the first time it is needed, which sets _menuTheme.
            if (_menuTheme == null)
            {
                LoadMenuAudio();
            }

            if (_menuTheme.State != SoundState.Playing)
            {
                _menuTheme.Play();
            }

        }

        public void PlayGameTheme()
        {
            // Stops the looping menu instance before music moves to MediaPlayer, skipping an
            // instance that has been disposed.
            if (_menuTheme != null && false == _menuTheme.IsDisposed && _menuTheme.State == SoundState.Playing)
            {
                _menuTheme.Stop();
            }
            // Uses the asset manager given to LoadAssets, which must therefore contain
            // "game_theme".
            PlayTheme("game_theme", _assets);
        }

        public void PlayPauseTheme()
        {
            PlayTheme("pause", _assets);
        }

        public void PlayPurchaseSfx()
        {
            PlayEffect("purchase", _sfxVolume, gxAssets.MenuAudio);
        }

        public void PlayButton()
        {
            PlayCommonEffect("button");
        }

        #region Fields & Properties

		public static gxSoundManager Instance
        {
            get
            {
                return _singleton;
            }
        }

		public bool IsMusicEnabled
		{
			get
			{
				return _isMusicEnabled;
			}

			// Applies the change at once to the current music: the MediaPlayer song if one is
			// active, otherwise the menu instance, otherwise it starts the main theme when
			// enabled. Stopping MediaPlayer and starting the menu instance both require the game
			// to have control.
			set
			{
				_isMusicEnabled = value;

                if (_activeTheme != null)
                {
                    if (value)
                    {
                        MediaPlayer.IsRepeating = true;
                        MediaPlayer.Play(_activeTheme);
                    }
                    else if (_gameHasControl)
                    {
                        MediaPlayer.Stop();
                    }
                }
                else if (_menuTheme != null && false == _menuTheme.IsDisposed)
                {
                    if (value && _gameHasControl)
                    {
                        _menuTheme.Play();
                    }
                    else if (_menuTheme.State == SoundState.Playing)
                    {
                        _menuTheme.Stop();
                    }
                }
                else if (value)
                {
                    PlayMainTheme();
                }
			}
		}

		public bool IsSoundFxEnabled
		{
			get
			{
				return _isSoundFxEnabled;
			}

			set
			{
				_isSoundFxEnabled = value;
			}
		}

        public bool GameHasControl
        {
            get
            {
                return _gameHasControl;
            }
        }

        public float MusicVolume
        {
            get
            {
                return _musicVolume;
            }
            set
            {
                _musicVolume = value;
            }
        }

        public float SfxVolume
        {
            get
            {
                return _sfxVolume;
            }
            set
            {
                _sfxVolume = value;
            }
        }


        /// <summary>
        /// Set only by Initialize.
        /// </summary>
        static gxSoundManager _singleton;
        Song _activeTheme;
        float _musicVolume = 1.0f;
        float _sfxVolume = 1.0f;
        SoundEffectInstance _menuTheme;

        xTimer _timer;
        /// <summary>
        /// _mode and _nextSong record the pending switch that PlayTheme sets up when it starts the
        /// timer.
        /// </summary>
        xAudioFadeMode _mode;
        string _nextSong;
        /// <summary>
        /// MediaPlayer's volume at construction, also used as the first music volume.
        /// </summary>
        float _initialVolume;
        const float _fadeTime = .25f;
        xAssetManager _assets;

		bool _isMusicEnabled;
		bool _isSoundFxEnabled;
        bool _gameHasControl;
        #endregion
    }
}
