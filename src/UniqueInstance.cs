/*
 * Base for components meant to exist once per scene: the first instance to wake becomes the static
 * Instance for its type, and subclasses set themselves up in AwakeInstance.
 */
using UnityEngine;

namespace TORVEVIK.UnityToolkit
{
    public class UniqueInstance<T> : MonoBehaviour where T : UniqueInstance<T>
    {
        private static UniqueInstance<T> instance;
        public static T Instance
        {
            get
            {
                return (T)instance;
            }
        }

        public void Awake()
        {
            // Later instances only log a warning; they stay alive and still run AwakeInstance.
            if (instance != null)
            {
                Debug.LogWarning("There is more than one instance of type " + (typeof(T)));
            }
            else
            {
                instance = this;
            }

            AwakeInstance();
        }

        protected virtual void AwakeInstance()
        {
        }
    }
}
