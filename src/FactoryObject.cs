/*
 * Keeps a reusable pool of child objects. It instantiates only as many as are missing, and it
 * activates exactly the requested number.
 */
using System.Collections.Generic;
using UnityEngine;

public class FactoryObject : MonoBehaviour
{
	public GameObject componentBase;
	public List<GameObject> listComponents;
	public bool isResetOnload;

	public GameObject firstObj, lastObj;

	public void CreateObj (int amount)
	{
		// When isResetOnload is set, the pool is rebuilt from existing HeroVersusScroll children
		// before any new ones are added.
		if (isResetOnload) {
			listComponents = new List<GameObject> ();
			var cs = gameObject.GetComponentsInChildren<HeroVersusScroll> ();
			for (int i = 0; i < cs.Length; i++) {
				listComponents.Add (cs [i].gameObject);
			}
		}

		int indexFrom = 0;
		if (listComponents != null) {
			indexFrom = listComponents.Count;
		}

		for (int i = indexFrom; i < amount; i++) {
			GameObject itemObj = Instantiate (componentBase, new Vector3 (0, 0, 0), Quaternion.identity);
			itemObj.transform.SetParent (transform);
			itemObj.transform.localPosition = new Vector3 (0, 0, 0);
			listComponents.Add (itemObj);
		}

		for (int i = 0; i < listComponents.Count; i++) {
			// With 5 pooled objects and an amount of 3, nothing is created, 3 stay active and 2
			// are hidden.
			listComponents [i].SetActive (i < amount);
		}

		// Keeps the fixed end objects at the two ends of the sibling order after new children are
		// appended.
		if (firstObj != null)
			firstObj.transform.SetAsFirstSibling ();
		if (lastObj != null)
			lastObj.transform.SetAsLastSibling ();
	}

	public void DestroyAll ()
	{
		for (int i = 0; i < listComponents.Count; i++) {
			Destroy (listComponents [i]);
		}
		listComponents = new List<GameObject> ();
	}
}
