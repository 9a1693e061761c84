/*
 * Character that keeps all of BaseCharacter's behaviour without changes.
 */
using UnityEngine;

public class Nappa : BaseCharacter {
}
