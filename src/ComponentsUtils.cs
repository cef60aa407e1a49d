/*
 * Extension helpers that fill a component reference only when it is not already set, searching the
 * object itself, its children or its parents, and report whether a component is now held.
 */
using UnityEngine;

namespace TORVEVIK.UnityToolkit
{
    public static class ComponentsUtils
    {
        public static bool GetRequiredComponentInChildren<ComponentToFind>(this Component parent, ref ComponentToFind componentToFind)
        {
            if (componentToFind != null)
            {
                return true;
            }

            componentToFind = parent.GetComponentInChildren<ComponentToFind>();
            return componentToFind != null;
        }

        public static bool GetRequiredComponentInParent<ComponentToFind>(this Component parent, ref ComponentToFind componentToFind)
        {
            if (componentToFind != null)
            {
                return true;
            }

            componentToFind = parent.GetComponentInParent<ComponentToFind>();
            return componentToFind != null;
        }

        public static bool GetRequiredComponent<ComponentToFind>(this Component parent, ref ComponentToFind componentToFind)
        {
            // Equals(null) also catches a Unity object that has been destroyed while the reference
            // is still non-null, so such a reference is looked up again.
            if (componentToFind != null && !componentToFind.Equals(null))
            {
                return true;
            }

            componentToFind = GetRequiredComponent<ComponentToFind>(parent);
            return (componentToFind != null);
        }

        public static ComponentToFind GetRequiredComponent<ComponentToFind>(this Component parent)
        {
            // Plain GetComponent, so the result is null when the object has no such component.
            ComponentToFind componentToFind = parent.GetComponent<ComponentToFind>();
            return componentToFind;
        }
    }
}
