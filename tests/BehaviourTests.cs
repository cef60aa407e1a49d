/*
 * Checks small toolkit behaviours by building them in the test scene, advancing it with Run or
 * Host.Step and reading their state, events and log lines. Time.timeScale and Application.isEditor
 * are changed within tests to tell scaled from unscaled clocks and player from editor handling,
 * and pooled objects are checked on reuse as well as first use.
 */
using TORVEVIK.UnityToolkit.Pooling;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace TORVEVIK.UnityToolkit.Tests
{
    public class BehaviourTests : SceneTest
    {
        [Fact]
        public void DelayedDestroyHandsItsObjectBackAfterItsDelayAndAfterReuse()
        {
            var prefab = new GameObject("Spark", typeof(PooledObject), typeof(DelayedDestroy));
            prefab.SetActive(false);
            prefab.GetComponent<DelayedDestroy>().delay = 0.5f;
            MakePools(new GameObject("Container").transform, prefab.GetComponent<PooledObject>(), 1);

            // The pool is given one instance, and the second pass checks that the delay also runs
            // on an object already handed back once.
            for (int use = 0; use < 2; use++)
            {
                var spark = PoolsManager.InstantiatePrefab(prefab.GetComponent<PooledObject>(), null, startActive: true);
                Run(0.25f);
                Assert.True(spark.Used);
                Run(0.25f);
                // At 0.5 s the object goes back to the pool instead of being destroyed: it is no
                // longer Used and is inactive.
                Assert.False(spark.Used || spark.gameObject.activeSelf);
            }
        }

        [Fact]
        public void DelayedDestroyCountsScaledOrUnscaledTime()
        {
            var scaled = Make<DelayedDestroy>("Scaled", d => d.delay = 0.5f);
            var unscaled = Make<DelayedDestroy>("Unscaled", d =>
            {
                d.delay = 0.5f;
                d.unscaledTime = true;
            });
            // With time stopped only the unscaled one counts down; == null is Unity's check for a
            // destroyed object.
            Time.timeScale = 0;
            Run(1);
            Assert.True(unscaled == null);
            Assert.False(scaled == null);
            Time.timeScale = 1;
            Run(0.75f);
            Assert.True(scaled == null);
        }

        [Fact]
        public void UniqueInstanceIsTheFirstToWake()
        {
            // The second RatingManager only logs a warning and stays alive; Instance keeps the
            // first to wake.
            var first = Make<RatingManager>("First");
            var second = Make<RatingManager>("Second");
            Assert.Same(first, RatingManager.Instance);
            Assert.True(Logged("Warning: There is more than one instance of type TORVEVIK.UnityToolkit.RatingManager"));
            Assert.False(second == null);
        }

        [Fact]
        public void ComponentsUtilsFindsOnTheObjectItsChildrenOrItsParents()
        {
            // Builds Parent (Canvas) above Obj (Image) above Child (Button), so searches from Obj
            // reach one level down and one level up.
            var parent = Make<Canvas>("Parent");
            var obj = Make<Image>("Obj", null, parent.transform);
            var child = Make<Button>("Child", null, obj.transform);

            Button button = null;
            Assert.True(obj.GetRequiredComponentInChildren(ref button));
            Assert.Same(child, button);
            Canvas canvas = null;
            Assert.True(obj.GetRequiredComponentInParent(ref canvas));
            Assert.Same(parent, canvas);
            Assert.Same(obj, obj.GetRequiredComponent<Image>());
            // The typed overload returns null when the component is missing on the object itself,
            // here a Canvas that only the parent has.
            Assert.Null(obj.GetRequiredComponent<Canvas>());

            var other = child.gameObject.AddComponent<Image>();
            // A ref already holding a live component is left as it is, even one on another object;
            // once that is destroyed, the lookup refills it from obj.
            Image kept = other;
            Assert.True(obj.GetRequiredComponent(ref kept));
            Assert.Same(other, kept);
            Object.DestroyImmediate(other);
            Assert.True(obj.GetRequiredComponent(ref kept));
            Assert.Same(obj, kept);
            Text missing = null;
            Assert.False(obj.GetRequiredComponentInChildren(ref missing));
        }

        [Fact]
        public void PauseControllerPausesAndResumes()
        {
            var pause = Make<PauseController>("Pause");
            int paused = 0;
            int resumed = 0;
            pause.onGamePaused.AddListener(() => paused++);
            pause.onGameResumed.AddListener(() => resumed++);

            // Pause before StartGame is ignored, so the counters end at one pause and one resume.
            pause.Pause();
            Assert.False(pause.Paused);
            pause.StartGame();
            pause.Pause();
            Assert.True(pause.Paused);
            pause.Resume();
            Assert.False(pause.Paused);
            Assert.Equal(1, paused);
            Assert.Equal(1, resumed);
        }

        [Fact]
        public void PauseControllerResumesAfterItsCountdown()
        {
            // A one-second countdown: Resume starts it and the game stays Paused while Resuming.
            // With time stopped it still runs, so 0.5 s leaves 0.5, and after 1.25 s it has ended
            // and reads 0.
            var pause = Make<PauseController>("Pause", p => Host.SetField(p, "resumingCountdown", 1));
            int resuming = 0;
            pause.onGameResuming.AddListener(() => resuming++);
            pause.StartGame();
            pause.Pause();
            pause.Resume();
            Assert.True(pause.Resuming && pause.Paused);
            Assert.Equal(1, resuming);
            Time.timeScale = 0;
            Run(0.5f);
            Assert.Equal(0.5f, pause.ResumingRemainingTime);
            Run(0.75f);
            Assert.False(pause.Resuming || pause.Paused);
            Assert.Equal(0, pause.ResumingRemainingTime);
        }

        [Fact]
        public void PauseControllerFollowsTheApplication()
        {
            // Both pause with the application, only the autoResume one resumes with it, and in the
            // editor the application pause is ignored.
            var auto = Make<PauseController>("Auto", p => Host.SetField(p, "autoResume", true));
            var manual = Make<PauseController>("Manual");
            auto.StartGame();
            manual.StartGame();
            Host.SendApplicationPause(true);
            Assert.True(auto.Paused && manual.Paused);
            Host.SendApplicationPause(false);
            Assert.False(auto.Paused);
            Assert.True(manual.Paused);

            var editor = Make<PauseController>("Editor");
            editor.StartGame();
            Application.isEditor = true;
            Host.SendApplicationPause(true);
            Assert.False(editor.Paused);
        }

        [Fact]
        public void DisableOnStartHidesItsObject()
        {
            var hidden = Make<DisableOnStart>("Hidden");
            Assert.True(hidden.gameObject.activeSelf);
            // The object stays active until the first step, when it switches itself off.
            Host.Step(0.1f);
            Assert.False(hidden.gameObject.activeSelf);
        }
    }
}
