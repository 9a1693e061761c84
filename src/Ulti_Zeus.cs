/*
 * Builds a spinning square cage. One spirit bomb per wall is launched out to a rotated container,
 * beams chain the bombs together, and an enemy within hookDist is captured and held. The coroutine
 * copies the last bomb's expire time into a shared timer. Update then widens the cage, shrinks it
 * near the end, releases the enemy and restores the owner's weapon. OnEnable resets every field so
 * pooled reuse starts from the small initial radius.
 */
using UnityEngine;
using System.Collections;
using EvneLin;

public class Ulti_Zeus : SkillBomb
{
    Zeus trueOwner;
    public Transform[] wallContainers;
    public LineBeamAnimator[] walls1,walls2,walls;
    public GameObject wallsActivated;

    float startShrinkTime;
    Transform[] bombContainers;

    float _radius = 2.5f;
    /// <summary>
    /// Setting radius moves every wall container out to that distance along its own rotated up
    /// axis. Before Awake builds the containers, it only stores the value.
    /// </summary>
    float radius
    {
        get
        {
            return _radius;
        }

        set
        {
            _radius = value;

            if(bombContainers != null)
            {
                for(int i = 0;i < wallContainers.Length;i++)
                {
                    wallContainers[i].transform.localPosition = Vector3.up * _radius;
                }
            }
        }
    }

    float initRadius = 1.5f;
    float maxRadius = 2.5f;
    float oriLX;
    int spinDirection;

    float currentExpireTime = -1;
    float oriExpireTime;
    bool isFull;

    protected override void Awake()
    {
        base.Awake();

        // Each container is rotated 90 degrees from the last, so four walls sit on the four sides
        // of this object. wallContainers, walls1 and walls2 must be at least as long as walls.
        bombContainers = new Transform[walls.Length];

        for(int i = 0;i < bombContainers.Length;i++)
        {
            bombContainers[i] = new GameObject().transform;
            bombContainers[i].SetParent(transform);
            bombContainers[i].localRotation = Quaternion.Euler(0,0,i * 90);
            wallContainers[i].transform.SetParent(bombContainers[i]);
            wallContainers[i].transform.localPosition = Vector3.up * radius;
        }
    }

    void SetActiveWalls(bool isOn)
    {
        for (int i = 0; i < walls1.Length; i++)
        {
            walls1[i].gameObject.SetActive(isOn);
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        for (int i = 0; i < walls.Length; i++)
        {
            walls[i].gameObject.SetActive(false);
            walls[i].endObj = null;
            walls1[i].endObj = null;
            walls2[i].endObj = null;
        }

        SetActiveWalls(false);

        delayZapFrames = -1;

        spinDirection = 0;
        transform.localRotation = Quaternion.Euler(Vector3.zero);

        lifeTime = -1;
        currentLifeTime = -1;
        currentExpireTime = -1;

        trueOwner = owner as Zeus;

        radius = initRadius;
        isFull = false;
    }

    public override void Launch(Vector3 direction, bool showMuzzle = true)
    {
        // Records the hardpoint x before launching; the coroutine compares it with
        // targetDirection.x to choose the spin direction.
        oriLX = owner.currentHardPoint.position.x;
        direction.y = ConfigManager.GetClosestHeight(direction.y);
        base.Launch(direction, showMuzzle);
    }

    public override void ActualAttack()
    {
        base.ActualAttack();

        StartCoroutine(_Launch());
    }

    SkillBomb_Zeus[] bombs;

    IEnumerator _Launch()
    {
        // This is 1 when the owner's starting x is greater and -1 otherwise; Update multiplies the
        // spin rate by it.
        spinDirection = oriLX > targetDirection.x ? 1 : -1;

        owner.objWeapon.SetActive(false);

        if(trueOwner != null && trueOwner.lbaUltiHands != null)
        {
            trueOwner.lbaUltiHands.gameObject.SetActive(true);
        }

        CameraFollow.instance.Dim(true, 0.4f, 1.2f);
        GameManager.instance.PlaySlowMotionEffect(0.1f, 1.4f);

        bombs = new SkillBomb_Zeus[walls.Length];

        for (int i =0;i < walls.Length;i++)
        {
            SkillProjectile sp = owner.CreateSkillMediumProjectile("Spirit Bomb 12 Zeus Ulti");
            SkillBomb_Zeus sbz = (SkillBomb_Zeus)sp;
            bombs[i] = sbz;
            sbz.isAutoAimed = false;
            sp.transform.SetParent(wallContainers[i]);
            sp.SetMult(3,3);
            sp.transform.position = transform.position;
            sp.Launch(walls[i].transform.position, true);

            if(i == walls.Length - 1)
            {
                // Only the last bomb sets the timers. For an expireTime of 10, shrinking starts
                // with 0.5 s left and the hold releases below 0.1 s.
                currentLifeTime = sbz.expireTime + 0.2f;
                currentExpireTime = sbz.expireTime;
                oriExpireTime = currentExpireTime;
                startShrinkTime = oriExpireTime * 0.05f;
            }

            // Each new bomb completes the beam from the previous wall, so the links appear one by
            // one 0.05 s apart. After the loop, the last wall is joined back to the first bomb.
            if(i > 0)
            {
                walls[i - 1].endObj = sp.transform;
                walls[i - 1].gameObject.SetActive(true);
            }

            yield return new WaitForSeconds(0.05f);
        }

        walls[walls.Length - 1].endObj = bombs[0].transform;
        walls[walls.Length - 1].gameObject.SetActive(true);
        yield return new WaitForSeconds(0.1f);

        for(int i = 0;i < walls.Length;i++)
        {
            walls[i].gameObject.SetActive(false);
            // All bombs take the last bomb's remaining time so they expire together. They stop
            // moving and sit at their container centres, and walls1 and walls2 inherit the beam
            // endpoints.
            bombs[i].currentExpireTime = bombs[bombs.Length - 1].currentExpireTime;
            bombs[i].isMoving = false;
            bombs[i].transform.localPosition = Vector3.zero;
            walls1[i].endObj = walls[i].endObj;
            walls2[i].endObj = walls[i].endObj;
        }

        SetActiveWalls(true);

        // Only an enemy within hookDist at this moment is captured at once, losing its actions and
        // all its mana.
        if(Vector2.Distance(owner.bcEnemy.transform.position, transform.position) < hookDist)
        {
            owner.bcEnemy.StopAllActions(false);
            owner.bcEnemy.currentCapturedDuration = 0.1f;
            owner.bcEnemy.SetHooked();
            owner.bcEnemy.hookedToObject = gameObject;
            owner.bcEnemy.mana = 0;
        }

        isFull = true;
        delayZapFrames = 2;
    }

    /// <summary>
    /// This is static, so every instance shares this one capture distance.
    /// </summary>
    public static float hookDist = 2.5f;

    int delayZapFrames = -1;

    protected override void Update()
    {
        base.Update();

        // Counts down 2, 1, 0, then staggers the zap times 0.825 s apart (0, 0.825, 1.65, 2.475
        // for four bombs) and turns itself off with -1.
        if(delayZapFrames > 0)
        {
            delayZapFrames--;
        }
        else if(delayZapFrames == 0)
        {
            delayZapFrames = -1;

            for(int i = 0;i < bombs.Length;i++)
            {
                bombs[i].currentZapTime = i * 0.825f;
            }
        }

        if(!isFull)
        {
            if(bombs != null)
            {
                for(int i = 0;i < bombs.Length;i++)
                {
                    if(bombs[i] != null)
                    {
                        // Before the cage is full, the bombs ease toward their containers, closing
                        // a share of the gap set by deltaTime * 22 each frame.
                        bombs[i].transform.position = Vector3.Lerp(bombs[i].transform.position, wallContainers[i].position, Time.deltaTime * 22);
                    }
                }
            }
        }
        else
        {
            // The cage widens slowly toward maxRadius until startShrinkTime is reached, then
            // collapses quickly toward zero.
            if(currentExpireTime > startShrinkTime)
            {
                radius = Mathf.Lerp(radius, maxRadius, Time.deltaTime * 1);
            }
            else if(radius > 0)
            {
                radius = Mathf.Lerp(radius, 0, Time.deltaTime * 15);   
            }

            float dist = Vector2.Distance(owner.bcEnemy.transform.position, transform.position);

            // In the last 1% of the time the hold is released. Otherwise an enemy inside hookDist
            // has its capture renewed to 0.1 s every frame, so it lapses shortly after they leave.
            if(currentExpireTime < oriExpireTime * 0.01f)
            {
                if(owner.bcEnemy.hookedByEnemy)
                {
                    owner.bcEnemy.hookedByEnemy = false;
                    owner.bcEnemy.hookedToObject = null;
                }

                if(owner.bcEnemy.currentCapturedDuration > 0)
                {
                    owner.bcEnemy.currentCapturedDuration = 0;
                }
            }
            else if( dist < hookDist)
            {
                owner.bcEnemy.currentCapturedDuration = 0.1f;

                // The hooked flag is set only when the enemy is off the centre point and not
                // already hooked.
                if(dist > 0.1f && !owner.bcEnemy.hookedByEnemy)
                {
                    owner.bcEnemy.hookedByEnemy = true;
                    owner.bcEnemy.hookedToObject = gameObject;
                }
            }
        }

        if (spinDirection != 0)
        {
            // 360 / 5 gives 72 degrees per second, one full turn every 5 s, signed by spinDirection.
            transform.Rotate(Vector3.forward, Time.deltaTime * 360 / 5 * spinDirection);
        }

        if(currentExpireTime > 0)
        {
            currentExpireTime -= Time.deltaTime;
        }
        else if(currentExpireTime > -1)
        {
            // Runs once as the timer crosses zero, because setting -1 closes this branch. The
            // timer starts at -1, so this never runs before a launch.
            currentExpireTime = -1;
            SetActiveWalls(false);
            owner.objWeapon.SetActive(true);

            if(trueOwner != null && trueOwner.lbaUltiHands != null)
            {
                trueOwner.lbaUltiHands.gameObject.SetActive(false);
            }
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // Being disabled early still restores the weapon and hides the hands and bombs, as the
        // expiry branch would.
        owner.objWeapon.SetActive(true);

        if(trueOwner != null && trueOwner.lbaUltiHands != null)
        {
            trueOwner.lbaUltiHands.gameObject.SetActive(false);
        }

        if(bombs != null)
        {
            for(int i = 0;i < bombs.Length;i++)
            {
                if (bombs[i] != null)
                {
                    bombs[i].gameObject.SetActive(false);
                }
            }
        }
    }
}
