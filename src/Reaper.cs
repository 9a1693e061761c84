/*
 * Character whose lifecycle overrides only call the BaseCharacter versions.
 */
using UnityEngine;

public class Reaper : BaseCharacter {

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start () {
        base.Start();
    }

	protected override void Update () {
        base.Update();

        if (isDead)
            return;
	}

    public override void Die()
    {
        base.Die();
    }
}
