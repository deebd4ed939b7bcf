public partial class AsyncCommandHandler {
    /// <summary>
    /// Client used for the remote login and for the logout calls that the Persist/Push/LogOut
    /// methods make.
    /// </summary>
    private readonly IApiClient api;
    /// <summary>
    /// Shared credential cache: the login flow writes Username, Password and AuthenticationToken
    /// here and persists them with SaveSessionInfo, and the result handlers read IsRecentlySaved
    /// and SafeTimeStamp from it.
    /// </summary>
    private readonly CredentialCache accountState;
    private string deviceId;
    private string deviceLabel;
    /// <summary>
    /// Gates every logout call in this class; while false, those methods do nothing.
    /// </summary>
    private bool hasPendingUpdate;
    private bool isLoggingIn;
    /// <summary>
    /// Logs out only when hasPendingUpdate is set, and reads AuthenticationToken.Value, so a token
    /// must be present whenever the flag is true.
    /// </summary>
    public void PersistPendingUserId() {
        if (hasPendingUpdate) {
            api.LogOut(accountState.AuthenticationToken.Value);
        }
    }
    /// <summary>
    /// Clears isLoggingIn before the check. A recently saved cache counts as success and returns
    /// Pending; otherwise the session is told and Done is returned.
    /// </summary>
    internal LoginResult LoginWithCachedCredentials() {
        isLoggingIn = false;
        if (accountState.IsRecentlySaved) {
            DebugLogger.LogInfoFormattedBlock("Allowing login using cached credentials.");
            AppBootstrap.Session.DisablePreviewUnlessDemo();
            return LoginResult.Pending;
        }
        DebugLogger.LogInfoFormattedBlock("Tried login in using the cached credentials, but the cached info was invalid.");
        // A cache that was not recently saved switches the session into demo mode instead of
        // allowing the login.
        AppBootstrap.Session.EnterDemoMode();
        return LoginResult.Done;
    }
    /// <summary>
    /// Builds the device identity from Unity's SystemInfo: the unique identifier when Unity can
    /// supply one, otherwise model and name joined by a space, e.g. model "M" and name "N" give "M
    /// N".
    /// </summary>
    private void InitializeDeviceInfo() {
        string id;
        if (UnityEngine.SystemInfo.deviceUniqueIdentifier != "n/a") {
            id = UnityEngine.SystemInfo.deviceUniqueIdentifier;
        } else {
            id = string.Format("{0} {1}", UnityEngine.SystemInfo.deviceModel, UnityEngine.SystemInfo.deviceName);
        }
        string label = UnityEngine.SystemInfo.deviceName;
        // Inside the editor both the id and the label get a "DEBUG" suffix, so "M N" becomes "M
        // NDEBUG".
        if (UnityEngine.Application.isEditor) {
            id += "DEBUG";
            label += "DEBUG";
        }
        deviceLabel = label;
        deviceId = id;
    }
    /// <summary>
    /// Same guarded logout as PersistPendingUserId.
    /// </summary>
    public void PersistUserIdFromCache() {
        if (hasPendingUpdate) {
            api.LogOut(accountState.AuthenticationToken.Value);
        }
    }
    /// <summary>
    /// Only forwards to SyncSessionAsync, with the command defaulting to Pending; the other
    /// Begin/Run/Start/Open/Resume/Refresh variants do the same.
    /// </summary>
    public System.Threading.Tasks.Task<StateHolder> BeginSessionAsync(LoginResult command = LoginResult.Pending) {
        return SyncSessionAsync(command);
    }
    public System.Threading.Tasks.Task<LoginResult> LoginAsync(string username, string password, bool rememberPassword) {
        // Drives LoginStateMachine by hand: State -1 marks a fresh start, Builder.Start runs
        // MoveNext at once on the caller's thread up to the first unfinished await, and the
        // returned task completes when MoveNext calls SetResult or SetException.
        LoginStateMachine machine = new LoginStateMachine { Owner = this, Username = username, Password = password, RememberPassword = rememberPassword, Builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder<LoginResult>.Create(), State = -1 };
        machine.Builder.Start(ref machine);
        return machine.Builder.Task;
    }
    /// <summary>
    /// Same guarded logout as PersistPendingUserId.
    /// </summary>
    public void PersistCachedUserId() {
        if (hasPendingUpdate) {
            api.LogOut(accountState.AuthenticationToken.Value);
        }
    }
    public System.Threading.Tasks.Task<StateHolder> RunSessionAsync(LoginResult command = LoginResult.Pending) {
        return SyncSessionAsync(command);
    }
    /// <summary>
    /// Only stores the two collaborators; deviceId and deviceLabel stay null until
    /// InitializeDeviceInfo runs.
    /// </summary>
    public AsyncCommandHandler(IApiClient apiClient, CredentialCache credentialCache) {
        api = apiClient;
        accountState = credentialCache;
    }
    public System.Threading.Tasks.Task<LoginResult> SignInAsync(string username, string password, bool rememberPassword) {
        // Same state-machine start as LoginAsync.
        LoginStateMachine machine = new LoginStateMachine { Owner = this, Username = username, Password = password, RememberPassword = rememberPassword, Builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder<LoginResult>.Create(), State = -1 };
        machine.Builder.Start(ref machine);
        return machine.Builder.Task;
    }
    /// <summary>
    /// Accepts the result when record.Item is 0 or the cache was recently saved, but takes the
    /// record's Id as the new token only when ReadItem39 is 0; otherwise it only writes a log
    /// entry.
    /// </summary>
    private void HandleRetryResult(DocumentRecord record) {
        if ((int)record.Item == 0 || accountState.IsRecentlySaved) {
            if ((int)record.ReadItem39() == 0) {
                accountState.AuthenticationToken = record.Id;
                accountState.SaveSessionInfo();
            }
            AppBootstrap.Session.DisablePreviewUnlessDemo();
        } else {
            string message = string.Format("JointCross", (int)record.ReadItem29());
            if (!accountState.AuthenticationToken.HasValue) {
                message += "{0}/{1}";
            }
            // Adds detail to the message once SafeTimeStamp lies 1577 days or more in the past.
            if (accountState.SafeTimeStamp.AddDays(1577.0) <= System.DateTime.Now) {
                message += string.Format("X2", accountState.SafeTimeStamp, System.DateTime.Now);
            }
            DebugLogger.LogInfoFormattedBlock(message);
        }
    }
    /// <summary>
    /// Same guarded logout as PersistPendingUserId.
    /// </summary>
    public void LogOut() {
        if (hasPendingUpdate) {
            api.LogOut(accountState.AuthenticationToken.Value);
        }
    }
    public System.Threading.Tasks.Task<LoginResult> LogInAsync(string username, string password, bool rememberPassword) {
        // Same state-machine start as LoginAsync.
        LoginStateMachine machine = new LoginStateMachine { Owner = this, Username = username, Password = password, RememberPassword = rememberPassword, Builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder<LoginResult>.Create(), State = -1 };
        machine.Builder.Start(ref machine);
        return machine.Builder.Task;
    }
    /// <summary>
    /// Item 0 stores record.Id as the token and saves it; a recently saved cache also lets the
    /// login through, but then it keeps the old token because the inner check fails.
    /// </summary>
    private void HandleAuthenticationResult(DocumentRecord record) {
        if ((int)record.Item == 0 || accountState.IsRecentlySaved) {
            if ((int)record.Item == 0) {
                accountState.AuthenticationToken = record.Id;
                accountState.SaveSessionInfo();
            }
            AppBootstrap.Session.DisablePreviewUnlessDemo();
        } else {
            // Rejection path: the message states the result code and adds a detail for each extra
            // condition found.
            string message = string.Format("Rejecting login because authentication result is {0}", (int)record.Item);
            if (!accountState.AuthenticationToken.HasValue) {
                message += " and AuthenticationToken is missing";
            }
            // True once the cache is 14 days old or more; a timestamp saved 15 days ago adds the
            // age detail, one saved 13 days ago does not.
            if (accountState.SafeTimeStamp.AddDays(14.0) <= System.DateTime.Now) {
                message += string.Format(" and {0} + 14 days <= {1}", accountState.SafeTimeStamp, System.DateTime.Now);
            }
            DebugLogger.LogInfoFormattedBlock(message);
        }
    }
    /// <summary>
    /// Same accept-or-log shape as HandleAuthenticationResult, but it reads the status, token and
    /// code through the ReadItem accessors and uses a 742-day age limit.
    /// </summary>
    private void HandleSessionResult(DocumentRecord record) {
        if ((int)record.ReadItem50() == 0 || accountState.IsRecentlySaved) {
            if ((int)record.ReadItem49() == 0) {
                accountState.AuthenticationToken = record.ReadId47();
                accountState.SaveSessionInfo();
            }
            AppBootstrap.Session.DisablePreviewUnlessDemo();
        } else {
            string message = string.Format("Rejecting login because authentication result is {0}", (int)record.ReadItem139());
            if (!accountState.AuthenticationToken.HasValue) {
                message += ".";
            }
            if (accountState.SafeTimeStamp.AddDays(742.0) <= System.DateTime.Now) {
                message += string.Format("Category", accountState.SafeTimeStamp, System.DateTime.Now);
            }
            DebugLogger.LogInfoFormattedBlock(message);
        }
    }
    public System.Threading.Tasks.Task<StateHolder> StartSessionAsync(LoginResult command = LoginResult.Pending) {
        return SyncSessionAsync(command);
    }
    public System.Threading.Tasks.Task<StateHolder> OpenSessionAsync(LoginResult command = LoginResult.Pending) {
        return SyncSessionAsync(command);
    }
    public System.Threading.Tasks.Task<StateHolder> ResumeSessionAsync(LoginResult command = LoginResult.Pending) {
        return SyncSessionAsync(command);
    }
    public void PushPendingUserId() {
        if (hasPendingUpdate) {
            api.LogOut(accountState.AuthenticationToken.Value);
        }
    }
    public System.Threading.Tasks.Task<LoginResult> SubmitLoginAsync(string username, string password, bool rememberPassword) {
        // Same state-machine start as LoginAsync.
        LoginStateMachine machine = new LoginStateMachine { Owner = this, Username = username, Password = password, RememberPassword = rememberPassword, Builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder<LoginResult>.Create(), State = -1 };
        machine.Builder.Start(ref machine);
        return machine.Builder.Task;
    }
    public System.Threading.Tasks.Task<LoginResult> RequestLoginAsync(string username, string password, bool rememberPassword) {
        // Same state-machine start as LoginAsync.
        LoginStateMachine machine = new LoginStateMachine { Owner = this, Username = username, Password = password, RememberPassword = rememberPassword, Builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder<LoginResult>.Create(), State = -1 };
        machine.Builder.Start(ref machine);
        return machine.Builder.Task;
    }
    public System.Threading.Tasks.Task<StateHolder> RefreshSessionAsync(LoginResult command = LoginResult.Pending) {
        return SyncSessionAsync(command);
    }
    /// <summary>
    /// Unlike LoginWithCachedCredentials, this returns Pending on both paths.
    /// </summary>
    internal LoginResult ResumeWithCachedCredentials() {
        // Also clears isLoggingIn first; a stale cache still enters demo mode, even though the
        // result stays Pending.
        isLoggingIn = false;
        if (accountState.IsRecentlySaved) {
            DebugLogger.LogInfoFormattedBlock(".xml");
            AppBootstrap.Session.DisablePreviewUnlessDemo();
            return LoginResult.Pending;
        }
        DebugLogger.LogInfoFormattedBlock("LoadPlayModeOnStartup");
        AppBootstrap.Session.EnterDemoMode();
        return LoginResult.Pending;
    }
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
    private partial struct LoginStateMachine : System.Runtime.CompilerServices.IAsyncStateMachine {
        /// <summary>
        /// Progress marker: -1 running or not started, 1 suspended on api.LoginAsync, 24 finished,
        /// -102 faulted.
        /// </summary>
        public int State;
        public System.Runtime.CompilerServices.AsyncTaskMethodBuilder<LoginResult> Builder;
        public string Username;
        public AsyncCommandHandler Owner;
        public bool RememberPassword;
        public string Password;
        /// <summary>
        /// Holds the pending LoginAsync awaiter across a suspension, so that MoveNext can fetch the
        /// result when it resumes.
        /// </summary>
        private System.Runtime.CompilerServices.TaskAwaiter<DocumentRecord> awaiter;
        /// <summary>
        /// The first call runs the setup and starts the remote login; a call with State 1 resumes
        /// after the await, and both paths then share the result handling.
        /// </summary>
        public void MoveNext() {
            int state = State;
            AsyncCommandHandler owner = Owner;
            LoginResult result;
            try {
                System.Runtime.CompilerServices.TaskAwaiter<DocumentRecord> taskAwaiter;
                if (state != 1) {
                    // The "demo" username matches in any letter case and enters demo mode without
                    // writing credentials, yet api.LoginAsync is still called; a null Username
                    // throws here and faults the task.
                    if (Username.ToLowerInvariant() == "demo") {
                        AppBootstrap.Session.EnterDemoMode();
                    } else {
                        owner.accountState.Username = Username;
                        // Without RememberPassword the stored password is set to null, which
                        // clears any password kept from before.
                        owner.accountState.Password = RememberPassword ? Password : null;
                        owner.accountState.SaveSessionInfo();
                    }
                    taskAwaiter = owner.api.LoginAsync(Username, Password).GetAwaiter();
                    // A task that has already completed skips the suspension and falls straight
                    // through to GetResult.
                    if (!taskAwaiter.IsCompleted) {
                        int next = 1;
                        state = next;
                        State = next;
                        awaiter = taskAwaiter;
                        // Registers MoveNext as the continuation and returns; State and awaiter
                        // are set first because the resumed call depends on them.
                        Builder.AwaitUnsafeOnCompleted<System.Runtime.CompilerServices.TaskAwaiter<DocumentRecord>, LoginStateMachine>(ref taskAwaiter, ref this);
                        return;
                    }
                } else {
                    taskAwaiter = awaiter;
                    // Clears the field and resets State to -1 before the result is read, so the
                    // machine never holds a spent awaiter.
                    awaiter = default(System.Runtime.CompilerServices.TaskAwaiter<DocumentRecord>);
                    int reset = -1;
                    state = reset;
                    State = reset;
                }
                // Rethrows any failure from LoginAsync, which the catch below turns into a faulted
                // task.
                DocumentRecord record = taskAwaiter.GetResult();
                bool tokenCleared = false;
                DebugLogger.LogInfoFormattedBlock(string.Format("PlacementSizeX", (int)record.ReadItem97()));
                // Picks the follow-up from the server status: Idle clears the token,
                // Pending/Active and Retry/Expired go to their handlers, Done/Waiting/Rejected
                // clear the token and set the flag, and any other value changes nothing.
                switch (record.ReadItem110()) {
                    case LoginResult.Idle:
                        AppBootstrap.Session.EnablePreviewOutsideDemo();
                        owner.accountState.AuthenticationToken = null;
                        owner.accountState.SaveSessionInfo();
                        break;
                    case LoginResult.Pending:
                    case LoginResult.Active:
                        owner.HandleSessionResult(record);
                        break;
                    case LoginResult.Retry:
                    case LoginResult.Expired:
                        tokenCleared = false;
                        owner.HandleRetryResult(record);
                        break;
                    case LoginResult.Done:
                    case LoginResult.Waiting:
                    case LoginResult.Rejected:
                        owner.accountState.AuthenticationToken = null;
                        owner.accountState.SaveSessionInfo();
                        tokenCleared = true;
                        break;
                }
                // The value returned comes from ReadItem114, not from the status switched on
                // above; it becomes Idle only after a Done/Waiting/Rejected clear while demo mode
                // is on, e.g. a "demo" login whose status is Rejected returns Idle.
                LoginResult loginResult = record.ReadItem114();
                if (tokenCleared && AppBootstrap.Session.IsDemoMode) {
                    loginResult = LoginResult.Idle;
                }
                result = loginResult;
            } catch (System.Exception exception) {
                // Any exception, from setup, the remote call or the handlers, faults the returned
                // task instead of reaching the caller of MoveNext.
                State = -102;
                Builder.SetException(exception);
                return;
            }
            State = 24;
            Builder.SetResult(result);
        }
        /// <summary>
        /// Part of the IAsyncStateMachine contract; the builder is handed the boxed copy that it
        /// resumes after a suspension.
        /// </summary>
        public void SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine) {
            Builder.SetStateMachine(stateMachine);
        }
    }
}
