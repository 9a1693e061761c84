/*
 * Minion character whose trigger handling is the same as BaseCharacter's.
 */
using UnityEngine;

public class MinionBase : BaseCharacter
{
    protected override void ProcessTriggerEnter(Collider2D col)
    {
        base.ProcessTriggerEnter(col);
    }
}
