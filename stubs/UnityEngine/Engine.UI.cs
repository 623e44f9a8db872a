// Stand-in's UI reset: forgets the enabled event systems and the shared default UI material.
namespace UnityEngine
{
    public static partial class Engine
    {
        static partial void ResetUI()
        {
            EventSystems.EventSystem.enabledSystems.Clear();
            UI.Graphic.defaultGraphicMaterial = null;
        }
    }
}
