// Stand-in for UnityEngine.LineRenderer (fields only: the points and widths it is given).
using System;

namespace UnityEngine
{
    public class LineRenderer : Renderer
    {
        Vector3[] positions = { Vector3.zero, new Vector3(0, 0, 1) };
        public float startWidth = 1f;
        public float endWidth = 1f;
        public float widthMultiplier = 1f;

        public int positionCount
        {
            get { return positions.Length; }
            set { Array.Resize(ref positions, Math.Max(0, value)); }
        }

        public void SetPosition(int index, Vector3 position) { positions[index] = position; }

        public Vector3 GetPosition(int index) { return positions[index]; }

        public void SetPositions(Vector3[] points) { Array.Copy(points, positions, Math.Min(points.Length, positions.Length)); }
    }
}
