/*
 * Plain data holder for one reward's type, amounts and duplicate exp.
 */
using UnityEngine;

public class RewardOpenAll 
{
	public string type;
	public int amount;
	public int expDuplicated;
	public int amountMoney;
}
