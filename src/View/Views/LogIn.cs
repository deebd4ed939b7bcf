using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.EventSystems;
using MarkLight;
using MarkLight.Views.UI;
using Model.Enums;

namespace View.Views
{
    /// <summary>
    /// A class describing the window responsible for letting the user log into their account with credentials.
    /// </summary>
    public class LogIn : UIView
    {
        #region PublicFields
        /// <summary>
        /// The username that was typed into the login window once the user has logged in.
        /// </summary>
        public static string ValidatedUsername;
        #endregion

        #region PublicMarkLightFields
        public _string Username = new _string();
        public _string Password = new _string();
        public _string PasswordAgain = new _string();
        public _string Email = new _string();
        public _bool LogInAllowed = new _bool();
        public _bool CreateUserAllowed = new _bool();
        public _bool RememberPassword = new _bool();
        public _bool ShowSpinner = new _bool();
        public _bool CreatingUser = new _bool();
        public _bool ShowResetPasswordLink = new _bool();
        public _bool ShowOfflineMode = new _bool();
        public _bool CacheIsValid = new _bool();
        public _bool ShowGetVerifyMailLink = new _bool();
        public _string Message = new _string();
        public _Color MessageColor = new _Color();
        public _Color MapColor = new _Color();
        public _bool RememberPasswordDisabled = new _bool();
        // Visibility of a label that tells the player the program couldn't be initialized properly. Indicates editor should be shut down.
        public _bool LoadError = new _bool();
        // Shows the date when the cache is no longer valid in a format that is readable by the user.
        public _string CacheValidityTime = new _string();
        #endregion

        #region PublicFrameReferences
        public Frame LoggingInFrame;
        public Frame CreatingUserFrame;
        #endregion

        #region PublicInputReferences
        public InputField LoginUsernameInput;
        public InputField LoginPasswordInput;
        #endregion

        #region PublicCheckboxReferences
        public CheckBox LoginRememberPasswordCheckbox;
        #endregion

        #region PrivateFields

        // Reference to the credentials validator object that creates objects for contolling the session process.
        private AsyncCommandHandler _credentialsValidator;
        // Reference to the secure cache object that permits the game to stay functional without internet access.
        private CredentialCache _secureCache;
        // True if the session check process is being performed exclusively in the logg in screen on program start.
        private bool _initialTokenCheckInProgress;
        // True if the app is currently performing a web request.
        private bool _processingRequest;
        // Value that controls the spinner animation.
        private float _rotation;
        // The message shown in the screen.
        private string _message;
        // True if logging in is allowed with the current data in the inputs.
        private bool _logInAllowed;
        // True if the button for going to reset the password should be shown.
        private bool _showResetPasswordLink;
        // True if the button for getting a new verification mail should be shown.
        private bool _showGetVerifyMailLink;
        // True if the new user window is the next one that will hide, hiding the login window without letting the user use the app.
        private bool _firstLogIn = true;
        // Visibility of the login window.
        private bool _visible = true;
        // True if the message to show in this screen is an error in red.
        private bool _nextMessageIsError = true;
        // Timer whose countdown triggers a session check.
        private CountdownTimer _sessionCheckTimer;
        // Color to use when error messages are shown.
        private _Color _errorColor = new _Color { Value = ColorHelper.GetCachedColorOrGray("#FF6600") };
        // Color to use for information messages.
        private _Color _infoColor = new _Color { Value = ColorHelper.GetCachedColorOrGray("#FFFFFF") };
        // Path to the manual pdf.
        private string _manualPath = Path.Combine(StoragePaths.CurrentWorkingPath, "Dungeon Builder Manual.pdf");
        // Stores the state of the Remember Password checkbox when the demo user is entered in the login screen in online mode.
        private bool _oldRememberPasswordValue;

        #endregion

        #region FieldsReferencedAtRuntime

        // View text field
        public _string LabelWelcome = new _string();
        // View text field
        public _string LabelLoginBelow = new _string();
        // View text field
        public _string LabelUsername = new _string();
        // View text field
        public _string LabelPassword = new _string();
        // View text field
        public _string LabelRememberPassword = new _string();
        // View text field
        public _string LabelLogIn = new _string();
        // View text field
        public _string LabelQuit = new _string();
        // View text field
        public _string LabelForgotPassword = new _string();
        // View text field
        public _string LabelResetPasswordHere = new _string();
        // View text field
        public _string LabelDontHaveAccount = new _string();
        // View text field
        public _string LabelCreateAccountHere = new _string();
        // View text field
        public _string LabelCantFindEmail = new _string();
        // View text field
        public _string LabelGetNewEmail = new _string();

        #endregion

        #region FrameworkMethods

        /// <inheritdoc />
        /// <remarks>
        /// <para>
        /// This method performs initial subscriptions, sets up bindings, and decides what window to show. If the
        /// settings haven't been loaded, the method is skipped and shows a screen informing the user of the problem
        /// that should be fixed to use the app properly.
        /// </para>
        /// <para>
        /// Other duties include: updating labels, setting the map color, assigning references to objects, freezing the
        /// canvas manager, setting up inputs, checking the connection and the login cache when in offline mode, and
        /// logging the user in directly if the stored credentials allow it.
        /// </para>
        /// <para>
        /// If conditions are met for logging in automatically, attempts that and skips running all the code that
        /// depends on that being false, since the login in screen won't be shown.
        /// </para>
        /// </remarks>
        /// <seealso cref="LogInClicked"/>
        public override void Initialize()
        {
            base.Initialize();

            // If the settings have been loaded:
            if (AppBootstrap.Session.settingsLoaded)
            {
                // Update labels.
                UpdateLabels();

                // Set map color.
                MapColor.Value = AppBootstrap.Session.MapColor;

                // Set the object for accessing the cache.
                _secureCache = AppBootstrap.Cache;
                // The canvas stays frozen while this window is shown. It is undone by
                // CanvasManager.UnFreeze in WaitThenLetUserUseApplication, and
                // EnsureLoginWindowIsShown freezes it again.
                CanvasManager.Freeze(this);
                // Assign CredentialsValidator to use for navigating session window.
                _credentialsValidator = AppBootstrap.LoginHandler;

                // Set the initial text of the username input field to the one on the player prefs.
                Username.Value = _secureCache.Username ?? string.Empty;

                // If singleton exists:
                if (MapSettingsController.StatusMessage != null)
                {
                    // Hide offline mode label.
                    ShowOfflineMode.Value = false;

                    // Init timer for session checks.
                    _sessionCheckTimer = CountdownTimer.CreateLinked();
                    // Set session check function to the timer of session checks.
                    _sessionCheckTimer.Elapsed += PerformSessionCheck;
                    // Hide login window fail message.
                    _message = string.Empty;
                    Message.Value = _message;
                    // Set the initial text of the password input field to the one on the player prefs.
                    Password.Value = _secureCache.Password ?? string.Empty;
                    // Set the toggle of the remember me button according to whether the password field has an existing value.
                    RememberPassword.Value = !string.IsNullOrEmpty(_secureCache.Password);
                    // Set focus on username once.
                    UiSelectionHelper.SelectUiWidget(LoginUsernameInput.gameObject);
                    // Subscribe to value changed methods The username and password inputs to hide error messages and
                    // update visibility of the login button.
                    Username.ValueSet += InputValueSet;
                    Email.ValueSet += InputValueSet;
                    Password.ValueSet += InputValueSet;
                    // Show login window.
                    AppBootstrap.Session.ApplyChangeSourceFallback(true, this);
                    // Autologin if possible.
                    if (!string.IsNullOrEmpty(Username.Value) && !string.IsNullOrEmpty(Password.Value))
                    {
                        // Automatic login runs only when both a cached username and a cached
                        // password are present.
                        LogInClicked();
                    }
                }
                else
                {
                    // Variables.
                    var urlToCheck = "https://postman-echo.com/post";
                    var dictionaryToCheckWith = new Dictionary<string, string>();
                    dictionaryToCheckWith.Add("foo", "bar");
                    dictionaryToCheckWith.Add("dungeon builder", "test");
                    // The two probe results are combined below to choose the offline explanation
                    // text.
                    var checkPostmanEchoResult = ProviderFallback.FetchWithHeaders(urlToCheck, dictionaryToCheckWith);
                    var checkDortetraResult = ProviderFallback.Fetch("https://accounts.example");
                    ShowOfflineMode.Value = true;

                    // Use https://checkip.dyndns.org to check if IP failed
                    try
                    {
                        // This lookup only adds diagnostic information to the log. The empty catch
                        // keeps any failure here from stopping the offline setup.
                        LabeledTarget tryToGetIP = ProviderFallback.Fetch("http://checkip.dyndns.org");
                        DebugLogger.LogInfoFormattedBlock($"User's failing IP info:\n {tryToGetIP.Label}");
                    }
                    catch {}

                    // Update cache variables.
                    CacheIsValid.Value = _secureCache.IsRecentlySaved;
                    
                    // Show valid until date if the cache is valid.
                    if (CacheIsValid) 
                    {
                        // The cache counts as valid for 14 days after its timestamp. A cache saved
                        // at day 1 shows day 15. The default ToString formats the date in the
                        // current culture.
                        CacheValidityTime.Value = _secureCache.SafeTimeStamp.AddDays(14).ToString();
                    }
                    // If the cache is invalid, log the conditions that caused it.
                    else
                    {
                        var message = "Offline mode is enabled, but the cache is invalid";

                        // When IsLoading is false the message says not loaded. When IsLoading is
                        // true but HasCachedLogin is false it says loading failed. Otherwise it
                        // ends with no reason and no period.
                        if (!_secureCache.IsLoading)
                        {
                            message += " because it wasn't loaded yet.";
                        }
                        else if (!_secureCache.HasCachedLogin)
                        {
                            message += " because loading it failed.";
                        }

                        DebugLogger.LogWarningFormattedBlock(message);
                    }
                    // Show a message depending on the results of the connection checks.
                    if (checkPostmanEchoResult.HasNoFault)
                    {
                        if (checkDortetraResult.HasNoFault)
                        {
                            LabelLoginBelow.Value = "We can't send data to Dortetra's servers";
                        }
                        else
                        {
                            LabelLoginBelow.Value = "We can't reach Dortetra's servers";
                        }
                    }
                    else if (checkDortetraResult.HasNoFault)
                    {
                        LabelLoginBelow.Value = "We can't send data at all";
                    }
                    else
                    {
                        LabelLoginBelow.Value = "We can't connect to the internet";
                    }
                    // Log the shown message so we can debug it if a user reports a problem.
                    DebugLogger.LogInfoFormattedBlock("Showing login message: " + LabelLoginBelow.Value);

                    // Offline login reads the cache rather than the inputs, so the button starts
                    // enabled without typed credentials. The input handlers are not attached in
                    // this branch.
                    _logInAllowed = true;
                    if (!CacheIsValid)
                    {
                        // Change go to editor label to try the demo
                        SetValue(() => LabelLogIn, "Try the Demo");
                    }
                }
            }
            else
            {
                // Show error message.
                LoadError.Value = true;
            }
        }

        /// <inheritdoc />
        /// <remarks>
        /// Lets the user hit enter to log in or tab to switch focus and checks if the demo user has been selected to
        /// disable the remember password checkbox.
        /// </remarks>
        private void Update()
        {
            // This runs before the visibility check because it is what copies _visible into
            // IsVisible. If it only ran while visible, a hidden login window could never be shown
            // again by EnsureLoginWindowIsShown.
            UpdateBoundValues();
            // Check for active visibility to display login with credentials.
            if (IsVisible)
            {
                // Comparing against the current bound value means this block runs only when the
                // demo state flips. The saved checkbox value is therefore taken once on entering
                // "demo" and not overwritten on every later frame.
                bool demoUserIntroduced = Username.Value.ToLowerInvariant() == "demo";
                if (demoUserIntroduced != RememberPasswordDisabled)
                {
                    RememberPasswordDisabled.Value = demoUserIntroduced;
                    if (RememberPasswordDisabled)
                    {
                        // The checkbox state must be saved before it is forced off, or the user's
                        // choice is lost when the username changes away from "demo".
                        _oldRememberPasswordValue = RememberPassword;
                        RememberPassword.Value = false;
                    }
                    else
                    {
                        RememberPassword.Value = _oldRememberPasswordValue;
                    }
                }

                if (_processingRequest)
                {
                    LoggingInFrame.Rotation.Value = Quaternion.AngleAxis(_rotation, Vector3.forward);
                    // The angle drops by 100 degrees per second regardless of frame rate. For
                    // example, at 50 frames per second each frame turns the spinner by 2 degrees.
                    _rotation += Time.deltaTime * (-100f);
                }
                HandleKeyboardShortcuts();
            }
        }
        #endregion

        #region Private/Protected Methods

        /// <summary>
        /// Updates bindings involving properties that are not also MarkLight properties.
        /// </summary>
        private void UpdateBoundValues()
        {
            // Each binding is assigned only when it differs from its backing field, so bound
            // values are not re-set every frame.
            if (IsVisible.Value != _visible)
            {
                IsVisible.Value = _visible;
            }

            if (ShowSpinner.Value != _processingRequest)
            {
                ShowSpinner.Value = _processingRequest;
            }

            if (Message.Value != _message)
            {
                // Log messages so we can debug reported problems.
                DebugLogger.LogInfoFormattedBlock("Showing Login Message: \"" + _message + "\"");
                Message.Value = _message;
                // The colour is picked when the text changes and the flag is then reset to error.
                // A false flag therefore applies to exactly one message change, and clearing the
                // message also uses it up.
                MessageColor.Value = _nextMessageIsError ? _errorColor : _infoColor;
                _nextMessageIsError = true;
            }

            if (LogInAllowed.Value != _logInAllowed)
            {
                LogInAllowed.Value = _logInAllowed;
            }

            if (ShowResetPasswordLink.Value != _showResetPasswordLink)
            {
                ShowResetPasswordLink.Value = _showResetPasswordLink;
            }

            if (ShowGetVerifyMailLink.Value != _showGetVerifyMailLink)
            {
                ShowGetVerifyMailLink.Value = _showGetVerifyMailLink;
            }
        }

        /// <summary>
        /// Allows the user to hit Enter to log in or pressing Tab to change focus as long as an input is selected.
        /// </summary>
        private void HandleKeyboardShortcuts()
        {
            // Check Enter was hit (even on the numpad) and that field are in the correct state.
            if (Input.GetKeyUp(KeyCode.Return) || Input.GetKeyUp(KeyCode.KeypadEnter))
            {
                // This reads the bound value, which UpdateBoundValues refreshed at the start of
                // this frame. Enter is ignored while a request runs because LogInClicked clears
                // _logInAllowed.
                if (LogInAllowed)
                {
                    LogInClicked();
                }
            }

            // Check if Tab is hit to change focus or navigate fields.
            if (Input.GetKeyUp(KeyCode.Tab))
            {
                GameObject currentSelected = EventSystem.current.currentSelectedGameObject;
                if (currentSelected != null)
                {
                    // Change focus from username to password.
                    if (currentSelected.name.Contains("LoginUsernameInput"))
                    {
                        UiSelectionHelper.SelectUiWidget(LoginPasswordInput.gameObject);
                    }
                    // Change focus from password to the remember me button.
                    else if (currentSelected.name.Contains("LoginPasswordInput"))
                    {
                        UiSelectionHelper.SelectUiWidget(LoginRememberPasswordCheckbox.gameObject);
                    }
                    // Change focus from remember me to username.
                    else if (currentSelected.name.Contains("LoginRememberPasswordCheckbox"))
                    {
                        UiSelectionHelper.SelectUiWidget(LoginUsernameInput.gameObject);
                    }
                }
            }
        }

        /// <summary>
        /// If the login button is pressed, verifies the credentials typed by the user.
        /// </summary>
        /// <remarks>
        /// <para>
        /// If the credentials are valid, switch to the main menu. If they're invalid, show a message to the user.
        /// </para>
        /// <para>
        /// If logging in in offline mode, checks the login against the cache. If logging in in online mode, sends a
        /// request to the servers to perform the log in.
        /// </para>
        /// </remarks>
        public async void LogInClicked()
        {
            // These flags are set before the first await. The spinner then shows and the button
            // and Enter stay disabled while the request is pending.
            _processingRequest = true;
            _showResetPasswordLink = false;
            _showGetVerifyMailLink = false;
            _logInAllowed = false;

            LoginResult loginResult;

            if (ShowOfflineMode)
            {
                // In offline mode the typed username and password are not passed. The result comes
                // from the cached credentials only.
                loginResult = _credentialsValidator.LoginWithCachedCredentials();
            }
            else
            {
                loginResult = await _credentialsValidator.LogInAsync(Username.Value, Password.Value, RememberPassword.Value);
            }

            // _processingRequest is still true here, so this yields false and login stays disabled
            // through the awaited result handling, including any session check.
            _logInAllowed = IsLoginAllowed();

            // Handle encoded result.
            await HandleLoginResult(loginResult);

            _processingRequest = false;
            // Login is re-enabled only once the request flag is cleared and both fields hold text.
            _logInAllowed = IsLoginAllowed();
        }

        /// <summary>
        /// Decodes the login result and acts accordingly.
        /// </summary>
        /// <param name="loginResult"> Encoded result of the log in process to handle. </param>
        /// <remarks>
        /// Can perform a session check, hand the user to the main menu, or show a message explaining why the login
        /// process failed.
        /// </remarks>
        private async Task HandleLoginResult(LoginResult loginResult)
        {
            // A result with no case here sets no message and leaves the window as it is. The
            // caller still clears the spinner afterwards.
            switch (loginResult)
            {
                case LoginResult.Pending:
                    await CheckSession(loginResult);
                    break;
                // Done and Idle let the user in only in demo mode. Otherwise they show an error
                // message.
                case LoginResult.Done:
                    if (AppBootstrap.Session.IsDemoMode)
                    {
                        LetUserUseApplication();
                    }
                    else
                    {
                        _message = LanguageCatalog.Translate("ErrorInvalidLogin");
                        _showResetPasswordLink = true;
                    }
                    break;
                case LoginResult.Idle:
                    if (AppBootstrap.Session.IsDemoMode)
                    {
                        LetUserUseApplication();
                    }
                    else
                    {
                        _message = LanguageCatalog.Translate("ErrorDoesntOwnProduct");
                    }
                    break;
                case LoginResult.NotAcceptable:
                    _message = LanguageCatalog.Translate("ErrorNotAcceptable");
                    break;
                case LoginResult.Waiting:
                    _message = LanguageCatalog.Translate("ErrorDoesntOwnBeta");
                    break;
                case LoginResult.InvalidRequest:
                    _message = LanguageCatalog.Translate("ErrorInvalidRequest");
                    break;
                case LoginResult.NotVerified:
                    _message = LanguageCatalog.Translate("ErrorNotVerified");
                    _showGetVerifyMailLink = true;
                    break;
                case LoginResult.Active:
                    HandleConnectionError();
                    break;
            }
        }

        /// <summary>
        /// Uses result from a check token session to decide what window to show depending on session status.
        /// </summary>
        /// <param name="connectionResult">Encoded result of the login process.</param>
        /// <remarks>
        /// <para>
        /// If the session is OK, hands the user to the main menu.
        /// </para>
        /// <para>
        /// If the session is invalid and the check happened at program start with stored credentials, performs a new
        /// log in attempt. Otherwise shows the login window with a message explaining why. Sets the token check at
        /// program start flag to false after processing a check session.
        /// </para>
        /// </remarks>
        private async Task CheckSession(LoginResult connectionResult = LoginResult.Pending)
        {
            // Content decides the next window. Title is used only for the Retry message.
            StateHolder result = await _credentialsValidator.SyncSessionAsync(connectionResult);

            switch (result.Content)
            {
                // If the session and command are successful, let the user use the app.
                case LoginResult.Pending:
                    LetUserUseApplication();
                    break;
                case LoginResult.Active:
                case LoginResult.NotAcceptable:
                    HandleConnectionError();
                    break;
                case LoginResult.Cancelled:
                case LoginResult.Expired:
                case LoginResult.InvalidRequest:
                    // If it happened at program start and there's an username and password, log in.
                    if (_initialTokenCheckInProgress && !string.IsNullOrEmpty(Username.Value) && !string.IsNullOrEmpty(Password.Value))
                    {
                        LogInClicked();
                    }
                    // Else just show the login window.
                    else
                    {
                        EnsureLoginWindowIsShown();
                        // If the token check expired this is the message to show.
                        if (result.Content == LoginResult.Cancelled)
                        {
                            _message = LanguageCatalog.Translate("ErrorSessionExpired");
                        }
                        // If the token the user sent is invalid or the request had an unsolvable problem, show this message.
                        else if (result.Content != LoginResult.Expired)
                        {
                            _message = LanguageCatalog.Translate("ErrorInvalidRequest");
                        }
                    }
                    break;
                case LoginResult.Retry:
                    EnsureLoginWindowIsShown();
                    // The translated text receives result.Title as its {0} argument.
                    _message = string.Format(LanguageCatalog.Translate("ErrorOtherDeviceActive"), result.Title);
                    break;
            }

            // The flag is cleared after every check, so the retry with stored credentials can
            // apply only to the check that is being handled when it is true. When LogInClicked
            // runs above, it has only reached its first await at this point.
            _initialTokenCheckInProgress = false;
        }

        /// <summary>
        /// Closes the application when the quit button in the menu runs.
        /// </summary>
        public void QuitClicked()
        {
            Application.Quit();
        }

        /// <summary>
        /// Opens the software manual in pdf depending on a users operating system.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Opens the working folder if running as a macOS player.
        /// </para>
        /// <para>
        /// Any other platform opens the version in the build.
        /// </para>
        /// </remarks>
        public void ManualClicked()
        {
            if (Application.platform == RuntimePlatform.OSXPlayer)
            {
                // On a macOS player the working folder is opened instead of the PDF file.
                Process.Start(StoragePaths.CurrentWorkingPath);
            }
            else
            {
                Process.Start(_manualPath);
            }
        }

        /// <summary>
        /// Opens a site for creating a user.
        /// </summary>
        public void GoToUserCreationClicked()
        {
            Process.Start("https://accounts.example/createuser");
        }

        /// <summary>
        /// Opens a site for allowing the user to verify their email, so they can then reset their password.
        /// </summary>
        public void ResetPasswordClicked()
        {
            Process.Start("https://accounts.example/requestpasswordreset");
        }

        /// <summary>
        /// Opens a site for allowing the user to get a new verification email.
        /// </summary>
        public void GetVerifyMailClicked()
        {
            Process.Start("https://accounts.example/requestverificationmail");
        }

        /// <summary>
        /// Sets labels for this screen to be in the currently active language.
        /// </summary>
        private void UpdateLabels()
        {
            SetValue(() => LabelWelcome, LanguageCatalog.Translate("WelcomeToDungeonBuilder"));
            SetValue(() => LabelLoginBelow, LanguageCatalog.Translate("LoginBelow"));
            SetValue(() => LabelUsername, LanguageCatalog.Translate("UsernameOrEmail"));
            SetValue(() => LabelPassword, LanguageCatalog.Translate("Password"));
            SetValue(() => LabelRememberPassword, LanguageCatalog.Translate("RememberPassword"));
            SetValue(() => LabelLogIn, LanguageCatalog.Translate("LogIn"));
            SetValue(() => LabelQuit, LanguageCatalog.Translate("Quit"));
            // The trailing space separates this text from the link label that follows it. The same
            // applies to the other labels ending in a space.
            SetValue(() => LabelForgotPassword, LanguageCatalog.Translate("ForgotPassword") + " ");
            SetValue(() => LabelResetPasswordHere, LanguageCatalog.Translate("ResetPasswordHere"));
            SetValue(() => LabelDontHaveAccount, LanguageCatalog.Translate("DontHaveAccount") + " ");
            SetValue(() => LabelCreateAccountHere, LanguageCatalog.Translate("CreateAccountHere"));
            SetValue(() => LabelCantFindEmail, LanguageCatalog.Translate("CantFindEmail") + " ");
            SetValue(() => LabelGetNewEmail, LanguageCatalog.Translate("GetNewEmail"));
        }

        /// <summary>
        /// When a field is set, hides the reset password link and error message and updates the login button.
        /// </summary>
        /// <param name="sender">Unused. Specifies the object that raised the value set event.</param>
        /// <param name="e">Unused. Event data.</param>
        /// <remarks>
        /// Each time the user changes the value of the input, we're assuming they're finished and are starting a new
        /// log in attempt.
        /// </remarks>
        private void InputValueSet(object sender, EventArgs e)
        {
            _message = string.Empty;
            _showResetPasswordLink = false;
            _showGetVerifyMailLink = false;
            _logInAllowed = IsLoginAllowed();
        }

        /// <summary>
        /// Replaces the username with its filtered form when the input field ends being edited.
        /// </summary>
        private void UsernameEndEdit()
        {
            // The field is assigned only when the filtered text differs. An unchanged value then
            // does not set the bound value or run InputValueSet, which would clear the current
            // message.
            string newUsername = CharSampler.TakeEverySecondCharFromSecond(Username.Value);

            // If filtering makes the string different from what's on the input field, replace it.
            if (newUsername != Username.Value)
            {
                Username.Value = newUsername;
            }
        }

        /// <summary>
        /// Replaces the password with its filtered form when the input field ends being edited.
        /// </summary>
        private void PasswordEndEdit()
        {
            // Same rule as for the username: the field is assigned only when the filtered text
            // differs.
            string newPassword = CharSampler.TakeEverySecondCharFromSecond(Password.Value);

            // If filtering makes the string different from what's on the input field, replace it.
            if (newPassword != Password.Value)
            {
                Password.Value = newPassword;
            }
        }

        /// <summary>
        /// Checks if a username and password are typed and no request is running.
        /// </summary>
        /// <returns>True if logging in should be allowed. False otherwise.</returns>
        private bool IsLoginAllowed()
        {
            // A request in progress always blocks login, even with both fields filled.
            return !string.IsNullOrEmpty(Username) && !string.IsNullOrEmpty(Password) && !_processingRequest;
        }

        /// <summary>
        /// Lets the user in with cached values when a connection related error happens, unless the preview overlay
        /// is shown, in which case the login window shows a message explaining there's a connection problem.
        /// </summary>
        private void HandleConnectionError()
        {
            // With the preview overlay, a connection error keeps the user on the login window.
            // Otherwise the user is let in on cached values after a two-second notice.
            if (AppBootstrap.Session.ShowPreviewOverlay)
            {
                EnsureLoginWindowIsShown();
                _message = LanguageCatalog.Translate("ErrorConnection");
            }
            else
            {
                LetUserUseApplication(false);
            }
        }

        /// <summary>
        /// Hides the login window and shows the menu, waiting a moment first if a message should be read.
        /// </summary>
        /// <param name="connectionSuccessful">False if the connection failed and cached values were used.</param>
        /// <remarks>
        /// This method accounts for several possible cases.
        /// <para>
        /// If the user is unable to connect to the servers, it shows a message informing it of the problem.
        /// </para>
        /// <para>
        /// If the preview overlay is shown, an informational demo message is shown instead.
        /// </para>
        /// <para>
        /// When a message is shown, this method waits two seconds before showing the menu, so the message gets
        /// displayed briefly.
        /// </para>
        /// </remarks>
        private void LetUserUseApplication(bool connectionSuccessful = true)
        {
            // By default, continue to the right window without waiting.
            float secondsToWaitBeforeLetting = 0f;
            if (!connectionSuccessful)
            {
                _message = LanguageCatalog.Translate("ErrorConnectionWithCache");
                secondsToWaitBeforeLetting = 2f;
            }
            // When both conditions hold, the demo message replaces the connection message and is
            // shown as information. Either condition gives a two-second wait, and neither gives no
            // wait.
            if (AppBootstrap.Session.ShowPreviewOverlay)
            {
                // The flag must be set before _message changes, because UpdateBoundValues reads it
                // when it picks up the new text.
                _nextMessageIsError = false;
                _message = LanguageCatalog.Translate("DemoMessage");
                secondsToWaitBeforeLetting = 2f;
            }
            // A coroutine keeps frames running during the wait, so the message and spinner are
            // drawn while waiting.
            StartCoroutine(WaitThenLetUserUseApplication(secondsToWaitBeforeLetting));
        }

        /// <summary>
        /// After a certain number of seconds passes, run hiding and showing operations on login and menu, allowing the user to use the application.
        /// </summary>
        /// <param name="secondsToWait">Number of seconds to wait before continuing hiding and showing.</param>
        private IEnumerator WaitThenLetUserUseApplication(float secondsToWait)
        {
            // Wait seconds to let any messages explaining what will happen next be read by the user.
            yield return new WaitForSeconds(secondsToWait);

            // Hide login window.
            AppBootstrap.Session.ApplyChangeSourceFallback(false, this);
            CanvasManager.UnFreeze(this);
            // If we're in online mode, start a timer for the session check.
            if (!AppBootstrap.Session.ShowPreviewOverlay && !ShowOfflineMode)
            {
                // In online mode a session check follows one minute after entry. A Pending session
                // result lets the user in again and restarts the timer, so checks repeat every
                // minute while the session stays valid.
                _sessionCheckTimer.StartIn(TimeSpan.FromMinutes(1));
            }
            // Hide or show windows depending on the value of first login.
            _visible = false;
            // The About window is requested only on the first entry, not after later session
            // checks.
            if (_firstLogIn)
            {
                About.ShowAbout = true;
            }
            _firstLogIn = false;

            // This is set only after the wait, once the user is actually let in.
            ValidatedUsername = Username.Value;
        }

        /// <summary>
        /// Shows the log in screen and freezes all other elements in the scene.
        /// </summary>
        /// <remarks>
        /// Used in cases where no way to verify a user worked.
        /// </remarks>
        private void EnsureLoginWindowIsShown()
        {
            // UpdateLabels also resets LabelLoginBelow and LabelLogIn to their translated texts,
            // replacing the offline texts set in Initialize.
            UpdateLabels();
            AppBootstrap.Session.ApplyChangeSourceFallback(true, this);

            CanvasManager.Freeze(this);
            // IsVisible follows from this field on the next frame through UpdateBoundValues.
            _visible = true;
        }

        /// <summary>
        /// Self-scheduled session check triggered by a timer resolving its countdown.
        /// </summary>
        /// <param name="sender">Unused. Specifies the object that raised the event.</param>
        /// <param name="e">Unused. Event data.</param>
        private async void PerformSessionCheck(object sender, EventArgs e)
        {
            // As an async void event handler, this returns to the timer at the first await. The
            // session result is handled later by CheckSession.
            await CheckSession();
        }
        #endregion

        #region Methods defined in Unity Inspector in the *.mlml File

        #region UnityEvents

        /// <summary>
        /// Changes the cursor when hovering over a link.
        /// </summary>
        public void LinkMouseEnter()
        {
            CursorManager.SetCursor(CursorType.Link);
        }

        /// <summary>
        /// Changes the cursor back when hovering over a link stops.
        /// </summary>
        public void LinkMouseExit()
        {
            CursorManager.SetCursor(CursorType.Normal);
        }
        #endregion

        #endregion

    }
}
