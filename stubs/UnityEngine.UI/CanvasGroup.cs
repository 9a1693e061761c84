// Stand-in for UnityEngine.CanvasGroup (Unity engine): holds alpha, interactable and blocksRaycasts for its children.
namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }
}
