// Stand-in for UnityEngine.UI.Selectable (Unity UI): the base of controls; holds whether it is interactable.
namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;

        // The target graphic a control made in the editor gets: the Image on its own object.
        public Image image { get { return GetComponent<Image>(); } }
    }
}
