// The namespace the notebook files import; none of its types are used.
namespace GhostHunt { }
