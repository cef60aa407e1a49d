/*
 * Exercises the generic achievements controller through a game-side subclass that keeps its data
 * in memory, counts saves and notes when it starts listening. Each test builds three achievements:
 * two on kills with targets 3 and 5, and one on levels with target 2. It puts them and an optional
 * social provider into private fields before the controller wakes, then lets one frame pass.
 * Progress is then driven by counting, setting or unlocking, and completions reach a list through
 * onAchievementDone in the order they happen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TORVEVIK.UnityToolkit.Achievements;
using UnityEngine;
using Xunit;

namespace TORVEVIK.UnityToolkit.Tests
{
    public enum Condition
    {
        Kills,
        Levels
    }

    [Serializable]
    public class GameAchievementDef : AchievementDef<Condition>
    {
    }

    public class GameAchievementsDef : AchievementsDef<GameAchievementDef, Condition>
    {
    }

    /// <summary>
    /// The game's part: its data kept in memory and the events it counts.
    /// </summary>
    public class GameAchievements : AchievementsControllerBase<GameAchievementsDef, GameAchievementDef, Condition>
    {
        public AchievementsData data = new AchievementsData();
        /// <summary>
        /// Counts SaveAchievementsData calls, so a test can check how many operations persisted.
        /// </summary>
        public int saves;
        public bool listening;

        protected override AchievementsData GetAchievementsData()
        {
            return data;
        }

        protected override void SaveAchievementsData()
        {
            saves++;
        }

        protected override void ListenToEvents()
        {
            listening = true;
        }

        /// <summary>
        /// Makes the protected IncrementType callable from tests; it adds to every achievement of
        /// that condition, as both kill achievements rise together below.
        /// </summary>
        public void Count(Condition condition, int count)
        {
            IncrementType(condition, count);
        }
    }

    public class RecordingProvider : ISocialAchievementsProvider
    {
        public List<string> reports = new List<string>();

        public override void Load(Action callback)
        {
            callback();
        }

        /// <summary>
        /// Kept as platform id, colon, progress, so a done achievement reads like p_kill3:100.
        /// </summary>
        public override void ReportAchievement(string id, double progress)
        {
            reports.Add(id + ":" + progress);
        }
    }

    public class AchievementsTests : SceneTest
    {
        private readonly List<string> done = new List<string>();

        private static GameAchievementDef Def(string id, Condition condition, int targetCount)
        {
            return new GameAchievementDef { id = id, platformId = "p_" + id, conditionType = condition, targetCount = targetCount };
        }

        /// <summary>
        /// The step matters: the tests expect listening to be on, and reports for already done
        /// states to have gone out, as soon as this returns.
        /// </summary>
        private GameAchievements MakeAchievements(ISocialAchievementsProvider provider = null, params AchievementState[] states)
        {
            var definition = ScriptableObject.CreateInstance<GameAchievementsDef>();
            definition.achievements.AddRange(new[] { Def("kill3", Condition.Kills, 3), Def("kill5", Condition.Kills, 5), Def("level2", Condition.Levels, 2) });
            var achievements = Make<GameAchievements>("Achievements", a =>
            {
                Host.SetField(a, "definition", definition);
                Host.SetField(a, "socialProvider", provider);
                a.data.states.AddRange(states);
            });
            achievements.onAchievementDone.AddListener(def => done.Add(def.id));
            Host.Step(0.1f);
            return achievements;
        }

        [Fact]
        public void IncrementingAConditionCompletesItsAchievementsOnce()
        {
            var achievements = MakeAchievements();
            Assert.True(achievements.listening);
            var kill3 = achievements.GetAchievementDef("kill3");
            Assert.Equal(3, kill3.targetCount);
            Assert.Null(achievements.GetState(kill3, false));

            // Two kills put kill3 and kill5 at 2; the second count reaches 4, which completes
            // kill3 with its progress held at its target of 3, while kill5 finishes only on the
            // third count, at 6.
            achievements.Count(Condition.Kills, 2);
            Assert.Equal(2, achievements.GetState(achievements.GetAchievementDef("kill5"), false).progress);
            Assert.Empty(done);
            achievements.Count(Condition.Kills, 2);
            Assert.Equal(new[] { "kill3" }, done);
            Assert.Equal(3, achievements.GetState(kill3, false).progress);
            Assert.True(achievements.IsDone(kill3, achievements.GetState(kill3, false)));
            achievements.Count(Condition.Kills, 2);
            Assert.Equal(new[] { "kill3", "kill5" }, done);
            // One save for each of the three Count calls.
            Assert.Equal(3, achievements.saves);
            // With false no state is made, so the untouched level2 has none; true creates one.
            Assert.Null(achievements.GetState(achievements.GetAchievementDef("level2"), false));
            Assert.NotNull(achievements.GetState(achievements.GetAchievementDef("level2"), true));
        }

        [Fact]
        public void SetTypeAndUnlockAllSetProgress()
        {
            var achievements = MakeAchievements();
            // Setting kills to 4 completes kill3 only; UnlockAll then completes the other two
            // without repeating kill3, and each of the two calls saves once.
            achievements.SetType(Condition.Kills, 4);
            Assert.Equal(new[] { "kill3" }, done);
            Assert.Equal(4, achievements.data.states.Single(s => s.id == "kill5").progress);
            achievements.UnlockAll();
            Assert.Equal(new[] { "kill3", "kill5", "level2" }, done);
            Assert.Equal(2, achievements.saves);
        }

        [Fact]
        public void SocialProviderHearsOfDoneAchievements()
        {
            var provider = Make<RecordingProvider>("Social");
            // kill3 starts done and kill5 at 1 of 5; at start only the done one is reported, at
            // 100, and outside the editor no platform achievement is created.
            var achievements = MakeAchievements(provider, new AchievementState { id = "kill3", progress = 3 }, new AchievementState { id = "kill5", progress = 1 });
            Assert.Equal(new[] { "p_kill3:100" }, provider.reports.ToArray());
            Assert.False(Logged("Social achievement created"));

            achievements.Count(Condition.Levels, 2);
            Assert.Equal(new[] { "p_kill3:100", "p_level2:100" }, provider.reports.ToArray());

            Host.Reset();
            Application.isEditor = true;
            // In the editor the new controller creates platform achievements through Social, whose
            // stub logs each platform id.
            MakeAchievements(Make<RecordingProvider>("Social"));
            Assert.True(Logged("Social achievement created: p_kill3") && Logged("Social achievement created: p_level2"));
        }
    }
}
