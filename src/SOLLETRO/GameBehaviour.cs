using UnityEngine;

namespace SOLLETRO
{
    /// <summary>
    /// Base of the studio's behaviours. GameManager drives them: every VAwake of the scene, then
    /// every VStart, then VUpdate and VFixedUpdate each frame.
    /// </summary>
    public class GameBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Calls VGetReferences first, so an override finds its references set after base.VAwake().
        /// </summary>
        internal virtual void VAwake()
        {
            VGetReferences();
        }

        internal virtual void VStart()
        {
        }

        internal virtual void VUpdate()
        {
        }

        internal virtual void VFixedUpdate()
        {
        }

        protected virtual void VGetReferences()
        {
        }

        /// <summary>
        /// Leaves GameManager's list and destroys the whole GameObject.
        /// </summary>
        public virtual void VDestroyBehaviour()
        {
            GameManager.instance.UnregisterBehaviour(this);
            Destroy(gameObject);
        }
    }
}
