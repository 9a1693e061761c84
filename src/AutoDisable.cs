/*
 * Deactivates its object once lifeTime seconds have passed after each enable. A value of -1 means
 * no timer, and a lifeTime of 0 disables on the first Update.
 */
using UnityEngine;

public class AutoDisable : MonoBehaviour {

    public float lifeTime = -1;
    float currentLifeTime = -1;

    protected virtual void Awake()
    {
    }

    // Use this for initialization
    protected virtual void Start () {
        
    }
	
	// Update is called once per frame
	protected virtual void Update () {
        // The timer counts down while it is positive, and when it ends between -1 and 0 the object
        // is deactivated once.
        if (currentLifeTime > 0)
        {
            currentLifeTime -= Time.deltaTime;
        }else if (currentLifeTime > -1)
        {
            currentLifeTime = -1;
            gameObject.SetActive(false);
        }
	}

    protected virtual void OnDisable()
    {
        currentLifeTime = -1;
    }

    protected virtual void OnEnable()
    {
        currentLifeTime = lifeTime;
    }

    public virtual void SetLifeTime(float lifeTime)
    {
        this.lifeTime = lifeTime;
        // Restarts the countdown immediately, even while the object is enabled.
        this.currentLifeTime = this.lifeTime;
    }
}
