/*
 * Opens the store rating page for the running platform, taking the URL from a RatingConf asset
 * that lists one URL per platform; the single scene instance is reached through UniqueInstance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TORVEVIK.UnityToolkit
{
    [CreateAssetMenu(fileName = "locale_def", menuName = "TORVEVIK/Rating conf")]
    public class RatingConf : ScriptableObject
    {
        public List<RatingPlatformConf> platformsConf;
    }

    [Serializable]
    public class RatingPlatformConf
    {
        public RuntimePlatform platform;
        public string ratingUrl;
    }

    public class RatingManager : UniqueInstance<RatingManager>
    {
        [SerializeField]
        private RatingConf conf;

        public bool OpenRating()
        {
            // The first entry whose platform equals Application.platform wins, so later entries
            // for the same platform are never used.
            RatingPlatformConf platformConf = conf.platformsConf.Find((rpc) => rpc.platform == Application.platform);
            if (platformConf != null)
            {
                Application.OpenURL(platformConf.ratingUrl);
                return true;
            }
            Debug.LogError("OpenRating called but no conf defined for current platform.");
            return false;
        }

        /// <summary>
        /// Static entry point that only logs an error when no manager is in the scene; the success
        /// flag from OpenRating is dropped.
        /// </summary>
        public static void TryOpenRating()
        {
            if(RatingManager.Instance == null)
            {
                Debug.LogError("TryOpenRating but there is not RatingManager instance in the scene.");
                return;
            }

            RatingManager.Instance.OpenRating();
        }
    }
}
