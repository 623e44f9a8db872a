// Stand-in for UnityEngine.Mesh and MeshFilter (an empty mesh asset and the filter that holds it).
namespace UnityEngine
{
    public class Mesh : Object { }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;

        public Mesh mesh
        {
            get { return sharedMesh; }
            set { sharedMesh = value; }
        }
    }
}
