using System;
using UnityEngine;

namespace TORVEVIK.UnityToolkit.Achievements
{
    /// <summary>
    /// The platform's achievements service, handed in by the game: Load calls back once the
    /// platform's achievements are known, and progress is reported in percent.
    /// </summary>
    public abstract class ISocialAchievementsProvider : MonoBehaviour
    {
        public abstract void Load(Action callback);
        public abstract void ReportAchievement(string id, double progress);
    }
}
