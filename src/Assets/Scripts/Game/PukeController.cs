/*
 * Plays random particle effects at random intervals while enabled. Awake stops every particle
 * system, and turning EnablePukes on schedules the first check. Update then counts down,
 * reschedules and, with probability m_PukeChance, restarts one random system.
 */
using UnityEngine;
using PelviVio.Extensions;

namespace Game
{
    public class PukeController : LocatorBehaviour 
    {
        public bool EnablePukes
        {
            get { return _enablePukes; }
            set
            {
                // Setting the current value again does nothing, so re-enabling while already on
                // does not reset the pending delay.
                if (_enablePukes == value)
                {
                    return;

                }

                _enablePukes = value;

                if (_enablePukes)
                {
                    PrepareNextPuke();
                }
            }
        }

        [SerializeField] private ParticleSystem[] m_Pukes;
        [SerializeField] private float m_PukeChance;
        [SerializeField] private float m_PukeMinDelay;
        [SerializeField] private float m_PukeMaxDelay;

        private float _nextPukeTime;

        private bool _enablePukes;

        protected override void Awake ()
        {
            base.Awake ();

            EnablePukes = false;

            for (int i = 0; i < m_Pukes.Length; i++)
            {
                var puke = m_Pukes[i];
                puke.Stop();
            }
        }

        private void Update ()
        {
            if (!_enablePukes)
            {
                return;
            }

            // Clamped at zero, so the check below fires on the frame the timer reaches it.
            _nextPukeTime = Mathf.Max(0, _nextPukeTime-Time.deltaTime);

            if (_nextPukeTime > 0)
            {
                return;
            }

            PrepareNextPuke ();

            // Random.value lies in 0..1, so a chance of 0.25 fires on about a quarter of the
            // checks, each spaced by a delay between the min and the max.
            if (Random.value <= m_PukeChance)
            {
                var puke = m_Pukes.Random();
                // Stopping first makes a system that is still playing restart from the beginning.
                puke.Stop();
                puke.Play();
            }
        }

        private void PrepareNextPuke ()
        {
            _nextPukeTime = Random.Range(m_PukeMinDelay, m_PukeMaxDelay);
        }
    }
}
