public partial class WebDataLoader : ApiClientBase {
    private partial struct FormRequestStateMachine : System.Runtime.CompilerServices.IAsyncStateMachine {
        public System.Runtime.CompilerServices.AsyncTaskMethodBuilder<LabeledTarget> builder;
        public WebDataLoader owner;
        public string url;
        public System.Collections.Generic.Dictionary<string, string> Headers;
        public int state;
        private System.Runtime.CompilerServices.TaskAwaiter awaiter;
        private UnityEngine.WWW request;

        void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine) {
            this.builder.SetStateMachine(stateMachine);
        }

        /// <summary>
        /// State -1 means running or not yet started, 0 means suspended on the 50 ms delay, and -2
        /// means finished; a second call after -2 is not expected.
        /// </summary>
        void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext() {
            int num = this.state;
            WebDataLoader owner = this.owner;
            LabeledTarget result;
            try {
                System.Runtime.CompilerServices.TaskAwaiter taskAwaiter;
                if (num == 0) {
                    taskAwaiter = this.awaiter;
                    // The stored awaiter is cleared before GetResult so the struct holds no
                    // finished task.
                    this.awaiter = default(System.Runtime.CompilerServices.TaskAwaiter);
                    num = -1;
                    this.state = num;
                    taskAwaiter.GetResult();
                } else {
                    DebugLogger.LogInfoFormattedBlock("Handling Asynchronous WWW request on: " + this.url);
                    this.request = new UnityEngine.WWW(this.url, WebDataLoader.EncodeFormFields(this.Headers), WebDataLoader.BuildUserAgentHeaders());
                }
                // Polls every 50 ms with no limit; the loop ends only once the request reports
                // done.
                while (!this.request.isDone) {
                    taskAwaiter = System.Threading.Tasks.Task.Delay(50).GetAwaiter();
                    if (!taskAwaiter.IsCompleted) {
                        num = 0;
                        this.state = num;
                        this.awaiter = taskAwaiter;
                        // Saves state 0 so the next MoveNext resumes at the awaiter branch.
                        this.builder.AwaitUnsafeOnCompleted<System.Runtime.CompilerServices.TaskAwaiter, WebDataLoader.FormRequestStateMachine>(ref taskAwaiter, ref this);
                        return;
                    }
                    taskAwaiter.GetResult();
                }
                // Exactly one of Label or Target is set, depending on whether an error string came
                // back.
                if (string.IsNullOrEmpty(this.request.error)) {
                    result = new LabeledTarget
                    {
                        Label = this.request.text
                    };
                } else {
                    DebugLogger.LogErrorFormattedBlock("WWW Error: " + this.request.error);
                    result = new LabeledTarget
                    {
                        Target = owner.ParseErrorLine(this.request.error)
                    };
                }
            } catch (System.Exception exception) {
                this.state = -2;
                this.builder.SetException(exception);
                return;
            }
            this.state = -2;
            this.builder.SetResult(result);
        }
    }
}
