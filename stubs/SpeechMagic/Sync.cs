// Stand-in for the SpeechMagic sync server, the user cache and the SDK parts that use them (see
// README.md): both are folders on this machine, and profiles and adaptation data are really copied.
// A user's profile is <folder>/users/<user>/ (profile.txt: language and input channel); adaptation
// data waits in <cache>/adaptation/<job>/ and is uploaded to <server>/adaptation/<job>/.
// The server's folder is <ServerRoot>/<address, ':' and '/' made '_'>; contexts are shared by all users.
// A server is reachable only where its folder exists; adaptation data waits in the cache till then.
using System;
using System.IO;
using System.Linq;
using SpeechMagic.Interop.SmIa;

namespace SpeechMagic.InterActive.DataSync
{
    public enum DataSyncError { ClientNotOpen, ServerNotReachable, UserNotFound, FileNotFound }

    public class DataSyncException : Exception
    {
        public DataSyncException(DataSyncError error, string message) : base(message)
        {
            Error = error;
        }

        public DataSyncError Error { get; private set; }
    }

    public class Client
    {
        /// <summary>Root folder of the sync servers' folders: SPEECHMAGIC_SERVER_ROOT, else under the temp folder.</summary>
        public static string ServerRoot = Environment.GetEnvironmentVariable("SPEECHMAGIC_SERVER_ROOT")
            ?? Path.Combine(Path.GetTempPath(), "SpeechMagicServer");

        private string mServer;
        private string mCache;

        public void OpenForCache(string[] servers, string cachePath, string connectionString)
        {
            mServer = Path.Combine(ServerRoot, servers[0].Replace("://", "_").Replace(':', '_').Replace('/', '_'));
            mCache = cachePath;
            Directory.CreateDirectory(mCache);
        }

        /// <summary>Downloads the user's profile from the server into the cache.</summary>
        public void Synchronize(string user, SInputChannel inputChannel, string context)
        {
            string source = Path.Combine(Reach(), "users", user);
            if (!Directory.Exists(source))
                throw new DataSyncException(DataSyncError.UserNotFound, "The server holds no user " + user);
            UserCache.Copy(source, Path.Combine(mCache, "users", user));
        }

        public void RegisterAdaptationData(string jobId, string speechRecognitionResultFile, string audioFile, string textFile)
        {
            Open();
            string job = Path.Combine(mCache, "adaptation", jobId);
            Directory.CreateDirectory(job);
            foreach (string file in new[] { speechRecognitionResultFile, audioFile, textFile })
            {
                if (!File.Exists(file))
                    throw new DataSyncException(DataSyncError.FileNotFound, "No file " + file);
                File.Copy(file, Path.Combine(job, Path.GetFileName(file)), true);
            }
        }

        /// <summary>Uploads the registered adaptation data to the server.</summary>
        public void SynchronizeAdaptationData()
        {
            string server = Reach();
            string registered = Path.Combine(mCache, "adaptation");
            if (!Directory.Exists(registered))
                return;
            foreach (string job in Directory.GetDirectories(registered))
            {
                UserCache.Copy(job, Path.Combine(server, "adaptation", Path.GetFileName(job)));
                Directory.Delete(job, true);
            }
        }

        public void Close()
        {
            mServer = null;
        }

        private string Open()
        {
            if (mServer == null)
                throw new DataSyncException(DataSyncError.ClientNotOpen, "The client is not open.");
            return mServer;
        }

        private string Reach()
        {
            if (!Directory.Exists(Open()))
                throw new DataSyncException(DataSyncError.ServerNotReachable, "The server is not reachable: " + mServer);
            return mServer;
        }
    }

    internal static class UserCache
    {
        public static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)), true);
        }

        public static string Profile(LanguageId language, SInputChannel channel)
        {
            return string.Format("language={0}\nchannel={1},{2},{3}\n", (int)language, channel.type, channel.bandWidth, channel.resolution);
        }
    }
}

namespace SpeechMagic.Interop.SmIaOnlineSyncClient
{
    using SpeechMagic.InterActive.DataSync;

    public interface OnlineSyncClient
    {
        void OpenForCache(string cachePath, string connectionString);
    }

    public interface IDataQuery2
    {
        string[] QueryUsers(ref SInputChannel inputChannel, LanguageId language, string context);
    }

    public class OnlineSyncClientClass : OnlineSyncClient, IDataQuery2
    {
        private string mCache;

        public void OpenForCache(string cachePath, string connectionString)
        {
            mCache = cachePath;
        }

        /// <summary>The users in the cache with a profile for this language and input channel.</summary>
        public string[] QueryUsers(ref SInputChannel inputChannel, LanguageId language, string context)
        {
            if (mCache == null)
                throw new InvalidOperationException("The client is not open.");
            string users = Path.Combine(mCache, "users");
            if (!Directory.Exists(users))
                return new string[0];
            string profile = UserCache.Profile(language, inputChannel);
            return Directory.GetDirectories(users)
                .Where(d => File.Exists(Path.Combine(d, "profile.txt")) && File.ReadAllText(Path.Combine(d, "profile.txt")) == profile)
                .Select(Path.GetFileName).ToArray();
        }
    }
}

namespace SpeechMagic.Interop.SmIaInitialTraining
{
    using SpeechMagic.InterActive.DataSync;

    public interface InitialTraining
    {
        int SilenceDetectionLevel { get; set; }
        void OpenForCache(string user, ref SInputChannel inputChannel, LanguageId language, LanguageId trainingLanguage, string cachePath, string connectionString);
        void Close();
    }

    /// <summary>Runs without a window: the user's profile for this language and channel is made in the cache.</summary>
    public class InitialTrainingClass : InitialTraining
    {
        public int SilenceDetectionLevel { get; set; }

        public void OpenForCache(string user, ref SInputChannel inputChannel, LanguageId language, LanguageId trainingLanguage, string cachePath, string connectionString)
        {
            if (string.IsNullOrEmpty(user))
                throw new ArgumentException("Initial training is for a user.");
            string folder = Path.Combine(cachePath, "users", user);
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "profile.txt"), UserCache.Profile(language, inputChannel));
        }

        public void Close()
        {
        }
    }
}
