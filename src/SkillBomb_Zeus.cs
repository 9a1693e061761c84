/*
 * A spirit bomb of the Zeus cage. It lives expireTime seconds from its attack and zaps the owner's
 * enemy inside zapRadius (grown by the power multiplier) whenever its zap timer runs out, then
 * every zapInterval seconds; its hits never end it. The cage sets currentExpireTime and
 * currentZapTime to keep its bombs in step.
 */
using UnityEngine;

public class SkillBomb_Zeus : SkillBomb
{
	[Header("ZEUS BOMB")]
	public float expireTime = 5f;
	public float zapInterval = 3.3f;

	[System.NonSerialized] public float currentExpireTime = -1f;
	[System.NonSerialized] public float currentZapTime = -1f;

	protected override void Awake()
	{
		base.Awake();
		// A zap must not end the bomb, so its hits never fade it out.
		isPiercing = true;
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		currentExpireTime = -1f;
		currentZapTime = -1f;
	}

	public override void ActualAttack()
	{
		base.ActualAttack();
		currentExpireTime = expireTime;
	}

	protected override void Update()
	{
		base.Update();
		if (currentZapTime > 0)
		{
			currentZapTime -= Time.deltaTime;
		}
		else if (currentZapTime > -1)
		{
			Zap();
			currentZapTime = zapInterval;
		}
		if (currentExpireTime > 0)
		{
			currentExpireTime -= Time.deltaTime;
			if (currentExpireTime <= 0)
			{
				currentExpireTime = -1f;
				currentZapTime = -1f;
				FadeOut();
			}
		}
	}

	void Zap()
	{
		var enemy = owner != null ? owner.bcEnemy : null;
		if (enemy == null || enemy == owner || enemy.isDead || enemy.hitBox == null || !enemy.hitBox.enabled)
			return;
		var center = enemy.transform.position + (Vector3)enemy.hitBox.offset;
		if (Vector2.Distance(center, transform.position) > zapRadius * powerMult)
			return;
		hitTargets.Clear();
		ProcessCollision(enemy.hitBox, center);
	}
}
