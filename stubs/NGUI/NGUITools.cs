// Stand-in for NGUI's NGUITools (NGUI plug-in): only the helpers the game calls.
using UnityEngine;

public static class NGUITools
{
    // Destroys every child object of the transform (at the end of the frame, as Object.Destroy does).
    public static void DestroyChildren(Transform t)
    {
        if (t == null) return;
        for (int i = t.childCount - 1; i >= 0; i--) Object.Destroy(t.GetChild(i).gameObject);
    }
}
