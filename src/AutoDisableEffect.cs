using UnityEngine;

/// <summary>
/// Clears its trail renderers on every disable so that old trail points are gone when the object is
/// enabled again.
/// </summary>
public class AutoDisableEffect : AutoDisable {
    public TrailRenderer[] trailRenderers;
    protected override void OnDisable()
    {
        if(trailRenderers.Length > 0)
        {
            for(int i = 0; i < trailRenderers.Length; i++)
            {
                trailRenderers[i].Clear();
            }
        }
        base.OnDisable();
    }
}
