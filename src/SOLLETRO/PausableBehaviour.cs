namespace SOLLETRO
{
    /// <summary>
    /// A behaviour the game can pause. Named by IGameManager only; nothing pauses here.
    /// </summary>
    public class PausableBehaviour : GameBehaviour
    {
    }
}
