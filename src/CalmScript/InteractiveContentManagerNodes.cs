/*
 * Script-graph action nodes that let scripts query and drive an interactive content manager. The
 * count and names nodes read the manager once and call SetAsDone in the same execution, using 0 or
 * null when no manager is connected. The load node starts loading in OnExecuted, then polls the
 * cached manager each Update, pushing progress changes to its output and firing progress or
 * failure triggers. Two busy flags pause polling while a trigger runs. The completion handlers,
 * subscribed in OnInit and removed in OnDeinit, clear those flags, and the failure handler is what
 * finishes the node after a failure.
 */
using CalmScript;
namespace CalmScript{


    [ScriptNode("Actions/InteractiveContentManager/Get/Get InteractiveContentManager ContentCount", "Gets the content count from an Interactive Content Manager.")]
    public sealed class InteractiveContentManagerGetContentCount : ScriptAction
    {
        [ScriptPort("interactiveContentManager", "The Interactive Content Manager.")]
        private InputPort<global::InteractiveContentManager> interactiveContentManager = new InputPort<global::InteractiveContentManager>();

        [ScriptPort("contentCount", "The resulting content count from the Interactive Content Manager.")]
        private OutputPort<int> result = new OutputPort<int>();
    
        protected override void OnExecuted()
        {
            global::InteractiveContentManager interactiveContentManagerValue = interactiveContentManager.GetValue();
            if(interactiveContentManagerValue != null){
                result.Value = interactiveContentManagerValue.ContentCount;
            } else {
                // A missing manager reports zero content instead of failing.
                result.Value = 0;
            }
            SetAsDone();
        }
    }

    [ScriptNode("Actions/InteractiveContentManager/InteractiveContentManager Get Content Names", "Calls the Get Content Names in Interactive Content Manager.")]
    public sealed class InteractiveContentManagerCallGetContentNames : ScriptAction
    {
        [ScriptPort("interactiveContentManager", "The Interactive Content Manager.")]
        private InputPort<global::InteractiveContentManager> interactiveContentManager = new InputPort<global::InteractiveContentManager>();
    
        [ScriptPort("result", "The return value.")]
        private OutputPort<string[]> result = new OutputPort<string[]>();
        
        protected override void OnExecuted()
        {
            global::InteractiveContentManager interactiveContentManagerValue = interactiveContentManager.GetValue();
            if(interactiveContentManagerValue != null){
                result.Value = interactiveContentManagerValue.GetContentNames();
            } else {
                // A missing manager gives a null array, not an empty one.
                result.Value = null;
            }
            SetAsDone();
        }
    }

    [ScriptNode("Actions/InteractiveContentManager/InteractiveContentManager Load Interactive Content", "Calls the Load Interactive Content in Interactive Content Manager.")]
    public sealed class InteractiveContentManagerCallLoadInteractiveContent : ScriptAction
    {
        /// <summary>
        /// Cached by OnExecuted so that Update keeps polling the same manager the load was started
        /// on.
        /// </summary>
        global::InteractiveContentManager contentManager;
        /// <summary>
        /// True from the moment a progress trigger fires until its Completed event runs; while it
        /// is set, Update skips all polling.
        /// </summary>
        private bool isExecutingProgress = false;
        /// <summary>
        /// True from the moment a failure trigger fires until its Completed event runs, and that
        /// event also finishes the node.
        /// </summary>
        private bool isExecutingFailed = false;

        [ScriptPort("interactiveContentManager", "The Interactive Content Manager.")]
        private InputPort<global::InteractiveContentManager> interactiveContentManager = new InputPort<global::InteractiveContentManager>();
        
        [ScriptPort("contentName", "The content name parameter.")]
        private InputPort<string> contentName = new InputPort<string>();

        [ScriptPort("loadingProgress", "the current loading progress, this might go back to 0 if there's many files to download and scenes to load.")]
        private OutputPort<float> outputLoadingProgress = new OutputPort<float>();

        [ScriptPort("onLoadingProgressUpdate", "triggered once loading progress has been updated.")]
        private TriggerPort onLoadingProgressUpdate = new TriggerPort();
    
        [ScriptPort("onFailed", "triggered if failed to load the interactive content.")]
        private TriggerPort onFailed = new TriggerPort();

        protected override void OnInit(bool stage)
        {
            // Only the true stage resets the flags and subscribes, matching the stage that
            // OnDeinit uses to unsubscribe, so subscription and removal happen at the same stage.
            if (stage)
            {
                isExecutingProgress = false;
                isExecutingFailed = false;

                // Handlers are subscribed on init and removed on deinit so that trigger
                // completions clear the busy flags.
                onLoadingProgressUpdate.Completed += OnProgressTriggerCompleted;
    		    onFailed.Completed += OnFailedTriggerCompleted;
            }
            base.OnInit(stage);
        }

        protected override void OnDeinit(bool stage)
        {
            if (stage)
            {
                isExecutingProgress = false;
                isExecutingFailed = false;

                onLoadingProgressUpdate.Completed -= OnProgressTriggerCompleted;
                onFailed.Completed -= OnFailedTriggerCompleted;
            }

            base.OnDeinit(stage);
        }

        protected override void OnExecuted()
        {
            contentManager = interactiveContentManager.GetValue();
            string contentNameValue = contentName.GetValue();
            if(contentManager != null){
                // OnExecuted does not call SetAsDone here, so the node stays running until Update
                // sees IsReady or the failure trigger completes.
                contentManager.LoadInteractiveContent(contentNameValue);
            } else {
                // With no manager nothing can load, so the node fails at once.
                isExecutingFailed = true;
                onFailed.Trigger(this.CurrentExecutor);
            }
        }

        public override void Update(float dt)
        {
            base.Update(dt);
            
            // While a progress or failure trigger is still running, polling waits so triggers
            // never overlap.
            if (isExecutingProgress || isExecutingFailed)
            {
				return;
			}

            // Progress may fall back to 0 between files or scenes, and each change fires the
            // trigger.
            float progress = contentManager.LoadingProgress;
            
            // Exact comparison against the last value pushed out: readings of 0.4, 0.4, 0 fire the
            // trigger for the first 0.4 and again for the drop to 0, but not for the repeat.
            if (outputLoadingProgress.Value != progress)
            {
                outputLoadingProgress.Value = progress;
                // The flag is set before Trigger because a trigger that completes synchronously
                // clears it at once and polling continues in the same frame.
                isExecutingProgress = true;
                onLoadingProgressUpdate.Trigger(this.CurrentExecutor);
                
                // If the trigger is still running, the failure and readiness checks wait for a
                // later frame.
                if (isExecutingProgress)
				    return;
            }

            if (contentManager.Failed)
            {
                // Setting the flag first keeps Update from firing onFailed again on later frames
                // while this trigger is still running.
                isExecutingFailed = true;
                onFailed.Trigger(this.CurrentExecutor);
            }
            else if (contentManager.IsReady)
            {
                // Failure is checked before readiness, and after a failure the node finishes only
                // when the onFailed trigger completes.
                SetAsDone();
            }
        }

        /// <summary>
        /// Clears the busy flag so that the next Update resumes polling progress, failure and
        /// readiness.
        /// </summary>
        private void OnProgressTriggerCompleted(TriggerPort port)
		{
			isExecutingProgress = false;
		}

		/// <summary>
		/// After a failure the node finishes here, once the onFailed trigger has completed, rather
		/// than in Update.
		/// </summary>
		private void OnFailedTriggerCompleted(TriggerPort port)
		{
			isExecutingFailed = false;
			SetAsDone();
		}
    }
}
