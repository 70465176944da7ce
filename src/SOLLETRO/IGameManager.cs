/*
 * Declares logging at info, warning and error level with a Unity object as context, starting,
 * pausing and resuming the game as a whole, by layer index or per PausableBehaviour, and
 * registering or unregistering GameBehaviours, given directly or through their GameObject, with
 * flags for Awake and Start.
 */
namespace SOLLETRO
{
    public interface IGameManager
    {
        void LogInfo(string message, UnityEngine.Object context);
        void LogWarning(string message, UnityEngine.Object context);
        void LogError(string message, UnityEngine.Object context);
        void StartGame();
        void PauseGame();
        void ResumeGame();
        void PauseLayer(int layerIndex);
        void PauseMultipleLayers(int[] layerIndexes);
        void VPauseBehaviour(PausableBehaviour behaviour);
        void VResumeLayer(int layerIndex);
        void VResumeMultipleLayers(int[] layerIndexes);
        void VResumeBehaviour(PausableBehaviour behaviour);
        void TogglePause();
        void RegisterBehaviour(UnityEngine.GameObject gameObject, bool deepLook, bool callAwake, bool callStart);
        void RegisterBehaviour(GameBehaviour gameBehaviour, bool callAwake, bool callStart);
        void UnregisterBehaviour(UnityEngine.GameObject gameObject, bool deepLook);
        void UnregisterBehaviour(GameBehaviour gameBehaviour);
    }
}
