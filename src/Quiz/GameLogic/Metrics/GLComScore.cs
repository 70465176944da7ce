using UnityEngine;

namespace Quiz.GameLogic.Metrics
{
    /// <summary>
    /// Screen views for the metrics service, which is not part of this build: they go to the log.
    /// </summary>
    public static class GLComScore
    {
        public static void LogView(string view)
        {
            Debug.Log("METRICS: view " + view + ".");
        }
    }
}
