/*
 * Diamond shop form. Open widens the panel to maxWidth, fades in its background and close button,
 * and renders one list entry per CONFIG_IAP diamond pack. Close shrinks the panel back to minWidth
 * and reopens lastForm. OnTwnCloseComplete deactivates the object after the shrink unless the form
 * was opened again.
 */
using LitJson;
using UnityEngine;

public class FormDiamond : FormBase 
{
    public ListBase listGold;

    public FormBase lastForm;

    public TweenAlpha twnAlpha_bg;
    public TweenWidthU twnWidthU;
    public TweenAlpha twnAlpha_close;

    public float minWidth = 491f;
    public float maxWidth = 1330f;

    private bool openBtnGold = false;

    public override void Open()
    {
        GUIManager.instance.txtDiamond = GUIManager.instance.txtDiamonds[1];

        // STEP 1: OPEN FORM
        gameObject.SetActive(true);
        GUIManager.instance.ZoomTo(zoomRect, 0.2f);

        // Starting from the current width lets an open that interrupts a closing shrink continue
        // from where it is, for example from 700 to 1330, instead of jumping to 491 first.
        twnWidthU.from = twnWidthU.GetComponent<RectTransform>().sizeDelta.x;
        twnWidthU.to = maxWidth;
        twnWidthU.ResetToBeginning();
        twnWidthU.PlayForward();
        twnAlpha_close.PlayForward();
        twnAlpha_bg.PlayForward();

        // STEP 2: SET DATA
        JsonData itemData = new JsonData();

        for (int i = 0; i < ConfigManager.CONFIG_IAP["diamond"].Count; i++)
        {
            JsonData goldData = new JsonData();
            // The pack's diamond count is stored under the key "gold", and all four fields are
            // copied as strings.
            goldData["gold"] = ConfigManager.CONFIG_IAP["diamond"][i]["diamond"].ToString();
            goldData["currency"] = ConfigManager.CONFIG_IAP["diamond"][i]["currency"].ToString();
            goldData["bonus"] = ConfigManager.CONFIG_IAP["diamond"][i]["bonus"].ToString();
            goldData["sku"] = ConfigManager.CONFIG_IAP["diamond"][i]["sku"].ToString();

            itemData.Add(goldData);
        }

        listGold.RenderList(itemData);

        // STEP 3: OPEN FORM
        base.Open();
    }

    public override void Close()
    {
        // STEP 1: ZOOM OUT
        twnWidthU.from = twnWidthU.GetComponent<RectTransform>().sizeDelta.x;
        twnWidthU.to = minWidth;
        twnWidthU.ResetToBeginning();
        twnWidthU.PlayForward();
        twnAlpha_close.PlayReverse();
        twnAlpha_bg.PlayReverse();

        // STEP 2: CLOSE FORM
        base.Close();

        if (lastForm != null)
        {
            lastForm.Open();
            // Cleared so the next close does not reopen the same form.
            lastForm = null;
        }
    }

    public void OnTwnCloseComplete()
    {
        if (isOpened == false)
        {
            gameObject.SetActive(false);
        }
    }
}
