/*
 * A fighter type adding nothing; all its behaviour comes from BaseCharacter.
 */
using UnityEngine;

public class GokuMaster : BaseCharacter {
}
