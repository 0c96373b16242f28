/*
 * Drives the registered menu screens through TestGame. Screens are opened with GotoNow, tapped at
 * screen points, sent Escape, or have a press and a release fed straight to their touch buttons.
 * Each step then waits until the expected screen is focused and its input-free start is over.
 * Console output is captured for the whole test, so dialogs and launched intents are checked by
 * searching the printed text. Dialogs are answered by swapping Console.In for a one-line reader.
 * Tests that change cash, ownership, trial mode or the nickname restore and save the profile in
 * finally blocks.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;
using Dragonfly;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using RenviRen;
using Xunit;

namespace XtremeJoyride.Tests.Screens
{
    // The menu screens as ProjectGame registers them, used with the mouse and Escape; the Guide's dialogs are
    // answered on standard input.
    [Collection("xCore")]
    public class MenusTests : IDisposable
    {
        /// <summary>
        /// The console's reader and writer are captured when the instance is built, so that Dispose
        /// can restore them after the constructor and answer replace them.
        /// </summary>
        private readonly TextReader _in = Console.In;
        private readonly TextWriter _out = Console.Out;
        /// <summary>
        /// Everything printed during one test builds up here and is never cleared within it, so the
        /// count of a dialog title only grows from one dialog to the next.
        /// </summary>
        private readonly StringWriter _printed = new StringWriter();

        public MenusTests()
        {
            // xUnit builds a new instance for each test, so every test starts with an empty
            // capture.
            Console.SetOut(_printed);
        }

        // the other tests find the game on its main menu
        public void Dispose()
        {
            // Standard input is restored as well, because answer replaces it with a one-line
            // reader.
            Console.SetIn(_in);
            Console.SetOut(_out);
            show("main");
        }

        // A new screen takes no input in its first tenth of a second; one left sooner keeps reading the touch
        // panel while hidden (xScreenManager), so each screen is given its tenth.
        private static void show(string id)
        {
            // GotoNow runs inside TestGame.Run, and settle then confirms the screen and waits out
            // its start.
            TestGame.Run(() => xCore.Screens.GotoNow(id));
            settle(id);
        }

        private static void settle(string id)
        {
            // The screen is checked before any waiting, so a navigation that ended somewhere else
            // fails here with both IDs shown.
            Assert.Equal(id, TestGame.ActiveScreen);
            // Frames run until the focused screen is no longer force-activated, which is the state
            // these helpers treat as the end of the input-free start.
            TestGame.FramesUntil(() => !xCore.Screens.FocusedScreen.IsForceActivated);
        }

        // A finger put down on a touch button of the shown screen and lifted, handed to its buttons.
        private static void press(Func<object> button)
        {
            TestGame.Run(() =>
            {
                // The touch lands on the centre of the button's private _hitRect, read by
                // reflection, so it falls inside the button whatever the button's size.
                Vector2 position = TestGame.Field<Rectangle>(button(), "_hitRect").Center.ToVector2();
                xTouchButtonGroup buttons = xCore.Screens.FocusedScreen.ButtonGroup;
                // The press and the release go to the focused screen's button group within one
                // Run, each followed by Update, so the button sees both states. Touch ID 1 ties
                // the release to the press.
                buttons.UpdateTouchButtons(new TouchCollection(new[] { new TouchLocation(1, TouchLocationState.Pressed, position) }));
                buttons.Update();
                buttons.UpdateTouchButtons(new TouchCollection(new[] { new TouchLocation(1, TouchLocationState.Released, position) }));
                buttons.Update();
            });
            // Two frames let whatever the press started, such as a purchase, a screen change or a
            // dialog, get under way before the caller checks.
            TestGame.Frames(2);
        }

        private static object purchaseButton(string list, Func<gxPurchaseWidget, bool> which)
        {
            // The named list field holds the screen's purchase widgets. The private _button of the
            // first widget the predicate accepts is returned, and null if none matches.
            foreach (gxPurchaseWidget widget in TestGame.Field<IList>(xCore.Screens.FocusedScreen, list))
            {
                if (which(widget))
                {
                    return TestGame.Field<object>(widget, "_button");
                }
            }
            return null;
        }

        // the Guide shows the dialog with this title once more, answered with the given line
        private void answer(string title, string line, Action ask)
        {
            // The count uses Split, which gives one more piece than there are occurrences, so two
            // earlier dialogs with this title give 3.
            Func<int> shown = () => TestGame.Run(() => _printed.ToString().Split(title).Length);
            int before = shown();
            // The reply line is queued before ask runs, so it is already waiting on standard input
            // when the dialog reads it.
            Console.SetIn(new StringReader(line + "\n"));
            ask();
            // The wait ends only once the title has been printed one more time than before and the
            // Guide has closed, so the dialog was both shown and answered.
            TestGame.FramesUntil(() => _printed.ToString().Split(title).Length > before && !Guide.IsVisible);
            TestGame.Frames(2);
        }

        /// <summary>
        /// Reads and writes go through TestGame.Run. Setting the value does not save it, which is
        /// why the tests call SaveProfile in their finally blocks.
        /// </summary>
        private static int cash
        {
            get { return TestGame.Run(() => gxProfile.Instance.Cash); }
            set { TestGame.Run(() => { gxProfile.Instance.Cash = value; }); }
        }

        [Fact]
        public void BackGoesWhereEachScreenSays()
        {
            // Each row pairs a screen with the screen that Escape on it must lead to; for example,
            // customizeshop goes back to customize and lostsave goes back to settings.
            string[,] backs =
            {
                { "settings", "main" }, { "showroom", "main" }, { "garage", "main" }, { "gameselect", "main" },
                { "leaderboardsselect", "main" }, { "morecash", "main" }, { "customize", "showroom" },
                { "customizeshop", "customize" }, { "upgrade", "main" }, { "lostsave", "settings" }, { "gift", "settings" }
            };
            // Both values are reset first, so that customize opens for vehicle 0 and upgrade has
            // no earlier screen recorded when its Back is pressed.
            TestGame.Run(() => { gxCustomizeScreen.VehicleType = 0; gxUpgradeScreen.PreviousScreen = null; });

            for (int i = 0; i < backs.GetLength(0); i++)
            {
                show(backs[i, 0]);
                TestGame.Press(Keys.Escape);
                settle(backs[i, 1]);
            }
        }

        [Fact]
        public void MainMenuButtonsOpenTheirScreensAndLinks()
        {
            show("main");
            // Each tuple is a tap point in the main menu's right column and the screen it opens.
            // After each tap, show returns to main so the next tap starts there.
            foreach (var button in new[] { (630, 50, "garage"), (630, 130, "leaderboardsselect"), (630, 210, "showroom"), (630, 290, "morecash") })
            {
                TestGame.Tap(button.Item1, button.Item2);
                settle(button.Item3);
                show("main");
            }

            // The three taps along the bottom of the main menu launch external pages, and each
            // launch is printed with a data field that the asserts look for.
            TestGame.Tap(60, 430);
            TestGame.Tap(160, 430);
            TestGame.Tap(740, 430);
            Assert.Contains("data=https://www.facebook.com/ExampleStudio", _printed.ToString());
            Assert.Contains("data=https://twitter.com/examplestudio", _printed.ToString());
            Assert.Contains("data=market://details?id=com.example.xj", _printed.ToString());
        }

        [Fact]
        public void TheSupportEmailIsAddressedToSupport()
        {
            // The button's launch is printed as an email intent, and its recipient extra is
            // checked in the captured output.
            show("settings");
            // "Send support email", the last button, its top in view at the screen's bottom
            TestGame.Tap(400, 472);

            // a mail app takes the recipients as a list
            Assert.Contains("android.intent.extra.EMAIL=[support@game-support.example]", _printed.ToString());
        }

        [Fact]
        public void TheProfileWidgetAsksForANewNickname()
        {
            // The current nickname is kept so the finally block can restore and save it whatever
            // happens in the test.
            string nickname = TestGame.Run(() => gxProfile.Instance.Nickname);
            show("main");
            try
            {
                // The tap on the profile widget in the top-left corner opens the nickname dialog,
                // which is answered with Tester.
                answer("Choose a nickname", "Tester", () => TestGame.Tap(60, 25));
                object widget = TestGame.Run(() => TestGame.Field<object>(xCore.Screens.FocusedScreen, "_profileWidget"));
                // The widget's greeting changes over later frames, so the test waits for its text
                // instead of reading it at once.
                TestGame.FramesUntil(() => TestGame.Field<xTextSprite>(widget, "_nickSprite").Text == "Hi, Tester");

                // Load reads the profile back from its file, so the assert shows that the new
                // nickname reached the file and not only memory.
                TestGame.Run(() => gxProfile.Instance.Load());
                Assert.Equal("Tester", TestGame.Run(() => gxProfile.Instance.Nickname));
            }
            finally
            {
                TestGame.Run(() => { gxProfile.Instance.Nickname = nickname; gxProfile.Instance.SaveProfile(); });
            }
        }

        [Fact]
        public void ASettingIsKeptAfterARestart()
        {
            show("settings");
            bool music = TestGame.Run(() => gxProfile.Instance.Settings.IsMusicEnabled);

            // The tap flips the music setting, and Load reads it back from the file, so the
            // flipped value shows that it was saved. The second tap flips it back.
            TestGame.Tap(400, 130);
            TestGame.Run(() => gxProfile.Instance.Load());
            Assert.Equal(!music, TestGame.Run(() => gxProfile.Instance.Settings.IsMusicEnabled));

            TestGame.Tap(400, 130);
            Assert.Equal(music, TestGame.Run(() => gxProfile.Instance.Settings.IsMusicEnabled));
        }

        [Fact]
        public void TheShowroomSellsACarForItsPriceOnlyWithTheCash()
        {
            int before = cash;
            show("showroom");
            // The showroom must list 19 vehicle widgets in its private _vehicles field.
            Assert.Equal(19, TestGame.Run(() => TestGame.Field<IList>(xCore.Screens.FocusedScreen, "_vehicles").Count));
            try
            {
                // the hatchback, $50,000
                cash = 50000;
                // Cash is set to exactly the hatchback's price, so the purchase must leave 50,000
                // - 50,000 = 0.
                press(() => purchaseButton("_vehicles", w => ((gxVehiclePurchaseWidget)w).Type == 1));
                Assert.Equal(0, cash);
                Assert.True(TestGame.Run(() => gxProfile.Instance.IsVehicleOwned(1)));

                // the buggy, $120,000
                answer("Not Enough Cash", "ok", () => press(() => purchaseButton("_vehicles", w => ((gxVehiclePurchaseWidget)w).Type == 2)));
                // With cash at 0, the buggy's 120,000 cannot be paid: answer waits for the Not
                // Enough Cash dialog, and the car stays unowned.
                Assert.False(TestGame.Run(() => gxProfile.Instance.IsVehicleOwned(2)));

                // an owned car is customized
                press(() => purchaseButton("_vehicles", w => ((gxVehiclePurchaseWidget)w).Type == 1));
                // Pressing a car that is already owned opens customize for it instead of buying it
                // again.
                settle("customize");
                Assert.Equal(1, TestGame.Run(() => gxCustomizeScreen.VehicleType));
            }
            finally
            {
                TestGame.Run(() =>
                {
                    // Ownership and cash are put back and saved, so the tests that follow see the
                    // profile as it was.
                    gxProfile.Instance.GetVehicleData(1).IsUnlocked = false;
                    gxProfile.Instance.GetVehicleData(1).IsPurchased = false;
                    gxProfile.Instance.Cash = before;
                    gxProfile.Instance.SaveProfile();
                });
            }
        }

        [Fact]
        public void InTrialUnlockTakesNoCashAndOffersTheUpgrade()
        {
            int before = cash;
            show("showroom");
            try
            {
                // the hippie, $40,000, kept for the full version
                cash = 150000;
                // Cash of 150,000 would cover this car's 40,000, but in trial the press only opens
                // upgrade. Cash stays at 150,000, and the car is neither purchased nor unlocked.
                press(() => purchaseButton("_vehicles", w => ((gxVehiclePurchaseWidget)w).Type == 4));
                settle("upgrade");
                Assert.Equal(150000, cash);
                Assert.False(TestGame.Run(() => gxProfile.Instance.GetVehicleData(4).IsPurchased || gxProfile.Instance.GetVehicleData(4).IsUnlocked));

                // Escape on upgrade returns to the showroom it was opened from.
                TestGame.Press(Keys.Escape);
                settle("showroom");
            }
            finally
            {
                cash = before;
                TestGame.Run(() => gxProfile.Instance.SaveProfile());
            }
        }

        [Fact]
        public void WhatIsOwnedIsNotSoldAgain()
        {
            int before = cash;
            // The truck's decal 1 is locked first, so the test starts from a decal not yet owned
            // whatever an earlier run saved.
            TestGame.Run(() => { gxCustomizeScreen.VehicleType = 0; gxProfile.Instance.GetVehicleData(0).IsDecalUnlocked[1] = false; });
            show("customizeshop");
            try
            {
                cash = 100000;

                // rim pack 0 comes with the game
                press(() => purchaseButton("_items", w => w is gxRimPurchaseWidget && ((gxRimPurchaseWidget)w).PackType == 0));
                // Pressing the owned rim pack charges nothing.
                Assert.Equal(100000, cash);

                // the truck's flame decal, $75,000, bought once
                press(() => purchaseButton("_items", w => w is gxDecalPurchaseWidget && ((gxDecalPurchaseWidget)w).DecalType == 1));
                press(() => purchaseButton("_items", w => w is gxDecalPurchaseWidget && ((gxDecalPurchaseWidget)w).DecalType == 1));
                // The second press of the same decal charges nothing more, so two presses leave
                // 100,000 - 75,000 = 25,000.
                Assert.Equal(25000, cash);
                Assert.True(TestGame.Run(() => gxProfile.Instance.GetVehicleData(0).IsDecalUnlocked[1]));
            }
            finally
            {
                TestGame.Run(() =>
                {
                    gxProfile.Instance.GetVehicleData(0).IsDecalUnlocked[1] = false;
                    gxProfile.Instance.Cash = before;
                    gxProfile.Instance.SaveProfile();
                });
            }
        }

        [Fact]
        public void TheGarageStartsTheRaceWithTheChosenCar()
        {
            int active = TestGame.Run(() => gxProfile.Instance.Data.ActiveVehicle);
            // Vehicle 14 is unlocked the way a full-version profile would have it, and the active
            // vehicle is set to 0 so that a change to 14 can be seen.
            TestGame.Run(() => { gxProfile.Instance.GetVehicleData(14).IsUnlocked = true; gxProfile.Instance.Data.ActiveVehicle = 0; });
            show("garage");
            // Start is the first entry of _buttons, and it is looked up on each call through the
            // lambda on whatever screen is focused at that moment.
            Func<object> start = () => TestGame.Field<IList>(xCore.Screens.FocusedScreen, "_buttons")[0];
            try
            {
                // the tinker, second in the strip, owned by a profile from the full version: in trial it is not started,
                // the upgrade is offered in Start's place
                TestGame.Tap(350, 170);
                object info = TestGame.Run(() => TestGame.Field<object>(xCore.Screens.FocusedScreen, "_vehicleInfo"));
                // In the info panel, _details[1] holds the car's name and _details[0] holds the
                // trial note.
                Assert.Equal("tinker", TestGame.Run(() => TestGame.Field<IList>(info, "_details")[1] as xTextSprite).Text);
                Assert.Equal("Not available in trial mode", TestGame.Run(() => TestGame.Field<IList>(info, "_details")[0] as xTextSprite).Text);
                // Start is disabled, yet press feeds touches straight to the button group, and
                // that press leads to the upgrade screen.
                Assert.False(TestGame.Run(() => ((xTouchButton)start()).IsEnabled));
                press(start);
                settle("upgrade");
                TestGame.Press(Keys.Escape);
                settle("garage");

                // the full version starts it
                Guide.IsTrialMode = false;
                // Trial mode is switched off in both Guide and xCore, the second on the game
                // thread, and the finally block switches both back on.
                TestGame.Run(() => { xCore.IsTrialMode = false; });
                TestGame.Tap(350, 170);
                press(start);
                // Outside trial, Start leads to loading, and the chosen car becomes the active
                // vehicle.
                settle("loading");
                Assert.Equal(14, TestGame.Run(() => gxProfile.Instance.Data.ActiveVehicle));

                TestGame.Press(Keys.Escape);
                settle("garage");
            }
            finally
            {
                TestGame.Run(() =>
                {
                    gxProfile.Instance.GetVehicleData(14).IsUnlocked = false;
                    gxProfile.Instance.Data.ActiveVehicle = active;
                    gxProfile.Instance.SaveProfile();
                });
                Guide.IsTrialMode = true;
                TestGame.Run(() => { xCore.IsTrialMode = true; });
            }
        }

        [Fact]
        public void TheGaragesBackButtonLeadsToARushHourRun()
        {
            show("garage");
            // The garage's own back button, not Escape, leads to game select.
            press(() => TestGame.Field<object>(xCore.Screens.FocusedScreen, "_backButton"));
            settle("gameselect");

            // Rush Hour: its garage has no Touch/Tilt choice
            TestGame.Tap(400, 310);
            settle("garage");
            // In Rush Hour the first slot of _controlButtons is null.
            Assert.Null(TestGame.Run(() => TestGame.Field<object[]>(xCore.Screens.FocusedScreen, "_controlButtons")[0]));
            press(() => TestGame.Field<IList>(xCore.Screens.FocusedScreen, "_buttons")[0]);
            settle("loading");
            // The middle of the screen is tapped until the game screen is active. Then the level
            // manager must be in Traffic mode.
            TestGame.TapUntil(400, 240, "game");
            Assert.Equal(gxGameModes.Traffic, TestGame.Run(() => gxLevelManager.Mode));
        }

        [Fact]
        public void TheLostSaveGiftIsGivenOnlyWhenConfirmed()
        {
            // The whole profile data is kept as JSON, and the finally block writes it back to
            // profile_data.txt and loads it, which removes the gift's cash and cars.
            string saved = TestGame.Run(() => xJSON.Serialize(gxProfile.Instance.Data));
            show("lostsave");
            try
            {
                Func<object> gift = () => TestGame.Field<object>(xCore.Screens.FocusedScreen, "_giftButton");
                int before = cash;

                // Answering no leaves the screen on lostsave and the cash unchanged.
                answer("Are you sure?", "no", () => press(gift));
                Assert.Equal("lostsave", TestGame.ActiveScreen);
                Assert.Equal(before, cash);

                answer("Are you sure?", "yes", () => press(gift));
                // After yes the gift screen comes up, cash is 100,000 and vehicles 1, 2 and 3 are
                // owned.
                TestGame.FramesUntil(() => xCore.Screens.FocusedScreen.ID == "gift");
                Assert.Equal(100000, cash);
                Assert.True(TestGame.Run(() => gxProfile.Instance.IsVehicleOwned(1) && gxProfile.Instance.IsVehicleOwned(2) && gxProfile.Instance.IsVehicleOwned(3)));
            }
            finally
            {
                TestGame.Run(() =>
                {
                    File.WriteAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "profile_data.txt"), saved);
                    gxProfile.Instance.Load();
                });
            }
        }

        [Fact]
        public void TheUpgradeScreenOffersTheUpgradeInTrialAndACloudCopyOtherwise()
        {
            show("upgrade");
            Func<object> upgrade = () => TestGame.Field<IList>(xCore.Screens.FocusedScreen, "_buttons")[0];

            // In trial, the first button brings up a dialog titled Not available in trial, which
            // is answered no.
            answer("Not available in trial", "no", () => press(upgrade));

            Guide.IsTrialMode = false;
            try
            {
                // With Guide's trial flag off, the same button asks to copy the profile to the
                // cloud.
                answer("Copy Profile to Cloud", "no", () => press(upgrade));
            }
            finally
            {
                Guide.IsTrialMode = true;
                TestGame.Run(() => { xCore.IsTrialMode = true; });
            }
        }
    }
}
