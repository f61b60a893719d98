/*
 * Exercises the shared library helpers against real machine state: string encryption with the
 * program key, settings stored through AppHelper in the registry, copying shipped profiles into
 * the user's application-data folder, and the translation table. The settings test writes under a
 * new GUID-named subkey each run, so values from earlier runs can't be read back. The profiles
 * test deletes the user Profiles folder when it ends, so it touches the current user's data.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using Microsoft.Win32;
using Ralbevel.ApplicationAssembly;
using Ralbevel.ApplicationUtils;
using Ralbevel.Localization;
using Xunit;

namespace MobileVideo4.Tests
{
    public class LibraryTests
    {
        [Fact]
        public void Encryption_RoundTripsWithTheSameKeyAndFailsWithAnother()
        {
            string cipher = Encryption.EncryptString("ftp://profiles.local/video/", Encryption.c_sCryptKey);

            // The cipher text must differ from the plain text and decrypt back to it with the same
            // key. The wrong-key case below passes for CryptographicException or any type derived
            // from it, since ThrowsAny accepts subclasses.
            Assert.NotEqual("ftp://profiles.local/video/", cipher);
            Assert.Equal("ftp://profiles.local/video/", Encryption.DecryptString(cipher, Encryption.c_sCryptKey));
            // profilesUpdater_RunWorkerCompleted keeps the stored text when decryption throws
            Assert.ThrowsAny<CryptographicException>(() => Encryption.DecryptString(cipher, "another key"));
        }

        [Fact]
        public void AppHelper_SettingsComeBackAndMissingOnesGiveTheDefault()
        {
            // A fresh subkey per run means the names never written below are truly absent, so the
            // default-value asserts can't be fooled by leftovers.
            string subKey = "Tests\\" + Guid.NewGuid().ToString("N");
            AppHelper helper = AppHelper.Instance;

            helper.SetRegistryString(subKey, "OutputPath", "videos");
            helper.SetRegistryInt(subKey, "IsMaximized", 1);

            Assert.Equal("videos", helper.GetRegistryString(subKey, "OutputPath", null));
            Assert.Equal(1, helper.GetRegistryInt(subKey, "IsMaximized", 0));
            // A name never written gives back the default passed in: null for the string and 7 for
            // the int.
            Assert.Null(helper.GetRegistryString(subKey, "LastFilesPath", null));
            Assert.Equal(7, helper.GetRegistryInt(subKey, "LastWidth", 7));
            // EMApplicationAssembly asks the machine first and falls through to the user
            Assert.Equal("videos", helper.GetRegistryString(subKey, "OutputPath", null, new RegistryKey[] { Registry.LocalMachine, Registry.CurrentUser }));
            // A name found in none of the listed hives still gives the default, here "none".
            Assert.Equal("none", helper.GetRegistryString(subKey, "ProfileURL", "none", new RegistryKey[] { Registry.LocalMachine, Registry.CurrentUser }));
        }

        [Fact]
        public void UpdateUserProfilesFolder_CopiesTheShippedProfilesAndKeepsTheUsersOwn()
        {
            // The user copy sits under ApplicationDataPath and the shipped copy beside the test
            // binaries. The test needs a shipped Smartphone_MP4.xml to exist there.
            string userVideo = Path.Combine(AppHelper.Instance.ApplicationDataPath, "Profiles", "Video");
            string shipped = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Profiles", "Video", "Smartphone_MP4.xml");
            string edited = Path.Combine(userVideo, "Smartphone_MP4.xml");
            try
            {
                Directory.CreateDirectory(userVideo);
                // Seeding a user file with the same name as a shipped one lets the test see that
                // the update leaves files the user already has untouched.
                File.WriteAllText(edited, "<Profile sName=\"edited\"/>");

                AppHelper.UpdateUserProfilesFolder("Profiles");

                Assert.True(File.Exists(shipped));
                Assert.Equal("<Profile sName=\"edited\"/>", File.ReadAllText(edited));
                // Equal counts show every other shipped video profile was copied in. The edited
                // file counts once, because it shares its name with the shipped one.
                Assert.Equal(Directory.GetFiles(Path.GetDirectoryName(shipped)).Length, Directory.GetFiles(userVideo).Length);
            }
            finally
            {
                // This removes the whole user Profiles folder, not only Video, and it runs even
                // when an assert failed.
                Directory.Delete(Path.Combine(AppHelper.Instance.ApplicationDataPath, "Profiles"), true);
            }
        }

        [Fact]
        public void TranslationManager_HasATextForEveryIdTheProgramUses()
        {
            // Each of these ids must map to a text. GetString must give neither null nor empty,
            // and Translate must give something other than the id itself.
            string[] ids = { "IDS_DLG_T0_CHAPTER", "IDS_DLG_T0_META_TITLE", "IDS_DLG_T0_NO_PROFILES", "IDS_MSG_T0_CSS_DVD",
                "IDS_MSG_T0_INVALID_PATH", "IDS_MSG_T0_NO_DVD", "IDS_MSG_T0_NO_ENTRIES_FOUND", "IDS_MSG_T0_NO_ENTRIES_SELECTED" };
            foreach (string id in ids)
            {
                Assert.False(string.IsNullOrEmpty(TranslationManager.Instance.GetString(id)));
                Assert.NotEqual(id, TranslationManager.Instance.Translate(id).ToString());
            }
            // An id with no entry comes back from GetString unchanged rather than as null or
            // empty.
            Assert.Equal("IDS_UNKNOWN", TranslationManager.Instance.GetString("IDS_UNKNOWN"));
        }
    }
}
