using UnityEngine;

/// <summary>
/// After delay seconds from each enable, starts a slow-motion effect and a camera dim. Each effect
/// is skipped when its duration is not positive.
/// </summary>
public class AutoSlowMotion : MonoBehaviour {
    public float delay = 0;
    float currentDelay = -1;
    public float timeScale = 0.1f; 
    public float slowDur = 1;

    public float dimDur = 0.4f;

	void Update () {
		if(currentDelay > 0)
        {
            currentDelay -= Time.deltaTime;
        }else if(currentDelay > -1)
        {
            currentDelay = -1;
            StartEffect();
        }
	}

    void OnEnable()
    {
        currentDelay = delay;
    }

    public void StartEffect()
    {
        if(slowDur > 0)
        {
            GameManager.instance.PlaySlowMotionEffect(timeScale, slowDur);
        }

        if(dimDur > 0)
        {
            // The second argument is a quarter of dimDur, so a dimDur of 0.4 passes 0.1.
            CameraFollow.instance.Dim(true, dimDur/4, dimDur);
        }
    }
}
