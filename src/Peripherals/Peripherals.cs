using System;
using SpeechMagic.Interop.SmXAudioLib;

namespace Velneto.RISr2.Peripherals
{
    /// <summary>Events of the dictation devices (foot pedal, microphone buttons).</summary>
    public static class PeripheralControl
    {
        public static event EventHandler OnRecord_Pressed;
        public static event EventHandler OnRecord_Released;

        /// <summary>Called by the device driver when its record button goes down.</summary>
        public static void RecordPressed()
        {
            if (OnRecord_Pressed != null)
                OnRecord_Pressed(null, EventArgs.Empty);
        }

        /// <summary>Called by the device driver when its record button comes up.</summary>
        public static void RecordReleased()
        {
            if (OnRecord_Released != null)
                OnRecord_Released(null, EventArgs.Empty);
        }
    }

    /// <summary>Holds the one SmAudio device object that the workstation shares.</summary>
    public class SmAudioProvider
    {
        public static readonly SmAudioProvider Instance = new SmAudioProvider();
        private object mSmAudio;

        public object SmAudio
        {
            get
            {
                if (mSmAudio == null)
                    mSmAudio = new SmAudioClass();
                return mSmAudio;
            }
        }
    }
}
