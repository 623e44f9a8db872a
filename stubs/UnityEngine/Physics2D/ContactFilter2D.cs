// Stand-in for UnityEngine.ContactFilter2D (layer filter for casts; trigger colliders are left out, as by default).
namespace UnityEngine
{
	public struct ContactFilter2D
	{
		internal bool useLayerMask;
		internal int layerMask;

		public void SetLayerMask(LayerMask mask)
		{
			layerMask = mask;
			useLayerMask = true;
		}

		internal bool Passes(Collider2D c)
		{
			return !c.isTrigger && (!useLayerMask || (layerMask & (1 << c.gameObject.layer)) != 0);
		}
	}
}
