/*
 * The game's purchase class over Unity IAP. On the first purchase it starts the store with every sku of the item
 * config (CONFIG_Equips), asks the store to buy the product, and when the store reports the product paid credits the
 * pack the sku belongs to: its "content" (item id -> amount: currencies, cubes, inventory items), recorded through
 * ConfigManager.RecordIAP with the location the purchase came from; a bought promo pack leaves the promo offers. A
 * purchase the store does not pay credits nothing and tells the player. There is one purchaser, kept across scenes;
 * asking for Instance makes it when the scenes hold none.
 */
using System;
using LitJson;
using UnityEngine;
using UnityEngine.Purchasing;

public class Purchaser : MonoBehaviour, IStoreListener
{
	private static Purchaser _instance;
	public static Purchaser Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<Purchaser>();
				if (_instance == null)
				{
					_instance = new GameObject("Purchaser").AddComponent<Purchaser>();
				}
			}
			return _instance;
		}
	}

	public static IAPLocation currentIAPLocation;

	private IStoreController storeController;

	void Awake()
	{
		if (_instance != null && _instance != this)
		{
			Destroy(gameObject);
			return;
		}
		_instance = this;
		DontDestroyOnLoad(gameObject);
	}

	bool IsInitialized()
	{
		return storeController != null;
	}

	void InitializePurchasing()
	{
		ConfigurationBuilder builder = ConfigurationBuilder.Instance();
		JsonData equips = ConfigManager.CONFIG_Equips;
		for (int c = 0; c < equips.Count; c++)
		{
			if (!equips[c].IsObject)
				continue;
			for (int i = 0; i < equips[c].Count; i++)
			{
				if (equips[c][i].IsObject && equips[c][i].ContainsKey("sku"))
				{
					builder.AddProduct(equips[c][i]["sku"].ToString());
				}
			}
		}
		UnityPurchasing.Initialize(this, builder);
	}

	public void BuyProductID(string productId)
	{
		if (!IsInitialized())
		{
			InitializePurchasing();
		}
		Product product = IsInitialized() ? storeController.products.WithID(productId) : null;
		if (product != null && product.availableToPurchase)
		{
			Debug.Log("Purchaser: buying " + product.definition.id + " at " + currentIAPLocation);
			storeController.InitiatePurchase(product);
		}
		else
		{
			Debug.Log("Purchaser: " + productId + " is not for sale");
			ShowPurchaseFailed();
		}
	}

	public void OnInitialized(IStoreController controller)
	{
		storeController = controller;
	}

	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
	{
		OnIapDone(args.purchasedProduct.definition.id, args.purchasedProduct);
		return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
	{
		Debug.Log("Purchaser: " + product.definition.id + " failed: " + failureReason);
		ShowPurchaseFailed();
	}

	void ShowPurchaseFailed()
	{
		if (GUIManager2.instance != null)
		{
			PopUpWarning.instance.Show("PURCHASE FAILED", "The purchase was not completed. Nothing was charged.");
		}
	}

	public static void OnIapDone(string sku, Product product = null)
	{
		string category = null;
		string packId = null;
		JsonData equips = ConfigManager.CONFIG_Equips;
		for (int c = 0; c < equips.Count && packId == null; c++)
		{
			if (!equips[c].IsObject)
				continue;
			for (int i = 0; i < equips[c].Count; i++)
			{
				if (equips[c][i].IsObject && equips[c][i].ContainsKey("sku") && equips[c][i]["sku"].ToString() == sku)
				{
					category = equips.GetKeyByIndex(c);
					packId = equips[c].GetKeyByIndex(i);
					break;
				}
			}
		}
		if (packId == null || !equips[category][packId].ContainsKey("content"))
		{
			Debug.LogError("Purchaser: no pack to credit for " + sku);
			return;
		}

		JsonData content = equips[category][packId]["content"];
		ItemSource source = category == "promo_pack" ? ItemSource.StorePromo : ItemSource.StoreNormal;
		for (int i = 0; i < content.Count; i++)
		{
			string key = content.GetKeyByIndex(i);
			int amount = content[i].ToInt();
			if (Enum.IsDefined(typeof(CurrencyType), key))
			{
				ConfigManager.AddCurrency((CurrencyType)Enum.Parse(typeof(CurrencyType), key), amount, true, source);
			}
			else if (ConfigManager.CONFIG_Equips["gacha_pack"].ContainsKey(key))
			{
				ConfigManager.DATA_GAMESAVE["gacha"][key] = ConfigManager.DATA_GAMESAVE["gacha"][key].ToInt() + amount;
			}
			else
			{
				ConfigManager.AddItemToInventory(key, amount, null, true, source);
			}
		}
		ConfigManager.RecordIAP(sku, product, currentIAPLocation);
		if (category == "promo_pack")
		{
			ConfigManager.RefreshPromo(true, packId);
		}
		ConfigManager.SaveGame();
		Debug.Log("Purchaser: credited " + packId + " for " + sku);

		if (GUIManager2.instance != null)
		{
			TopBar.instance.RefreshResource();
			PopUpCongratulation.instance.Show(content, true);
		}
	}
}
