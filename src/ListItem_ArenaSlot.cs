/*
 * After the base rendering, turns each id in a "buffs" array into an entry whose id and icon are
 * both that id, and renders them. Data without "buffs" leaves listBuffs as it was.
 */
using LitJson;
using UnityEngine;

public class ListItem_ArenaSlot : ListItem {

    public ListBase listBuffs;

    public override void RenderItem(JsonData _itemData) {
        base.RenderItem(_itemData);
        if(_itemData.ContainsKey("buffs")) {
            JsonData _itemList = JsonMapper.ToObject("[]");
            for (int i = 0; i < _itemData["buffs"].Count; i++) {
                JsonData _buff = new JsonData();
                _itemList.Add(_buff);
                string _id = _itemData["buffs"][i].ToString();
                _buff["id"] = _id;
                _buff["icon"] = _id;
            }
            listBuffs.RenderList(_itemList);
        }
    }
}
