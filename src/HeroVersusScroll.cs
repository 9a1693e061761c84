using UnityEngine;

/// <summary>
/// Marks an item of a scrolling hero list. A FactoryObject that resets on load takes the items under it that carry
/// this mark as its list before it makes any more.
/// </summary>
public class HeroVersusScroll : MonoBehaviour
{
}
