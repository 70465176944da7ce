/*
 * A singleton component that publishes itself through instance in Awake so other code can reach
 * it, while VStart defers to GameBehaviour.
 */
using SOLLETRO;

namespace Quiz.GameLogic.Achievements
{
  public class GLAvatarManager : GameBehaviour
  {
    public static GLAvatarManager instance;

    #region UNITY BEHAVIOUR IMPLEMENTATION
    internal void Awake()
    {
      instance = this;
    }

    internal override void VStart()
    {
      base.VStart();
    }
    #endregion

    #region API
    public void SetAvatar(Avatar avatar)
    {
    }
    #endregion
  }
}
