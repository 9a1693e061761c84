/*
 * Moves a row of reward cards as a looping horizontal carousel for the cube spin. Only the card at
 * FormCubeSpin.INDEX_CARD_REWARD moves by the shared static velocity. Every other card is placed
 * at a fixed offset from it. Cards that pass the left edge wrap to the right and get a new random
 * reward. Once isStop is set, the reward card's next wrap shows the real reward, saves it and
 * starts slowing down. One second after it stops, FormCubeSpin.SpinCompleted is called.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CubeComponentSpin : MonoBehaviour
{
    public int idCard;
    public Text nameHero;
    public Image imageHero;
    public Image classHero;

    public int indexReward;
    public bool isFirst;

    /// <summary>
    /// These statics are shared by all cards, so OnEnable on any card resets the spin state for the
    /// whole row.
    /// </summary>
    public static bool isStop;
    public static bool isDecreaseVelocity;
    /// <summary>
    /// Set while a card stays past the left edge, so it is re-rolled only once per pass.
    /// </summary>
    bool isResetReward;
    public static float velocity;

    public const int MAX_VELOCITY = 1200;
    public const int SCREEN_WIDTH_HALF = 1480;
    public const int DISTANCE_CARD = 370;

    public FormCubeSpin formCubeSpin;

    // Use this for initialization
    public void OnEnable()
    {
        isFirst = true;
        isStop = false;
        isResetReward = false;
        isDecreaseVelocity = false;
        velocity = MAX_VELOCITY;

        // Lays cards out 370 apart from the left edge. Card 0 starts at -1480, card 2 at -740.
        transform.position = new Vector3(-SCREEN_WIDTH_HALF + DISTANCE_CARD * idCard, transform.position.y, 0);
    }

    /// <summary>
    /// WaitForSeconds uses scaled time, unlike the deceleration, which uses RealTime.
    /// </summary>
    IEnumerator DelayTime()
    {
        yield return new WaitForSeconds(1f);
        formCubeSpin.SpinCompleted();
    }
    // Update is called once per frame
    void Update()
    {
        if (isFirst)
        {
            CreateNewReward(false);
            isFirst = false;
        }

        if (isDecreaseVelocity && idCard == FormCubeSpin.INDEX_CARD_REWARD)
        {
            if (velocity > 0)
            {
                // Reduces velocity by 500 per unit of RealTime.deltaTime, so 1200 reaches zero
                // after 2.4.
                velocity -= MAX_VELOCITY / 2.4f * RealTime.deltaTime;
            }
            else
            {
                velocity = 0;
                isDecreaseVelocity = false;
                StartCoroutine(DelayTime());
            }

        }

        //Seting position
        if (idCard == FormCubeSpin.INDEX_CARD_REWARD)
        {
            transform.position = new Vector3(transform.position.x - velocity * Time.deltaTime, transform.position.y, 0);
        }
        else
        {
            // Non-reward cards follow the reward card's x, so velocity only needs to be applied
            // once.
            float xNew = formCubeSpin.cubeComponentSpin[FormCubeSpin.INDEX_CARD_REWARD].transform.position.x;
            transform.position = new Vector3(xNew - DISTANCE_CARD * idCard, transform.position.y, 0);
        }

        float xPosition = (transform.position.x);

        if (xPosition < -SCREEN_WIDTH_HALF)
        {
            // Wrapping by 2960 moves a card from just past -1480 to just past 1480. A follower
            // whose offset position stays past the edge wraps again each frame.
            transform.position = new Vector3(xPosition + 2 * SCREEN_WIDTH_HALF, transform.position.y, 0);

            if (isStop && idCard == FormCubeSpin.INDEX_CARD_REWARD)
            {
                isDecreaseVelocity = true;
                // The shown reward is the real one only when the spin is stopping, and it is saved
                // at that moment.
                CreateNewReward(true);

                FormCube.instance.SaveDataReward(FormCubeSpin.indexReward);
                Debug.Log("Đã nhận thưởng Cube");
            }
            else if (!isResetReward)
            {
                isResetReward = true;
                CreateNewReward(false);
            }
        }
        else
        {
            isResetReward = false;
        }

        //Seting rotation
        transform.rotation = Quaternion.Euler(0, 20 * transform.position.x / DISTANCE_CARD, 0);

        //Seting scale
        float absDistance = Mathf.Abs(transform.position.x / DISTANCE_CARD);
        // At a distance of two spacings the scale is 0.82² ≈ 0.67 wide and 0.9² = 0.81 tall.
        transform.localScale = new Vector3(Mathf.Pow(0.82f, absDistance), Mathf.Pow(0.9f, absDistance), 1);
    }

    /// <summary>
    /// Fills the card with either the chosen reward (isReward) or a random entry from
    /// cubeComponentInfoList. The class icon is shown only for characters.
    /// </summary>
    public void CreateNewReward(bool isReward)
    {
        if (isReward)
        {
            indexReward = FormCubeSpin.indexReward;
        }
        else
        {
            // The integer Random.Range excludes its upper bound, so the index stays valid.
            indexReward = Random.Range(0, FormCube.cubeComponentInfoList.Count);
        }

        nameHero.text = FormCube.cubeComponentInfoList[indexReward].nameDisplay;

        if (FormCube.cubeComponentInfoList[indexReward].type == "character")
        {
            classHero.gameObject.SetActive(true);
            classHero.sprite = Resources.Load<Sprite>("Prefabs/GUI2/HeroClass/" + ConfigManager.CONFIG_CHARACTERS[FormCube.cubeComponentInfoList[indexReward].key]["type"].ToInt());
        }
        else
        {
            classHero.gameObject.SetActive(false);
        }

        switch (FormCube.cubeComponentInfoList[indexReward].type)
        {
            case "potion":
                imageHero.sprite = Resources.Load<Sprite>("Prefabs/GUI2/ItemIcons/" + FormCube.cubeComponentInfoList[indexReward].key);
                break;
            case "gacha_pack":
                imageHero.sprite = Resources.Load<Sprite>("Prefabs/GUI2/ItemIcons/" + FormCube.cubeComponentInfoList[indexReward].key);
                break;
            case "character":
                imageHero.sprite = ConfigManager.GetHeroSprite(FormCube.cubeComponentInfoList[indexReward].key, HeroSprite.CubePortrait);
                break;
            case "fragExp":
                imageHero.sprite = Resources.Load<Sprite>("Prefabs/GUI2/ItemIcons/" + FormCube.cubeComponentInfoList[indexReward].key);
                break;
            case "heroFrag":
                imageHero.sprite = Resources.Load<Sprite>("Prefabs/GUI2/ItemIcons/" + FormCube.cubeComponentInfoList[indexReward].key);
                break;
            default:
                // An unknown type only logs, and the previous image stays.
                Debug.LogError("Error: FormCubeSpin thành phần mới?" + FormCube.cubeComponentInfoList[indexReward].type);
                break;
        }
    }
}
