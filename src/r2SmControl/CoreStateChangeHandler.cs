/*
 * Filters the speech session's state-change notifications before raising StateChanged. A Stopping
 * counter holds back Idle events, and a Running/Idle counter holds back Closing events. Each
 * held-back event is forwarded only once its counter has fallen to zero or below. Reset zeroes
 * both counters between uses.
 */
using System;
using System.Diagnostics;
using SpeechMagic.Interop.SmIaCore;

namespace Velneto.RISr2.r2SmControl
{
	internal class CoreStateChangeHandler
	{
		public delegate void StateChangedDelegate(SessionState state);
		public event StateChangedDelegate StateChanged;

		public CoreStateChangeHandler(Session session)
		{
			this.coreSession = session;
			this.coreSession.OnStateChanged += new _ISessionEvents_OnStateChangedEventHandler(coreSession_OnStateChanged);
		}

		/// <summary>
		/// Reused by caller when needed. 
		/// It is not necessary to reset if we are sure that we issue a start always after a stop
		/// </summary>
		public void Reset()
		{
			this.idleCounter = 0;
			this.stoppingCounter = 0;
		}

		private void coreSession_OnStateChanged(SessionState state)
		{
			Stopwatch sw = new Stopwatch();
			sw.Start();
			bool passStateChangeToCaller = true;
			switch (state)
			{
				case SessionState.Running:
					this.idleCounter++;
					break;

				case SessionState.Stopping:
					this.stoppingCounter++;
					break;

				case SessionState.Idle:
					this.idleCounter++;
					this.stoppingCounter--;
					// Example: two Stopping events leave stoppingCounter at 2. The first Idle
					// drops it to 1 and is withheld; the second drops it to 0 and is forwarded.
					if (this.stoppingCounter > 0)
						passStateChangeToCaller = false;
					break;

				case SessionState.Closing:
					this.idleCounter--;
					// Running and Idle each add one, so after Running then Idle the counter is 2.
					// The first Closing leaves 1 and is withheld; the second leaves 0 and is
					// passed on.
					if (this.idleCounter > 0)
						passStateChangeToCaller = false;
					break;
			}

			if(passStateChangeToCaller && StateChanged != null)
				StateChanged.Invoke(state);

			// Only handling that takes longer than one second, subscriber time included, is
			// written to the console.
			if (sw.ElapsedMilliseconds > 1000)
			{
				Console.WriteLine("Time for coreSession_OnState: " + state.ToString() + "  " + sw.ElapsedMilliseconds);
            }
		}

		private SpeechMagic.Interop.SmIaCore.Session coreSession;
		private int idleCounter;
		private int stoppingCounter;
	}
}
