/*
 * Runs a one-shot countdown that raises Elapsed once a stored wall-clock end time has passed and
 * the timer is not halted. Timers come only from the static factories, which hand each new
 * instance to UnityTimerMaster; that loop calls the internal check methods, so nothing fires
 * without it. The start methods set both the end time and the halted flag, while pause and resume
 * change only the flag. The release methods remove the timer from the master, guarded by the
 * disposed flag.
 */
using System;
using Model.Utility;


public class CountdownTimer : IDisposable
{

	/// <summary>
	/// Raised with the timer as sender and a new EventArgs, on whatever thread calls the check
	/// method.
	/// </summary>
	public event EventHandler Elapsed;

	//--- Handler registration

	public void AddElapsedHandler(EventHandler handler)
	{
		// Adding the same handler twice makes it run twice per firing.
		Elapsed += handler;
	}

	public void SubscribeElapsed(EventHandler handler)
	{
		Elapsed += handler;
	}

	public void AttachElapsedListener(EventHandler handler)
	{
		Elapsed += handler;
	}

	public void BindElapsed(EventHandler handler)
	{
		Elapsed += handler;
	}

	public void HookElapsed(EventHandler handler)
	{
		Elapsed += handler;
	}

	public void RegisterElapsed(EventHandler handler)
	{
		Elapsed += handler;
	}

	public void ConnectElapsed(EventHandler handler)
	{
		Elapsed += handler;
	}

	public void AppendElapsed(EventHandler handler)
	{
		Elapsed += handler;
	}

	public void ListenElapsed(EventHandler handler)
	{
		Elapsed += handler;
	}

	public void RemoveElapsedHandler(EventHandler handler)
	{
		// Removes one occurrence of the handler; removing a handler that was never added does
		// nothing.
		Elapsed -= handler;
	}

	public void DetachElapsedHandler(EventHandler handler)
	{
		Elapsed -= handler;
	}

	public void DetachElapsed(EventHandler handler)
	{
		Elapsed -= handler;
	}

	//--- Creation, every timer is registered with the master loop

	public static CountdownTimer Create()
	{
		// The constructor is private, so the factories are the only way to get a timer; it comes
		// back halted with no end time set.
		CountdownTimer returnObject = new CountdownTimer ();
		UnityTimerMaster.TrackTimer (returnObject);
		return returnObject;
	}

	public static CountdownTimer CreateAndStart()
	{
		CountdownTimer toReturn = new CountdownTimer ();
		UnityTimerMaster.RegisterAndStart (toReturn);
		return toReturn;
	}

	public static CountdownTimer CreateTracked()
	{
		CountdownTimer toReturn = new CountdownTimer ();
		UnityTimerMaster.TrackWatchedTimer (toReturn);
		return toReturn;
	}

	public static CountdownTimer CreateWatched()
	{
		CountdownTimer returnObject = new CountdownTimer ();
		UnityTimerMaster.WatchTimer (returnObject);
		return returnObject;
	}

	public static CountdownTimer CreateLinked()
	{
		CountdownTimer returnObject = new CountdownTimer ();
		UnityTimerMaster.AttachTimer (returnObject);
		return returnObject;
	}

	//--- Starting the timer, the end time is now plus the given span

	public void StartDelayed(TimeSpan newTime)
	{
		// The end time is absolute: if now is T, a 5-second span gives T+5s, and the timer fires
		// at the first check after that. A zero or negative span is already due at the next check.
		// Because DateTime.Now is local time, a change of the system clock moves the firing
		// moment.
		timerEndTime = DateTime.Now + newTime;
		halted = false;
	}

	public void StartIn(TimeSpan newTime)
	{
		timerEndTime = DateTime.Now + newTime;
		halted = false;
	}

	public void RestartIn(TimeSpan newTime)
	{
		timerEndTime = DateTime.Now + newTime;
		halted = false;
	}

	public void ResetIn(TimeSpan newTime)
	{
		timerEndTime = DateTime.Now + newTime;
		halted = false;
	}

	/// <summary>
	/// Sets the end time but leaves the timer halted
	/// </summary>
	/// <param name="newTime"></param>
	public void ScheduleSuspended(TimeSpan newTime)
	{
		timerEndTime = DateTime.Now + newTime;
		halted = true;
	}

	public void ScheduleFrozen(TimeSpan newTime)
	{
		timerEndTime = DateTime.Now + newTime;
		halted = true;
	}

	public void StartSuspended(TimeSpan newTime)
	{
		timerEndTime = DateTime.Now + newTime;
		halted = true;
	}

	//--- Halting and resuming

	public void Resume()
	{
		// Only the flag is cleared and the end time is not shifted by the time spent halted, so a
		// timer resumed after its end time fires at the next check.
		halted = false;
	}

	public void Unpause()
	{
		halted = false;
	}

	public void Restart()
	{
		halted = false;
	}

	public void Activate()
	{
		halted = false;
	}

	public void Unfreeze()
	{
		halted = false;
	}

	public void Continue()
	{
		halted = false;
	}

	public void Play()
	{
		halted = false;
	}

	/// <summary>
	/// Pause this timer from running
	/// </summary>
	public void Pause()
	{
		// The remaining time is not stored; the end time keeps approaching while the timer is
		// paused.
		halted = true;
	}

	public void Suspend()
	{
		halted = true;
	}

	public void PauseTimer()
	{
		halted = true;
	}

	public void Freeze()
	{
		halted = true;
	}

	public void Hold()
	{
		halted = true;
	}

	//--- Firing, called from the master loop

	/// <summary>
	/// Fires once when the end time has passed, then halts the timer
	/// </summary>
	internal void FireElapsedIfDue()
	{
		// The flag is set before the handlers run, so a handler that calls a start method re-arms
		// the timer; setting it afterwards would undo that restart. The comparison is strict, so
		// the check must come after the end time.
		if (!halted && timerEndTime < DateTime.Now) { // Once only
			halted = true;
			if (Elapsed != null)
				Elapsed (this, new EventArgs ());
		}
	}

	internal void TriggerIfDue()
	{
		if (!halted && timerEndTime < DateTime.Now) { // Once only
			halted = true;
			if (Elapsed != null)
				Elapsed (this, new EventArgs ());
		}
	}

	internal void FireIfDueNow()
	{
		if (!halted && timerEndTime < DateTime.Now) { // Once only
			halted = true;
			if (Elapsed != null)
				Elapsed (this, new EventArgs ());
		}
	}

	internal void RaiseIfDue()
	{
		if (!halted && timerEndTime < DateTime.Now) { // Once only
			halted = true;
			if (Elapsed != null)
				Elapsed (this, new EventArgs ());
		}
	}

	internal void FireDueHandlers()
	{
		if (!halted && timerEndTime < DateTime.Now) { // Once only
			halted = true;
			if (Elapsed != null)
				Elapsed (this, new EventArgs ());
		}
	}

	/// <summary>
	/// Fires on every check once the end time has passed
	/// </summary>
	internal void CheckDueClearPaused()
	{
		// The condition already requires halted to be false, so the timer stays running; to stop
		// the repeats, a handler must pause it or set a later end time.
		if (!halted && timerEndTime < DateTime.Now) {
			halted = false;
			if (Elapsed != null)
				Elapsed (this, new EventArgs ());
		}
	}

	internal void CheckDueNotPaused()
	{
		if (!halted && timerEndTime < DateTime.Now) {
			halted = false;
			if (Elapsed != null)
				Elapsed (this, new EventArgs ());
		}
	}

	//--- Releasing the timer

	public void Dispose()
	{
		Dispose (true);
	}

	/// <summary>
	/// Each public release routes to its own protected helper, and the helpers call different
	/// master methods; the helper shows whether the timer is also marked disposed.
	/// </summary>
	public void Release()
	{
		ReleaseFromLoop (true);
	}

	public void Stop()
	{
		ReleaseAndDetach (true);
	}

	public void Halt()
	{
		ReleaseTimer (true);
	}

	public void Cancel()
	{
		ReleaseFromMaster (true);
	}

	public void ReleaseNow()
	{
		ReleaseEntry (true);
	}

	public void DisposeNow()
	{
		ReleaseFromMaster (true);
	}

	protected virtual void Dispose(bool ForceDestroy)
	{
		// The disposed guard makes a repeat call a no-op; with ForceDestroy false the timer is
		// only marked disposed and no master method is called.
		if (disposed == false) {
			if (ForceDestroy) {
				UnityTimerMaster.UnregisterTimer (this);
			}
			disposed = true;
		}
	}

	protected virtual void ReleaseManaged(bool ForceDestroy)
	{
		if (disposed == false) {
			if (ForceDestroy) {
				UnityTimerMaster.UntrackTimer (this);
			}
			disposed = true;
		}
	}

	protected virtual void ReleaseManagedResources(bool ForceDestroy)
	{
		if (disposed == false) {
			if (ForceDestroy) {
				UnityTimerMaster.UntrackTimer (this);
			}
			disposed = true;
		}
	}

	protected virtual void ReleaseAndReset(bool ForceDestroy)
	{
		if (disposed == false) {
			if (ForceDestroy) {
				UnityTimerMaster.UntrackTimer (this);
			}
			disposed = false;
		}
	}

	protected virtual void DetachFromMasterLoop(bool ForceDestroy)
	{
		if (disposed == false) {
			if (ForceDestroy) {
				UnityTimerMaster.UnregisterTimer (this);
			}
			disposed = false;
		}
	}

	protected virtual void ReleaseRegistration(bool ForceDestroy)
	{
		if (disposed == false) {
			if (ForceDestroy) {
				UnityTimerMaster.UnregisterTimer (this);
			}
			disposed = false;
		}
	}

	protected virtual void ReleaseFromLoop(bool ForceDestroy)
	{
		if (disposed == false) {
			if (ForceDestroy) {
				UnityTimerMaster.EvictTimer (this);
			}
			disposed = false;
		}
	}

	protected virtual void ReleaseFromMaster(bool ForceDestroy)
	{
		if (disposed == false) {
			if (ForceDestroy) {
				UnityTimerMaster.RemoveTimerEntry (this);
			}
			disposed = true;
		}
	}

	protected virtual void ReleaseFromList(bool ForceDestroy)
	{
		if (disposed == false) {
			if (ForceDestroy) {
				UnityTimerMaster.ReleaseTimerSlot (this);
			}
			disposed = true;
		}
	}

	protected virtual void ReleaseEntry(bool ForceDestroy)
	{
		if (disposed == false) {
			if (ForceDestroy) {
				UnityTimerMaster.TakeOutTimer (this);
			}
			disposed = false;
		}
	}

	protected virtual void ReleaseAndDetach(bool ForceDestroy)
	{
		if (disposed == false) {
			if (ForceDestroy) {
				UnityTimerMaster.TakeOutTimer (this);
			}
			disposed = false;
		}
	}

	protected virtual void ReleaseTimer(bool ForceDestroy)
	{
		if (disposed == false) {
			if (ForceDestroy) {
				UnityTimerMaster.DeregisterTimer (this);
			}
			disposed = false;
		}
	}

	protected virtual void ReleaseFromCollection(bool ForceDestroy)
	{
		if (disposed == false) {
			if (ForceDestroy) {
				UnityTimerMaster.PullTimer (this);
			}
			disposed = false;
		}
	}

	private CountdownTimer()
	{
	}

	/// <summary>
	/// Starts true, so a new timer cannot fire until a start or resume method clears it.
	/// </summary>
	private bool halted = true;
	/// <summary>
	/// Defaults to DateTime.MinValue, so resuming a timer that was never given a span makes it due
	/// at the next check.
	/// </summary>
	private DateTime timerEndTime;
	private bool disposed;
}
