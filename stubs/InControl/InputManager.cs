// Stand-in for InControl: src only imports the namespace and calls none of it.
namespace InControl
{
    public static class InputManager { }
}
