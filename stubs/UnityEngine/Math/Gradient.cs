// Stand-in for UnityEngine.Gradient (colour and alpha keys blended linearly by time).
using System;

namespace UnityEngine
{
	[Serializable]
	public struct GradientColorKey
	{
		public Color color;
		public float time;

		public GradientColorKey(Color col, float time) { color = col; this.time = time; }
	}

	[Serializable]
	public struct GradientAlphaKey
	{
		public float alpha;
		public float time;

		public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
	}

	[Serializable]
	public class Gradient
	{
		GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
		GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

		public Color Evaluate(float time)
		{
			Color c = Color.white;
			float f;
			int i;
			if (m_ColorKeys.Length > 0)
			{
				i = Segment(m_ColorKeys.Length, k => m_ColorKeys[k].time, time, out f);
				c = Color.Lerp(m_ColorKeys[Math.Max(i - 1, 0)].color, m_ColorKeys[i].color, f);
			}
			if (m_AlphaKeys.Length > 0)
			{
				i = Segment(m_AlphaKeys.Length, k => m_AlphaKeys[k].time, time, out f);
				c.a = Mathf.Lerp(m_AlphaKeys[Math.Max(i - 1, 0)].alpha, m_AlphaKeys[i].alpha, f);
			}
			return c;
		}

		// Index of the first key at or after time (clamped to the last), and the blend from the key before it.
		static int Segment(int count, Func<int, float> timeOf, float time, out float f)
		{
			int i = 0;
			while (i < count - 1 && timeOf(i) < time) i++;
			f = i == 0 ? 1f : Mathf.InverseLerp(timeOf(i - 1), timeOf(i), time);
			return i;
		}
	}
}
