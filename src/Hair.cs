/*
 * A fighter's hair piece: it follows a bone through attachTrans and glows while its owner charges
 * a beam.
 */
using UnityEngine;

public class Hair : MonoBehaviour
{
	public AttachTransform attachTrans;
	public ParticleSystem effectCharging;
	public Animator anim;

	public void SetCharging(bool isOn)
	{
		if (effectCharging != null)
		{
			if (isOn)
				effectCharging.Play(true);
			else
				effectCharging.Stop(true);
		}
		if (anim != null)
			anim.SetBool("isCharging", isOn);
	}
}
