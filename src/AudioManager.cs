/*
 * Controls audio group volumes and background music. Sound-effect and music groups are switched by
 * writing exposed AudioMixer parameters. One current music source is tracked so it can be stopped,
 * replaced instantly by PlayMusic, or cross-faded to a new source by a coroutine. The
 * crossFadeCoroutine and fadingOutSource fields let any new music request cut an unfinished fade
 * first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

namespace TORVEVIK.UnityToolkit
{
    public class AudioManager : MonoBehaviour
    {
        public AudioMixer mixer;

        public string sfxVolumeParamName;
        public string musicVolumeParamName;

        AudioSource currentMusicSource;

        IEnumerator crossFadeCoroutine;
        AudioSource fadingOutSource;

        void Awake()
        {
        }

        // should be called after the save was setup
        public void Setup(bool sfxEnabled, bool musicEnabled)
        {
            SetMusicEnabled(musicEnabled);
            SetSFXEnabled(sfxEnabled);
        }

        public void SetMusicEnabled(bool enabled)
        {
            SetGroupEnabled(musicVolumeParamName, enabled);
        }


        public void SetSFXEnabled(bool enabled)
        {
            SetGroupEnabled(sfxVolumeParamName, enabled);
        }

        void SetGroupEnabled(string paramName, bool enabled)
        {
            // Writes 0 dB when enabled and -100 dB when disabled, which is inaudible. The names
            // must match parameters exposed on the mixer.
            mixer.SetFloat(paramName, enabled ? 0 : -100);
        }

        public void StopCurrentMusic()
        {
            if (currentMusicSource != null)
            {
                currentMusicSource.Stop();
                currentMusicSource = null;
            }
        }

        public void PlayMusic(AudioSource source)
        {
            StopCrossFade();
            StopCurrentMusic();
            // Volume is reset because a cut cross-fade can leave this source at a partial level.
            source.volume = 1.0f;
            source.Play();
            currentMusicSource = source;
        }

        void StopCrossFade()
        {
            if (crossFadeCoroutine != null)
            {
                StopCoroutine(crossFadeCoroutine);
                crossFadeCoroutine = null;
                if (fadingOutSource != null)
                {
                    // Only the outgoing source is stopped here; the incoming one stays current at
                    // whatever volume the fade reached.
                    fadingOutSource.Stop();
                }
            }
        }

        public void CrossFadeMusic(AudioSource newSource, float duration)
        {
            StopCrossFade();
            // currentMusicSource may be null for the first track, and the coroutine checks each
            // source before touching it.
            fadingOutSource = currentMusicSource;
            crossFadeCoroutine = CrossFadeCoroutine(currentMusicSource, newSource, duration);
            currentMusicSource = newSource;
            StartCoroutine(crossFadeCoroutine);
        }

        IEnumerator CrossFadeCoroutine(AudioSource prevSource, AudioSource newSource, float duration)
        {
            if (newSource)
            {
                newSource.Play();
            }
            float t = 0;
            while (t < duration)
            {
                // Linear fade: at a quarter of duration, the old source is at 0.75 and the new one
                // at 0.25.
                float advance = (t / duration);
                if (prevSource)
                {
                    prevSource.volume = 1 - advance;
                }
                if (newSource)
                {
                    newSource.volume = advance;
                }
                yield return new WaitForEndOfFrame();
                t += Time.deltaTime;
            }
            if (newSource)
            {
                newSource.volume = 1;
            }
            if (prevSource)
            {
                prevSource.Stop();
            }
            crossFadeCoroutine = null;
            yield return null;
        }
    }
}
