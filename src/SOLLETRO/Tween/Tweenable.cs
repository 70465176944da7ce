/*
 * Animate wraps its arguments in a closure of elapsed time, and Begin stores that closure in
 * m_tweens under the key. Update alone advances and applies tweens, and Stop drops one. Apply
 * callbacks run inside Update and may start or stop tweens, so Update walks a copy of the table.
 * The static Ease curves take (start, distance, time, duration) and return start at time 0 and
 * start + distance at the end.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SOLLETRO.Tween
{
    /// <summary>
    /// Runs named tweens on its GameObject, advanced each Update by Time.deltaTime. A tween
    /// applies Interpolation(from, to - from, elapsed, duration) each frame and ends on its final
    /// value; Animate with a running key replaces that tween.
    /// </summary>
    public class Tweenable : MonoBehaviour
    {
        /// <summary>
        /// State of one tween: m_elapsed grows by Time.deltaTime each Update up to m_duration, and
        /// m_apply turns an elapsed time into a value and passes it on.
        /// </summary>
        private class Running
        {
            public float m_elapsed;
            public float m_duration;
            public System.Action<float> m_apply;
        }

        private Dictionary<string, Running> m_tweens = new Dictionary<string, Running>();

        public void Animate(string key, ApplyFloatHandler Apply, float from, float to, float duration, InterpolateHandler Interpolation)
        {
            // With from 2 and to 5 the curve gets start 2 and distance 3, so at elapsed = duration
            // EaseOutExpo gives 5.
            Begin(key, duration, time => Apply(Interpolation(from, to - from, time, duration)));
        }

        public void Animate(string key, ApplyVector3Handler Apply, Vector3 from, Vector3 to, float duration, InterpolateHandler Interpolation)
        {
            Begin(key, duration, time => Apply(new Vector3(
                Interpolation(from.x, to.x - from.x, time, duration),
                Interpolation(from.y, to.y - from.y, time, duration),
                Interpolation(from.z, to.z - from.z, time, duration))));
        }

        /// <summary>
        /// No final Apply is made, so the value stays where the last frame left it.
        /// </summary>
        public void Stop(string key)
        {
            m_tweens.Remove(key);
        }

        public void LocalScale(Vector3 scale)
        {
            transform.localScale = scale;
        }

        public static float EaseOutExpo(float start, float distance, float time, float duration)
        {
            // Before the end the curve only nears the target (start 0 and distance 100 at half the
            // duration give 96.875), hence the exact end case.
            return time >= duration ? start + distance : distance * (-Mathf.Pow(2f, -10f * time / duration) + 1f) + start;
        }

        public static float EaseInOutExpo(float start, float distance, float time, float duration)
        {
            if (time <= 0f)
            {
                return start;
            }
            if (time >= duration)
            {
                return start + distance;
            }
            // time now runs from 0 to 2; at half the duration it is 1, and the second branch gives
            // start + distance / 2.
            time /= duration / 2f;
            if (time < 1f)
            {
                return distance / 2f * Mathf.Pow(2f, 10f * (time - 1f)) + start;
            }
            return distance / 2f * (-Mathf.Pow(2f, -10f * (time - 1f)) + 2f) + start;
        }

        internal void Update()
        {
            foreach (KeyValuePair<string, Running> tween in new List<KeyValuePair<string, Running>>(m_tweens))
            {
                Running running = tween.Value;
                Running current;
                // Skips tweens that an earlier callback in this frame stopped or replaced; tweens
                // added during the loop are not in the copy and start next frame.
                if (!m_tweens.TryGetValue(tween.Key, out current) || current != running)
                {
                    continue;
                }
                // Duration 0.5, elapsed 0.45 and delta 0.1 give 0.5, not 0.55, so the last Apply
                // gets exactly the duration.
                running.m_elapsed = System.Math.Min(running.m_elapsed + Time.deltaTime, running.m_duration);
                if (running.m_elapsed >= running.m_duration)
                {
                    // Removed before the final Apply, so a tween that Apply starts under the same
                    // key survives.
                    m_tweens.Remove(tween.Key);
                }
                running.m_apply(running.m_elapsed);
            }
        }

        private void Begin(string key, float duration, System.Action<float> apply)
        {
            // Replaces any tween under this key and starts at elapsed 0; nothing is applied until
            // the next Update.
            m_tweens[key] = new Running { m_duration = duration, m_apply = apply };
        }
    }
}
