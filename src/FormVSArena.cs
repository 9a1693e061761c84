/*
 * Shows the versus screen before an arena match and then starts the battle. Each time the panel is
 * enabled, it plays its intro tweens and picks the solo or team layout from
 * FirebaseMP.selectedRankType. It fills the player's cards from FirebaseMP.myUser and the
 * opponent's cards from the static resultFindMatch, then slides every card in from an offset start
 * point. A coroutine waits three seconds and then hands off to GUIManager2.StartGame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FormVSArena : FormBase2
{
    public CardHero myHero;
    public CardHero emenyHero;
    public CardHero[] listMyHero;
    public CardHero[] listemenyHero;

    public TweenAlpha twnAlpha_VsArena;
    public TweenAlpha twnScale_VsArena;

    /// <summary>
    /// Static, so it can be assigned before this panel exists or is shown; OnEnable reads it on
    /// every activation.
    /// </summary>
    public static User resultFindMatch;
    private static FormVSArena _instance;
    public static FormVSArena instance
    {
        get
        {
            if (_instance == null)
            {
                // Resolved on first access and cached afterwards; taking element 0 throws if the
                // helper finds no FormVSArena.
                _instance = EvneLin.Utils.FindSceneObjectsOfTypeAll<FormVSArena>()[0];
            }
            return _instance;
        }
    }
    /// <summary>
    /// Unity calls this on every activation, so the card setup and the fight timer restart each
    /// time the panel is shown again.
    /// </summary>
    public void OnEnable()
    {
        twnAlpha_VsArena.PlayFromStart();
        twnScale_VsArena.PlayFromStart();

        if (FirebaseMP.selectedRankType == ArenaRankType.solo)
        {
            tabObject[0].SetActive(true);
            tabObject[1].SetActive(false);

            //show my heroes
            myHero.powerUp.text = "" + FirebaseMP.myUser.soloStats.heroes[0].powerRating;
            myHero.imageHero.sprite = ConfigManager.GetHeroSprite(FirebaseMP.myUser.soloStats.heroes[0].heroId, HeroSprite.Full);
            myHero.nameHero.text = ConfigManager.DATA_GAMESAVE["nameAccount"].ToString();

            // The tween ends at the card's current position with z forced to 0 and starts offset
            // by (+315, -960); a card at (100, 200) starts at (415, -760).
            myHero.GetComponent<TweenPosition>().to = new Vector3(myHero.transform.position.x, myHero.transform.position.y, 0);
            myHero.GetComponent<TweenPosition>().from = new Vector3(myHero.transform.position.x + 315, myHero.transform.position.y - 960, 0);
            myHero.GetComponent<TweenPosition>().PlayFromStart();
            myHero.effectObj.GetComponent<TweenAlpha>().PlayFromStart();

            // emeny heroes
            emenyHero.GetComponent<TweenPosition>().to = new Vector3(emenyHero.transform.position.x, emenyHero.transform.position.y, 0);
            // The opponent card starts offset by (+359, +1091), the opposite vertical side from
            // the player's card.
            emenyHero.GetComponent<TweenPosition>().from = new Vector3(emenyHero.transform.position.x + 359, emenyHero.transform.position.y + 1091, 0);
            emenyHero.GetComponent<TweenPosition>().PlayFromStart();
            emenyHero.effectObj.GetComponent<TweenAlpha>().PlayFromStart();

            // When no opponent is set, only an error is logged: the opponent card keeps its
            // previous text and sprite, and the fight still starts.
            if ((resultFindMatch) != null)
            {
                emenyHero.nameHero.text = resultFindMatch.name;
                emenyHero.imageHero.sprite = ConfigManager.GetHeroSprite(resultFindMatch.soloStats.heroes[0].heroId, HeroSprite.Full);
                emenyHero.powerUp.text = "" + resultFindMatch.soloStats.heroes[0].powerRating;
            }
            else
            {
                Debug.LogError("FIND GAME FAILED");
            }
        }
        else
        {
            tabObject[0].SetActive(false);
            tabObject[1].SetActive(true);
            // The loop is bounded by listMyHero.Length, so listemenyHero and teamStats.heroes must
            // have at least that many entries.
            for (int i = 0; i < listMyHero.Length; i++)
            {
                // show my heroes
                listMyHero[i].powerUp.text = "" + FirebaseMP.myUser.teamStats.heroes[i].powerRating;
                listMyHero[i].imageHero.sprite = ConfigManager.GetHeroSprite(FirebaseMP.myUser.teamStats.heroes[i].heroId, HeroSprite.Full);
                listMyHero[i].nameHero.text = ConfigManager.DATA_GAMESAVE["nameAccount"].ToString();
                // Index 1 gets its own start offsets: the player's card comes from (-353, +1072)
                // and the opponent's from (+352, +1091). Every other index uses (+315, -957) for
                // the player and (-316, -960) for the opponent.
                if (i == 1)
                {
                    listMyHero[i].GetComponent<TweenPosition>().to = new Vector3(listMyHero[i].transform.position.x, listMyHero[i].transform.position.y, 0);
                    listMyHero[i].GetComponent<TweenPosition>().from = new Vector3(listMyHero[i].transform.position.x - 353, listMyHero[i].transform.position.y + 1072, 0);

                    listemenyHero[i].GetComponent<TweenPosition>().to = new Vector3(listemenyHero[i].transform.position.x, listemenyHero[i].transform.position.y, 0);
                    listemenyHero[i].GetComponent<TweenPosition>().from = new Vector3(listemenyHero[i].transform.position.x + 352, listemenyHero[i].transform.position.y + 1091, 0);
                }
                else
                {
                    listMyHero[i].GetComponent<TweenPosition>().to = new Vector3(listMyHero[i].transform.position.x, listMyHero[i].transform.position.y, 0);
                    listMyHero[i].GetComponent<TweenPosition>().from = new Vector3(listMyHero[i].transform.position.x + 315, listMyHero[i].transform.position.y - 957, 0);

                    // emeny heroes
                    listemenyHero[i].GetComponent<TweenPosition>().to = new Vector3(listemenyHero[i].transform.position.x, listemenyHero[i].transform.position.y, 0);
                    listemenyHero[i].GetComponent<TweenPosition>().from = new Vector3(listemenyHero[i].transform.position.x - 316, listemenyHero[i].transform.position.y - 960, 0);
                }

                listMyHero[i].GetComponent<TweenPosition>().PlayFromStart();
                listMyHero[i].effectObj.GetComponent<TweenAlpha>().PlayFromStart();
                listemenyHero[i].GetComponent<TweenPosition>().PlayFromStart();
                listemenyHero[i].effectObj.GetComponent<TweenAlpha>().PlayFromStart();
            }
            if ((resultFindMatch) != null)
            {
                // This loop also uses listMyHero.Length as its bound while indexing the opponent
                // cards and the opponent's team heroes.
                for (int i = 0; i < listMyHero.Length; i++)
                {
                    listemenyHero[i].nameHero.text = resultFindMatch.name;
                    listemenyHero[i].imageHero.sprite = ConfigManager.GetHeroSprite(resultFindMatch.teamStats.heroes[i].heroId, HeroSprite.Full);
                    listemenyHero[i].powerUp.text = "" + resultFindMatch.teamStats.heroes[i].powerRating;
                }
            }
            else
            {
                Debug.LogError("FIND GAME FAILED");
            }
        }

        // The fight is scheduled even when resultFindMatch was null.
        StartCoroutine(Fight());
    }
    IEnumerator Fight()
    {
        // The coroutine belongs to this component, so Unity stops it if the panel is disabled
        // within these three seconds, and StartGame is then not called.
        yield return new WaitForSeconds(3);
        // The map is a random boss map id, and the team flag is true only for the team rank type.
        // Hero stats are passed for indexes 0 and 1 in both modes.
        GUIManager2.instance.StartGame(GameType.Arena, ConfigManager.bossMapIds.GetRandomELement(), FirebaseMP.selectedRankType == ArenaRankType.team, FirebaseMP.GetHeroStats(0), FirebaseMP.GetHeroStats(1));
    }
}
