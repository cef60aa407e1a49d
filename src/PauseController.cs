/*
 * Tracks whether a game session is started, paused or resuming, and raises an event for each
 * change. A pause comes from callers or from the app being sent to the background; a resume either
 * finishes at once or, when resumingCountdown is positive, after that many seconds of unscaled
 * time measured in Update, so the countdown still runs with a zero time scale. StartGame must be
 * called first, since Pause does nothing while Started is false.
 */
using UnityEngine;
using UnityEngine.Events;

namespace TORVEVIK.UnityToolkit
{
    public class PauseController : MonoBehaviour
    {
        [SerializeField]
        private bool pauseInEditor;
        [SerializeField]
        private int resumingCountdown;
        [SerializeField]
        private bool autoResume;

        [HideInInspector]
        public UnityEvent onGamePaused;
        [HideInInspector]
        public UnityEvent onGameResuming;
        [HideInInspector]
        public UnityEvent onGameResumed;

        public bool Started { get; private set; }

        public bool Paused { get; private set; }

        public bool Resuming { get; private set; }

        private float resumingTime;
        public float ResumingRemainingTime
        {
            get
            {
                // Seconds left in the countdown, never below 0: a countdown of 3 begun at unscaled
                // time 10 gives 1.8 at 11.2 and 0 from 13 on.
                var delta = Time.unscaledTime - resumingTime;
                if (delta > resumingCountdown)
                {
                    return 0;
                }
                return resumingCountdown - delta;
            }
        }

        public void StartGame()
        {
            Resuming = false;
            Paused = false;
            Started = true;
        }

        public void StopGame()
        {
            Resuming = false;
            Started = false;
            Paused = false;
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            // In the editor, app pause events are ignored unless pauseInEditor is set.
            if (!pauseInEditor && Application.isEditor)
            {
                return;
            }

            bool pause = pauseInEditor || !Application.isEditor;

            // Returning to the app resumes automatically only when autoResume is set; otherwise
            // some caller must call Resume.
            if (pause && pauseStatus && !Paused && Started)
            {
                Pause();
            }
            else if (pause && !pauseStatus && Paused && Started && autoResume)
            {
                Resume();
            }
        }

        public void Pause()
        {
            if (enabled && Started)
            {
                Resuming = false;
                // Listeners run while Paused is still false.
                onGamePaused.Invoke();
                Paused = true;
            }
        }

        public void Resume()
        {
            // Resume checks neither Paused nor Started before starting the countdown or finishing.
            if (resumingCountdown > 0)
            {
                Resuming = true;
                onGameResuming.Invoke();
                resumingTime = Time.unscaledTime;
            }
            else
            {
                Resumed();
            }
        }

        public void Update()
        {
            if (Resuming)
            {
                // Resumed fires on the first frame after the full countdown has elapsed.
                float delta = Time.unscaledTime - resumingTime;
                if (delta > resumingCountdown)
                {
                    Resumed();
                }
            }
        }

        private void Resumed()
        {
            Resuming = false;
            onGameResumed.Invoke();
            Paused = false;
        }
    }
}
