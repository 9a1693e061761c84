/*
 * Shows the update log. On each enable it builds one chapter button per updateLog config entry,
 * sets the header text and selects the first chapter. Selecting a chapter highlights its button
 * and shows that chapter's title and text.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopUpUpdateLog : PopUpBase2
{
    public Text textUpdateLog;
    public Text textTitle;
    public FactoryObject listChapter;
    public Text textLog;
    private static PopUpUpdateLog _instance;
    public static PopUpUpdateLog instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = EvneLin.Utils.FindSceneObjectsOfTypeAll<PopUpUpdateLog>()[0];
            }
            return _instance;
        }
    }

    public void OpenPopUp()
    {
        instance.Open();
    }

    private void OnEnable()
    {
        int count = ConfigManager.CONFIG_Game["updateLog"].Count;

        listChapter.CreateObj(count);

        for (int i = 0; i < count; i++)
        {
            // Copies the loop index so each listener captures its own chapter instead of the final
            // loop value.
            int chapterIndex = i;
            listChapter.listComponents[i].GetComponent<Text>().text = ConfigManager.CONFIG_Game["updateLog"][i]["category"].ToString();
            // Clears earlier listeners so they don't stack up when the same buttons are set up
            // again on a later enable.
            listChapter.listComponents[i].GetComponent<Button>().onClick.RemoveAllListeners();
            listChapter.listComponents[i].GetComponent<Button>().onClick.AddListener(() => 
            { ClickToChapter(chapterIndex); });
        }

        textUpdateLog.text = ConfigManager.CONFIG_Game["updateLogTitle"].ToString();

        // Always opens on chapter 0, which needs at least one updateLog entry.
        ClickToChapter(0);
    }

    public void ClickToChapter(int index)
    {
        // Resets every chapter to black with no outline before marking the chosen one white and
        // outlined.
        for (int i = 0; i < listChapter.listComponents.Count; i++)
        {
            listChapter.listComponents[i].GetComponent<Outline>().enabled = false;
            listChapter.listComponents[i].GetComponent<Text>().color = Color.black;
        }

        listChapter.listComponents[index].GetComponent<Outline>().enabled = true;
        listChapter.listComponents[index].GetComponent<Text>().color = Color.white;

        textTitle.text = ConfigManager.CONFIG_Game["updateLog"][index]["title"].ToString();
        textLog.text = ConfigManager.CONFIG_Game["updateLog"][index]["text"].ToString();
    }
}
