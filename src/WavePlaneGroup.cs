/*
 * Only holds an array of WavePlane references; Start and Update are empty.
 */
using UnityEngine;

public class WavePlaneGroup : MonoBehaviour
{
    public WavePlane[] planes;

    void Start ()
    {
    }

    void Update ()
    {
    }
}
