/*
 * Static helpers that pass a component lookup on a given GameObject, or a scene-wide search for
 * one object of a type, straight through to UnityEngine.
 */
using UnityEngine;

namespace SOLLETRO.Utils
{
    public static class GameObjectUtils
    {
        public static T GetComponent<T>(GameObject gameObject)
        {
            return gameObject.GetComponent<T>();
        }

        public static T[] GetComponents<T>(GameObject gameObject)
        {
            return gameObject.GetComponents<T>();
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return Object.FindObjectOfType<T>();
        }
    }
}
