/*
 * Tests for the effect, sound, music, UI motion, camera-facing, frame-rate and text-label
 * components. They advance time with Host.Step in 0.25 s frames and read back the log lines
 * written as objects play. FX tests build a pooled prefab with an animator, particle system and
 * sound, then check that a played copy is placed, parented and triggered. SFX tests check naming,
 * parenting and destruction when the clip ends, and AudioManager tests check mixer volumes, music
 * switching and cross-fading. UIMoveToTarget is checked through a path recorded frame by frame
 * across two pooled reuses.
 */
using System.Collections.Generic;
using TMPro;
using TORVEVIK.UnityToolkit.Pooling;
using TORVEVIK.UnityToolkit.UI;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

namespace TORVEVIK.UnityToolkit.Tests
{
    public class EffectsTests : SceneTest
    {
        /// <summary>
        /// A unit quaternion (0.6² + 0.8² = 1) turning about the Y axis, used as a non-trivial
        /// rotation that played copies must reproduce.
        /// </summary>
        private static readonly Quaternion turned = new Quaternion(0, 0.6f, 0, 0.8f);

        private static AudioClip Clip(string name, float seconds)
        {
            // Builds a mono clip at 44100 Hz with seconds × 44100 samples, so Clip("bang", 1)
            // lasts one second and Clip("bang", 0.5f) half a second. The tests rely on these
            // lengths to know when a sound stops.
            return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
        }

        private static void AssertRotation(Quaternion expected, Quaternion actual)
        {
            // Compares the four components within 1e-4, because a rotation copied through
            // transforms can differ from the input in its last float bits.
            Assert.Equal(new[] { expected.x, expected.y, expected.z, expected.w }, new[] { actual.x, actual.y, actual.z, actual.w }, new FloatComparer());
        }

        private class FloatComparer : IEqualityComparer<float>
        {
            public bool Equals(float a, float b)
            {
                return System.Math.Abs(a - b) < 1e-4;
            }

            public int GetHashCode(float f)
            {
                // Every float hashes to 0, so values equal within the tolerance never land in
                // different buckets and Equals alone decides.
                return 0;
            }
        }

        /// <summary>
        /// The camera animator is wired into FXCamAnimator by reflection. The prefab is kept
        /// inactive and registered with an empty pool, so the first played copy is created on
        /// demand and named Boom_0.
        /// </summary>
        [Fact]
        public void FxPlaysACopyAtTheSpawnerWithItsAnimationParticlesSoundAndCamera()
        {
            var camera = Make<Camera>("MainCamera", c => c.gameObject.AddComponent<Animator>());
            camera.gameObject.AddComponent<FXCamAnimator>();
            Host.SetField(camera.GetComponent<FXCamAnimator>(), "animator", camera.GetComponent<Animator>());
            var prefab = new GameObject("Boom", typeof(PooledObject), typeof(Animator), typeof(ParticleSystem), typeof(FX));
            prefab.SetActive(false);
            var fx = prefab.GetComponent<FX>();
            fx.animator = prefab.GetComponent<Animator>();
            fx.particles = prefab.GetComponent<ParticleSystem>();
            fx.soundFx.clip = Clip("bang", 1);
            fx.cameraTrigger = "Shake";
            fx.defaultSpawningCont = new GameObject("Default").transform;
            MakePools(new GameObject("Container").transform, prefab.GetComponent<PooledObject>(), 0);
            var spawner = new GameObject("Spawner").transform;
            spawner.position = new Vector3(1, 2, 3);
            spawner.rotation = turned;

            var played = fx.PlayInstance(spawner);
            Assert.Equal("Boom_0", played.name);
            Assert.True(played.gameObject.activeInHierarchy);
            Assert.Equal(spawner.position, played.transform.position);
            AssertRotation(turned, played.transform.rotation);
            Assert.True(Logged("Animator Boom_0: trigger Play"));
            Assert.True(Logged("ParticleSystem Boom_0: play"));
            Assert.True(Logged("AudioSource SFX_bang: play bang"));
            Assert.True(Logged("Animator MainCamera: trigger Shake"));
            Assert.Equal("SFX_bang", played.SfxInstance.name);
            Assert.True(played.SfxInstance.audioSource.isPlaying);

            // PlayNow is expected to spawn under defaultSpawningCont. TryPlayInstance with a null
            // FX must not throw, and the non-null call adds a second FX under the spawner next to
            // the one played above.
            fx.PlayNow();
            Assert.NotNull(fx.defaultSpawningCont.GetComponentInChildren<FX>());
            FX.TryPlayInstance(null, spawner);
            FX.TryPlayInstance(fx, spawner);
            Assert.Equal(2, spawner.GetComponentsInChildren<FX>().Length);

            // With no default container, the copy is expected to be parented to the spawner passed
            // as the second argument.
            fx.defaultSpawningCont = null;
            Assert.Same(spawner, fx.PlayInstance(null, spawner).transform.parent);
        }

        /// <summary>
        /// The 0.5 s clip is still playing after 0.25 s, and its instance is destroyed after two
        /// more 0.25 s frames. Comparing with == null relies on Unity's overloaded equality for
        /// destroyed objects. An SFX with no clip is named SFX_noclip and is gone after a single
        /// frame.
        /// </summary>
        [Fact]
        public void SfxPlaysADefaultInstanceThatEndsWithItsClip()
        {
            var parent = new GameObject("Parent").transform;
            parent.position = new Vector3(2, 0, 0);
            var group = new AudioMixerGroup();
            var sfx = new SFX { clip = Clip("bang", 0.5f), group = group };

            var instance = sfx.Play(parent);
            Assert.Equal("SFX_bang", instance.name);
            Assert.Same(parent, instance.transform.parent);
            Assert.Equal(parent.position, instance.transform.position);
            Assert.Same(sfx.clip, instance.audioSource.clip);
            Assert.Same(group, instance.audioSource.outputAudioMixerGroup);
            Host.Step(0.25f);
            Assert.True(instance.audioSource.isPlaying);
            Run(0.5f);
            Assert.True(instance == null);

            var silent = new SFX().Play(parent);
            Assert.Equal("SFX_noclip", silent.name);
            Host.Step(0.25f);
            Assert.True(silent == null);
        }

        [Fact]
        public void SfxCopiesItsCustomPrefabAndInstancesShiftPitch()
        {
            // The custom prefab turns off autoDestroyOnEnd, so the copy outlives its 0.25 s clip
            // during Run(1). The prefab's own AudioSource must stay without a clip, which shows
            // the copy got its own source.
            var prefab = new GameObject("Custom", typeof(AudioSource), typeof(SFXInstance)).GetComponent<SFXInstance>();
            prefab.autoDestroyOnEnd = false;
            var instance = new SFX { customPrefab = prefab, clip = Clip("ding", 0.25f) }.Play(new GameObject("Parent").transform);
            Assert.Equal("SFX_ding", instance.name);
            Assert.NotSame(prefab.audioSource, instance.audioSource);
            Assert.Same(instance.GetComponent<AudioSource>(), instance.audioSource);
            Assert.Null(prefab.audioSource.clip);
            Run(1);
            Assert.False(instance == null);

            // The expected pitches are powers of 1.06: index 3 of majorScale gives 1.06^5, index 8
            // gives 1.06^14, and index 7 of majorScaleLoop gives 1.
            instance.RisingPitchShiftingScale(SFXInstance.majorScale, 3);
            Assert.Equal(System.Math.Pow(1.06, 5), instance.audioSource.pitch, 4);
            instance.RisingPitchShiftingScale(SFXInstance.majorScale, 8);
            Assert.Equal(System.Math.Pow(1.06, 14), instance.audioSource.pitch, 4);
            instance.RisingPitchShiftingScale(SFXInstance.majorScaleLoop, 7);
            Assert.Equal(1, instance.audioSource.pitch, 4);

            // With autoDestroyOnEnd turned back on, disabling the component is expected to destroy
            // the instance within one frame.
            instance.autoDestroyOnEnd = true;
            instance.enabled = false;
            Host.Step(0.25f);
            Assert.True(instance == null);
        }

        [Fact]
        public void AudioManagerSwitchesGroupsAndPlaysMusic()
        {
            var mixer = new AudioMixer();
            var audio = Make<AudioManager>("Audio", a =>
            {
                a.mixer = mixer;
                a.sfxVolumeParamName = "sfx";
                a.musicVolumeParamName = "music";
            });
            // Setup(false, true) is expected to write -100 to the sfx parameter and 0 to the music
            // parameter. Enabling SFX afterwards raises sfx to 0.
            audio.Setup(false, true);
            Assert.True(mixer.GetFloat("sfx", out float sfx));
            Assert.True(mixer.GetFloat("music", out float music));
            Assert.Equal(-100, sfx);
            Assert.Equal(0, music);
            audio.SetSFXEnabled(true);
            mixer.GetFloat("sfx", out sfx);
            Assert.Equal(0, sfx);

            var first = audio.gameObject.AddComponent<AudioSource>();
            var second = new GameObject("Second").AddComponent<AudioSource>();
            first.clip = second.clip = Clip("theme", 10);
            // The half volume is set to check that PlayMusic resets the source volume to 1.
            // Playing a second source then stops the first.
            first.volume = 0.5f;
            audio.PlayMusic(first);
            Assert.True(first.isPlaying);
            Assert.Equal(1, first.volume);
            audio.PlayMusic(second);
            Assert.False(first.isPlaying);
            Assert.True(second.isPlaying);
            audio.StopCurrentMusic();
            Assert.False(second.isPlaying);
        }

        [Fact]
        public void AudioManagerCrossFadesMusic()
        {
            var audio = Make<AudioManager>("Audio");
            var first = audio.gameObject.AddComponent<AudioSource>();
            var second = new GameObject("Second").AddComponent<AudioSource>();
            first.clip = second.clip = Clip("theme", 10);
            audio.PlayMusic(first);
            // Fading over 1 s starts the new source at volume 0. After 0.5 s both sources are
            // expected at 0.5, and after the full second the old one has stopped.
            audio.CrossFadeMusic(second, 1);
            Assert.True(second.isPlaying);
            Assert.Equal(0, second.volume);
            Run(0.5f);
            Assert.Equal(0.5f, first.volume);
            Assert.Equal(0.5f, second.volume);
            Run(0.5f);
            Assert.False(first.isPlaying);
            Assert.True(second.isPlaying);

            // A fade interrupted at its midpoint by PlayMusic is expected to end at once: the
            // fading-out source stops and the chosen one plays at full volume.
            audio.CrossFadeMusic(first, 1);
            Run(0.5f);
            audio.PlayMusic(first);
            Assert.False(second.isPlaying);
            Assert.Equal(1, first.volume);
        }

        [Fact]
        public void UIMoveToTargetSlidesAfterItsDelayThenGoesBackToThePool()
        {
            // The target is at (100, 50) and the animation lasts 1 s. X follows a linear curve
            // over the full second while y reaches its end at 0.5 s, so the sample (50, 50) is the
            // midpoint of the move and (100, 50) its end.
            var target = new GameObject("Counter", typeof(RectTransform)).transform;
            target.localPosition = new Vector3(100, 50, 0);
            var prefab = new GameObject("Popup", typeof(RectTransform), typeof(PooledObject));
            prefab.SetActive(false);
            var mover = prefab.AddComponent<UIMoveToTarget>();
            Host.SetField(mover, "target", target);
            Host.SetField(mover, "animDuration", 1f);
            Host.SetField(mover, "xCurve", new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1)));
            Host.SetField(mover, "yCurve", new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1)));
            Host.SetField(mover, "destroyOnEnd", true);
            MakePools(new GameObject("Container").transform, prefab.GetComponent<PooledObject>(), 0);

            var path = new List<Vector2>();
            RectTransform popup = null;
            // Each run takes a copy from the pool and records seven 0.25 s frames, 1.75 s in all,
            // covering the move and the release. destroyOnEnd sends the copy back to the pool, so
            // the second run reuses it and must trace the identical path.
            for (int run = 0; run < 2; ++run)
            {
                popup = PoolsManager.InstantiatePrefab(prefab.GetComponent<RectTransform>(), null, startActive: true);
                popup.anchoredPosition = new Vector2(0, 0);
                for (int frame = 0; frame < 7; ++frame)
                {
                    Host.Step(0.25f);
                    path.Add(popup.anchoredPosition);
                }
                Assert.False(popup.GetComponent<PooledObject>().Used);
            }
            Assert.Equal(path.GetRange(0, 7), path.GetRange(7, 7));
            Assert.Contains(new Vector2(50, 50), path);
            Assert.Contains(new Vector2(100, 50), path);

            // The same pooled copy is set to wait 0.5 s and not start on its own, so two seconds
            // pass with no movement until StartMove. It then holds still through the delay,
            // reaches the midpoint and then the end, and is released one frame later.
            mover = popup.GetComponent<UIMoveToTarget>();
            mover.initialDelay = 0.5f;
            Host.SetField(mover, "autoStart", false);
            Assert.Same(popup, PoolsManager.InstantiatePrefab(prefab.GetComponent<RectTransform>(), null, startActive: true));
            popup.anchoredPosition = new Vector2(0, 0);
            Run(2);
            Assert.Equal(new Vector2(0, 0), popup.anchoredPosition);
            mover.StartMove();
            Run(0.5f);
            Assert.Equal(new Vector2(0, 0), popup.anchoredPosition);
            Host.Step(0.25f);
            Assert.Equal(new Vector2(50, 50), popup.anchoredPosition);
            Run(0.5f);
            Assert.Equal(new Vector2(100, 50), popup.anchoredPosition);
            Assert.True(popup.GetComponent<PooledObject>().Used);
            Host.Step(0.25f);
            Assert.False(popup.GetComponent<PooledObject>().Used);
        }

        [Fact]
        public void FacingCameraTurnsToTheCamera()
        {
            var camera = Make<Camera>("MainCamera");
            camera.transform.rotation = turned;
            var facing = Make<FacingCamera>("Label");
            // After one frame the label is expected to carry exactly the camera's rotation.
            Host.Step(0.1f);
            Assert.Equal(turned, facing.transform.rotation);
        }

        [Fact]
        public void FpsCounterStartsHiddenAndShowsTheAverageFrameRate()
        {
            // Only the counter that targets a text has a label to check, and it starts hidden. The
            // other sets startVisible and starts shown. Toggling both makes the hidden one
            // visible.
            var text = Make<TextWrapper>("Text", w => new GameObject("Label", typeof(Text)).transform.SetParent(w.transform));
            var counter = Make<FpsCounter>("Fps", f => f.targetText = text);
            var visible = Make<FpsCounter>("Visible", f => f.startVisible = true);
            Host.Step(0.25f);
            Assert.False(counter.gameObject.activeSelf);
            Assert.True(visible.gameObject.activeSelf);
            visible.ToggleVisibility();
            counter.ToggleVisibility();
            Assert.True(counter.gameObject.activeSelf);
            // No text is expected after a second at time scale 1. After one 0.25 s frame at time
            // scale 0 the text reads "4", which is 1 / 0.25.
            Run(1);
            Assert.Null(text.text);
            Time.timeScale = 0;
            Host.Step(0.25f);
            Assert.Equal("4", text.GetComponentInChildren<Text>().text);
        }

        [Fact]
        public void TextWrapperSendsItsTextToEveryActiveLabel()
        {
            // The two active labels, one of each kind, receive the text, while the inactive one
            // keeps its empty string.
            var wrapper = Make<TextWrapper>("Wrapper", w =>
            {
                new GameObject("Ui", typeof(Text)).transform.SetParent(w.transform);
                new GameObject("Tmp", typeof(TextMeshProUGUI)).transform.SetParent(w.transform);
                var hidden = new GameObject("Hidden", typeof(Text));
                hidden.SetActive(false);
                hidden.transform.SetParent(w.transform);
            });
            wrapper.text = "hello";
            Assert.Equal("hello", wrapper.GetComponentInChildren<Text>().text);
            Assert.Equal("hello", wrapper.GetComponentInChildren<TextMeshProUGUI>().text);
            Assert.Equal("", wrapper.GetComponentsInChildren<Text>(true)[1].text);

            var chosen = new GameObject("Chosen", typeof(Text)).GetComponent<Text>();
            var manual = Make<TextWrapper>("Manual", w =>
            {
                // With autoFind off, only the label assigned through uiTexts is updated, and the
                // child label is left empty.
                Host.SetField(w, "autoFind", false);
                w.uiTexts = new[] { chosen };
                new GameObject("Ignored", typeof(Text)).transform.SetParent(w.transform);
            });
            manual.text = "set";
            Assert.Equal("set", chosen.text);
            Assert.Equal("", manual.GetComponentInChildren<Text>().text);
        }
    }
}
