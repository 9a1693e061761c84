/*
 * Shows the player's inventory grouped by store category. A menu lists only categories that hold
 * items, and selecting one renders its items in a content list. Selecting an item moves a
 * highlight marker onto it, expands its description and shows the Use bar when the item can be
 * used. The selectedCategoryIndex setter is the single path that switches and re-renders
 * categories. While open, the popup forces the top bar's home button on and user-info button off,
 * then restores their earlier states on close.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Random = UnityEngine.Random;
using LitJson;

public class PopUpInventory : PopUpBase2 {
	public GameObject objBottomBar;
	public Button btnUse;
	public ListBase listMenu;
	public ListBase listContent;
	public ScrollRect srContent;
	
	public List<TweenAlpha> listTweenAlpha;
	public List<TweenPosition> listTweenPosition;
	public Animator animShow;

	private static PopUpInventory _instance;
	public static PopUpInventory instance {
		get	{
			if (_instance == null){
				_instance = EvneLin.Utils.FindSceneObjectsOfTypeAll<PopUpInventory>()[0];
			}
			return _instance;
		}
	}

	public AttachTransform atItemSelect;
	public ListItem_Inventory selectedItem;
	public string selectedItemId;
	private bool inited;
	public string selectedCategoryId;
	private int _selectedCategoryIndex = -1;
	public int selectedCategoryIndex {
		get {
			return _selectedCategoryIndex;
		}
		set {
			// The setter first deselects the old menu entry. It hides the item marker when the
			// category changes or is cleared. Setting the same index again still re-renders the
			// content, and RefreshContent depends on that.
			if (_selectedCategoryIndex >= 0)
				listMenu.items[_selectedCategoryIndex].isSelected = false;
			if (value < 0 || _selectedCategoryIndex != value)
				atItemSelect.gameObject.SetActive(false);
			
			_selectedCategoryIndex = value;
			if (_selectedCategoryIndex >= 0){
				listMenu.items[_selectedCategoryIndex].isSelected = true;
				RenderContent(_selectedCategoryIndex);
			}
		}
	}

	public int selectedItemIndex = -1;

	/// <summary>
	/// Holds the home and user-info button states captured before opening.
	/// </summary>
	private bool[] topBarButtonsOriState = new bool[2];

	public void SetBottomBar(bool use = false){
		// Passing false hides the whole bar. Passing true shows the bar and the Use button.
		objBottomBar.SetActive(use);
		if (use)
			btnUse.gameObject.SetActive(true);
	}

	public void OnSelectItem(int index){
		// Index -1 clears the selection and hides the marker. Any other index must be valid for
		// listContent.items.
		atItemSelect.gameObject.SetActive(index>=0);
		selectedItemIndex = index;
		if (selectedItemIndex < 0)
		{
			selectedItemId = null;
			return;
		}

		ListItem_Inventory lastItem = selectedItem;
		selectedItem = listContent.items[selectedItemIndex].GetComponent<ListItem_Inventory>();
		// Only the previously selected item collapses its description, so reselecting the same
		// item keeps it open.
		if (lastItem != null && lastItem != selectedItem){
			lastItem.ShowDesc(false);
		}
		selectedItem.ShowDesc(true);
		atItemSelect.target = selectedItem.transform;
		selectedItemId = selectedItem.itemData["id"].ToString();
		if (selectedItem.itemData.ContainsKey("canUse")){
			SetBottomBar(true);
		}
		else {
			SetBottomBar();
		}
	}

	public void OnClickUse(){
		if (selectedItemIndex < 0)
			return;
		ListItem item = listContent.items[selectedItemIndex];
	}

	public void Show(){
		if(animShow != null)
			animShow.Play("Show");
	}

	public override void Open(Callback_onClose onClose = null, params object[] onClose_params) {
		// States are captured only on a fresh open, so reopening while open does not save the
		// states this popup forced.
		if (!isOpened){
			topBarButtonsOriState[0] = GUIManager2.instance.buttonBackHome.activeSelf;
			topBarButtonsOriState[1] = GUIManager2.instance.buttonUserInfo.activeSelf;
		}
		base.Open(onClose, onClose_params);
		AnalyticManager.SetScreen (ScreenName.Inventory);
		GUIManager2.instance.buttonBackHome.SetActive(true);
		GUIManager2.instance.buttonUserInfo.SetActive(false);
		// The menu is built once, one entry per store category in storeCategoryIds order.
		// RefreshMenu relies on that order to match entries to ids.
		if (!inited){
			inited = true;
			JsonData menuData = JsonMapper.ToObject("[]");
			for (int i = 0; i < ConfigManager.storeCategoryIds.Length; i++){
				JsonData itemData = new JsonData();
				// Labels are the upper-cased id, and "misc" gets a trailing dot, giving "MISC.".
				itemData["label"] = ConfigManager.storeCategoryIds[i].ToUpper() + (ConfigManager.storeCategoryIds[i] == "misc"? ".": string.Empty);
				itemData["id"] = ConfigManager.storeCategoryIds[i];
				itemData["icon"] = ConfigManager.storeCategoryIds[i];
				menuData.Add(itemData);
			}
			listMenu.RenderList(menuData);
			for (int i = 0; i < listMenu.items.Count; i++){
				listMenu.items[i].GetComponent<Button>().onClick.AddListener(AudioManager.instance.OnButtonClick);
				// A fresh local per iteration gives each listener its own index. Capturing i
				// directly would hand every listener the final loop value.
				int tmpI = i; //make copy of i
				listMenu.items[i].GetComponent<Button>().onClick.AddListener(()=>{
					OnClickMenuItem(tmpI);
				});
			}
		}

		RefreshMenu();
		for (int i = 0; i < listTweenAlpha.Count; i++){
			// Each tween starts 0.04 seconds after the previous one, so the fifth visible entry
			// starts at 0.16 seconds.
			listTweenAlpha[i].delay = i*0.04f;
			listTweenAlpha[i].PlayFromStart();
		}
		for (int i = 0; i < listTweenPosition.Count; i++){
			listTweenPosition[i].delay = i*0.04f;
			listTweenPosition[i].PlayFromStart();
		}
	}

	public void RefreshMenu(){
		bool hasFirstItem = false;

		// The tween lists are rebuilt with only the visible categories, so the staggered animation
		// in Open skips hidden entries.
		listTweenAlpha = new List<TweenAlpha>();
		listTweenPosition = new List<TweenPosition>();

		for (int i = 0; i < listMenu.items.Count; i++){
			if(ConfigManager.InventoryCategoryHasItems(ConfigManager.storeCategoryIds[i])) {
				listMenu.items[i].gameObject.SetActive(true);
				listTweenAlpha.Add(listMenu.items[i].GetComponent<ListItemIcon>().tweenAlpha);
				listTweenPosition.Add(listMenu.items[i].GetComponent<ListItemIcon>().tweenPosition);
			}
			else{
				listMenu.items[i].gameObject.SetActive(false);
			}
			// The first visible category is selected, which renders its content. If no category
			// has items, the content list is cleared and the item selection reset.
			if (!hasFirstItem && listMenu.items[i].gameObject.activeSelf){
				selectedCategoryIndex = i;
				hasFirstItem = true;
			}
		}
		if (!hasFirstItem){
			listContent.RenderList(null);
			OnSelectItem(-1);
		}
	}

	public void RefreshContent(){
		// Assigning the current index back through the setter re-renders the content without
		// changing category.
		selectedCategoryIndex = _selectedCategoryIndex;
	}

	public override void Close(){
		base.Close();
		GUIManager2.instance.buttonBackHome.SetActive(topBarButtonsOriState[0]);
		GUIManager2.instance.buttonUserInfo.SetActive(topBarButtonsOriState[1]);
	}

	public void OnClickMenuItem(int index) {
		selectedCategoryIndex = index;
	}

	public void RenderContent(int categoryIndex) {
		selectedCategoryId = listMenu.listData[categoryIndex]["id"].ToString();

		JsonData finalList = JsonMapper.ToObject("[]");
		// Entries with zero or negative quantity are skipped. Name, description and the canUse
		// flag come from the merged inventory config by item id.
		for (int i = 0; i < ConfigManager.inventorySaveData[selectedCategoryId].Count; i++){
			int invQuantity = ConfigManager.inventorySaveData[selectedCategoryId][i].ToInt();
			if (invQuantity <= 0)
				continue;

			string invId = ConfigManager.inventorySaveData[selectedCategoryId].GetKeyByIndex(i);

			JsonData itemConfigData = ConfigManager.mergedInventoryConfig[invId];
			JsonData itemData = new JsonData();
			itemData["id"] = invId;
			itemData["icon"] = invId;
			itemData["label"] = itemConfigData["name"].ToString();
			itemData["desc"] = itemConfigData["desc"].ToString();
			itemData["quantity"] = invQuantity;
			if (itemConfigData.ContainsKey("canUse")){
				itemData["canUse"] = true;
			}

			finalList.Add(itemData);
		}

		listContent.RenderList(finalList);
		// The scroll view resets to the top-left so a new category starts at its first item.
		srContent.verticalNormalizedPosition = 1;
		srContent.horizontalNormalizedPosition = 0;

		if (listContent.items != null && listContent.items.Count > 0){
			for (int i = 0; i < listContent.items.Count; i++){
				listContent.items[i].GetComponent<Button>().onClick.AddListener(AudioManager.instance.OnButtonClick);
				int tmpI = i; //make copy of i
				listContent.items[i].GetComponent<Button>().onClick.AddListener(()=>{
					OnSelectItem(tmpI);
				});
			}
			// The first item is selected automatically whenever a category has items.
			OnSelectItem(0);
		}
	}
}
