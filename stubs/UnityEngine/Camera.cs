// Stand-in for UnityEngine.Camera (Unity engine): holds its settings and draws nothing.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
    }
}
