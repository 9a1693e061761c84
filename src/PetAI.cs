/*
 * Keeps a pet beside its owner each frame, mirroring the x offset against the owner's facing.
 * Strict mode tracks the exact offset position. Otherwise x follows the owner while y comes from
 * random lane changes in MoveRandomly, timed by a countdown shared with Update. All movement goes
 * through owner.MoveTo.
 */
using EvneLin;
using UnityEngine;

public class PetAI : MonoBehaviour
{
    public bool randomMove = true;
    public bool strictlyFollow = false;
    public Vector3 followOffset;
    public BasePet owner;

    /// <summary>
    /// Lower and upper bounds, in seconds, for the random wait between lane changes.
    /// </summary>
    private float[] timeTillRandomMove = new float[] { 2, 2.5f };
    private float currentTimeTillRandomMove;

    private Vector3 moveTarget;

    public static Vector3 defaultFollowOffset = new Vector3(0.35f, 1.6f, 0);

    void Awake()
    {

    }

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (owner.isDead)
            return;

        if (randomMove)
        {
            // Starting at 0, the timer triggers a move on the first live frame; MoveRandomly
            // resets it to 2–2.5 seconds, and values at or below -1 stop random moves.
            if (currentTimeTillRandomMove > 0)
            {
                currentTimeTillRandomMove -= Time.deltaTime;
            }
            else if (currentTimeTillRandomMove > -1)
            {
                MoveRandomly();
            }
        }

        Vector3 off = (followOffset == Vector3.zero) ? defaultFollowOffset : followOffset;
        Vector3 calcOff = off;
        if (!strictlyFollow)
        {
            // Y returns to the owner's height only when the pet shares its lane or is outside the
            // camera vertically; otherwise the lane picked by MoveRandomly holds.
            if(owner.heightLevel == owner.petOwner.heightLevel|| CameraFollow.IsOutsideCamVertical(owner.transform.position, BaseCharacter.petOutsideCamOffset))
                moveTarget.y = owner.petOwner.transform.position.y + off.y;
        }

        if (off.x != 0)
        {
            // With off.x 0.35 and a positive owner scale, calcOff.x is -0.35; a zero scale keeps
            // off.x unchanged.
            if(owner.petOwner.transform.localScale.x > 0)
            {
                calcOff.x = -off.x;
            }
            else if(owner.petOwner.transform.localScale.x < 0)
            {
                calcOff.x = off.x;
            }
        }

        if (strictlyFollow)
        {
            if(!owner.isKnockdown && !owner.isDead)
            {
                moveTarget.x = owner.petOwner.transform.position.x + calcOff.x;
                moveTarget.y = owner.petOwner.transform.position.y + calcOff.y;

                if (off.x < 0)
                {
                    // When the target lies ahead of the pet in the owner's facing direction, x is
                    // set directly rather than moved to.
                    if (moveTarget.x > owner.transform.position.x && owner.petOwner.transform.localScale.x > 0 || moveTarget.x < owner.transform.position.x && owner.petOwner.transform.localScale.x < 0)
                    {
                        owner.transform.position = new Vector3(moveTarget.x, owner.transform.position.y, owner.transform.position.z);
                    }
                }
                owner.MoveTo(moveTarget);
            }
        }
        else
        {
            // Skips re-issuing MoveTo when the dash target already has this exact x.
            if ((owner.petOwner.transform.position.x + calcOff.x != owner.targetDashPos.x))
            {
                moveTarget.x = owner.petOwner.transform.position.x + calcOff.x;
                owner.MoveTo(moveTarget);
            }
        }
    }

    public void MoveRandomly()
    {
        Vector3 off = (followOffset == Vector3.zero) ? defaultFollowOffset : followOffset;

        currentTimeTillRandomMove = Random.Range(timeTillRandomMove[0], timeTillRandomMove[1]);

        int targetHeight = owner.petOwner.heightLevel;
        float[] chances = new float[] { 1, 1, 1};
        // Normalised zoom: with min 5, max 10 and target 8 this gives 0.6, below 0.7, so the pet
        // keeps its owner's lane.
        if ((CameraFollow.instance.twnOSize.to - GameManager.minCamSize) / (GameManager.maxCamSize - GameManager.minCamSize) < 0.7f)
        {
            targetHeight = owner.petOwner.heightLevel;
        }
        else
        { 
            targetHeight = Utils.RollChance(chances);
        }

        if (targetHeight == owner.petOwner.heightLevel)
        {
            moveTarget.y = GameManager.heights[targetHeight] + off.y;
        }
        else
        {
            moveTarget.y = GameManager.heights[targetHeight];
        }
        owner.MoveTo(moveTarget,targetHeight);
    } 
}
