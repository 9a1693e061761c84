/*
 * Halts the target projectile and disables this collider on touching a character from another
 * team; re-enabling the component re-arms the collider.
 */
using UnityEngine;

public class StopOnImpact : MonoBehaviour
{
    public SkillProjectile target;
    public Collider2D box;

    void OnTriggerEnter2D(Collider2D collision)
    {
        var bc = collision.gameObject.GetComponent<BaseCharacter>();
        if (bc != null && bc.teamId != this.target.owner.teamId)
        {
            this.target.isMoving = false;
            this.box.enabled = false;
        }
    }

    private void OnEnable()
    {
        this.box.enabled = true;
    }
}
