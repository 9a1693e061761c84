using UnityEngine;
using UnityEngine.UI;

// A rank's card: its picture and name, for the player's rank the bar of its three levels, and the time left before an
// idle player's rank drops.
public class CardRank : MonoBehaviour
{
    public Image imageRank;
    public Text nameRank;
    public Image imageBarCore;
    public Text amountRankDown;
    public Text amountRankStand;
    public Text amountRankUp;
    public Text timeCountDown;
}
