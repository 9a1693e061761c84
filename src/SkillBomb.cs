/*
 * A skill projectile that ends in an explosion. A dropped bomb explodes when it falls to its
 * target's height (the ground when it has no target); a bomb raised from the ground explodes where
 * it stands once its drop delay has run out. The explosion hits the owner's enemy inside
 * explodeRadius, grown by the power multiplier, then the bomb fades out after explodeTime.
 */
using UnityEngine;

public class SkillBomb : SkillProjectile
{
	[Header("SKILL BOMB")]
	public float explodeRadius = 1.5f;
	public float explodeTime = 0.3f;
	public GameObject effectExplode;
	public AudioClip acExplode;

	protected bool isExploded;
	private float currentGroundDelay = -1f;

	protected override void OnEnable()
	{
		base.OnEnable();
		isExploded = false;
		currentGroundDelay = -1f;
		if (effectExplode != null)
			effectExplode.SetActive(false);
	}

	public override void Launch(Vector3 direction, bool showMuzzle = true)
	{
		isExploded = false;
		base.Launch(direction, showMuzzle);
		if (isFromGround)
			currentGroundDelay = bombDropDelay;
	}

	protected override void Update()
	{
		base.Update();
		if (!isLaunched || isExploded || !gameObject.activeSelf)
			return;
		if (isFromGround)
		{
			if (currentGroundDelay > 0)
				currentGroundDelay -= Time.deltaTime;
			else if (currentGroundDelay > -1)
			{
				currentGroundDelay = -1f;
				Explode();
			}
		}
		else if (isDroppingBomb && transform.position.y <= explodeY)
		{
			transform.position = new Vector3(transform.position.x, explodeY, transform.position.z);
			Explode();
		}
	}

	/// <summary>
	/// The target's height, kept at or above the ground.
	/// </summary>
	float explodeY
	{
		get
		{
			if (bombTarget == default(Vector3))
				return ConfigManager.groundY;
			return Mathf.Max(bombTarget.y, ConfigManager.groundY);
		}
	}

	public void Explode()
	{
		isExploded = true;
		isMoving = false;
		if (effectExplode != null)
		{
			effectExplode.SetActive(false);
			effectExplode.SetActive(true);
		}
		if (acExplode != null && AudioManager.instance != null)
			AudioManager.instance.Play(acExplode, true, transform.position);
		var enemy = owner != null ? owner.bcEnemy : null;
		if (enemy != null && enemy != owner && !enemy.isDead && enemy.hitBox != null && enemy.hitBox.enabled)
		{
			var center = enemy.transform.position + (Vector3)enemy.hitBox.offset;
			var radius = explodeRadius * powerMult;
			if (Vector2.Distance(center, transform.position) <= radius + enemy.hitBox.size.y / 2f)
				ProcessCollision(enemy.hitBox, center);
		}
		if (!isHitAlready)
			ShowHitEffect(null, transform.position);
		FadeOut(explodeTime);
	}
}
