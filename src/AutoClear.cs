using UnityEngine;

public class AutoClear : MonoBehaviour {
    public TrailRenderer trail;
    void Awake()
    {
        trail = GetComponent<TrailRenderer>();
    }

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    void OnEnable()
    {
        trail.Clear();
    }
    
}
