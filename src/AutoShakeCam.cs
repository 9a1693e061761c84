/*
 * Shakes the camera once, shakeDelay seconds after each enable. The default of -1 never shakes,
 * and 0 shakes on the first Update.
 */
using UnityEngine;

public class AutoShakeCam : MonoBehaviour {

    public float shakeDelay = -1;
    float curShakeDelay = -1;

    public float shakePwr = 0.1f;
    public float shakeDur = 0.05f;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		if(curShakeDelay > 0)
        {
            curShakeDelay -= Time.deltaTime;
        }else if(curShakeDelay > -1)
        {
            curShakeDelay = -1;
            CameraFollow.instance.ShakeCamera(shakePwr, shakeDur);
        }
	}

    void OnEnable()
    {
        curShakeDelay = shakeDelay;
    }
}
