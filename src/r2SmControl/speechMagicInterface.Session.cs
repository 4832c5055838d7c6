/*
 * Creates the SpeechMagic session with a fresh document map and editor, wires its events to the
 * speechMagicInterface handlers, and runs the audio wizard. StartAudioWizard runs the wizard only
 * on a stopped session. Otherwise it sets pendingStartAudioWizard, calls stop and returns, leaving
 * the wizard to a later call. isAudioWizardOpen is true only while the wizard runs. The completion
 * event is raised even when the wizard threw, but not on either early return.
 */
using System;
using System.Collections.Generic;

using SpeechMagic.Interop.SmIaCore;
using SpeechMagic.InterActive.Editor;
using Velneto.RISr2.r2Common.Helpers;
using Velneto.RISr2.Logging;

namespace Velneto.RISr2.r2SmControl
{
    /// <summary>
    /// The SpeechMagic session of speechMagicInterface: its creation and the audio wizard.
    /// </summary>
    public partial class speechMagicInterface
    {
        private void CreateSession()
        {
            Logger.Log(123552, "CreateSession entered.");
            mSession = new SessionClass();
            // A new map replaces the old one, so documents held for a previous session are no
            // longer reachable through it.
            mDocumentObjects = new Dictionary<string, MyDocumentObject>();
            mEditor = new Editor();

            mSession.OnCommand += new _ISessionEvents_OnCommandEventHandler(mSession_OnCommand);
            mSession.OnPreview += new _ISessionEvents_OnPreviewEventHandler(mSession_OnPreview);
            mSession.OnError += new _ISessionEvents_OnErrorEventHandler(mSession_OnError);
            mSession.OnWarning += new _ISessionEvents_OnWarningEventHandler(mSession_OnWarning);
            mSession.OnAudioStateChanged += new _ISessionEvents_OnAudioStateChangedEventHandler(mSession_OnAudioStateChanged);
            mSession.OnNonVocalCommand += new _ISessionEvents_OnNonVocalCommandEventHandler(mSession_OnNonVocalCommand);

            //the session's state changes reach mSession_OnStateChanged through the core state handler
            coreStateHandler = new CoreStateChangeHandler(mSession);
            coreStateHandler.StateChanged += new CoreStateChangeHandler.StateChangedDelegate(mSession_OnStateChanged);

            // Reassigns the stored edit mode through its property, so whatever the setter does
            // runs again against the new session.
            EditMode = mEditMode;
            Logger.Log(123552, "CreateSession exit.");
        }

        public void StartAudioWizard()
        {
            Logger.Log(123552, "StartAudioWizard entered.");
            // Any state other than stopped, such as recording, defers the wizard until a stop has
            // gone through.
            if (mSession != null && mSession.State != SessionState.sstStopped)
            {
                pendingStartAudioWizard = true;
                stop("");
                Logger.Log(123552, "StartAudioWizard pending.");
                return;
            }
            // The flag is cleared here, so it stays true only while a stop requested for the
            // wizard is awaited.
            pendingStartAudioWizard = false;

            if (AudioWizard == null)
            {
                Logger.Log(123553, "StartAudioWizard audio wizard is null.");
                return;
            }

            isAudioWizardOpen = true;
            try
            {
                if (StartAudioWizardEvent != null)
                {
                    StartAudioWizardEvent(this, EventArgs.Empty);
                }
                // Parents the wizard to the first open form, or passes 0 when no form is open.
                AudioWizard.Run(MainHelper.GetMainWindowHandler());
            }
            catch (Exception ex)
            {
                // The failure is logged under the error code and not rethrown, so the caller goes
                // on as after a normal run.
                Logger.Log(123553, "StartAudioWizard failed, ex=" + ex);
            }
            finally
            {
                // Reset in finally, so the flag cannot stay set after an exception.
                isAudioWizardOpen = false;
            }

            if (AudioWizardCompleteEvent != null)
            {
                AudioWizardCompleteEvent(this, EventArgs.Empty);
            }
            Logger.Log(123552, "StartAudioWizard exit.");
        }
    }
}
