/*
 * Shows one leaderboard, chosen by the static Type field. It either fetches the top ten scores
 * from a web service or reuses a cached copy for that type that is less than a minute old.
 * PreviewActivate chooses between the cache and a new request. The asynchronous callbacks
 * deserialize the JSON response, cache it under the type named by the response's field, pass it to
 * the leaderboard widget, and then clear the status line or show an error on it. Vertical drag
 * gestures scroll the widget and the text sprites together within fixed bounds. Static helpers map
 * each type to display strings and server field names, and map field names back to types.
 */
using System.Net;
using Dragonfly;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using System.Collections.Generic;

namespace RenviRen
{
    public class gxLeaderboardsScreen : xScreen
    {
        /// <summary>
        /// The selection screen sets this before it navigates here. It is read on every activation,
        /// and the callbacks read it to choose how the widget shows the data.
        /// </summary>
        public static gxLeaderboardsType Type;
        public static gxLeaderboardsScope Scope = gxLeaderboardsScope.Global;
        public static gxLeaderboardsTimeScale TimeScale;

        private gxLeaderboardsWidget _leaderboards;

        private List<xTextTouchButton> _buttons = new List<xTextTouchButton>();
        private List<xTextSprite>      _textSprites = new List<xTextSprite>();

        /// <summary>
        /// Holds one cached response per leaderboard type for the lifetime of this screen instance.
        /// Revisiting a board while its entry is still valid skips the network request.
        /// </summary>
        private Dictionary<gxLeaderboardsType, gxCachedData> _cache = new Dictionary<gxLeaderboardsType, gxCachedData>();

        public gxLeaderboardsScreen()
            : base ("leaderboards")
        {
            _assetManifest.Add("ss_common", "SSXML",   xAssetType.Spritesheet);
            _assetManifest.Add("ss_shop",   "SSXML",   xAssetType.Spritesheet);
            _assetManifest.Add("ss_objects", "SSXML", xAssetType.Spritesheet);
            _assetManifest.Add("ss_other", "SSXML", xAssetType.Spritesheet);

            _assetManifest.Add("ss_flags", "SSXML", xAssetType.Spritesheet);

            // The handler is subscribed in the constructor rather than in Load, so it stays
            // attached across Unload and Load. It ignores gestures unless the screen is active.
            xCore.TouchInput.FreeDragGestureAvailable += onFreeDragGestureAvailable;
        }

        public override void Update() {}

        public override void Draw(SpriteBatch sb)
        {
            // With BackToFront sorting, each sprite's Layer decides what overlaps what, not the
            // draw order. ScaleMatrix maps design coordinates onto the back buffer.
            sb.Begin(SpriteSortMode.BackToFront, 
                     BlendState.NonPremultiplied, 
                     null, null, null, null, 
                     xCore.Resolution.ScaleMatrix);

            for (int i = 0; i < _buttons.Count; i++)
            {
                _buttons[i].Draw(sb);
            }
            for (int i = 0; i < _textSprites.Count; i++)
            {
                _textSprites[i].Draw(sb);
            }
            
            // _leaderboards is created in Load, so Draw depends on Load having run first.
            _leaderboards.Draw(sb);
            
            sb.End();
        }

        public override void HandleInput()
        {
            if (xCore.Input.IsButtonTriggered(Buttons.Back))
            {
                // The hardware Back button goes to the selection screen and plays the click sound
                // only when the game is not muted.
                xCore.Screens.Goto("leaderboardsselect");
                if (!xCore.Settings.IsMuted)
                {
                    gxSoundManager.Instance.PlayButton();
                }
            }
        }

        private void onScopeButtonReleased(object sender, System.EventArgs e)
        {

        }

        private void onTimeScaleButtonReleased(object sender, System.EventArgs e)
        {

        }

        protected override void onBackButtonReleased(object sender, System.EventArgs e)
        {
            xCore.Screens.Goto("leaderboardsselect");
        }

        private void onFreeDragGestureAvailable(object sender, xGestureEventArgs e)
        {
            if (State == xScreenState.Active)
            {
                float delta = e.Gesture.Delta.Y;

                // The bounds are checked before the delta is applied, so Position can overshoot by
                // the last delta. For example, at 115 a delta of +20 gives 135, and every positive
                // delta after that is ignored until the user drags back upward. Upward drags stop
                // in the same way once Position is below -500.
                if (delta < 0 && _leaderboards.Position < -500 || delta > 0 && _leaderboards.Position > 120)
                {
                    return;
                }

                _leaderboards.Position += delta;

                // The text sprites move by the same delta, so the title and status line scroll
                // with the list.
                for (int i = 0; i < _textSprites.Count; i++)
                {
                    _textSprites[i].Position.Y += delta;
                }
            }
        }

        public override void Load()
        {
            _assetManifest.Load(_sharedAssetManager);

            gxSoundManager.Instance.LoadMenuAudio();

            _leaderboards = new gxLeaderboardsWidget(this);
            // 120 is the resting top position and also the upper scroll bound checked in
            // onFreeDragGestureAvailable.
            _leaderboards.Position = 120;

            // Index 0 is the title and index 1 is the status line. Other methods refer to these
            // sprites by index.
            _textSprites.Add(new xTextSprite("mainfont_36", gxAssets.Common));
            _textSprites.Add(new xTextSprite("mainfont_24", gxAssets.Common));

            for (int i = 0; i < _textSprites.Count; i++)
            {
                _textSprites[i].HorizontalAlignment = xHorizontalAlignment.Left;
                _textSprites[i].VerticalAlignment = xVerticalAlignment.Bottom;
                _textSprites[i].Color = Color.Black;
                _textSprites[i].Layer = 0.9f;
            }

            // label
            _textSprites[0].Text = GetTitle(Type);
            _textSprites[0].Position = new Vector2(10, 10);

            _textSprites[1].Scale = 1;
            _textSprites[1].Color = new Color(100, 100, 100);
            _textSprites[1].Text = string.Empty;
            _textSprites[1].Position = new Vector2(10, 60);
        }

        public override void Unload()
        {
            base.Unload();
            
            // Clearing both lists means the next Load rebuilds the title and status sprites at
            // indices 0 and 1.
            _buttons.Clear();
            _textSprites.Clear();
        }

        public override void Activate()
        {
            gxSoundManager.Instance.PlayMainTheme();

            base.Activate();
        }

        public override void PreviewActivate()
        {
            gxBackgroundScreen background = xCore.Screens.BackgroundScreen as gxBackgroundScreen;
            // The select screen fades the shade in. Fading it out here shows the leaderboard
            // without that dimming.
            if (background.Shade.IsFadedIn)
            {
                background.Shade.FadeOut();
            }

            // A cache hit needs an entry that is non-null and younger than its timeout, which is
            // one minute by default. Otherwise a request is sent and "loading..." stays on the
            // status line until a callback replaces it.
            if (_cache.ContainsKey(Type) && _cache[Type] != null && _cache[Type].IsValid)
            {
                loadFromCachedData();
            }
            else
            {
                requestLatestHighscores();
                _textSprites[1].Text = "loading...";
            }
            
            base.PreviewActivate();
        }

        private void requestLatestHighscores()
        {
            // The two overall types and Cars use the overall data layout; every other type uses
            // the single-run layout. Both paths request 10 entries, and loadFromCachedData groups
            // the types the same way.
            if (Type == gxLeaderboardsType.Distance_Overall ||
                Type == gxLeaderboardsType.Cash_Overall ||
                Type == gxLeaderboardsType.Cars)
            {
                gxWeb.Instance.GetScores(10, Type, getOverallScoresCallback);
            }
            else
            {
                gxWeb.Instance.GetScores(10, Type, getSingleRunScoresCallback);
            }
        }

        private void loadFromCachedData()
        {
            if (Type == gxLeaderboardsType.Distance_Overall ||
                Type == gxLeaderboardsType.Cash_Overall ||
                Type == gxLeaderboardsType.Cars)
            {
                // The casts depend on each cache entry holding the layout stored by the matching
                // callback, which uses the same type grouping.
                gxOverallHighscoreData overall = (gxOverallHighscoreData)_cache[Type].Data;
                _leaderboards.SetOverallData(overall, Type);
            }
            else
            {
                gxSingleRunHighscoreData singleRun = (gxSingleRunHighscoreData)_cache[Type].Data;
                _leaderboards.SetSingleRunData(singleRun, Type);
            }
            _textSprites[1].Text = string.Empty;
        }

        private void getSingleRunScoresCallback(System.IAsyncResult result)
        {
            try
            {
                #region Read the response as json
                // AsyncState is cast to the HttpWebRequest behind this call. EndGetResponse
                // rethrows any network failure, and the catch block below handles it.
                var request = (HttpWebRequest)result.AsyncState;
                using var response = (HttpWebResponse)request.EndGetResponse(result);
                gxSingleRunHighscoreData data = xJSON.Deserialize<gxSingleRunHighscoreData>(response.GetResponseStream());
                #endregion

                // add to cache
                var type = GetCacheType(data.Field);
                // The cache key comes from the field named in the response, not from Type, so the
                // data is filed under the board it actually contains. Either branch replaces any
                // older entry with one stamped with the current time.
                if (_cache.ContainsKey(type))
                {
                    _cache[type] = new gxCachedData(data);
                }
                else
                {
                    _cache.Add(type, new gxCachedData(data));
                }

                // set to leaderboards
                _leaderboards.SetSingleRunData(data, Type);
                // Clears the "loading..." status now that data is showing.
                _textSprites[1].Text = string.Empty;
            }
            catch (System.Exception) 
            {
                // Any failure here, whether in the response, the deserialization or the widget
                // update, shows the error message on the status line.
                setError();
            }
        }

        private void getOverallScoresCallback(System.IAsyncResult result)
        {
            try
            {
                #region Read the response as json
                // Mirrors getSingleRunScoresCallback, but deserializes and displays the overall
                // data layout.
                var request = (HttpWebRequest)result.AsyncState;
                using var response = (HttpWebResponse)request.EndGetResponse(result);
                gxOverallHighscoreData data = xJSON.Deserialize<gxOverallHighscoreData>(response.GetResponseStream());
                #endregion

                // add to cache
                var type = GetCacheType(data.Field);
                if (_cache.ContainsKey(type))
                {
                    _cache[type] = new gxCachedData(data);
                }
                else
                {
                    _cache.Add(type, new gxCachedData(data));
                }

                // set to leaderboards
                _leaderboards.SetOverallData(data, Type);
                _textSprites[1].Text = string.Empty;
            }
            catch (System.Exception) 
            {
                setError();
            }
        }

        private void setError()
        {
            // The count check skips the write after Unload has emptied the list, for example when
            // a response arrives after the user has left the screen. Load always adds two sprites,
            // so a non-empty list has an index 1.
            if (_textSprites.Count > 0)
            {
                _textSprites[1].Text = "An error occurred. Please try again later";
            }
        }

        /// <summary>
        /// Returns a full title for each known type and "Unknown type" for any other value.
        /// GetSubtitle and GetTypeName follow the same pattern.
        /// </summary>
        public static string GetTitle(gxLeaderboardsType type)
        {
            switch (type)
            {
                case gxLeaderboardsType.Distance_Single: return "Most Distance in a Single Run";
                case gxLeaderboardsType.Distance_Overall: return "Total Distance Travelled";
                case gxLeaderboardsType.Cash_Single: return "Most Cash Earned in a Single Run";
                case gxLeaderboardsType.Cash_Overall: return "Total Cash Earned";
                case gxLeaderboardsType.MostFlips: return "Most Flips in a Single Jump";
                case gxLeaderboardsType.LongestJump: return "Longest Single Jump";
                case gxLeaderboardsType.Cars: return "Most Cars";
            }
            return "Unknown type";
        }

        public static string GetSubtitle(gxLeaderboardsType type)
        {
            switch (type)
            {
                case gxLeaderboardsType.Distance_Single: return "in a Single-Run";
                case gxLeaderboardsType.Distance_Overall: return "Of All Time";
                case gxLeaderboardsType.Cash_Single: return "in a Single-Run";
                case gxLeaderboardsType.Cash_Overall: return "Of All Time";
                case gxLeaderboardsType.MostFlips: return "in a Single Jump";
                case gxLeaderboardsType.LongestJump: return string.Empty;
                case gxLeaderboardsType.Cars: return string.Empty;
            }
            return "Unknown type";
        }

        public static string GetTypeName(gxLeaderboardsType type)
        {
            switch (type)
            {
                case gxLeaderboardsType.Distance_Single: return "Single-Run Distance";
                case gxLeaderboardsType.Distance_Overall: return "Total Distance";
                case gxLeaderboardsType.Cash_Single: return "Single-Run Cash";
                case gxLeaderboardsType.Cash_Overall: return "Total Cash";
                case gxLeaderboardsType.MostFlips: return "Flips";
                case gxLeaderboardsType.LongestJump: return "Longest Jump";
                case gxLeaderboardsType.Cars: return "Cars";
            }
            return "Unknown type";
        }

        /// <summary>
        /// Returns the server field name for a type. GetCacheType reverses this mapping for the
        /// seven known types, so "total_cash" maps to Cash_Overall and back.
        /// </summary>
        public static string GetSortField(gxLeaderboardsType type)
        {
            switch (type)
            {
                case gxLeaderboardsType.Distance_Single: return "distance";
                case gxLeaderboardsType.Distance_Overall: return "total_distance";
                case gxLeaderboardsType.Cash_Single: return "cash_earned";
                case gxLeaderboardsType.Cash_Overall: return "total_cash";
                case gxLeaderboardsType.MostFlips: return "num_flips";
                case gxLeaderboardsType.LongestJump: return "longest_jump";
                case gxLeaderboardsType.Cars: return "num_cars";
            }
            return "Unknown type";
        }

        public static gxLeaderboardsType GetCacheType(string field)
        {
            switch (field)
            {
                case "distance": return gxLeaderboardsType.Distance_Single;
                case "total_distance": return gxLeaderboardsType.Distance_Overall;
                case "cash_earned": return gxLeaderboardsType.Cash_Single;
                case "total_cash": return gxLeaderboardsType.Cash_Overall;
                case "num_flips": return gxLeaderboardsType.MostFlips;
                case "longest_jump": return gxLeaderboardsType.LongestJump;
                case "num_cars": return gxLeaderboardsType.Cars;
            }
            // An unrecognised or null field matches no case and falls back to Distance_Single.
            return gxLeaderboardsType.Distance_Single;
        }
    }
    /// <summary>
    /// Wraps any response object together with the time it was created. The entry counts as valid
    /// for Timeout, which the constructor sets to one minute.
    /// </summary>
    public class gxCachedData
    {
        public object Data { get; private set; }
        public System.DateTime Timestamp { get; private set; }
        public System.TimeSpan Timeout { get; set; }
        public bool IsValid
        {
            get
            {
                // The comparison uses local time and is strict. With a one-minute timeout, an
                // entry 45 seconds old is valid and one exactly 60 seconds old is not.
                var duration = System.DateTime.Now - Timestamp;
                return duration.TotalSeconds < Timeout.TotalSeconds;
            }
        }

        public gxCachedData(object data)
        {
            Data = data;
            Timeout = System.TimeSpan.FromMinutes(1.0);
            Timestamp = System.DateTime.Now;
        }
    }
}
