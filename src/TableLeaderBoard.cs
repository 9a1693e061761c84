using UnityEngine;
using UnityEngine.UI;

// One tab of the leaderboard pop-up: its rows, the player's own row and the title of the value column.
public class TableLeaderBoard : MonoBehaviour
{
    public GameObject activeObj;
    public FactoryObject listUser;
    public CardUser myAccount;
    public Text textTitleInfo;
}
