/*
 * Coordinates the game cameras: two rigs that each follow one player, and one linked rig that
 * frames both players. Each frame it picks between the shared view and the split views. It gives
 * the rigs their targets, swaps between the title and game camera sets, and passes the intro move
 * on to every CameraLerp. Awake must run before SetTargets, because it allocates the arrays that
 * SetTargets fills and shares.
 */
using UnityEngine;

namespace Game
{
	public class CameraSetup : LocatorBehaviour
	{
		[SerializeField] 
		private FollowBehaviour m_PlayerA;
		
		[SerializeField] 
		private FollowBehaviour m_PlayerB;
		
		[SerializeField] 
		private FollowBehaviour m_Linked;

        [SerializeField]
        private GameObject[] m_GameCameras;

        [SerializeField]
        private GameObject[] m_TitleCameras;

        [SerializeField]
        private CameraLerp[] m_Lerps;

		/// <summary>
		/// Passed to the rigs by reference, so the rigs read these same arrays after SetTargets
		/// fills them.
		/// </summary>
		private Transform[] _players;
		private Transform[] _playerA;
		private Transform[] _playerB;

		protected override void Awake()
		{
			base.Awake();

			_players = new Transform[4];
			
			_playerA = new Transform[1];
			_playerB = new Transform[1];
		}

		private void Update()
		{
			// Position is each camera's world x. The linked view is used only when player A's
			// camera is right of it and player B's is left of it, e.g. A at 5, linked at 3, B at
			// 1; any other order splits the screen.
			if (m_PlayerA.Position > m_Linked.Position && m_PlayerB.Position < m_Linked.Position)
			{
				m_Linked.IsRendering = true;
				m_PlayerA.IsRendering = false;
				m_PlayerB.IsRendering = false;
			}
			else
			{
				m_Linked.IsRendering = false;
				m_PlayerA.IsRendering = true;
				m_PlayerB.IsRendering = true;
			}
		}

		public void SetTargets(PlayerKnight playerA, PlayerKnight playerB)
		{
			_players[0] = playerA.transform;
			_players[1] = playerB.transform;
			
			_players[2] = playerA.Knight.GameArmature;
			_players[3] = playerB.Knight.GameArmature;

			_playerA[0] = playerA.transform;
			_playerB[0] = playerB.transform;

			m_Linked.SetTargets(_players);
			
			// Each player camera follows only its own player, while its offset is driven by the
			// spread of all four transforms.
			m_PlayerA.SetFollowTargets(_playerA);
			m_PlayerA.SetOffsetTargets(_players);
			
			m_PlayerB.SetFollowTargets(_playerB);
			m_PlayerB.SetOffsetTargets(_players);
		}

		public void ResetFollows()
		{
			m_PlayerA.ResetFollows();
			m_PlayerB.ResetFollows();
			m_Linked.ResetFollows();
		}

        public void EnableGameCameras()
        {
            for (int i = 0; i < m_TitleCameras.Length; i++)
            {
                var go = m_TitleCameras[i];
                go.gameObject.SetActive(false);
            }

            for (int i = 0; i < m_GameCameras.Length; i++)
            {
                var go = m_GameCameras[i];
                go.gameObject.SetActive(true);
            }
        }

        public void EnableTitleCameras()
        {
            for (int i = 0; i < m_TitleCameras.Length; i++)
            {
                var go = m_TitleCameras[i];
                go.gameObject.SetActive(true);
            }

            for (int i = 0; i < m_GameCameras.Length; i++)
            {
                var go = m_GameCameras[i];
                go.gameObject.SetActive(false);
            }
        }

        public void GoToGameView()
        {
            for (int i = 0; i < m_Lerps.Length; i++)
            {
                var go = m_Lerps[i];
                go.GoToGameView();
            }
        }
    }
}
