/*
 * An object with health that dies when health reaches zero. Spawn restores full health and turns
 * the hit box on. TakeHit scales incoming damage by the attacker's stats and subtracts it through
 * the health setter, which triggers Die.
 */
using UnityEngine;

public class BaseDestructible : MonoBehaviour
{

    public Collider2D hitBox;

    public bool isDead;

    public int teamId = -1;

    float _health = 1;
    public float maxHealth = 1;

    public virtual float health
    {
        get
        {
            return _health;
        }
        // Negative values clamp to 0. Every assignment of 0 or less calls Die, even when the
        // object is already dead: setting 1 to -3 stores 0 and dies.
        set
        {
            _health = value;
            if (_health < 0)
            {
                _health = 0;
            }

            if (_health <= 0)
            {
                Die();
            }
        }
    }

    protected virtual void Start()
    {

    }

    protected virtual void Update()
    {

    }

    public virtual void Die()
    {
        isDead = true;
        if (hitBox != null)
        {
            hitBox.enabled = false;
        }
    }

    public virtual void Spawn()
    {
        isDead = false;
        health = maxHealth;
        if (hitBox != null)
        {
            hitBox.enabled = true;
        }
    }

    public virtual float TakeHit(float damage, AttackBox sourceAB)
    {
        float mult = 1f;
        if (sourceAB.isMelee)
        {
            mult *= sourceAB.owner.heroStats.finalStats[HeroStatId.Melee];
        } else
        {
            mult *= sourceAB.owner.heroStats.finalStats[HeroStatId.Spell];
        }

        // For damage 10, Melee stat 1.5, global multiplier 1 and damageDealtMult 2, the result is
        // 30. The returned value is the full scaled damage even if health had less left.
        float finalDamage = damage * mult;
        finalDamage *= ConfigManager.globalDamageMult * sourceAB.owner.damageDealtMult;

        health -= finalDamage;
        return finalDamage;
    }
}
