/*
 * Purchase dialog for a store item. Show reads the offer data and the item's merged inventory
 * config, picks the payment path from currencyType, and sets quantity, price, icons and contents.
 * Real-money items ("money") are fixed at quantity 1 and go to the in-app purchase flow. Other
 * currencies allow 1 to 100 units, and buying deducts the balance, grants the goods, shows the
 * congratulation pop-up and closes. UpdatePrice keeps totalPrice in step with quantity, and
 * OnClickBuy relies on that stored value.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using LitJson;
using EvneLin;

public class PopUpBuy : PopUpBase2
{
    public ListBase listContent;
    public Text txtBundleQuantity;
    public GameObject quantityContainer;
    public Text txtBonus;
    public TweenColor twnColorWarning;
    public Text txtItemDesc;
    public Image imgItemIcon;
    public Text txtItemName;
    public InputField ifQuantity;
    public Text txtPrice;
    public Image imgCurrencyIcon;
    public string currencyType;
    /// <summary>
    /// Upper quantity limit; the setter ignores it while it is below 1.
    /// </summary>
    int maxQuantity = -1;
    /// <summary>
    /// Units granted per purchased unit, from the offer's "quantity" (default 1).
    /// </summary>
    int bundleQuantity = 1;
    static PopUpBuy _instance;
    Color oriPriceColor;
    int _quantity = 1;
    string itemId;
    JsonData itemConfig;
    JsonData itemData;
    int totalPrice; //total price base on its quantity

    /// <summary>
    /// Looked up once from the first object found, then cached.
    /// </summary>
    public static PopUpBuy instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = Utils.FindSceneObjectsOfTypeAll<PopUpBuy>()[0];
            }
            return _instance;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        oriPriceColor = txtPrice.color;
    }

    public override void Open(Callback_onClose onClose = null, params object[] onClose_params)
    {
        base.Open(onClose, onClose_params);
    }

    public int quantity
    {
        // Reads the input field and keeps the last stored value when the text is not a number.
        get
        {
            int parsed;
            if (int.TryParse(ifQuantity.text, out parsed))
            {
                _quantity = parsed;
            }
            return _quantity;
        }
        set
        {
            // Clamps to at least 1 and, when maxQuantity is 1 or more, to at most maxQuantity,
            // then writes the result back; e.g. 0 becomes 1 and 150 becomes 100 with a limit of
            // 100.
            _quantity = value;
            if (_quantity < 1)
            {
                _quantity = 1;
            }
            if (maxQuantity >= 1 && _quantity > maxQuantity)
            {
                _quantity = maxQuantity;
            }
            ifQuantity.text = _quantity.ToString();
        }
    }

    public void Show(JsonData itemData, bool instantBuy = false)
    {
        this.itemData = itemData;
        Open();
        itemId = itemData["id"].ToString();
        int _qtt = 1;
        int _maxQtt = 100;
        bundleQuantity = 1;
        if (itemData.ContainsKey("quantity"))
        {
            bundleQuantity = itemData["quantity"].ToInt();
        }
        // Price, bundle size, contents and limited flag come from itemData; name, description,
        // bonus, sku and buyAmount come from this config entry.
        itemConfig = ConfigManager.mergedInventoryConfig[itemId];
        //Payment type
        currencyType = itemData.ContainsKey("currencyType") ? itemData["currencyType"].ToString() : itemConfig["currencyType"].ToString();

        if (currencyType == "money") //IAP
        {
            _maxQtt = 1;
            _qtt = 1;
            this.quantityContainer.SetActive(false);
            var bonus = itemConfig.ContainsKey("bonus") ? itemConfig["bonus"].ToInt() : 0;
            if (bonus > 0)
            {
                this.txtBonus.transform.parent.gameObject.SetActive(true);
                this.txtBonus.text = bonus + "% MORE";
            }
            else
            {
                this.txtBonus.transform.parent.gameObject.SetActive(false);
            }
        }
        else
        {
            this.quantityContainer.SetActive(true);
            this.txtBonus.transform.parent.gameObject.SetActive(false);
        }
        txtItemDesc.text = itemConfig["desc"].ToString();
        // maxQuantity is set before quantity so the setter clamps against this item's limit, not
        // the previous item's.
        maxQuantity = _maxQtt;
        quantity = _qtt;
        imgCurrencyIcon.sprite = ConfigManager.instance.currencyTypeIcons[currencyType];            
        imgCurrencyIcon.SetNativeSize();
        imgItemIcon.sprite = ConfigManager.instance.itemIcons[itemId];
        // Also sets totalPrice, which an instant buy below depends on.
        UpdatePrice();
        // Restores the price color saved in Awake.
        txtPrice.color = oriPriceColor;
        txtItemName.text = itemConfig["name"].ToString().ToUpper();
        twnColorWarning.GetComponent<Graphic>().SetAlpha(0);
        if (itemData.ContainsKey("content"))
        {
            listContent.gameObject.SetActive(true);
            listContent.RenderList(ListBase.ItemsConfigToListData(itemData["content"], "x"));
        }
        else
        {
            listContent.gameObject.SetActive(false);
        }
        if (instantBuy)
        {
            OnClickBuy();
        }
    }

    void UpdatePrice()
    {
        if (currencyType == "money")
        {
            // Real-money prices are shown as given, not multiplied by quantity.
            this.txtPrice.text = this.itemData["value"].ToString();
        }
        else
        {            
            // e.g. value 20 and quantity 3 give totalPrice 60.
            this.totalPrice = this.itemData["value"].ToInt() * this.quantity;
            this.txtPrice.text = this.totalPrice.ToString();
        }
        if (this.txtBundleQuantity != null)
        {
            if (this.bundleQuantity > 1)
            {
                this.txtBundleQuantity.transform.parent.gameObject.SetActive(true);
                // Shows total units, e.g. bundle 5 times quantity 3 gives "x15".
                this.txtBundleQuantity.text = "x" + bundleQuantity * quantity;
            }
            else
            {
                this.txtBundleQuantity.transform.parent.gameObject.SetActive(false);
            }
        }
    }

    public void OnClickPlus()
    {
        quantity++;
    }

    public void OnClickMinus()
    {
        quantity--;
    }
    public void OnClickCancel()
    {
        Close();
    }

    public void OnClickBuy()
    {
        if (currencyType == "money") //IAP
        {
            OnClickIAP();
        }
        else
        {
            bool isLimited = itemData.ContainsKey("isLimited");
            // A currency missing from the save counts as not enough.
            if (ConfigManager.DATA_GAMESAVE.ContainsKey(currencyType) && ConfigManager.DATA_GAMESAVE[currencyType].ToInt() >= totalPrice)
            {
                // Enum.Parse throws if currencyType is not a CurrencyType name.
                ConfigManager.AddCurrency((CurrencyType)Enum.Parse(typeof(CurrencyType), currencyType), -totalPrice, false, (isLimited ? ItemSource.StoreLimited : ItemSource.StoreNormal));
                if (itemId.Contains("gold_"))
                {
                    // Gold offers grant buyAmount per unit instead of bundleQuantity; e.g.
                    // buyAmount 500 and quantity 2 give 1000 gold.
                    int quantity = itemConfig["buyAmount"].ToInt() * this.quantity;
                    ConfigManager.AddCurrency(CurrencyType.gold, quantity, true, ItemSource.StoreNormal);
                    PopUpCongratulation.instance.Show(itemId, quantity);
                }else if(itemId.Contains("ToFragDes"))
                {
                    // Destiny-fragment offers work like gold offers but are credited as
                    // frag_destiny.
                    int quantity = itemConfig["buyAmount"].ToInt() * this.quantity;
                    ConfigManager.AddCurrency(CurrencyType.frag_destiny, quantity, true, ItemSource.StoreNormal);
                    PopUpCongratulation.instance.Show(CurrencyType.frag_destiny.ToString(), quantity);
                }
                else
                {
                    // Any other item adds bundleQuantity units per purchased unit to the
                    // inventory.
                    int quantity = bundleQuantity * this.quantity;
                    ConfigManager.AddItemToInventory(itemId, quantity, source: (isLimited ? ItemSource.StoreLimited : ItemSource.StoreNormal));
                    PopUpCongratulation.instance.Show(itemId, quantity);
                }
                TopBar.instance.RefreshResource();
                if (PopUpInventory.instance.isOpened)
                {
                    PopUpInventory.instance.RefreshContent();
                }
                Close();
            }
            else
            {
                // Not enough currency: only the warning tween plays and the dialog stays open.
                twnColorWarning.PlayFromStart();
            }   
        }
    }

    public void OnValueChangedQuantity(string val)
    {
        int qtt;
        // Non-numeric text counts as 0, so the field resets to "1".
        if (!int.TryParse(val, out qtt))
        {
            qtt = 0;
        }
        if (qtt < 1)
        {
            this.ifQuantity.text = "1";
        }
        // Above the limit, the setter clamps the value and rewrites the field, e.g. a typed 250
        // becomes 100.
        if (this.maxQuantity >= 1 && this.quantity > this.maxQuantity)
        {
            this.quantity = this.maxQuantity;
        }
        this.UpdatePrice();
    }

    public override void Close()
    {
        base.Close();
        this.twnColorWarning.enabled = false;
    }

    public void OnClickDesc()
    {
        AudioManager.instance.OnButtonClick();
        // Toggles the description panel with a click sound.
        this.txtItemDesc.transform.parent.gameObject.SetActive(!txtItemDesc.transform.parent.gameObject.activeSelf);
    }

    public void OnClickIAP()
    {
        // Closes before the purchase starts; itemConfig stays set, so the sku is still readable.
        Close();
        string sku = itemConfig["sku"].ToString();
		// On WebGL the store purchase is skipped and Purchaser.OnIapDone is called directly with
		// the sku.
		if (Application.platform == RuntimePlatform.WebGLPlayer)
        {
            Purchaser.OnIapDone(sku);
            return;
        }
        Purchaser.Instance.BuyProductID(sku);
    }
}
