using UnityEngine;
using UnityEngine.UI;
using EvneLin;

/// <summary>
/// The main menu's top bar: the player's name, the resource counters (gold, diamond, rep, destiny fragments, glory,
/// counted up from the save) and the back button. Back goes to backFormSpec when a form has set one, else back to
/// tab backTab of the current form when one is set, else to the current form's own back form. lockObj covers the bar
/// while a screen's table or pop-up panel is open.
/// </summary>
public class TopBar : MonoBehaviour
{
	static TopBar _instance;
	public static TopBar instance
	{
		get
		{
			if (_instance == null)
			{
				TopBar[] found = Utils.FindSceneObjectsOfTypeAll<TopBar>();
				_instance = found.Length > 0 ? found[0] : null;
			}
			return _instance;
		}
	}

	// The form Back goes to instead of the current form's back form; changing form clears it.
	public static FormBase2 backFormSpec;
	// The tab (counted from 1) of the current form Back goes to instead of leaving it; changing form clears it.
	public static int backTab;

	public CanvasGroup cgAll;
	public GameObject lockObj;
	public Text textUserName;

	public Text textGold;
	public Text textDiamond;
	public Text textRep;
	public Text textFragDestiny;
	public Text textGlory;

	void OnEnable()
	{
		if (!BufferManager.loaded)
		{
			return;
		}
		textUserName.text = ConfigManager.DATA_GAMESAVE["nameAccount"].ToString();
		RefreshResource(0f);
	}

	public void BackForm()
	{
		FormBase2 form = GUIManager2.formCurrent;
		if (backFormSpec != null)
		{
			form.ChangeForm(backFormSpec, backTab);
		}
		else if (backTab > 0)
		{
			int tab = backTab;
			backTab = 0;
			form.changeTab(tab - 1);
		}
		else
		{
			form.BackForm();
		}
	}

	/// <summary>
	/// Counts the resource counters to the amounts in the save over duration seconds (at once for 0).
	/// </summary>
	public void RefreshResource(float duration = 0.5f)
	{
		CountTo(textGold, CurrencyType.gold, duration);
		CountTo(textDiamond, CurrencyType.diamond, duration);
		CountTo(textRep, CurrencyType.rep, duration);
		CountTo(textFragDestiny, CurrencyType.frag_destiny, duration);
		CountTo(textGlory, CurrencyType.glory, duration);
	}

	void CountTo(Text counter, CurrencyType type, float duration)
	{
		if (counter == null)
		{
			return;
		}
		int amount = ConfigManager.DATA_GAMESAVE[type.ToString()].ToInt();
		float shown;
		if (!float.TryParse(counter.text, out shown))
		{
			counter.text = amount.ToString();
		}
		TweenNumber.Begin(counter, counter.gameObject.activeInHierarchy ? duration : 0f, amount);
	}
}
