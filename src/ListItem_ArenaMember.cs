/*
 * Renders one arena member: the name goes to the inherited label, ammr is shown as text and the
 * avatar comes from FirebaseMP. The member is stored in mem. The buff list is hidden when
 * negativeBuffs is null.
 */
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class ListItem_ArenaMember : ListItem {

    public Text txtIndex;
    public Image imgAvatar;
    public Text txtMMR;
    public ListBase listBuffs;
    public ArenaMember mem;

    public void RenderArenaItem(ArenaMember _itemData) {
        mem = _itemData;
        if (_itemData.negativeBuffs != null) {
            listBuffs.gameObject.SetActive(true);
            // Each negative buff key becomes an {icon: key} entry; the buff values are not used.
            JsonData _itemList = JsonMapper.ToObject("[]");
            foreach (var item in _itemData.negativeBuffs) {
                JsonData _buff = new JsonData();
                _buff["icon"] = item.Key;
                _itemList.Add(_buff);
            }
            listBuffs.RenderList(_itemList);
        } else {
            listBuffs.gameObject.SetActive(false);
        }

        txtLabel.text = _itemData.name;
        txtMMR.text = _itemData.ammr.ToString();
        FirebaseMP.ShowAvatar(imgAvatar, _itemData.avaId);

    }
}
