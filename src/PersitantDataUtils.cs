/*
 * Reads, writes and deletes JSON files under the app's persistent data folder, converting objects
 * with JsonUtility. Bad JSON and failed writes are logged and reported rather than thrown, while
 * File.ReadAllText and File.Delete sit outside any try block, so their errors reach the caller.
 */
using System;
using System.IO;
using UnityEngine;

namespace TORVEVIK.UnityToolkit
{
    public static class PersitantDataUtils
    {
        public static string GetFullPersitantPath(string subPath)
        {
            // subPath is joined with a forward slash and may hold subfolders; saving into a folder
            // that does not exist fails and is only logged.
            return Application.persistentDataPath + "/" + subPath;
        }

        public static bool LoadData<T>(string subPath, out T obj)
        {
            string finalPath = GetFullPersitantPath(subPath);
            Debug.Log("Loading " + finalPath);
            if (File.Exists(finalPath))
            {
                string data =  File.ReadAllText(finalPath);
                try
                {
                    // Bad JSON is logged and reported as false, with obj left at its default.
                    obj = JsonUtility.FromJson<T>(data);
                    return true;
                }
                catch (Exception e)
                {
                    Debug.LogException(e, null);
                    obj = default(T);
                    return false;
                }
            }

            // A missing file also yields false and default, which SavedDataController treats as
            // the cue to create initial data.
            obj = default(T);
            return false;
        }

        public static void SaveData<T>(string subPath, T obj)
        {
            string data = JsonUtility.ToJson(obj);

            string finalPath = GetFullPersitantPath(subPath);
            try
            {
                File.WriteAllText(finalPath, data);
            }
            catch (Exception e)
            {
                Debug.LogException(e, null);
            }
        }

        public static void RemoveData(string subPath)
        {
            string finalPath = GetFullPersitantPath(subPath);
            if (File.Exists(finalPath))
            {
                File.Delete(finalPath);
            }
        }
    }
}
