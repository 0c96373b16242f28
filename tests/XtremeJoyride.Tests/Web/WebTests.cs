/*
 * Runs the shared game's gxWeb against an in-process GameServer on a loopback port, set through
 * the XJ_SERVER environment variable and a fresh gxWeb.Initialize on the game's thread. Each test
 * then drives screens and runs game frames until the game's state or its saved files show the
 * expected result. Private fields are read and set by reflection to reach screen text, check-in
 * and message state. Dispose stops any server and restores the address read when the test object
 * was built.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Dragonfly;
using RenviRen;
using Xunit;

namespace XtremeJoyride.Tests.Web
{
    // The running game's gxWeb pointed at a stand-in server of the test's own, on a free loopback port.
    [Collection("xCore")]
    public class WebTests : IDisposable
    {
        /// <summary>
        /// xUnit builds one instance per test, so this is read before each test; it is null if the
        /// variable was unset.
        /// </summary>
        private readonly string _previousAddress = Environment.GetEnvironmentVariable("XJ_SERVER");
        private GameServer.GameServer _server;

        private void pointGameAt(string address)
        {
            Environment.SetEnvironmentVariable("XJ_SERVER", address);
            // The variable is set before Initialize runs, so the re-initialized gxWeb is built
            // while the new address is in place.
            TestGame.Run(() => gxWeb.Initialize());
        }

        private void startServer()
        {
            _server = new GameServer.GameServer(freePort(), null);
            _server.Start();
            // The game is pointed at the port the server reports after Start.
            pointGameAt("http://127.0.0.1:" + _server.Port);
        }

        public void Dispose()
        {
            // _server stays null in tests that never call startServer, such as the one aimed at a
            // closed port.
            if (_server != null)
                _server.Stop();
            // If the variable was unset, passing null removes it again before gxWeb is
            // re-initialized.
            pointGameAt(_previousAddress);
        }

        private static int freePort()
        {
            // Port 0 lets the OS pick a free loopback port; the listener is stopped so the port
            // can be handed on.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static object field(object owner, string name)
        {
            // Unlike TestGame.Field, this looks only on the object's runtime type, not on its base
            // types.
            return owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        private static void gotoScreen(string id)
        {
            TestGame.Run(() => xCore.Screens.Goto(id));
            // Waits with FramesUntil's default of 10 seconds of game time for the focus to reach
            // the screen.
            TestGame.FramesUntil(() => xCore.Screens.FocusedScreen.ID == id);
        }

        // What the leaderboards screen says above its list ("loading...", the error), read on the game's thread.
        private static string leaderboardsStatus()
        {
            // Runs on the game's thread; the cast throws if another screen has focus.
            gxLeaderboardsScreen screen = (gxLeaderboardsScreen)xCore.Screens.FocusedScreen;
            // The second text sprite is the status line.
            return ((List<xTextSprite>)field(screen, "_textSprites"))[1].Text;
        }

        private static void openLeaderboard(gxLeaderboardsType type)
        {
            gotoScreen("leaderboardsselect");
            // The static type is set while the select screen has focus, before the leaderboards
            // screen is entered.
            TestGame.Run(() => gxLeaderboardsScreen.Type = type);
            gotoScreen("leaderboards");
            // Success leaves the status empty and failure shows the error text, so either ends the
            // wait.
            TestGame.FramesUntil(() => leaderboardsStatus() != "loading...");
        }

        [Fact]
        public void TheMainMenuChecksInAndSavesTheCheckInData()
        {
            startServer();
            gotoScreen("leaderboardsselect");
            TestGame.Run(() =>
            {
                // AdUnit is saved as -1 first, so a 0 seen later in memory and on disk can only
                // come from the check-in.
                gxProfile.Instance.Data.AdUnit = -1;
                gxProfile.Instance.SaveProfile();
                // the main menu of a session that has not checked in yet
                typeof(gxMainScreen).GetField("_isCheckedIn", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(xCore.Screens.GetScreens().Find(s => s.ID == "main"), false);
            });

            TestGame.Run(() => xCore.Screens.Goto("main"));

            string saved = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "profile_data.txt");
            // Passes only when both the in-memory AdUnit and the saved profile file read 0.
            TestGame.FramesUntil(() => gxProfile.Instance.Data.AdUnit == 0 && File.ReadAllText(saved).Contains("\"AdUnit\":0"));
        }

        [Fact]
        public void ARunSentShowsUpInItsLeaderboardWithTheNicknameAsTyped()
        {
            startServer();
            // The current nickname is kept so it can be put back once the leaderboard has been
            // read.
            string nickname = TestGame.Run(() => gxProfile.Instance.Nickname);
            ManualResetEventSlim sent = new ManualResetEventSlim();
            TestGame.Run(() =>
            {
                // The ampersand, spaces and percent sign check that the name comes back exactly as
                // typed.
                gxProfile.Instance.Nickname = "Jo & Co 100%";
                gxGameMetrics metrics = new gxGameMetrics();
                metrics.Distance = 4321;
                // The callback ignores its result and just sets the event, which the test thread
                // waits on for up to 10 seconds.
                gxWeb.Instance.SendScore(metrics, result => sent.Set());
            });
            Assert.True(sent.Wait(TimeSpan.FromSeconds(10)));

            openLeaderboard(gxLeaderboardsType.Distance_Single);

            TestGame.Run(() =>
            {
                object widget = field(xCore.Screens.FocusedScreen, "_leaderboards");
                // Column 1 of the first row holds the nickname and column 2 the distance, so 4321
                // shows as "4,321m".
                xTextList firstRow = ((List<xTextList>)field(widget, "_data"))[0];
                Assert.Equal(string.Empty, leaderboardsStatus());
                Assert.Equal("Jo & Co 100%", firstRow[1].Text);
                Assert.Equal("4,321m", firstRow[2].Text);
                gxProfile.Instance.Nickname = nickname;
            });
        }

        [Fact]
        public void WithoutTheServerTheLeaderboardsSayThatAnErrorOccurred()
        {
            // Nothing listens on a port freePort just released, so every request fails; no server
            // is started here.
            pointGameAt("http://127.0.0.1:" + freePort());

            openLeaderboard(gxLeaderboardsType.LongestJump);

            Assert.Equal("An error occurred. Please try again later", TestGame.Run(() => leaderboardsStatus()));
        }

        [Fact]
        public void PastTenThousandMetresTheMainMenuShowsTheServersMessageWithItsImageOnce()
        {
            // east of UTC, where a message's unset times could not be saved
            string zone = Environment.GetEnvironmentVariable("TZ");
            // The total distance is saved now and written back in the finally block.
            int distance = TestGame.Run(() => gxProfile.Instance.Data.OverallMetrics.TotalDistance);
            Environment.SetEnvironmentVariable("TZ", "Europe/Berlin");
            // ClearCachedData drops the cached local zone so the new TZ is read.
            TimeZoneInfo.ClearCachedData();
            try
            {
                string messages = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "profile_messages.txt");
                // Starting from an empty message list means the HasBeenShown true awaited later
                // comes from this run.
                File.WriteAllText(messages, "{\"Messages\":[]}");
                // 10001 puts the total just past the ten thousand metres the test is about.
                TestGame.Run(() => gxProfile.Instance.Data.OverallMetrics.TotalDistance = 10001);
                gotoScreen("main");
                startServer();
                // The message manager is re-initialized only after the game points at the new
                // server.
                TestGame.Run(() => gxMessageManager.Initialize());
                Func<gxMessageState> state = () => (gxMessageState)field(gxMessageManager.Instance, "_state");
                TestGame.FramesUntil(() => state() == gxMessageState.ReadyToRequestMessages);

                gotoScreen("leaderboardsselect");
                // The manager is awaited at ReadyToRequestMessages on main, then at
                // ReadyToShowNextMessage on another screen, before main is entered again.
                TestGame.FramesUntil(() => state() == gxMessageState.ReadyToShowNextMessage);
                TestGame.Run(() => xCore.Screens.Goto("main"));

                // Needs the message screen focused, its image sprite loaded, and the saved
                // messages file marking the message shown.
                TestGame.FramesUntil(() => xCore.Screens.FocusedScreen.ID == "message" && field(xCore.Screens.FocusedScreen, "_messageSprite") != null
                    && File.ReadAllText(messages).Contains("\"HasBeenShown\":true"));
                // A null NextMessage shows that no message is waiting after this one was shown.
                Assert.Null(TestGame.Run(() => gxProfile.Instance.NextMessage));
            }
            finally
            {
                TestGame.Run(() => gxProfile.Instance.Data.OverallMetrics.TotalDistance = distance);
                Environment.SetEnvironmentVariable("TZ", zone);
                TimeZoneInfo.ClearCachedData();
            }
        }

        [Fact]
        public void TheProfileCopiedToTheCloudKeepsItsRecordID()
        {
            startServer();
            // The ID is set to -1 first, so reaching 1 can only come from the cloud save.
            TestGame.Run(() => gxProfile.Instance.Data.CloudSaveID = -1);

            TestGame.Run(() => gxProfile.Instance.SaveToCloud());

            TestGame.FramesUntil(() => gxProfile.Instance.Data.CloudSaveID == 1);
        }
    }
}
