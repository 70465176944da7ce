/*
 * Coroutine helpers that move or rotate a Transform a little each frame, then call an optional
 * callback. Nothing happens until the returned IEnumerator is stepped, for example by
 * MonoBehaviour.StartCoroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Lib.Utils
{
	public static class TransformUtils
	{
		public delegate void CallBackFunction();
		public delegate void CallBackFunctionTransform(Transform obj);
		
		// Move from A - B in a defined time.
		public static IEnumerator Move(Vector3 pointA, Vector3 pointB, float time, Transform obj, CallBackFunction callBackFunction)
		{
		    float t = 0;
		    while (t < 1)
		    {
				// Progress grows by deltaTime/time per frame, so time 0.5 at 60 fps adds about
				// 0.033; the last step may pass 1, but Lerp clamps, so the object ends exactly on
				// pointB.
				t += Time.deltaTime  / time;
				obj.localPosition = Vector3.Lerp(pointA, pointB, t);
				yield return 0;
		    }

		    if(callBackFunction != null)
		    {
				callBackFunction();
		    }
		}
		
		public static IEnumerator MoveWithRealTime(Vector3 pointA, Vector3 pointB, float time, Transform obj, CallBackFunctionTransform callBackFunction)
		{
		    // Unscaled real time keeps this moving while Time.timeScale is 0; the callback
		    // receives the moved Transform.
		    float t0 = Time.realtimeSinceStartup;
		    float s = 0f;
		    while (s < time)
		    {
				s = Time.realtimeSinceStartup - t0;
				obj.localPosition = Vector3.Lerp(pointA, pointB, s / time);
				yield return 0;
		    }

		    if(callBackFunction != null)
		    {
				callBackFunction(obj);
		    }
		}
		
		public static IEnumerator SmoothMove(Vector3 pointA, Vector3 pointB, float time, Transform obj, CallBackFunction callBackFunction)
		{
		    float t = 0;
			float y = pointA.y;
			while (t < 1)
			{
				t += Time.deltaTime / time;
				// Exponential ease-out on y only: at t = 1 the factor is 1 − 1/1024, so moving
				// from 0 to 100 ends near 99.9, not exactly 100.
				y = ((pointB.y - pointA.y) * (-Mathf.Pow(2, -10 * t / 1) + 1) + pointA.y);
				obj.localPosition = new Vector3(pointA.x, y, pointA.z);
				yield return 0;
			}

			if(callBackFunction != null)
		    {
				callBackFunction();
		    }
		}
		
		// Rotate the object around the given degree.
		public static IEnumerator Rotate(float duration, Vector3 degrees, Transform obj, CallBackFunction callBackFunction)
		{
		    Quaternion startRotation = obj.rotation;
		    // Multiplying on the right applies degrees in the object's own axes; Slerp clamps t,
		    // so the loop ends on endRotation.
		    Quaternion endRotation = obj.rotation * Quaternion.Euler(degrees);
		    
		    // duration is in seconds; duration = 0.5 gives rate 2 and
		    // finishes in half a second.
		    float rate = 1.0f / duration;
		    float t = 0.0f;
		    
		    while (t < 1.0f)
		    {
				t += Time.deltaTime * rate;
				obj.rotation = Quaternion.Slerp(startRotation, endRotation, t);
				yield return 0;
		    }

		    if(callBackFunction != null)
		    {
				callBackFunction();
		    }
		}
	}
}
