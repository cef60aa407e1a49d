/*
 * Serializable save payload holding one progress entry per achievement id; entries are created on
 * demand.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TORVEVIK.UnityToolkit.Achievements {

    [Serializable]
    public class AchievementsData
    {
        public List<AchievementState> states = new List<AchievementState>();
    }

    [Serializable]
    public class AchievementState
    {
        public string id;
        public int progress = 0;
    }

}
