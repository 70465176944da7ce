/*
 * Declares delegates and the contract for objects that run named tweens on float or Vector3
 * values. Animate pairs a string key with an Apply callback, from and to values, a duration and an
 * InterpolateHandler. That same key is what IsTweenAlive and the keyed Stop, Pause, Resume and
 * Rewind overloads take, and what OnTweenCompleted passes.
 */
namespace SOLLETRO.Tween
{
    public delegate void OnTweenCompletedHandler(string key);
    public delegate float InterpolateHandler(float start, float distance, float time, float duration);
    public delegate void ApplyFloatHandler(float value);
    public delegate void ApplyVector3Handler(UnityEngine.Vector3 vector3);

    public interface ITweenable
    {
        event OnTweenCompletedHandler OnTweenCompleted;
        void Animate(string key, ApplyVector3Handler Apply, UnityEngine.Vector3 from, UnityEngine.Vector3 to, float duration, InterpolateHandler Interpolation);
        void Animate(string key, ApplyFloatHandler Apply, float from, float to, float duration, InterpolateHandler Interpolation);
        bool IsTweenAlive(string key);
        void Stop();
        void Stop(string key);
        void Pause();
        void Pause(string key);
        void Resume();
        void Resume(string key);
        void Rewind();
        void Rewind(string key);
        void Rotation(UnityEngine.Vector3 rotation);
        void Position(UnityEngine.Vector3 position);
        void LocalPosition(UnityEngine.Vector3 position);
        void LocalScale(UnityEngine.Vector3 scale);
    }
}
