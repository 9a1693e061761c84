/*
 * Rebuilds a UI list of arena members: each render destroys the item objects from the previous
 * call, then creates one prefab instance per member under the item container and fills it with
 * that member's data.
 */
using System.Collections.Generic;
using UnityEngine;

public class ListArenaMembers : ListBase {
  public List<ListItem_ArenaMember> arenaListItems;
  public List<ArenaMember> membersData; 

  public ListArenaMembers() {
  }

  public void RenderListArena(List<ArenaMember> members) {
    // clear list
    if (this.arenaListItems != null) foreach(var i in this.arenaListItems) Object.Destroy(i.gameObject);
    membersData = members;
    this.arenaListItems = new List<ListItem_ArenaMember>();

    // populate item prefabs with members
    foreach(var arenaMem in members) {
      var itemEmptySlot = Object.Instantiate(itemPrefab).GetComponent<ListItem_ArenaMember>();
      itemEmptySlot.transform.SetParent(this.itemContainer);
      // SetParent keeps world scale by default, which can change the local scale, so it is reset
      // to one after parenting.
      itemEmptySlot.transform.localScale = Vector3.one;

      // insert data
      itemEmptySlot.RenderArenaItem(arenaMem);

      this.arenaListItems.Add(itemEmptySlot);
    }
  }
}
