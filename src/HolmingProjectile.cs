/*
 * Flies an object toward a target each frame, turning a limited number of degrees per second and
 * moving along its own forward axis. StartFlying must run first, since Update reads target without
 * a check. Once in range it stops its particles and deactivates: at once if there is no particle
 * system, otherwise after playback ends.
 */
using System;
using UnityEngine;

public class HolmingProjectile : MonoBehaviour
{
    public float curveAmount;
    public float currentCurveAmount;
    public float hitDistance = 0.1f;
    private bool isHit;
    public bool isRandomRot = true;
    public float moveSpeed = 1f;
    public float offset;
    private Vector3 offsetVector;
    public ParticleSystem ps;
    private float startDist;
    public Transform target;
    public TrailRenderer trail;

    private void OnEnable()
    {
        if (trail != null)
        {
            trail.Clear();
        }
        if (ps != null)
        {
            ps.Clear();
        }
    }

    private void Start()
    {
    }

    public void StartFlying(Transform targ)
    {
        target = targ;
        // Reset on each launch, since Update keeps raising the turn rate during flight.
        currentCurveAmount = curveAmount;
        if (ps != null)
        {
            ps.Play(true);
        }
        if (isRandomRot)
        {
            base.transform.rotation = Quaternion.Euler(UnityEngine.Random.value * 360f, UnityEngine.Random.value * 360f, 0f);
        }
        isHit = false;
        // Without a positive offset, offsetVector keeps its earlier value.
        if (offset > 0f)
        {
            offsetVector = new Vector3(UnityEngine.Random.Range(-offset, offset), UnityEngine.Random.Range(-offset, offset), 0f);
        }
        // Distances ignore z, and startDist scales the particle fade in Update.
        startDist = Vector2.Distance(base.transform.position, target.position);
    }

    private void Update()
    {
        if (isHit)
        {
            if ((ps != null) && !ps.isPlaying)
            {
                base.gameObject.SetActive(false);
            }
        }
        else
        {
            float dist = Vector2.Distance(base.transform.position, target.position);
            if (dist < (hitDistance + offset))
            {
                isHit = true;
                if (ps != null)
                {
                    ps.Stop(true);
                }
                else
                {
                    base.gameObject.SetActive(false);
                }
            }
            else
            {
                Quaternion to = Quaternion.LookRotation((target.position + offsetVector) - base.transform.position, Vector3.forward);
                base.transform.rotation = Quaternion.RotateTowards(base.transform.rotation, to, currentCurveAmount * Time.deltaTime);
                base.transform.position += (base.transform.forward * Time.deltaTime) * moveSpeed;
                if (ps != null)
                {
                    Color startColor = ps.startColor;
                    // Alpha falls toward zero as the gap closes. With startDist 10, hitDistance
                    // 0.1, offset 0 and dist 5.1, alpha is 0.5.
                    startColor.a = (dist - hitDistance - offset) / startDist;
                    ps.startColor = startColor;
                }
                // The turn rate grows by half of curveAmount per second, so it doubles after two
                // seconds.
                currentCurveAmount += (Time.deltaTime * curveAmount) * 0.5f;
            }
        }
    }
}
