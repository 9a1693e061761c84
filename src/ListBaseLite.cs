/*
 * A ListBase whose own Start and Update do nothing.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ListBaseLite : ListBase {
	void Start () {}

	void Update () {}
}
