/*
 * Attack start may swap the renderer shader by team and always sets the renderer's z to 1.
 * Collisions above GameManager.height2 plus one are ignored. A launched projectile that stops
 * moving is marked as on target once per attack.
 */
using UnityEngine;
using Component = UnityEngine.Component;

public class Ulti_Blood1 : SkillProjectile
{
    public Renderer meshRenderer;
    bool gotOnTarget;

    public override void ActualAttack()
    {
        base.ActualAttack();
        // The shader only changes when owner and enemy share a name; team 1 gets grayscale, any
        // other team standard.
        if (this.owner.name == this.owner.bcEnemy.name)
        {
            if (this.owner.teamId == 1)
            {
                this.meshRenderer.material.shader = GameManager.instance.shaderGrayscale;
            }
            else
            {
                this.meshRenderer.material.shader = GameManager.instance.shaderStandard;
            }
        }

        this.meshRenderer.transform.position = new Vector3(this.meshRenderer.transform.position.x, this.meshRenderer.transform.position.y, 1f);
        this.gotOnTarget = false;
    }

    public override void ProcessCollision(Collider2D col, Vector3 hitPos = default)
    {
        if(hitPos.y > GameManager.height2 + 1f)
        {
            return;
        }
        var c = col.GetComponent<BaseCharacter>();
        if (c != null && c == this.owner.bcEnemy)
        {
            // The hit point lies toward the enemy at box's distance; with this at (0,0), enemy at
            // (3,4) and box 2 away, hitPos becomes (1.2,1.6).
            hitPos = (Vector2)transform.position + ((Vector2)c.transform.position - (Vector2)transform.position).normalized *
                Vector2.Distance(this.box.transform.position, transform.position);
        }
        base.ProcessCollision(col, hitPos);
    }

    protected override void Update()
    {
        base.Update();

        if (!this.isMoving && this.isLaunched && !this.gotOnTarget)
        {
            this.gotOnTarget = true;
        }
    }
}
