using UnityEngine;
using UnityEngine.UI;

// One player's row in the arena tables and the leaderboards: place, name, points, avatar, and in the arena the item
// marks (a cloak that keeps others' items off, up to three harmful items carried).
public class CardUser : MonoBehaviour
{
    public string idAccount;
    public Text sttUser;
    public Text nameUser;
    public Text rankPointUser;
    public Text nullUser;
    public Image imageUser;
    public Image baseUser;
    public Image lineBoder;
    public Image lineObj;
    public Image boderObj;
    public RectTransform hideObj;
    public GameObject showObj;
    public Transform listDebuff;
    public GameObject itemBuff;
    public Image[] itemDebuff;
    public Image[] itemDebuffBase;
}
