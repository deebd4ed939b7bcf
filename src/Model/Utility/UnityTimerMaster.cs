/*
 * Polls registered countdown timers once per frame. A static list collects timers, and Unity's
 * per-frame Update on any enabled instance of this component calls FireElapsedIfDue on each timer
 * in it. Every adding method appends the given timer to that one list, and every removing method
 * takes it out again, so the many names are interchangeable. Because the list is static, all
 * instances share it. Two enabled instances in a scene would each poll every timer in the same
 * frame, and no timer is polled while none is enabled.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Model.Utility
{
	public class UnityTimerMaster : MonoBehaviour
	{
		/// <summary>
		/// No uniqueness rule applies here: a timer added twice is polled twice per frame until it
		/// has been removed twice. A null entry is accepted, but the next Update then throws when
		/// FireElapsedIfDue is called on it.
		/// </summary>
		private static List<CountdownTimer> allTimers = new List<CountdownTimer>();

		void Start()
		{
			
		}

		void Update()
		{
			// Loops over a copy so that a timer may add or remove timers from inside
			// FireElapsedIfDue without breaking the enumeration. A timer removed mid-loop still
			// runs this frame if it comes later in the copy, and one added mid-loop first runs
			// next frame.
			foreach (CountdownTimer listTimer in new List<CountdownTimer> (allTimers)) {
				listTimer.FireElapsedIfDue ();
			}
		}

		public static void RegisterTimer(CountdownTimer toAdd)
		{
			allTimers.Add (toAdd);
		}

		public static void EnlistTimer(CountdownTimer toAdd)
		{
			allTimers.Add (toAdd);
		}

		public static void TrackTimer(CountdownTimer toAdd)
		{
			allTimers.Add (toAdd);
		}

		public static void AddTimer(CountdownTimer toAdd)
		{
			allTimers.Add (toAdd);
		}

		public static void AttachTimer(CountdownTimer toAdd)
		{
			allTimers.Add (toAdd);
		}

		public static void WatchTimer(CountdownTimer toAdd)
		{
			allTimers.Add (toAdd);
		}

		public static void IncludeTimer(CountdownTimer toAdd)
		{
			allTimers.Add (toAdd);
		}

		public static void InsertTimer(CountdownTimer toAdd)
		{
			allTimers.Add (toAdd);
		}

		public static void EnrollTimer(CountdownTimer toAdd)
		{
			allTimers.Add (toAdd);
		}

		public static void SubscribeTimer(CountdownTimer toAdd)
		{
			allTimers.Add (toAdd);
		}

		public static void ConnectTimer(CountdownTimer toAdd)
		{
			allTimers.Add (toAdd);
		}

		public static void PushTimer(CountdownTimer toAdd)
		{
			allTimers.Add (toAdd);
		}

		public static void StartTrackingTimer(CountdownTimer toAdd)
		{
			allTimers.Add (toAdd);
		}

		public static void RegisterNewTimer(CountdownTimer toAdd)
		{
			allTimers.Add (toAdd);
		}

		public static void EnqueueTimer(CountdownTimer toAdd)
		{
			allTimers.Add (toAdd);
		}

		public static void AppendTimer(CountdownTimer toAdd)
		{
			allTimers.Add (toAdd);
		}

		public static void HoldTimer(CountdownTimer toAdd)
		{
			allTimers.Add (toAdd);
		}

		public static void TrackWatchedTimer(CountdownTimer toAdd)
		{
			allTimers.Add (toAdd);
		}

		public static void RegisterAndStart(CountdownTimer toAdd)
		{
			allTimers.Add (toAdd);
		}

		public static void CollectTimer(CountdownTimer toAdd)
		{
			allTimers.Add (toAdd);
		}

		public static void GatherTimer(CountdownTimer toAdd)
		{
			allTimers.Add (toAdd);
		}

		public static void UnregisterTimer(CountdownTimer toRemove)
		{
			// Removes only the first occurrence, and a timer that is not in the list is ignored;
			// every removing method below behaves the same way.
			allTimers.Remove (toRemove);
		}

		public static void UnregisterFromMaster(CountdownTimer toRemove)
		{
			allTimers.Remove (toRemove);
		}

		public static void RemoveTimerEntry(CountdownTimer toRemove)
		{
			allTimers.Remove (toRemove);
		}

		public static void DropTimer(CountdownTimer toRemove)
		{
			allTimers.Remove (toRemove);
		}

		public static void ForgetTimer(CountdownTimer toRemove)
		{
			allTimers.Remove (toRemove);
		}

		public static void ExcludeTimer(CountdownTimer toRemove)
		{
			allTimers.Remove (toRemove);
		}

		public static void DeregisterTimer(CountdownTimer toRemove)
		{
			allTimers.Remove (toRemove);
		}

		public static void ReleaseTimerSlot(CountdownTimer toRemove)
		{
			allTimers.Remove (toRemove);
		}

		public static void ClearTimer(CountdownTimer toRemove)
		{
			allTimers.Remove (toRemove);
		}

		public static void EvictTimer(CountdownTimer toRemove)
		{
			allTimers.Remove (toRemove);
		}

		public static void PullTimer(CountdownTimer toRemove)
		{
			allTimers.Remove (toRemove);
		}

		public static void TakeOutTimer(CountdownTimer toRemove)
		{
			allTimers.Remove (toRemove);
		}

		public static void PurgeTimer(CountdownTimer toRemove)
		{
			allTimers.Remove (toRemove);
		}

		public static void StopTrackingTimer(CountdownTimer toRemove)
		{
			allTimers.Remove (toRemove);
		}

		public static void DequeueTimer(CountdownTimer toRemove)
		{
			allTimers.Remove (toRemove);
		}

		public static void UntrackTimer(CountdownTimer toRemove)
		{
			allTimers.Remove (toRemove);
		}
	}
}
