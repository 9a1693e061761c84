/*
 * Unlocks the debug menu in test builds when a hidden sequence of button presses is entered. Each
 * press appends its index, and the entry resets whenever it stops being contained in debugCode. A
 * full match reports an analytics event, saves a flag, shows the debug button and hides this
 * object.
 */
using UnityEngine;
using EvneLin;

public class TestManager : MonoBehaviour
{
    string debugCode = "5552223334441111";
    string enteredCode = string.Empty;

    public void OnClickSecretButton(int index)
    {
        if(!SceneLoadingBar.instance.testBuild.activeSelf)
        {
            return;
        }

        if(enteredCode.Length < debugCode.Length)
        {
            enteredCode += index;

            if(!debugCode.Contains(enteredCode))
            {
                enteredCode = string.Empty;
            }
            else if(enteredCode.Equals(debugCode))
            {
                AnalyticManager.Instance.ReportEvent("Cheat", SystemInfo.deviceUniqueIdentifier+"__"+SystemInfo.deviceName);

                ConfigManager.DATA_GAMESAVE["debugLogin"] = 0;
                ConfigManager.SaveGame();

                GameManager.instance.btnDebugMenu.SetActive(true);        
                gameObject.SetActive(false);
                ConfigManager.isLoggedInDebug = true;
            }
        }
    }
}
