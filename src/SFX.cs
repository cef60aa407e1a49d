/*
 * Serializable sound-effect description that spawns and plays an SFXInstance. The instance comes
 * from customPrefab when one is assigned, otherwise from a generated GameObject. The clip and
 * mixer group override the prefab's own values only when set.
 */
using UnityEngine;
using UnityEngine.Audio;

namespace TORVEVIK.UnityToolkit
{
    [System.Serializable]
    public class SFX 
    {
        public SFXInstance customPrefab;
        public AudioClip clip;
        public AudioMixerGroup group;

        public SFXInstance Play(Transform parent)
        {   
            SFXInstance instance = Instanciate(parent);
            if (clip != null)
            {
                instance.audioSource.clip = clip;
            }
            if (group != null)
            {
                instance.audioSource.outputAudioMixerGroup = group;
            }
            // The name reflects whichever clip ended up on the source, including one that came
            // from the prefab.
            if (instance.audioSource.clip != null)
            {
                instance.name = "SFX_" + instance.audioSource.clip.name;
            }
            else
            {
                instance.name = "SFX_noclip";
            }
            instance.audioSource.Play();
            return instance;
        }

        SFXInstance Instanciate(Transform parent)
        {
            SFXInstance instance;
            if (customPrefab != null && !customPrefab.Equals(null))
            {
                instance = MonoBehaviour.Instantiate(customPrefab);
            }
            else
            {
                instance = createDefaultInstance();
            }

            instance.gameObject.transform.parent = parent;
            // Zeroing the local position after parenting puts the sound at the parent's origin.
            instance.gameObject.transform.localPosition = Vector3.zero;
            return instance;
        }

        SFXInstance createDefaultInstance()
        {
            var obj = new GameObject();

            var aSource = obj.AddComponent<AudioSource>();
            // Default sounds are fully 2D and destroy themselves through SFXInstance once playback
            // ends.
            aSource.spatialBlend = 0.0f;
            aSource.playOnAwake = true;

            SFXInstance instance = obj.AddComponent<SFXInstance>();
            instance.autoDestroyOnEnd = true;
            instance.audioSource = aSource;

            return instance;
        }
    }
}
