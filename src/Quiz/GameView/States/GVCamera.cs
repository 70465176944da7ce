using UnityEngine;

using SOLLETRO;


namespace Quiz.GameView.States
{
	public class GVCamera : GameBehaviour
	{
		/// <summary>
		/// The tk2d camera.
		/// </summary>
		private tk2dCamera m_tk2dCamera;
		/// <summary>
		/// Gets the tk camera.
		/// </summary>
		/// <value>The tk camera.</value>
		public tk2dCamera tkCamera
		{
			get
			{
				// Looks up the component lazily on first access, then caches it.
				if (m_tk2dCamera == null)
					m_tk2dCamera = GetComponent<tk2dCamera>();
				return m_tk2dCamera;
			}
		}

		public Vector3 m_origin;

		/// <summary>
		/// The instance.
		/// </summary>
		public static GVCamera instance;

		internal void Awake()
		{
			instance = this;
		}

		internal override void VStart()
		{
			// Resets the camera to its configured origin at start, whatever position it had in the
			// scene.
			transform.position = m_origin;
		}
	}
}
