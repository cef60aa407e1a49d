#if UNITY_EDITOR
using UnityEditor;
#endif
using UnityEngine;

namespace TORVEVIK.UnityToolkit
{
    [CreateAssetMenu(fileName = "Version", menuName = "TORVEVIK/New Version Data")]
    public class VersionData : ScriptableObject
    {
        public int VersionMajor;
        public int VersionMinor = 1;
        public int VersionBuild = 1;
        public int CloudBuildNumber = 0;

        public string Branch = "local";
        public string CommitId = "unknown";

        public int GetVersionCode()
        {
            return VersionMajor * 1000000 + VersionMinor * 1000 + VersionBuild;
        }

        public string GetVersionLongName()
        {
            return string.Format("{0}.{1}.{2}", VersionMajor, VersionMinor, VersionBuild);
        }

        public string GetVersionName()
        {
            return string.Format("{0}.{1}", VersionMajor, VersionMinor);
        }

        public string GetSourceVersion()
        {
            return string.Format("{0}-{1}", Branch, CommitId);
        }

        public string GetFullDebugVersion()
        {
            return string.Format("{0}.{1}.{2}-{3}-{4}-{5}", VersionMajor, VersionMinor, VersionBuild, CloudBuildNumber, Branch, CommitId);
        }
    }

    public static class VersionUtils
    {
        public static string VersionDataPath = "Version";

        public static VersionData GetVersionData()
        {
            return Resources.Load<VersionData>(VersionDataPath);
        }

        public static void SaveVersionData(VersionData version)
        {
            Debug.LogError("SaveVersionData should be called only in editor (nothing done outside editor)");
        }
    }
}
