/*
 * Lets a human tap their knight with a single key, which Initialize can rebind at runtime.
 */
using UnityEngine;

namespace Game
{
	public class PlayerInput : MonoBehaviour
	{
		[SerializeField] private PlayerKnight m_Knight;
		[SerializeField] private KeyCode m_Key;

		private void Update()
		{
			if ( Input.GetKeyDown( m_Key ) )
			{
				m_Knight.OnTap();
			}
		}

		public void Initialize( KeyCode key )
		{
			m_Key = key;
		}
	}
}
