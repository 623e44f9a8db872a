// Stand-in for UnityEngine.LayerMask (a bit mask; layer names from one fixed table of Unity's and the game's layers).
using System;

namespace UnityEngine
{
	[Serializable]
	public struct LayerMask
	{
		/// <summary>
		/// Layer names come from this fixed table, unlike Unity, which reads them from the
		/// project's Tags and Layers settings.
		/// </summary>
		static readonly string[] names = BuildTable();

		static string[] BuildTable()
		{
			string[] t = new string[32];
			t[0] = "Default"; t[1] = "TransparentFX"; t[2] = "Ignore Raycast"; t[4] = "Water"; t[5] = "UI";
			string[] game = { "Player", "Enemy", "PhysObject", "Trigger", "Goo", "GooBorder", "NoGoo", "IgnorePlayer",
				"ForceEmitter", "Landscape", "LightEffects", "OneWay", "OnlyPlayer", "Rope" };
			for (int i = 0; i < game.Length; i++) t[8 + i] = game[i];
			return t;
		}

		int m_Mask;

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }

		public static int NameToLayer(string layerName) { return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(names, layerName); }

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string n in layerNames)
			{
				int layer = NameToLayer(n);
				if (layer != -1) mask |= 1 << layer;
			}
			return mask;
		}
	}
}
