/*
 * The store: a menu of the store categories (ConfigManager.storeCategoryIds) and, for the selected category, its items
 * that carry a price (ConfigManager.categorizedInventoryConfig; the promo offers are refreshed on opening). Picking an
 * item opens PopUpBuy for it, where it is bought with a currency or, sold for money, through the purchase at the
 * store's purchase location. A promo pack without its discount sells at its full price.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class PopUpStore : PopUpBase2 {
	public ListBase listMenu;
	public ListBase listContent;
	public ScrollRect srContent;

	/// <summary>
	/// Found on first use and cached, so later calls skip the scene search.
	/// </summary>
	private static PopUpStore _instance;
	public static PopUpStore instance {
		get	{
			if (_instance == null){
				_instance = EvneLin.Utils.FindSceneObjectsOfTypeAll<PopUpStore>()[0];
			}
			return _instance;
		}
	}

	/// <summary>
	/// Guards the one-time build of the menu. Its buttons never have their listeners cleared, so
	/// building it again on every opening would stack another sound and select handler on each
	/// button.
	/// </summary>
	private bool inited;
	public string selectedCategoryId;
	/// <summary>
	/// -1 means no category has been picked yet. The setter deselects the old menu item before
	/// marking the new one, and renders the content only for an index of 0 or more.
	/// </summary>
	private int _selectedCategoryIndex = -1;
	public int selectedCategoryIndex {
		get {
			return _selectedCategoryIndex;
		}
		set {
			if (_selectedCategoryIndex >= 0)
				listMenu.items[_selectedCategoryIndex].isSelected = false;
			_selectedCategoryIndex = value;
			if (_selectedCategoryIndex >= 0){
				listMenu.items[_selectedCategoryIndex].isSelected = true;
				RenderContent(_selectedCategoryIndex);
			}
		}
	}

	public override void Open(Callback_onClose onClose = null, params object[] onClose_params) {
		base.Open(onClose, onClose_params);
		ConfigManager.RefreshPromo();
		if (!inited){
			inited = true;
			JsonData menuData = JsonMapper.ToObject("[]");
			for (int i = 0; i < ConfigManager.storeCategoryIds.Length; i++){
				JsonData itemData = new JsonData();
				itemData["label"] = ConfigManager.storeCategoryIds[i].ToUpper();
				itemData["id"] = ConfigManager.storeCategoryIds[i];
				itemData["icon"] = ConfigManager.storeCategoryIds[i];
				menuData.Add(itemData);
			}
			listMenu.RenderList(menuData);
			for (int i = 0; i < listMenu.items.Count; i++){
				listMenu.items[i].GetComponent<Button>().onClick.AddListener(AudioManager.instance.OnButtonClick);
				int tmpI = i; //make copy of i
				listMenu.items[i].GetComponent<Button>().onClick.AddListener(()=>{
					OnClickMenuItem(tmpI);
				});
			}
		}
		// The first opening goes from -1 to category 0. A later opening sets the last category
		// again, which deselects and reselects it and renders its content afresh, after the promo
		// refresh above.
		selectedCategoryIndex = _selectedCategoryIndex >= 0 ? _selectedCategoryIndex : 0;
	}

	public void OnClickMenuItem(int index) {
		selectedCategoryIndex = index;
	}

	public void RenderContent(int categoryIndex) {
		selectedCategoryId = ConfigManager.storeCategoryIds[categoryIndex];

		JsonData finalList = JsonMapper.ToObject("[]");
		if (ConfigManager.categorizedInventoryConfig.ContainsKey(selectedCategoryId)){
			JsonData categoryConfig = ConfigManager.categorizedInventoryConfig[selectedCategoryId];
			// The category config is walked by position, and each position's key is read with
			// GetKeyByIndex. Entries without a price are skipped, so positions in the list can
			// differ from positions in the config.
			for (int i = 0; i < categoryConfig.Count; i++){
				JsonData itemConfig = categoryConfig[i];
				if (!itemConfig.ContainsKey("price"))
					continue;

				string itemId = categoryConfig.GetKeyByIndex(i);
				JsonData itemData = new JsonData();
				itemData["id"] = itemId;
				itemData["icon"] = itemId;
				itemData["label"] = itemConfig["name"].ToString();
				itemData["desc"] = itemConfig["desc"].ToString();
				// A fullPrice of 10 with a price of 5 shows 10 when there is no discount, and 5
				// when a discount is present.
				itemData["value"] = (itemConfig.ContainsKey("fullPrice") && !itemConfig.ContainsKey("discount")) ? itemConfig["fullPrice"] : itemConfig["price"];
				itemData["currencyType"] = itemConfig["currencyType"].ToString();
				if (itemConfig.ContainsKey("content")){
					itemData["content"] = itemConfig["content"];
				}
				if (itemConfig.ContainsKey("isLimited")){
					itemData["isLimited"] = true;
				}
				finalList.Add(itemData);
			}
		}
		if (selectedCategoryId == "promo"){
			ConfigManager.DATA_GAMESAVE["promoSeen"] = true;
		}

		listContent.RenderList(finalList);
		// A normalized position of 1 is the top, so each category starts scrolled up.
		srContent.verticalNormalizedPosition = 1;
		for (int i = 0; i < listContent.items.Count; i++){
			// Clears the handlers from an earlier render, so a reused button does not also fire a
			// stale index.
			listContent.items[i].GetComponent<Button>().onClick.RemoveAllListeners();
			listContent.items[i].GetComponent<Button>().onClick.AddListener(AudioManager.instance.OnButtonClick);
			int tmpI = i; //make copy of i
			listContent.items[i].GetComponent<Button>().onClick.AddListener(()=>{
				OnClickItem(tmpI);
			});
		}
	}

	public void OnClickItem(int index) {
		// Reads listData rather than the config, since only priced entries were rendered.
		JsonData itemData = listContent.listData[index];
		string itemId = itemData["id"].ToString();
		if (selectedCategoryId == "promo"){
			// The location comes from substrings of the id. For example, "starter_pack" maps to
			// StarterSale, and "gold_small" outside promo maps to StoreGold.
			Purchaser.currentIAPLocation = itemId.Contains("starter") ? IAPLocation.StarterSale : IAPLocation.DailySale;
		}
		else {
			Purchaser.currentIAPLocation = itemId.Contains("gold_") ? IAPLocation.StoreGold : IAPLocation.StoreGem;
		}
		PopUpBuy.instance.Show(itemData);
	}
}
