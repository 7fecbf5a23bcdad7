/*
 * Drives the second player's knight automatically. It taps at intervals that depend on whether the
 * opponent is faster, and shows each tap on the input prompt as a short key press.
 */
using UnityEngine;

namespace Game
{
	public class PlayerAI : LocatorBehaviour
	{
		[SerializeField]
		private PlayerKnight m_Knight;
		[SerializeField]
		private float m_ButtonDownTime = 0.065f;
		[SerializeField]
		private float m_MinTapSpeed = 0.125f;
		[SerializeField]
		private float m_MaxTapSpeed = 0.25f;
		[SerializeField]
		private float m_TapSpread = 0.02f;

		private PlayerKnight _other;
		private InputPromptDialog _inputDialog;
		private float _time;
		private float _nextButtonTime;

		public void Initialize( PlayerKnight other )
		{
			_other = other;
		}

		void Start()
		{
			_inputDialog = Locate<InputPromptDialog>();
		}

		void OnEnable()
		{
			// Initialize must be called before the component updates, because Update reads _other
			// without this check.
			if ( _other == null )
				return;
			_time = 0f;
			// Taps faster when behind: with the defaults the interval is 0.125 s if the opponent
			// is faster, otherwise 0.25 s, each shifted by up to 0.02 s.
			_nextButtonTime = _other.Speed > m_Knight.Speed ? m_MinTapSpeed : m_MaxTapSpeed;
			_nextButtonTime += Random.Range( -m_TapSpread, m_TapSpread );
		}

		void Update()
		{
			_time += Time.deltaTime;
			if ( _time >= _nextButtonTime )
			{
				_time = 0f;
				_nextButtonTime = _other.Speed > m_Knight.Speed ? m_MinTapSpeed : m_MaxTapSpeed;
				_nextButtonTime += Random.Range( -m_TapSpread, m_TapSpread );
				DoKeyDown();
			}
		}

		public Coroutine DoKeyDown()
		{
			return StartCoroutine( DoKeyDownRoutine() );
		}

		System.Collections.IEnumerator DoKeyDownRoutine()
		{
			_inputDialog.Player2Input.IsKeyDown = true;
			m_Knight.OnTap();
			var t = 0f;
			// The key stays shown as down for at least 0.065 s, which is about four frames at 60
			// fps.
			while ( t < m_ButtonDownTime )
			{
				t += Time.deltaTime;
				yield return null;
			}
			_inputDialog.Player2Input.IsKeyDown = false;
		}
	}
}
