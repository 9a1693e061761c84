using UnityEngine;

/// <summary>
/// One plane of a wave effect; a WavePlaneGroup holds the planes that make up its wave.
/// </summary>
public class WavePlane : MonoBehaviour
{
}
