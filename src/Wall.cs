/*
 * Keeps both fighters out of a wall and can hurt them. Each physics step, a fighter whose centre
 * is closer than the combined half widths is moved to that distance plus a gap and kept inside the
 * map. When an AttackBox is set, the fighter is also damaged on a short shared cooldown that
 * Update counts down.
 */
using UnityEngine;
using EvneLin;

public class Wall : MonoBehaviour
{
    public AudioSource asWallTouch;
    public AttackBox ab;

    public BoxCollider2D col;

    int framesPassed;

    float hitInterval = 0.1f;

    float currentHitInterval = -1;
	
	// Update is called once per frame
	void Update ()
    {
        if(ab != null)
        {
            if(currentHitInterval > 0)
            {
                currentHitInterval -= Time.deltaTime;
            }
            else if(currentHitInterval > -1)
            {
                currentHitInterval = -1;
            }                
        }
    }

    void OnEnable()
    {
        framesPassed = 0;
    }

    void FixedUpdate()
    {
        // Skips the first physics step after enabling before any fighter is pushed.
        if(framesPassed < 1)
        {
            framesPassed++;
            return;
        }

        for(int i= 0;i < 2;i++)
        {
            BaseCharacter bc = i == 0 ? GameManager.instance.char0 : GameManager.instance.char1;

            // With an AttackBox set, its owner and ethereal fighters pass through; without one,
            // both fighters are pushed.
            if(ab != null && (ab.owner == bc || bc.isEthereal))
            {
                continue;
            }

            // Example: a wall 1 wide and a hitbox 0.6 wide give 0.5 + 0.3 + 0.7 = 1.5, so a
            // fighter closer than 0.8 is placed 1.5 from the wall's centre.
            float min = col.size.x * Mathf.Abs(col.transform.lossyScale.x) / 2 +  bc.hitBox.size.x * Mathf.Abs(bc.hitBox.transform.lossyScale.x) / 2 + gap;
            float dist = Mathf.Abs(bc.transform.position.x - transform.position.x);
            if (dist < min - gap)
            {
                bool slidingAround = false;

                // Within 0.3 of the centre, the side is chosen by the fighter's position relative
                // to the enemy instead of the wall, so a fighter left of the enemy goes left.
                if (dist < centerDist)
                {
                    slidingAround = true;
                }

                Vector3 rePos = bc.transform.position;
                if (slidingAround)
                {
                    if (bc.transform.position.x <= bc.bcEnemy.transform.position.x)
                    {
                        rePos = new Vector3(transform.position.x - min, bc.transform.position.y, bc.transform.position.z);
                    }
                    else
                    {
                        rePos = new Vector3(transform.position.x + min, bc.transform.position.y, bc.transform.position.z);
                    }
                }
                else
                {
                    if (bc.transform.position.x <= transform.position.x)
                    {
                        rePos = new Vector3(transform.position.x - min, bc.transform.position.y, bc.transform.position.z);
                    }
                    else
                    {
                        rePos = new Vector3(transform.position.x + min, bc.transform.position.y, bc.transform.position.z);
                    }
                }
                    
                // A spot beyond the map edge is replaced by the opposite side of the wall.
                if (rePos.x > GameManager.mapWidth / 2)
                {
                    rePos.x = transform.position.x - min;
                }
                else if (rePos.x < -GameManager.mapWidth / 2)
                {
                    rePos.x = transform.position.x + min;
                }
                bc.transform.position = rePos;
                bc.targetDashPos = bc.transform.position;

                if (currentHitInterval <= -1 && ab != null && ab.owner != bc && !bc.isEthereal)
                {
                    // Each hit deals ab.damage * 0.1 * 0.5, which is 5% of the box's damage. The
                    // cooldown is shared by both fighters and clears only on the Update frame
                    // after it reaches zero.
                    bc.TakeHit(ab.damage * hitInterval * 0.5f, ab, bc.transform.position, false, false);
                    ab.ApplyDebuff(bc);
                    currentHitInterval = hitInterval;
                    if(asWallTouch != null)
                    {
                        asWallTouch.Play();
                    }
                }
            }
        }
    }

    float centerDist = 0.3f;
    float gap = 0.7f;
}
