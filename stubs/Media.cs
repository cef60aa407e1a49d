/*
 * Stand-in for Unity's animation, particles, audio and cameras, not the real engine: nothing is
 * drawn or heard; what would show or sound is written to the log.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        public void SetTrigger(string name)
        {
            Debug.Log("Animator " + this.name + ": trigger " + name);
        }
    }

    public class ParticleSystem : Component
    {
        public void Play()
        {
            Debug.Log("ParticleSystem " + name + ": play");
        }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    /// <summary>
    /// Linear between keys, held at the ends.
    /// </summary>
    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve() : this(new Keyframe[0])
        {
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public float Evaluate(float time)
        {
            if (keys.Length == 0)
            {
                return 0;
            }
            if (time <= keys[0].time)
            {
                return keys[0].value;
            }
            for (int i = 1; i < keys.Length; i++)
            {
                if (time < keys[i].time)
                {
                    var a = keys[i - 1];
                    var b = keys[i];
                    return a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time);
                }
            }
            return keys[keys.Length - 1].value;
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    /// <summary>
    /// Plays from Play until the clip's length has passed in Time.time, or until Stop.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        public float volume = 1;
        public float pitch = 1;
        public float spatialBlend;
        public bool playOnAwake = true;

        private float endTime = -1;

        public bool isPlaying
        {
            get
            {
                return clip != null && Time.time < endTime;
            }
        }

        public void Play()
        {
            Debug.Log("AudioSource " + name + ": play " + (clip != null ? clip.name : "nothing"));
            endTime = Time.time + (clip != null ? clip.length : 0);
        }

        public void Stop()
        {
            endTime = -1;
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public float aspect = 16f / 9;

        /// <summary>
        /// The first enabled camera in the scene.
        /// </summary>
        public static Camera main
        {
            get
            {
                // Any camera on an active object qualifies, whatever its tag, unlike Unity, which
                // returns only an enabled camera tagged MainCamera.
                return Host.objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
            }
        }

        /// <summary>
        /// For a perspective camera that looks along +z; z is the distance in front of it.
        /// </summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            // Only the offset from the camera's position is used and its rotation is ignored,
            // unlike Unity, which applies the camera's rotation.
            var d = position - transform.position;
            float halfHeight = d.z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector3(0.5f + d.x / (2 * halfHeight * aspect), 0.5f + d.y / (2 * halfHeight), d.z);
        }
    }

    public class Canvas : Behaviour
    {
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
    }

    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            // Any name is stored and true returned, unlike Unity, where SetFloat returns false for
            // a parameter the mixer does not expose.
            parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            return parameters.TryGetValue(name, out value);
        }
    }
}
