/*
 * Drop handler for a team slot button. When a dragged object is released over it, that object's
 * name is passed to the galaxy form as the emblem for the hero saved at this slot's index.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using UnityEngine.EventSystems;

public class ButtonHeroSlot : Button
{
    public Image imgEmblem;
    public int index;

    public void OnDrop(BaseEventData data)
    {
        if (GUIManager.draggingObject == null)
        {
            return;
        }
        
        PointerEventData ped = data as PointerEventData;
        // STEP 1: GET HERO ID
        string heroId = ConfigManager.DATA_GAMESAVE["teamHeroes"][index].ToString();

        if (heroId.In("Locked", "Empty") == false)
        {
            // STEP 2: EQUIP EMBLEM
            GUIManager.instance.formGalaxy.OnEquipEmblem(heroId, ped.pointerDrag.gameObject.name);
        }
    }
}
