// Stand-in for UnityEngine.Canvas (Unity engine): the UI root; nothing is laid out or drawn, so updating it does nothing.
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public static void ForceUpdateCanvases() { }
    }
}
