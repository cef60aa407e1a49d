/*
 * Tracks achievement progress against a definition asset and reports completions. Subclasses
 * supply and save the AchievementsData, hook game events in ListenToEvents, and call IncrementType
 * or SetType with a condition value. Each definition whose conditionType equals that value is
 * advanced by Increment or Set, which clamp progress at targetCount and hand it to CheckDone. A
 * completion is reported to the optional social provider at 100 and raised on onAchievementDone.
 * Start requests a provider load, whose callback re-reports stored completions, and then calls
 * ListenToEvents.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace TORVEVIK.UnityToolkit.Achievements
{
    public abstract class AchievementsControllerBase<AchievementsDefType, AchievementDefType, ConditionType>
        : MonoBehaviour
        where AchievementsDefType : AchievementsDef<AchievementDefType, ConditionType>
        where AchievementDefType : AchievementDef<ConditionType>
        where ConditionType : struct
    {
        [SerializeField]
        protected AchievementsDefType definition;

        [SerializeField]
        private ISocialAchievementsProvider socialProvider;

        // ///////////////////////////////
        // Internal
        protected abstract AchievementsData GetAchievementsData();
        protected abstract void SaveAchievementsData();
        protected abstract void ListenToEvents();

        // ////////////////////////////
        // Public
        [Serializable]
        public class OnAchievementDone : UnityEngine.Events.UnityEvent<AchievementDefType>
        {
        }
        /// <summary>
        /// Created in code and kept out of serialization, so listeners are added at runtime and the
        /// event exists before Start.
        /// </summary>
        [NonSerialized]
        public OnAchievementDone onAchievementDone = new OnAchievementDone();
        


        private void Start()
        {
            if (socialProvider != null)
            {
                socialProvider.Load(OnSocialAchievementsLoaded);
            }
            ListenToEvents();
        }

        public AchievementDefType GetAchievementDef(string id)
        {
            // Matches on the internal id, not platformId, and returns null when no definition has
            // that id.
            return definition.achievements.Find(d => d.id == id);
        }

        public bool IsDone(AchievementDefType def, AchievementState state)
        {
            // With targetCount 0, a freshly created state with progress 0 already counts as done,
            // so Increment and Set leave it alone and never raise the event.
            return (state.progress >= def.targetCount);
        }


        public AchievementState GetState(AchievementDefType ach, bool create)
        {
            // With create false, a missing state comes back as null and nothing is added, which
            // ReportAll relies on. With create true, a zero-progress state is appended to the
            // shared list and persisted only when a caller later runs SaveAchievementsData.
            AchievementsData data = GetAchievementsData();
            AchievementState state = data.states.Find(achSt => achSt.id == ach.id);

            if (state == null && create)
            {
                state = new AchievementState();
                state.id = ach.id;
                data.states.Add(state);
            }
            return state;
        }

        public void UnlockAll()
        {
            foreach (AchievementDefType ach in definition.achievements)
            {
                Set(ach, ach.targetCount);
            }
            SaveAchievementsData();
        }

        // ////////////////////////////
        // Social

        void OnSocialAchievementsLoaded()
        {
            if (Application.isEditor)
            {
                CreateSocialAchievements();
            }
            // Re-sends every completed state already stored, so completions from earlier sessions
            // reach the platform again after each load.
            ReportAll();
        }

        // ////////////////////////////
        // Updates achievements

        protected void IncrementType(ConditionType type, int incCount)
        {
            foreach (AchievementDefType ach in definition.achievements)
            {
                if (ach.conditionType.Equals(type))
                {
                    Increment(ach, incCount);
                }
            }
            // Saved once after the loop, so several definitions sharing one condition cost a
            // single write.
            SaveAchievementsData();
        }

        void Increment(AchievementDefType ach, int inc)
        {
            AchievementState state = GetState(ach, true);
            if (!IsDone(ach, state))
            {
                // Example: targetCount 10, progress 8 and inc 5 give min(13, 10) = 10, which
                // CheckDone sees as done. Later increments are skipped by the IsDone guard, so the
                // event fires once.
                state.progress = Mathf.Min(state.progress + inc, ach.targetCount);
                CheckDone(ach, state);
            }
        }

        public void SetType(ConditionType type, int newValue)
        {
            foreach (AchievementDefType ach in definition.achievements)
            {
                if (ach.conditionType.Equals(type))
                {
                    Set(ach, newValue);
                }
            }
            SaveAchievementsData();
        }

        void Set(AchievementDefType ach, int value)
        {
            AchievementState state = GetState(ach, true);
            if (!IsDone(ach, state))
            {
                // This replaces progress rather than adding to it, so while the achievement is
                // open a smaller value lowers it. With target 10, a value of 12 stores 10 and
                // completes.
                state.progress = Mathf.Min(value, ach.targetCount);
                CheckDone(ach, state);
            }
        }

        void CheckDone(AchievementDefType def, AchievementState achState)
        {
            if (ReportIfDone(def, achState))
            {
                onAchievementDone.Invoke(def);
            }
        }

        bool ReportIfDone(AchievementDefType def, AchievementState achState)
        {
            // Returns true whenever progress has reached the target. Callers guard with IsDone, so
            // the event is raised only on the completing update, while ReportAll reuses this to
            // resend without raising it.
            if (IsDone(def, achState))
            {
                Debug.LogFormat("Achievement {0} done", achState.id);
                if (socialProvider != null)
                {
                    socialProvider.ReportAchievement(def.platformId, 100.0);
                }
                return true;
            }
            return false;
        }

        void ReportAll()
        {
            foreach (AchievementDefType ach in definition.achievements)
            {
                AchievementState state = GetState(ach, false);
                if (state != null)
                {
                    ReportIfDone(ach, state);
                }
            }
        }


        void CreateSocialAchievements()
        {
            foreach (AchievementDefType ach in definition.achievements)
            {
                IAchievement platformAch = Social.CreateAchievement();
                platformAch.id = ach.platformId;
            }
        }
    }
}
