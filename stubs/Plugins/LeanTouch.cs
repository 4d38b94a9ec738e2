// Stand-in for the Lean Touch plug-in (Lean.Touch): the two static finger events the cards listen to, and
// Simulate, through which the console player delivers a touch (the camera maps screen to world 1:1).
using System;
using UnityEngine;

namespace Lean.Touch
{
	public class LeanFinger
	{
		internal Vector2 WorldPoint;

		public Vector3 GetWorldPosition(float distance) => WorldPoint;
	}

	public static class LeanTouch
	{
		public static event Action<LeanFinger> OnFingerUp;
		public static event Action<LeanFinger> OnFingerHeldSet;

		/// <summary>A touch at a world point: OnFingerHeldSet first when held, then OnFingerUp. Handlers of
		/// destroyed objects are skipped.</summary>
		public static void Simulate(Vector2 world, bool held)
		{
			var finger = new LeanFinger { WorldPoint = world };
			if (held) Raise(OnFingerHeldSet, finger);
			Raise(OnFingerUp, finger);
		}

		static void Raise(Action<LeanFinger> handlers, LeanFinger finger)
		{
			if (handlers == null) return;
			foreach (Action<LeanFinger> h in handlers.GetInvocationList())
			{
				var target = h.Target as UnityEngine.Object;
				if (!ReferenceEquals(target, null) && target == null) continue;
				h(finger);
			}
		}
	}
}
