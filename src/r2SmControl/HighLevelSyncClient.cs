/*
 * Static wrappers that run one DataSync operation against the configured speech sync server. Each
 * public method opens a fresh client through openDataSyncClient, performs its call, and closes the
 * client on both success and failure. SynchronizeAdaptationDataDictiation logs and rethrows
 * errors. SynchronizeCache and DownloadUserProfile log them and return false. closeDataSyncClient
 * swallows its own errors, so they never replace the exception being handled.
 */
using System;
using SmIA = SpeechMagic.Interop.SmIa;
using DataSync = SpeechMagic.InterActive.DataSync;
using Velneto.RISr2.r2Common.Utils;
using Velneto.RISr2.Lib.LogWriter;
using Velneto.RISr2.r2Common.Server;

namespace Velneto.RISr2.r2SmControl
{
    static class HighLevelSyncClient
    {
        public static log4net.ILog Logger = LogManager.GetCachedLogger("RisSpeechMagic.HighLevelSyncClient");


        /// <summary>
        /// Creates a client and opens it for cache use against a single server address, the local
        /// cache path and Helper's cache connection string. Failures are logged, with the DataSync
        /// error code when available, and rethrown to the caller.
        /// </summary>
        static DataSync.Client openDataSyncClient()
        {
            if (Logger.IsDebugEnabled == true) Logger.Debug("openDataSyncClient function start.");

            DataSync.Client dataSyncClient = new DataSync.Client();
            string SMSyncServer;
            if (GUIConfiguration.getInstance().UseSSLForSmSync == true) {
                SMSyncServer = string.Format("https://{0}:{1}", 
                                             GUIConfiguration.getInstance().SMSyncServer,
                                             GUIConfiguration.getInstance().SMHighLevelSyncServerSSLPort);
            } else {
                SMSyncServer = string.Format("{0}:{1}", 
                                             GUIConfiguration.getInstance().SMSyncServer,
                                             GUIConfiguration.getInstance().SMHighLevelSyncServerPort);
            }
            try
            {
                dataSyncClient.OpenForCache(new string[] { SMSyncServer},
                    Velneto.RISr2.r2Common.Reporting.ReportingSettings.ReportingSMUserCachePath, Velneto.RISr2.r2SmControl.Helper.SMUserCacheConnectionString);

                if (Logger.IsDebugEnabled == true) Logger.Debug("openDataSyncClient function end.");
                return dataSyncClient;

            }
            catch (DataSync.DataSyncException ex)
            {
                DataSync.DataSyncError errorCode = ex.Error;
                Logger.Error(String.Format("Exception was thrown while opening DataSync client: {0}, error code: {1}.", ex.ToString(), errorCode.ToString()));
                // The bare throw keeps the original stack trace for the caller.
                throw;
            }
            catch (Exception ex)
            {
                Logger.Error(String.Format("Exception was thrown while opening DataSync client {0}.", ex.ToString()));
                throw;
            }
        }

        /// <summary>
        /// Registers one dictation job's recognition result, audio and text files with the client,
        /// then synchronizes adaptation data on the same client. Any error is logged, the client is
        /// closed and the exception is rethrown, so callers must handle it.
        /// </summary>
        public static void SynchronizeAdaptationDataDictiation(string dictationJobId, string speechRecognitionResultFile, string audioFile, string textFile)
        {
            if (Logger.IsDebugEnabled == true) Logger.Debug("SynchronizeAdaptationDataDictiation function start.");

            DataSync.Client dataSyncClient = null;

            try
            {
                dataSyncClient = openDataSyncClient();
                dataSyncClient.RegisterAdaptationData(dictationJobId, speechRecognitionResultFile, audioFile, textFile);
                dataSyncClient.SynchronizeAdaptationData();
                // Closed here on the success path. Each catch closes it too, since no finally
                // block is used.
                closeDataSyncClient(dataSyncClient);

                if (Logger.IsDebugEnabled == true) Logger.Debug("SynchronizeAdaptationDataDictiation function end.");
            }
            catch (DataSync.DataSyncException ex)
            {
                DataSync.DataSyncError errorCode = ex.Error;
                Logger.Error(String.Format("Exception was thrown while SynchronizeAdaptationDataDictiation: {0}, error code: {1}.", ex.ToString(), errorCode.ToString()));
                // If openDataSyncClient itself threw, dataSyncClient is still null, which
                // closeDataSyncClient ignores.
                closeDataSyncClient(dataSyncClient);
                throw;
            }
            catch (Exception ex)
            {
                Logger.Error(String.Format("Exception was thrown while SynchronizeAdaptationDataDictiation: {0}.", ex.ToString()));
                closeDataSyncClient(dataSyncClient);
                throw;
            }
        }

        /// <summary>
        /// Runs adaptation-data synchronization with no new registration. Returns true on success
        /// and false after logging any error.
        /// </summary>
        public static bool SynchronizeCache()
        {
            if (Logger.IsDebugEnabled == true) Logger.Debug("SynchronizeCache function start.");

            DataSync.Client dataSyncClient = null;

            try
            {
                dataSyncClient = openDataSyncClient();

                dataSyncClient.SynchronizeAdaptationData();

                closeDataSyncClient(dataSyncClient);

                if (Logger.IsDebugEnabled == true) Logger.Debug("SynchronizeCache function end.");
            }
            catch (DataSync.DataSyncException ex)
            {
                DataSync.DataSyncError errorCode = ex.Error;
                Logger.Error(String.Format("Exception was thrown while PrepareForInitialTraining: {0}.Error code: {1}", ex.ToString(), errorCode.ToString()));
                closeDataSyncClient(dataSyncClient);
                return false;
            }
            catch (Exception ex)
            {
                Logger.Error(String.Format("Exception was thrown while SynchronizeData: {0}.", ex.ToString()));
                closeDataSyncClient(dataSyncClient);
                return false;
            }
            if (Logger.IsDebugEnabled == true) Logger.Debug("SynchronizeCache function end.");
            return true;
        }

        /// <summary>
        /// Synchronizes the given user's profile for this input channel and context into the local
        /// cache. Returns false after logging and closing on any error.
        /// </summary>
        public static bool DownloadUserProfile(string user,
                                               SmIA.SInputChannel inputChannel,
                                               string conText)
        {
            if (Logger.IsDebugEnabled == true) Logger.Debug("DownloadUserProfile function start.");
            DataSync.Client dataSyncClient = null;

            try
            {
                dataSyncClient = openDataSyncClient();
                dataSyncClient.Synchronize(user, inputChannel, conText);
                closeDataSyncClient(dataSyncClient);
                
            }
            catch (DataSync.DataSyncException ex)
            {
                DataSync.DataSyncError errorCode = ex.Error;
                Logger.Error(String.Format("Exception was thrown while DownloadUserProfile: {0}.Error code: {1}", ex.ToString(), errorCode.ToString()));
                closeDataSyncClient(dataSyncClient);
                return false;
            }
            catch (Exception ex)
            {
                Logger.Error(String.Format("Exception was thrown while DownloadUserProfile :{0}.", ex.ToString()));
                closeDataSyncClient(dataSyncClient);
                return false;
            }
            if (Logger.IsDebugEnabled == true) Logger.Debug("DownloadUserProfile function end.");
            return true;
        }

        /// <summary>
        /// Closes a client if one is given and ignores null. Any exception from Close is logged and
        /// not rethrown, so calling this inside a catch leaves the original exception intact.
        /// </summary>
        static void closeDataSyncClient(DataSync.Client client)
        {
            try
            {
                if (client != null)
                {
                    client.Close();
                }
            }
            catch (DataSync.DataSyncException ex)
            {
                DataSync.DataSyncError errorCode = ex.Error;
                Logger.Error(String.Format("Exception was thrown while closing DataSync client: {0}, error code: {1}.", ex.ToString(), errorCode.ToString()));
            }
            catch (Exception ex)
            {
                Logger.Error(String.Format("Exception was thrown while closing DataSync client: {0}.", ex.ToString()));
            }
        }
    }
}
