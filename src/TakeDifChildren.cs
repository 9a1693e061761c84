/*
 * Holds one public Transform reference; its Start and Update are empty.
 */
using UnityEngine;

public class TakeDifChildren : MonoBehaviour
{
    public Transform targ;

    // Use this for initialization
    void Start ()
    {    
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}
}
