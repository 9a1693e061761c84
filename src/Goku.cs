/*
 * A fighter whose overrides only call BaseCharacter; Update's dead check returns with nothing
 * after it.
 */
using UnityEngine;

public class Goku : BaseCharacter {
	
	// Use this for initialization
	protected override void Awake () {
		base.Awake();
	}
	// Use this for initialization
	protected override void Start () {
		base.Start ();
	}
	
	// Update is called once per frame
	protected override void Update () {
		base.Update();
		if (isDead)
			return;
	}

	public override void Die() {
		base.Die();
	}
}
