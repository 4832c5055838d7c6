/*
 * Tests run profile download, adaptation upload, cache synchronization and training, and check the
 * server's state as folders under Client.ServerRoot, one folder per address such as localhost_80.
 * A user exists on the server once OnServer writes a profile file there, and uploads show up as
 * files in the adaptation subfolder of the address folder. Uploads that cannot reach the server
 * wait in the adaptation folder of the user cache until SynchronizeCache sends them.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using SpeechMagic.Interop.SmIa;
using SpeechMagic.InterActive.DataSync;
using Velneto.RISr2.r2Common.Reporting;
using Velneto.RISr2.r2Common.Utils;
using Velneto.RISr2.r2SmControl;
using WordProxy;
using Xunit;

namespace r2SmControl.Tests
{
    /// <summary>Profile sync with the SpeechMagic server, the user cache, and training.</summary>
    public class SyncTests
    {
        private static string Server(string address)
        {
            // The address is used as a folder name, such as localhost_80 or https_localhost_443.
            return Path.Combine(Client.ServerRoot, address);
        }

        /// <summary>Puts a user's profile on a server, as the server holds it.</summary>
        private static void OnServer(string address, string user)
        {
            Directory.CreateDirectory(Path.Combine(Server(address), "users", user));
            File.WriteAllText(Path.Combine(Server(address), "users", user, "profile.txt"), "language=3\nchannel=1,16000,16\n");
        }

        [Fact]
        public void DownloadUsesTheConfiguredServerAndFailsForAnUnknownUser()
        {
            Engine engine = Engine.Start();
            // The configuration is a shared singleton, so the SSL flag is reset in finally for the
            // tests that follow.
            GUIConfiguration config = GUIConfiguration.getInstance();
            OnServer("localhost_80", Engine.User);

            Assert.True(HighLevelSyncClient.DownloadUserProfile(Engine.User, new SInputChannel(), "Radiology"));
            Assert.True(File.Exists(Path.Combine(ReportingSettings.ReportingSMUserCachePath, "users", Engine.User, "profile.txt")));
            // An unknown user makes the download fail with UserNotFound in the log.
            Assert.False(HighLevelSyncClient.DownloadUserProfile("drwho", new SInputChannel(), "Radiology"));
            Assert.Contains("Error code: UserNotFound", Engine.Log);
            config.UseSSLForSmSync = true;
            try
            {
                // With SSL on, the download goes to https_localhost_443, which does not exist yet,
                // so ServerNotReachable is logged until the user is put there.
                Assert.False(HighLevelSyncClient.DownloadUserProfile(Engine.User, new SInputChannel(), "Radiology"));
                Assert.Contains("Error code: ServerNotReachable", Engine.Log);
                OnServer("https_localhost_443", Engine.User);
                Assert.True(HighLevelSyncClient.DownloadUserProfile(Engine.User, new SInputChannel(), "Radiology"));
            }
            finally
            {
                config.UseSSLForSmSync = false;
            }
        }

        [Fact]
        public void AdaptationDataIsUploadedAndMissingFilesRethrown()
        {
            Engine engine = Engine.Start();
            string[] files = new[] { "j.srr", "j.wav", "j.txt" }.Select(f => Path.Combine(engine.Folder, f)).ToArray();
            foreach (string file in files)
                File.WriteAllText(file, file);

            // The three files land in adaptation/JOB1 under their own names.
            HighLevelSyncClient.SynchronizeAdaptationDataDictiation("JOB1", files[0], files[1], files[2]);
            Assert.Equal(new[] { "j.srr", "j.txt", "j.wav" }, Directory.GetFiles(Path.Combine(Server("localhost_80"), "adaptation", "JOB1")).Select(Path.GetFileName).OrderBy(f => f));
            File.Delete(files[2]);

            // The missing file is rethrown as DataSyncException with FileNotFound, yet the next
            // SynchronizeCache still uploads the two JOB2 files that exist.
            DataSyncException missing = Assert.Throws<DataSyncException>(() => HighLevelSyncClient.SynchronizeAdaptationDataDictiation("JOB2", files[0], files[1], files[2]));
            Assert.Equal(DataSyncError.FileNotFound, missing.Error);
            Assert.True(HighLevelSyncClient.SynchronizeCache());
            Assert.Equal(new[] { "j.srr", "j.wav" }, Directory.GetFiles(Path.Combine(Server("localhost_80"), "adaptation", "JOB2")).Select(Path.GetFileName).OrderBy(f => f));
        }

        [Fact]
        public void SynchronizeBringsTheUserIntoTheCache()
        {
            Engine engine = Engine.Start();
            // Until the server holds the user, Synchronize fails and the cache stays empty.
            Assert.False(engine.Sm.IsUserInCache());
            Assert.False(engine.Sm.Synchronize());
            OnServer("localhost_80", Engine.User);

            Assert.True(engine.Sm.Synchronize());
            Assert.True(engine.Sm.IsUserInCache());
            Assert.True(engine.Sm.SynchronizeCache(""));
        }

        [Fact]
        public void RegisterForAdaptationSendsTheDictationToTheServer()
        {
            Engine engine = Engine.Start();
            engine.Open("Findings: [x]");
            engine.Say("clear");
            engine.Sm.save("", "R1");

            // The upload runs in the background, so the test polls for one folder with three
            // files, named after the alias and the current day in ddMMyyyy form.
            engine.Sm.RegisterForAdaptation("R1");

            string adaptation = Path.Combine(Server("localhost_80"), "adaptation");
            Assert.True(Engine.WaitFor(() => Directory.Exists(adaptation) && Directory.GetDirectories(adaptation).Length == 1
                && Directory.GetFiles(Directory.GetDirectories(adaptation)[0]).Length == 3));
            Assert.StartsWith("R1_" + DateTime.Now.ToString("ddMMyyyy"), Path.GetFileName(Directory.GetDirectories(adaptation)[0]));
            // The SM Adaptation drop box under the report folder is created, and its R1_adpt files
            // are removed once they are sent.
            string dropBox = engine.Folder + @"\SM Adaptation\";
            Assert.True(Directory.Exists(dropBox));
            Assert.True(Engine.WaitFor(() => !new[] { "R1_adpt.srr", "R1_adpt.wav", "R1_adpt.doc" }.Any(f => File.Exists(dropBox + f))));
        }

        [Fact]
        public void AdaptationDataWaitsInTheCacheWhileTheServerIsUnreachable()
        {
            Engine engine = Engine.Start();
            engine.Open("Findings: [x]");
            engine.Say("clear");
            engine.Sm.save("", "R1");
            // Deleting the address folder makes the server unreachable, so SynchronizeCache
            // reports false.
            Directory.Delete(Server("localhost_80"));
            Assert.False(engine.Sm.SynchronizeCache(""));

            engine.Sm.RegisterForAdaptation("R1");

            string queued = Path.Combine(ReportingSettings.ReportingSMUserCachePath, "adaptation");
            // While the server is unreachable, the three files wait in one folder of the cache and
            // the server folder is not recreated; once it exists again, SynchronizeCache moves
            // them and empties the queue.
            Assert.True(Engine.WaitFor(() => Engine.Log.Contains("Unable to register for adaptation")));
            Assert.Equal(3, Directory.GetFiles(Directory.GetDirectories(queued).Single()).Length);
            Assert.False(Directory.Exists(Server("localhost_80")));
            Directory.CreateDirectory(Server("localhost_80"));
            Assert.True(engine.Sm.SynchronizeCache(""));
            Assert.Equal(3, Directory.GetFiles(Directory.GetDirectories(Path.Combine(Server("localhost_80"), "adaptation")).Single()).Length);
            Assert.Empty(Directory.GetDirectories(queued));
        }

        [Fact]
        public void RegisterForAdaptationWithoutSavedFilesIsLogged()
        {
            Engine engine = Engine.Start();
            engine.Open("Findings: [x]");

            // Nothing has been saved yet, so there is nothing to send; the log must hold code
            // 100476 and the alias call, and the empty alias must not throw.
            engine.Sm.RegisterForAdaptation("R1");
            engine.Sm.RegisterForAdaptation("");

            Assert.Contains("100476", Engine.Log);
            Assert.Contains("RegisterForAdaptation aAlias=R1", Engine.Log);
        }

        [Fact]
        public void InitialTrainingPutsTheUserIntoTheCache()
        {
            Engine engine = Engine.Start();

            // Initial training adds the user to the cache; with an empty user it fails and only
            // logs.
            engine.Sm.StartInitialTraining();

            Assert.True(engine.Sm.IsUserInCache());
            engine.Sm.User = "";
            engine.Sm.StartInitialTraining();
            Assert.Contains("StartInitialTraining failed", Engine.Log);
        }

        [Fact]
        public void SpeechAccuracyTrainingNeedsADictatedWordSelected()
        {
            Engine engine = Engine.Start();
            engine.Open("Findings: [x]");
            engine.Say("clear lungs");
            MenuItem trainer = engine.Box.ContextMenu.MenuItems.Cast<MenuItem>().Single(m => m.Text == WordReport.TrainerMenuText);
            // ContextMenu.OnPopup is protected, so it is invoked by reflection to make the menu
            // update the Enabled state of the trainer item.
            MethodInfo popup = typeof(Menu).Assembly.GetType("System.Windows.Forms.ContextMenu").GetMethod("OnPopup", BindingFlags.Instance | BindingFlags.NonPublic);
            int trained = 0;
            engine.Sm.OnSpeechAccuracyTrainerEnd += (s, e) => trained++;

            engine.Box.Select(0, 0);
            popup.Invoke(engine.Box.ContextMenu, new object[] { EventArgs.Empty });
            Assert.False(trainer.Enabled);
            // With no word selected, the trainer item is disabled and the check shows one dialog.
            Assert.Equal(1, Engine.ClosingDialogs(() => engine.Sm.IsTrainingPossibleReportingMenu()));

            engine.Box.Select(engine.Box.Text.IndexOf("lungs"), 5);
            // The item may not turn on at once, so the popup is run again until it does.
            Assert.True(Engine.WaitFor(() =>
            {
                popup.Invoke(engine.Box.ContextMenu, new object[] { EventArgs.Empty });
                return trainer.Enabled;
            }));
            trainer.PerformClick();
            // Saving after training writes a tab-delimited True into R1.srr and runs the cache
            // sync.
            engine.Sm.save("", "R1");

            Assert.Equal(1, trained);
            Assert.Contains("\tTrue\t", File.ReadAllText(Path.Combine(engine.Folder, "R1.srr")));
            Assert.Contains("SynchronizeCache function end.", Engine.Log);
        }

        [Fact]
        public void LexiconManagerRunsReopensAndSynchronizes()
        {
            Engine engine = Engine.Start();
            int managed = 0;
            engine.Sm.OnPersonalLexiconManagerEnd += (s, e) => managed++;

            // The manager is started again until its end event fires once; the second run must
            // reopen it, which gives two end events and a cache sync.
            Assert.True(Engine.WaitFor(() => { if (managed == 0) engine.Sm.RunPersonalLexiconManager(); return managed > 0; }));
            engine.Sm.RunPersonalLexiconManager();

            Assert.Equal(2, managed);
            Assert.Contains("SynchronizeCache function end.", Engine.Log);
        }
    }
}
