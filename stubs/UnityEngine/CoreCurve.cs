// Stand-in for the Unity engine (no rendering): AnimationCurve (Hermite keys, clamped ends) and Keyframe.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Keyframe
	{
		float m_Time, m_Value, m_InTangent, m_OutTangent;

		public Keyframe(float time, float value) { m_Time = time; m_Value = value; m_InTangent = 0f; m_OutTangent = 0f; }
		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			m_Time = time; m_Value = value; m_InTangent = inTangent; m_OutTangent = outTangent;
		}

		public float time { get { return m_Time; } }
		public float value { get { return m_Value; } }
		public float inTangent { get { return m_InTangent; } }
		public float outTangent { get { return m_OutTangent; } }
	}

	public class AnimationCurve
	{
		List<Keyframe> m_keys = new List<Keyframe>();

		public AnimationCurve() { }
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

		public Keyframe[] keys
		{
			get { return m_keys.ToArray(); }
			set
			{
				m_keys = new List<Keyframe>(value ?? new Keyframe[0]);
				m_keys.Sort((a, b) => a.time.CompareTo(b.time));
			}
		}

		// Cubic Hermite between the keys around t; the end values outside them.
		public float Evaluate(float t)
		{
			// Outside the first and last key this curve always clamps to the end value; Unity's
			// AnimationCurve also has preWrapMode and postWrapMode, which can make it loop or
			// ping-pong there.
			int n = m_keys.Count;
			if (n == 0) return 0f;
			if (t <= m_keys[0].time) return m_keys[0].value;
			if (t >= m_keys[n - 1].time) return m_keys[n - 1].value;
			int i = 0;
			while (i < n - 2 && t >= m_keys[i + 1].time) i++;
			Keyframe k0 = m_keys[i], k1 = m_keys[i + 1];
			float dt = k1.time - k0.time;
			if (dt <= 0f) return k1.value;
			if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
			float s = (t - k0.time) / dt;
			float s2 = s * s, s3 = s2 * s;
			float m0 = k0.outTangent * dt, m1 = k1.inTangent * dt;
			return (2f * s3 - 3f * s2 + 1f) * k0.value + (s3 - 2f * s2 + s) * m0
				+ (-2f * s3 + 3f * s2) * k1.value + (s3 - s2) * m1;
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float slope = timeEnd != timeStart ? (valueEnd - valueStart) / (timeEnd - timeStart) : 0f;
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
		}
	}
}
