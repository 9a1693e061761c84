/*
 * Character whose Start and Update only call the BaseCharacter versions.
 */
using UnityEngine;

public class Vegeta : BaseCharacter {
	
	protected override void Start () {
        base.Start();
	}

	protected override void Update () {
        base.Update();
    }
}
