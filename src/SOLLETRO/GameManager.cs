using System.Collections.Generic;
using UnityEngine;

namespace SOLLETRO
{
    /// <summary>
    /// Drives every GameBehaviour: in its Start, once every Awake has run, it calls the VAwake of
    /// all the scene's behaviours, then all their VStart; each frame their VUpdate and
    /// VFixedUpdate. Behaviours made later join through RegisterBehaviour.
    /// </summary>
    public class GameManager : MonoBehaviour
    {
        public static GameManager instance;

        private List<GameBehaviour> m_behaviours = new List<GameBehaviour>();

        /// <summary>
        /// A line of debugging text, e.g. the download progress.
        /// </summary>
        public string debugLine { get; set; }

        internal void Awake()
        {
            instance = this;
        }

        internal void Start()
        {
            GameBehaviour[] behaviours = FindObjectsOfType<GameBehaviour>();
            m_behaviours.AddRange(behaviours);
            foreach (GameBehaviour behaviour in behaviours)
            {
                behaviour.VAwake();
            }
            foreach (GameBehaviour behaviour in behaviours)
            {
                behaviour.VStart();
            }
        }

        internal void Update()
        {
            foreach (GameBehaviour behaviour in m_behaviours.ToArray())
            {
                if (IsRunning(behaviour))
                {
                    behaviour.VUpdate();
                }
            }
        }

        internal void FixedUpdate()
        {
            foreach (GameBehaviour behaviour in m_behaviours.ToArray())
            {
                if (IsRunning(behaviour))
                {
                    behaviour.VFixedUpdate();
                }
            }
        }

        /// <summary>
        /// Adds the GameObject's behaviours (and its children's when deepLook), then calls their
        /// VAwake and VStart as asked.
        /// </summary>
        public void RegisterBehaviour(GameObject gameObject, bool deepLook, bool callAwake, bool callStart)
        {
            GameBehaviour[] behaviours = deepLook ? gameObject.GetComponentsInChildren<GameBehaviour>() : gameObject.GetComponents<GameBehaviour>();
            foreach (GameBehaviour behaviour in behaviours)
            {
                if (!m_behaviours.Contains(behaviour))
                {
                    m_behaviours.Add(behaviour);
                }
            }
            if (callAwake)
            {
                foreach (GameBehaviour behaviour in behaviours)
                {
                    behaviour.VAwake();
                }
            }
            if (callStart)
            {
                foreach (GameBehaviour behaviour in behaviours)
                {
                    behaviour.VStart();
                }
            }
        }

        internal void UnregisterBehaviour(GameBehaviour behaviour)
        {
            m_behaviours.Remove(behaviour);
        }

        public void LogInfo(string message, Object context)
        {
            Debug.Log(message, context);
        }

        public void LogWarning(string message, Object context = null)
        {
            Debug.LogWarning(message, context);
        }

        public void LogError(string message, Object context)
        {
            Debug.LogError(message, context);
        }

        /// <summary>
        /// As Unity updates: an enabled behaviour on an active object (a destroyed one is not).
        /// </summary>
        private bool IsRunning(GameBehaviour behaviour)
        {
            return behaviour.enabled && behaviour.gameObject.activeInHierarchy;
        }
    }
}
