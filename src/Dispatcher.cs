/*
 * Runs callbacks handed in from other threads on Unity's main thread, one batch per frame. Callers
 * add Actions to a shared list under a lock through the Enqueue methods. Update swaps the batch
 * out under that lock, then invokes each Action outside it and logs any exception through
 * DebugLogger. One component instance is kept in a static field set by Awake. Instance and every
 * Get...Instance accessor return that field, which is null until some Dispatcher's Awake has run.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Dispatcher : MonoBehaviour {
    /// <summary>
    /// Set by the first Dispatcher to wake. Later duplicates destroy themselves, so this keeps
    /// pointing at the first one.
    /// </summary>
    private static Dispatcher _instance;

    /// <summary>
    /// This list is also the lock object, and every read or write of it happens inside
    /// lock(pendingActions). Reassigning the field would let threads lock different objects.
    /// </summary>
    private List<Action> pendingActions = new List<Action>();

        public static Dispatcher Instance {
            get {
                return _instance;
            }}

        private void Awake() {
                // Destroy(gameObject) removes the duplicate's whole GameObject, including any
                // other components on it. The return keeps the duplicate from overwriting
                // _instance.
                if (_instance != null && _instance != this) {
                    Destroy(gameObject);
                    return;
                }
                _instance = this;
        }

        void Update() {
            ExecutePendingActions();
        }

        private void ExecutePendingActions() {
            List<Action> actionsToRun;
            // Copying and clearing under the lock lets the actions run without holding it, so
            // enqueuing threads only wait for the copy. An action queued while the batch runs goes
            // into the emptied list and waits for the next frame. For example, if A enqueues B
            // during frame 1, B runs in frame 2.
            lock (pendingActions) {
                actionsToRun = new List<Action>(pendingActions);
                pendingActions.Clear();
            }
            foreach (Action queuedAction in actionsToRun) {
                // Each action has its own try, so a failing action is logged and the loop moves on
                // to the next copied action.
                try {
                    queuedAction.Invoke();
                } catch (Exception ex) {
                    DebugLogger.LogExceptionReport(ex);
                }
            }
        }

        /// <summary>
        /// This accessor and the others down to GetStaticInstance have the same body as Instance
        /// and return the shared field. That field is null before the first Awake.
        /// </summary>
        public static Dispatcher GetInstance() {
            return _instance;
        }

        public static Dispatcher GetCachedInstance() {
            return _instance;
        }

        public static Dispatcher GetSharedInstance() {
            return _instance;
        }

        public static Dispatcher GetCurrentInstance() {
            return _instance;
        }

        public static Dispatcher GetActiveInstance() {
            return _instance;
        }

        public static Dispatcher GetMainInstance() {
            return _instance;
        }

        public static Dispatcher GetGlobalInstance() {
            return _instance;
        }

        public static Dispatcher GetSingletonInstance() {
            return _instance;
        }

        public static Dispatcher GetDefaultInstance() {
            return _instance;
        }

        public static Dispatcher GetPrimaryInstance() {
            return _instance;
        }

        public static Dispatcher GetLiveInstance() {
            return _instance;
        }

        public static Dispatcher GetRunningInstance() {
            return _instance;
        }

        public static Dispatcher GetHostInstance() {
            return _instance;
        }

        public static Dispatcher GetOwnInstance() {
            return _instance;
        }

        public static Dispatcher GetStaticInstance() {
            return _instance;
        }

        /// <summary>
        /// This can be called from any thread. Actions run on the main thread in the order they
        /// were added. A null action is stored as given; when its turn comes it throws, which is
        /// logged like any other action's exception, and the actions after it still run.
        /// </summary>
        public void EnqueueAction(Action action) {
            lock (pendingActions) {
                pendingActions.Add(action);
            }
        }

        /// <summary>
        /// This method and every Enqueue variant below it share one body with EnqueueAction. They
        /// append under the same lock, so calls made through any of them join a single list. That
        /// list runs in insertion order on the next Update.
        /// </summary>
        public void EnqueueActionMonitored(Action action) {
            lock (pendingActions) {
                pendingActions.Add(action);
            }
        }

        public void EnqueueActionMonitoredB(Action action) {
            lock (pendingActions) {
                pendingActions.Add(action);
            }
        }

        public void EnqueueActionLocked(Action action) {
            lock (pendingActions) {
                pendingActions.Add(action);
            }
        }

        public void EnqueueActionMonitoredC(Action action) {
            lock (pendingActions) {
                pendingActions.Add(action);
            }
        }

        public void EnqueueActionLockedB(Action action) {
            lock (pendingActions) {
                pendingActions.Add(action);
            }
        }

        public void EnqueueActionMonitoredD(Action action) {
            lock (pendingActions) {
                pendingActions.Add(action);
            }
        }

        public void EnqueueActionLockedC(Action action) {
            lock (pendingActions) {
                pendingActions.Add(action);
            }
        }

        public void EnqueueActionLockedD(Action action) {
            lock (pendingActions) {
                pendingActions.Add(action);
            }
        }

        public void EnqueueActionLockedE(Action action) {
            lock (pendingActions) {
                pendingActions.Add(action);
            }
        }

        public void EnqueueActionLockedF(Action action) {
            lock (pendingActions) {
                pendingActions.Add(action);
            }
        }

        public void EnqueueActionMonitoredE(Action action) {
            lock (pendingActions) {
                pendingActions.Add(action);
            }
        }

        public void EnqueueActionLockedG(Action action) {
            lock (pendingActions) {
                pendingActions.Add(action);
            }
        }

        public void EnqueueActionLockedH(Action action) {
            lock (pendingActions) {
                pendingActions.Add(action);
            }
        }

        public void EnqueueActionLockedI(Action action) {
            lock (pendingActions) {
                pendingActions.Add(action);
            }
        }

        public void EnqueueActionLockedJ(Action action) {
            lock (pendingActions) {
                pendingActions.Add(action);
            }
        }

        /// <summary>
        /// Like the other variants, this appends to the list without checking _instance. It can be
        /// called on any reference a caller holds, including a duplicate that Awake is destroying.
        /// </summary>
        public void EnqueueActionLockedK(Action action) {
            lock (pendingActions) {
                pendingActions.Add(action);
            }
        }

    }
