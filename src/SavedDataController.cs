using System;
using UnityEngine;
using UnityEngine.Events;

namespace TORVEVIK.UnityToolkit
{
    /// <summary>
    /// Base for a component that owns one saved data object, loaded lazily from dataPath on first
    /// access to SavedData and written back as JSON on each SaveData; subclasses only supply the
    /// starting values used when no valid file exists.
    /// </summary>
    public abstract class SavedDataController<DataType> : MonoBehaviour where DataType : class, new()
    {
        [SerializeField]
        private string dataPath;

        private DataType savedData;
        public DataType SavedData
        {
            get
            {
                if (savedData == null)
                {
                    savedData = LoadData();
                }
                return savedData;
            }
            private set
            {
                savedData = value;
            }
        }

        public UnityEvent onStoredPlayerDataUpdated = new UnityEvent();

        private DataType LoadData()
        {
            DataType data;
            if (!PersitantDataUtils.LoadData(dataPath, out data))
            {
                data = GetInitialData();
                // The field must be set before SaveData because SaveData reads SavedData; left
                // null, the getter would call LoadData again.
                savedData = data;
                SaveData();
            }

            return data;
        }

        private DataType GetInitialData()
        {
            DataType data = new DataType();
            FillInitialData(data);
            return data;
        }

        protected abstract void FillInitialData(DataType initialData);

        /// <summary>
        /// Listeners are told first and their exceptions are only logged, so a failing listener
        /// never stops the write.
        /// </summary>
        public void SaveData()
        {
            try
            {
                onStoredPlayerDataUpdated.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            PersitantDataUtils.SaveData(dataPath, SavedData);
        }

        public void ResetData()
        {
            // Fresh defaults replace the current data and overwrite the file at once.
            SavedData = GetInitialData();
            SaveData();
        }
    }
}
