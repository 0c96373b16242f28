/*
 * Checks that the profile survives a save and a new start, and what a first start with no files
 * writes. The first test sets three values on gxProfile.Instance.Data, saves them, calls
 * Initialize again and reads the same values back. The second test deletes both profile files and
 * starts under a time zone east of UTC. It then expects both files on disk and the default
 * nickname.
 */
using System;
using System.IO;
using RenviRen;
using Xunit;

namespace XtremeJoyride.Tests.Profile
{
    // The profile is the game's: these tests save it, start it again from its files, and leave it loaded.
    [Collection("xCore")]
    public class ProfileTests
    {
        /// <summary>
        /// Both profile files sit in the user's Documents folder, so the tests build their paths
        /// the same way in order to delete them and check them.
        /// </summary>
        private static string profileFile(string name)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), name);
        }

        [Fact]
        public void WhatIsSavedIsThereAtTheNextStart()
        {
            gxProfile.Initialize();
            gxProfile.Instance.Data.Nickname = "roundtrip";
            gxProfile.Instance.Data.Cash = 1234;
            gxProfile.Instance.Data.ActiveVehicle = 2;
            gxProfile.Instance.SaveProfile();

            // The second Initialize is the next start that the test name refers to, so the asserts
            // pass only if the values come back from what SaveProfile wrote.
            gxProfile.Initialize();

            Assert.Equal("roundtrip", gxProfile.Instance.Data.Nickname);
            Assert.Equal(1234, gxProfile.Instance.Data.Cash);
            Assert.Equal(2, gxProfile.Instance.Data.ActiveVehicle);
        }

        [Fact]
        public void AFirstStartEastOfUtcWritesTheDefaultProfile()
        {
            // The TZ variable is kept so that the finally block can restore it, and
            // ClearCachedData makes TimeZoneInfo read the zone again after each change.
            string zone = Environment.GetEnvironmentVariable("TZ");
            // File.Delete does nothing when a file is absent, so the test starts with no profile
            // files whether or not an earlier test saved one.
            File.Delete(profileFile("profile_data.txt"));
            File.Delete(profileFile("profile_settings.txt"));
            try
            {
                Environment.SetEnvironmentVariable("TZ", "Europe/Berlin");
                TimeZoneInfo.ClearCachedData();

                gxProfile.Initialize();

                Assert.True(File.Exists(profileFile("profile_data.txt")));
                Assert.True(File.Exists(profileFile("profile_settings.txt")));
                Assert.Equal("anonymous", gxProfile.Instance.Data.Nickname);
            }
            finally
            {
                Environment.SetEnvironmentVariable("TZ", zone);
                TimeZoneInfo.ClearCachedData();
            }
        }
    }
}
