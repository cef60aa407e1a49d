/*
 * Definition asset: a ScriptableObject list of achievements, each pairing an internal id and a
 * platform id with the condition value it counts and the progress target that completes it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TORVEVIK.UnityToolkit.Achievements
{
    public class AchievementsDef<AchievementDefType, ConditionType> : ScriptableObject
        where AchievementDefType : AchievementDef<ConditionType>
        where ConditionType : struct
        {
        public List<AchievementDefType> achievements;
    }

    [Serializable]
    public class AchievementDef<ConditionType>
        where ConditionType : struct
    {
        public string id;
        public string platformId;
        public ConditionType conditionType;
        public int targetCount = 0;
    }
}
