// Stand-in for UnityEngine.Rect (2D rectangle from x, y, width and height).
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }

		public Vector2 size { get { return new Vector2(width, height); } set { width = value.x; height = value.y; } }
		public Vector2 min { get { return new Vector2(Math.Min(x, x + width), Math.Min(y, y + height)); } }
	}
}
