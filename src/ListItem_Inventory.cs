/*
 * Inventory cell that adds a description, quantity and new-badge to the icon rendering. Each part
 * is optional, is skipped when its reference is unassigned, and is hidden when the data lacks it.
 */
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class ListItem_Inventory : ListItemIcon {
    public Text txtDesc;
    public GameObject quantityContainer;
    public Text txtQuantity;
    public Image imgNew;

    public bool isDescShown;
    public void OnClickDesc() {
		AudioManager.instance.OnButtonClick();
		// Toggles the description's parent panel, using that panel's current active state rather
		// than isDescShown.
		ShowDesc(!txtDesc.transform.parent.gameObject.activeSelf);
    }
    public void ShowDesc(bool isOn) {
        isDescShown = isOn;
        txtDesc.transform.parent.gameObject.SetActive(isOn);
    }

    public override void RenderItem(JsonData _itemData) {
        base.RenderItem(_itemData);
        if (txtDesc != null) {
            if (_itemData.ContainsKey("desc")) {
                txtDesc.gameObject.SetActive(true);
                txtDesc.text = _itemData["desc"].ToString();
            } else {
                txtDesc.gameObject.SetActive(false);
            }
        }
        if (txtQuantity != null) {
            quantityContainer.SetActive(false);
            if (_itemData.ContainsKey("quantity")) {
                int _quantity = _itemData["quantity"].ToInt();
                // Only a positive quantity shows the container; 3 reads "x3", while 0, a negative
                // value or a missing key keeps it hidden.
                if (_quantity > 0) {
                    quantityContainer.SetActive(true);
                    txtQuantity.text = "x" + _quantity;
                }
            }
        }
        if(imgNew != null) {
            if(_itemData.ContainsKey("isNew") && _itemData["isNew"].ToBool()){
                imgNew.gameObject.SetActive(true);
            } else {
                imgNew.gameObject.SetActive(false);
            }
        }
    }
}
