/*
 * Drives one pooled enemy bug that moves toward the object named O_Hill, detours around WidthLine
 * and HeightLine boxes, and takes hits from bullets, bombs, poison and flower aggro until it dies
 * and disables its parent object. Awake caches the parent Animator, the poison sprite and the
 * aggro line, and Init resets the movement, poison, aggro and tutorial state and registers for the
 * destination, pause, game-over and fast-speed events. FixedUpdate moves the bug only while
 * isSetDestination is set. Pause, game over, stun shakes, poison ticks and SetDestination all
 * write that flag. Hits that lower count rescale the bug through SetScale. Once count reaches 0,
 * the isDie guard lets the kill events be posted only once, followed by RemoveEventListener and
 * DeadBug.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using NorvelixLibrary;

public class O_Enemy : MonoBehaviour, IEventListener {

    /// <summary>
    /// Movement speed in world units per second, read by FixedUpdate and written by SetSpeed.
    /// </summary>
    public float speed;

    /// <summary>
    /// Position of the flower that put the bug in aggro state. It is the far end of the aggro line
    /// and the target the bug goes back to after a detour while isAggroState is set.
    /// </summary>
    private Vector3 aggroLinPosition;

    /// <summary>
    /// Point FixedUpdate steps toward, written by both SetDestination overloads; Init leaves it as
    /// it was.
    /// </summary>
    private Vector3 destinationPos;

    /// <summary>
    /// Position of the object named O_Hill, read once in Awake; the target used when the bug is not
    /// in aggro state.
    /// </summary>
    private Vector3 finalDestinationPos;

    /// <summary>
    /// Movement gate for FixedUpdate. SetDestination, OnPause(false) and the end of a stun shake
    /// set it; OnPause(true), OnGameOver, Damage and each poison tick clear it.
    /// </summary>
    private bool isSetDestination;

    private bool isPause;

    private bool isCombining;

    private bool isStayLazer;

    public bool isBoss;

    /// <summary>
    /// Hits left before death; SetScale sizes the bug from it, so a smaller count means a smaller
    /// bug.
    /// </summary>
    public int count;

    private int combineCount;

    /// <summary>
    /// Count and SetCount both write count without calling SetScale, so the size changes only on
    /// the next SetScale call.
    /// </summary>
    public int Count
    {
        get { return count; }
        set { count = value; }
    }

    public int CombineCount
    {
        get { return combineCount; }
        set { combineCount = value; }
    }

    private SpriteRenderer blockImage;

    /// <summary>
    /// Gate for starting a detour in OnTriggerEnter2D; Init and IsTriggerPossibleToTrue set it
    /// true.
    /// </summary>
    private bool isTriggerPossible = true;

    private int colorVar;

    public bool isPoisonState;

    public bool isAggroState;

    private GameObject beforeCollisionObject;

    private readonly string BulletFastString = "BulletFast";
    private readonly string BulletBackString = "BulletBack";
    private readonly string BulletSplashString = "BulletSplash";
    private readonly string PlayerString = "Player";
    private readonly string WidthLineString = "WidthLine";
    private readonly string HeightLineString = "HeightLine";
    private readonly string BombString = "Bomb";
    private readonly string FlowerHitBoxString = "FlowerHitBox";

    /// <summary>
    /// Vector from the bug to destinationPos; FixedUpdate recomputes it before each angle
    /// comparison, so the values set in Awake and Init are only starting values.
    /// </summary>
    private Vector3 upPos;

    private Animator animator;

    private Coroutine poisonCoroutine;

    /// <summary>
    /// Seconds since the last poison tick. FixedUpdate counts it up until it passes poisonDelay,
    /// and PoisonHit and each tick reset it to 0.
    /// </summary>
    private float tmpTimer;

    /// <summary>
    /// Seconds Poison waits before its first tick. OnPause(true) stores the time left until the
    /// next tick here: with poisonDelay 2 and tmpTimer 0.5 at the pause, the resumed loop ticks
    /// after 1.5 s.
    /// </summary>
    private float timer;

    /// <summary>
    /// Seconds between poison ticks, looked up in SettingVar.CANNON_POISON_LEVEL by the flower's lv
    /// in PoisonHit; it is 0 until the first poison hit.
    /// </summary>
    private float poisonDelay;


    private bool isFast;


    /// <summary>
    /// When true, OnPause(false) resumes this transform's tweens; Init and AggroHit set it false.
    /// </summary>
    private bool isDOPlayInPause;

    private SpriteRenderer poisonSprite;

    public LineRenderer AggroLine;

    private bool isRightTurn;

    private float afterTrunAngle;

    /// <summary>
    /// Detour state: isShouldSetDes marks a detour in progress, isShouldWidth picks the x axis
    /// (WidthLine) or y axis (HeightLine), isShouldMax says whether the bug passes the box's max or
    /// min edge, and shouldValue is that edge moved one unit outward.
    /// </summary>
    private bool isShouldSetDes;

    private bool isShouldWidth;

    private bool isShouldMax;

    private float shouldValue;

    private bool isTutorial;

    private bool isTutorialExcute;

    /// <summary>
    /// Picks which tutorial screen check FixedUpdate runs: 1 waits for the bug to rise above 20% of
    /// the screen height, and 2 waits for it to drop below 80%. Any other value never posts
    /// NEXT_TUTORIAL.
    /// </summary>
    public int isTutorialTop;

    Transform trans;

    /// <summary>
    /// Force given to the Rigidbody2D by the last BulletBack hit.
    /// </summary>
    private Vector3 pushBack;

    private bool isPauseBack;

    /// <summary>
    /// Needs an object named O_Hill in the scene, an Animator on the parent, the poison
    /// SpriteRenderer at child 0 and the aggro LineRenderer at child 1; if one is missing, the
    /// lookups below fail with a null or out-of-range access.
    /// </summary>
    private void Awake()
    {
        trans = transform;
        blockImage = GetComponent<SpriteRenderer>();
        finalDestinationPos = GameObject.Find("O_Hill").transform.position;
        animator = transform.parent.GetComponent<Animator>();
        AggroLine = transform.GetChild(1).GetComponent<LineRenderer>();
        poisonSprite = transform.GetChild(0).GetComponent<SpriteRenderer>();

        if (M_GameManager.Instance.isTutorial)
        {
            isTutorial = true;
        }

        upPos = finalDestinationPos - transform.position;
        poisonSprite.enabled = false;
        AggroLine.enabled = false;

        if (M_GameManager.Instance.isFast)
        {
            isFast = true;
        }
        else if (!M_GameManager.Instance.isFast)
        {
            isFast = false;
        }

        // OnPause(false) also sets isSetDestination, so an unpaused bug starts moving toward
        // destinationPos at once.
        if (M_GameManager.Instance.isPause)
        {
            OnPause(true);
        }
        else if (!M_GameManager.Instance.isPause)
        {
            OnPause(false);
        }
    }

    private bool isDie = false;

    /// <summary>
    /// Prepares a pooled bug for another life: it registers the four listeners that the death paths
    /// remove through RemoveEventListener and clears the flags and timers of the last life. count,
    /// destinationPos and aggroLinPosition keep their old values.
    /// </summary>
    public void Init()
    {
        InitEventListener();

        upPos = finalDestinationPos - transform.position;

        poisonSprite.enabled = false;
        AggroLine.enabled = false;

        isDie = false;

        isSetDestination = false;

        isPause = false;

        isCombining = false;

        isStayLazer = false;

        isPoisonState = false;

        isAggroState = false;

        isTriggerPossible = true;

        tmpTimer = 0.0f;

        timer = 0.0f;

        poisonDelay = 0.0f;


        isFast = false;


        isDOPlayInPause = false;

        isRightTurn = false;

        isShouldSetDes = false;

        isShouldWidth = false;

        isShouldMax = false;

        shouldValue = 0.0f;

        isTutorial = false;

        isTutorialExcute = false;

        isTutorialTop = 0;

        isPauseBack = false;

        if (M_GameManager.Instance.isTutorial)
        {
            isTutorial = true;
        }

        if (M_GameManager.Instance.isFast)
        {
            isFast = true;
        }
        else if (!M_GameManager.Instance.isFast)
        {
            isFast = false;
        }

        // As in Awake, OnPause(false) turns movement on, so the bug moves from Init onward unless
        // the game is paused.
        if (M_GameManager.Instance.isPause)
        {
            OnPause(true);
        }
        else if (!M_GameManager.Instance.isPause)
        {
            OnPause(false);
        }
    }

    /// <summary>
    /// Each physics step runs, in order, movement, the wobble turn, the poison timer, the aggro
    /// line, the tutorial checks and the end-of-detour check. Only movement is gated by
    /// isSetDestination and isPause; the rest runs every step.
    /// </summary>
    private void FixedUpdate()
    {
        if (isSetDestination && !isPause && !isFast)
        {
            // Steps straight toward destinationPos at speed units per second, and at speed times
            // SettingVar.FAST_SPEED in fast mode; nothing moves while paused or while
            // isSetDestination is false.
            transform.position -= (transform.position - destinationPos).normalized * Time.fixedDeltaTime * speed;
        }
        else if(isSetDestination && !isPause && isFast)
        {
            transform.position -= (transform.position - destinationPos).normalized * speed * SettingVar.FAST_SPEED * Time.fixedDeltaTime;
        }

        // Turns 1.5 degrees each physics step, then compares the angle between up and the
        // direction away from destinationPos before and after that step. When the step made that angle
        // smaller, the turn direction flips for the next step, so the heading keeps swinging
        // around that angle rather than settling.
        upPos = destinationPos - trans.position;
        float firstAngle = Vector3.Angle(trans.up, -upPos);
        if (isRightTurn)
        {
            trans.Rotate(new Vector3(0.0f, 0.0f, -1.0f) * 1.5f);
        }
        else
        {
            trans.Rotate(new Vector3(0.0f, 0.0f, 1.0f) * 1.5f);
        }
        upPos = destinationPos - trans.position;
        float afterAngle = Vector3.Angle(trans.up, -upPos);
        if (firstAngle > afterAngle)
        {
            isRightTurn = !isRightTurn;
        }

        // The count stops once it passes poisonDelay; OnPause(true) subtracts it from poisonDelay
        // to find the wait left.
        if (tmpTimer <= poisonDelay)
        {
            tmpTimer += Time.deltaTime;
        }

        // Redraws the aggro line from the bug to the flower each step while in aggro state.
        if (isAggroState)
        {
            AggroLine.SetPosition(0, trans.position);
            AggroLine.SetPosition(1, aggroLinPosition);
        }

        if (isTutorial)
        {
            if (!isTutorialExcute)
            {
                // Screen y counts from the bottom, so with isTutorialTop 1 the check fires once
                // the bug rises past the lowest 20% of the screen. The flag set here skips the
                // second check in the same step and blocks any repeat until Init clears it.
                Vector3 tmp = Camera.main.WorldToScreenPoint(trans.position);
                if (tmp.y > Screen.height * 0.2f && isTutorialTop == 1 )
                {
                    
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.NEXT_TUTORIAL, this);
                    isTutorialExcute = true;
                }
            }

            if (!isTutorialExcute)
            {
                Vector3 tmp = Camera.main.WorldToScreenPoint(trans.position);
                // With isTutorialTop 2 the check fires once the bug drops below the top 20% of the
                // screen.
                if (tmp.y < Screen.height * 0.8f && isTutorialTop == 2)
                {
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.NEXT_TUTORIAL, this);
                    isTutorialExcute = true;
                }
            }
        }

        // Ends a detour once the bug reaches shouldValue on the chosen axis, then sends it back
        // toward the flower in aggro state or otherwise toward the hill. Example: a WidthLine box
        // spanning x -2 to 4, entered at x 0, sets shouldValue -3 with isShouldMax false, so the
        // detour ends when x drops to -3 or lower.
        if (isShouldSetDes)
        {
            if (isShouldWidth)
            {
                if (isShouldMax)
                {
                    if (transform.position.x >= shouldValue)
                    {
                        if (isAggroState)
                        {
                            SetDestination(aggroLinPosition);
                        }
                        else
                            SetDestination(finalDestinationPos);
                        isShouldSetDes = false;
                    }
                }
                else
                {
                    if (transform.position.x <= shouldValue)
                    {
                        if (isAggroState)
                        {
                            SetDestination(aggroLinPosition);
                        }
                        else
                            SetDestination(finalDestinationPos);
                        isShouldSetDes = false;
                    }
                }
            }
            else
            {
                if (isShouldMax)
                {
                    if (transform.position.y >= shouldValue)
                    {
                        if (isAggroState)
                        {
                            SetDestination(aggroLinPosition);
                        }
                        else
                            SetDestination(finalDestinationPos);
                        isShouldSetDes = false;
                    }
                }
                else
                {
                    if (transform.position.y <= shouldValue)
                    {
                        if (isAggroState)
                        {
                            SetDestination(aggroLinPosition);
                        }
                        else
                            SetDestination(finalDestinationPos);
                        isShouldSetDes = false;
                    }
                }
            }
            

            
        }
    }

//=======================================================================================================

    ///<summary> 이벤트청취 리스너 초기화 </summary>
    private void InitEventListener()
    {
        // Each AddListener here has a matching RemoveListener in RemoveEventListener, and both
        // pass OnEvent.
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.SET_IS_DESTINATION, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.PAUSE, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.GAME_OVER, OnEvent);

        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.FAST_SPEED, OnEvent);


    }

    ///<summary> 이벤트청취 리스너 삭제 </summary>
    public void RemoveEventListener()
    {
        M_EventManager.Instance.RemoveListener(EnumList.EVENT_TYPE.SET_IS_DESTINATION, OnEvent);
        M_EventManager.Instance.RemoveListener(EnumList.EVENT_TYPE.PAUSE, OnEvent);
        M_EventManager.Instance.RemoveListener(EnumList.EVENT_TYPE.GAME_OVER, OnEvent);

        M_EventManager.Instance.RemoveListener(EnumList.EVENT_TYPE.FAST_SPEED, OnEvent);
    }

    /// <summary>
    /// SET_IS_DESTINATION, PAUSE and FAST_SPEED cast param to bool, so their senders must pass a
    /// boolean or the cast throws; other event types fall through unhandled.
    /// </summary>
    public void OnEvent(EnumList.EVENT_TYPE eventType, Component sender, object param = null)
    {
        switch (eventType)
        {
            case EnumList.EVENT_TYPE.SET_IS_DESTINATION:
                OnIsSetDestination((bool)param);
                break;
            case EnumList.EVENT_TYPE.PAUSE:
                OnPause((bool)param);
                break;
            case EnumList.EVENT_TYPE.GAME_OVER:
                OnGameOver();
                break;


            case EnumList.EVENT_TYPE.FAST_SPEED:
                OnFastSpeed((bool)param);
                break;
        }
    }

    /// <summary>
    /// Only chooses which speed formula FixedUpdate uses; the speed field is left as it is.
    /// </summary>
    private void OnFastSpeed(bool param)
    {
        if (param)
        {
            isFast = true;
        }
        else if (!param)
        {
            isFast = false;
        }
    }


    /// <summary>
    /// Starts or stops movement without changing destinationPos.
    /// </summary>
    public void OnIsSetDestination(bool param)
    {
        isSetDestination = param;
    }

    /// <summary>
    /// Pausing stores the time left until the next poison tick in timer and stops the poison
    /// coroutine but keeps its handle. Resuming starts a fresh Poison when that handle is set, and
    /// Poison first waits timer seconds. Resuming sets isSetDestination true whatever it was before
    /// the pause. Both sides also set the parent Animator's IsPause flag.
    /// </summary>
    private void OnPause(bool param)
    {
        if (param)
        {
            poisonSprite.transform.DOPause();
            timer = poisonDelay - tmpTimer;
            if (poisonCoroutine != null)
            {
                StopCoroutine(poisonCoroutine);
            }
            isSetDestination = false;
            isPause = true;

            transform.DOPause();
            animator.SetBool("IsPause", true);
        }
        else if (!param)
        {
            if (poisonCoroutine != null)
            {
                poisonCoroutine = StartCoroutine(Poison());
            }
            isSetDestination = true;
            isPause = false;

            if (isDOPlayInPause)
            {
                transform.DOPlay();
            }
            animator.SetBool("IsPause", false);
        }
    }

    /// <summary>
    /// Only stops movement; the stun and poison shake callbacks check for GAME_STATE.OVER so they
    /// do not turn movement back on.
    /// </summary>
    private void OnGameOver()
    {
        isSetDestination = false;
    }

    /// <summary>
    /// Aims at the given point and turns movement on; FixedUpdate steps toward it from the next
    /// physics step.
    /// </summary>
    public void SetDestination(Vector3 destination)
    {
        destinationPos = destination;
        isSetDestination = true;
    }

    /// <summary>
    /// Same as the overload above, aimed at the hill position read in Awake.
    /// </summary>
    public void SetDestination()
    {
        destinationPos = finalDestinationPos;
        isSetDestination = true;
    }


    /// <summary>
    /// Leaving a WidthLine or HeightLine box also ends the detour, so it can end before shouldValue
    /// is reached. The new target is chosen as in FixedUpdate: the flower in aggro state, otherwise
    /// the hill.
    /// </summary>
    private void OnTriggerExit2D(Collider2D col)
    {
        if (col.gameObject.CompareTag(WidthLineString))
        {
            if (isAggroState)
            {
                SetDestination(aggroLinPosition);
            }
            else
                SetDestination(finalDestinationPos);
            isShouldSetDes = false;
        }
        if (col.gameObject.CompareTag(HeightLineString))
        {
            if (isAggroState)
            {
                SetDestination(aggroLinPosition);
            }
            else
                SetDestination(finalDestinationPos);
            isShouldSetDes = false;
        }
    }

    /// <summary>
    /// Has to be run through StartCoroutine; it waits one second of scaled time and then allows
    /// detours again.
    /// </summary>
    public IEnumerator IsTriggerPossibleToTrue()
    {
        yield return new WaitForSeconds(1.0f);
        isTriggerPossible = true;
    }

    

    /// <summary>
    /// The damage tags form one else-if chain, so a collider takes only the first branch that
    /// matches. The WidthLine and HeightLine checks after the chain run for every collider.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D col)
    {
        if (col.gameObject.CompareTag(BombString))
        {
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.CREATE_BALCK_BLOOD, this, new Vector3(transform.position.x, transform.position.y, 0.0f));
            // A bomb costs one count and stuns the bug. On death it gives the water reward, posts
            // KILL_BUG and a SPLASH blood burst along the bomb's up vector with a random value of
            // 2 or 3, since the int Random.Range excludes its max.
            count--;
            SetScale();
            Damage(gameObject, 0.5f);
            // isDie makes the reward and DeadBug run once even if several hits bring count to 0 or
            // below.
            if(count <= 0 && !isDie)
            {
                isDie = true;
                M_SoundManager.Instance.bugKill.Play();
                M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.ADD_WATER, this, SettingVar.BUG_GAIN_WATER);
                M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.KILL_BUG, this, gameObject);

                BloodStruct tmpBlood = new BloodStruct(EnumList.CANNON_KIND.SPLASH, col.transform.up,
                    new Vector3(transform.position.x, transform.position.y, 0.0f), Random.Range(2, 4));
                M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.CREATE_BLOOD, this, tmpBlood);

                RemoveEventListener();
                DeadBug();
            }
        }
        else if (col.gameObject.CompareTag(PlayerString))
        {
            // Contact with the player kills the bug whatever count is left, with no water reward.
            // The black blood, camera shake and both gauge events are posted even when isDie is
            // already set.
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.CREATE_BALCK_BLOOD, this, new Vector3(transform.position.x, transform.position.y, 0.0f));
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.SHAKE_CAMERA, this);
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.CHANGE_MOTHER_GAUGE, this, false);
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.HIT_MOTHER_ACTIVE_GAUGE, this, false);

            if (!isDie)
            {
                isDie = true;
                transform.DOPause();
                M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.KILL_BUG, this, gameObject);
                RemoveEventListener();
                DeadBug();
            }
        }
        else if (col.gameObject.CompareTag(BulletFastString))
        {
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.CREATE_BALCK_BLOOD, this, new Vector3(transform.position.x, transform.position.y, 0.0f));
            count--;
            SetScale();
            Damage(gameObject, 0.5f);
            if (count <= 0 && !isDie)
            {
                isDie = true;
                M_SoundManager.Instance.bugKill.Play();
                transform.DOPause();
                M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.ADD_WATER, this, SettingVar.BUG_GAIN_WATER);
                M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.KILL_BUG, this, gameObject);

                BloodStruct tmpBlood = new BloodStruct(EnumList.CANNON_KIND.FAST, col.transform.up,
                    new Vector3(transform.position.x, transform.position.y, 0.0f), Random.Range(0, 2));
                M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.CREATE_BLOOD, this, tmpBlood);

                RemoveEventListener();
                DeadBug();
            }
            // The bullet is used up: its listeners are removed, it is parked at (0, 15, 0) and
            // deactivated.
            col.GetComponent<O_Bullet>().RemoneEventListener();
            col.transform.position = new Vector3(0.0f, 15.0f, 0.0f);
            col.gameObject.SetActive(false);
        }
        else if (col.gameObject.CompareTag(BulletBackString))
        {
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.CREATE_BALCK_BLOOD, this, new Vector3(transform.position.x, transform.position.y, 0.0f));
            count--;
            SetScale();
            // Pushes the bug along the bullet's up direction with force
            // SettingVar.CANNON_BACK_LEVEL[lv] × 70, so lv must be a valid index. This branch
            // calls no Damage, so movement is not stopped.
            pushBack = new Vector2(col.transform.up.normalized.x, col.transform.up.normalized.y) * SettingVar.CANNON_BACK_LEVEL[col.GetComponent<O_Bullet>().lv] * 70.0f;
            GetComponent<Rigidbody2D>().AddForce(pushBack);
            col.GetComponent<O_Bullet>().RemoneEventListener();
            col.transform.position = new Vector3(0.0f, 15.0f, 0.0f);
            col.gameObject.SetActive(false);

            if (count <= 0 && !isDie)
            {
                isDie = true;
                M_SoundManager.Instance.bugKill.Play();
                M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.ADD_WATER, this, SettingVar.BUG_GAIN_WATER);
                M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.KILL_BUG, this, gameObject);

                BloodStruct tmpBlood = new BloodStruct(EnumList.CANNON_KIND.BACK, col.transform.up,
                    new Vector3(transform.position.x, transform.position.y, 0.0f), Random.Range(0, 2));
                M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.CREATE_BLOOD, this, tmpBlood);

                RemoveEventListener();
                DeadBug();
            }
        }
        else if (col.gameObject.CompareTag(BulletSplashString))
        {
            // A splash bullet lowers no count itself; it posts a BOMB event with its level and
            // this bug's position and is then used up like the other bullets.
            BombLevel bombL = new BombLevel(col.GetComponent<O_Bullet>().lv, transform.position);
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.BOMB, this, bombL);
            
            col.GetComponent<O_Bullet>().RemoneEventListener();
            col.transform.position = new Vector3(0.0f, 15.0f, 0.0f);
            col.gameObject.SetActive(false);
        }
        else if (col.gameObject.CompareTag(FlowerHitBoxString))
        {
            // Calls HitFlower on the O_Flower of the hit box's parent; the bug takes no damage
            // from it.
            col.transform.parent.GetComponent<O_Flower>().HitFlower();
        }

        if (col.gameObject.CompareTag(WidthLineString))
        {
            if (isTriggerPossible)
            {
                isShouldSetDes = true;

                // A larger distance to the max edge means the min edge is nearer, so the bug goes
                // one unit past the min edge at its current y; a tie sends it past the max edge.
                float distMax = Mathf.Abs(transform.position.x - col.GetComponent<BoxCollider2D>().bounds.max.x);
                float distMin = Mathf.Abs(transform.position.x - col.GetComponent<BoxCollider2D>().bounds.min.x);

                if(distMax > distMin)
                {
                    SetDestination(new Vector3(col.GetComponent<BoxCollider2D>().bounds.min.x - 1.0f,
                        transform.position.y, 0.0f));
                    isShouldWidth = true;
                    isShouldMax = false;
                    shouldValue = col.GetComponent<BoxCollider2D>().bounds.min.x - 1.0f;
                }
                else
                {
                    SetDestination(new Vector3(col.GetComponent<BoxCollider2D>().bounds.max.x + 1.0f,
                        transform.position.y, 0.0f));
                    isShouldWidth = true;
                    isShouldMax = true;
                    shouldValue = col.GetComponent<BoxCollider2D>().bounds.max.x + 1.0f;
                }
            }
        }

        if (col.gameObject.CompareTag(HeightLineString))
        {
            if (isTriggerPossible)
            {
                isShouldSetDes = true;

                // Same choice on the y axis: the bug keeps its x and goes one unit past the nearer
                // horizontal edge, and FixedUpdate then compares y with shouldValue.
                float distMax = Mathf.Abs(transform.position.y - col.GetComponent<BoxCollider2D>().bounds.max.y);
                float distMin = Mathf.Abs(transform.position.y - col.GetComponent<BoxCollider2D>().bounds.min.y);

                if (distMax > distMin)
                {
                    SetDestination(new Vector3(transform.position.x,
                        col.GetComponent<BoxCollider2D>().bounds.min.y - 1.0f, 0.0f));

                    isShouldWidth = false;
                    isShouldMax = false;
                    shouldValue = col.GetComponent<BoxCollider2D>().bounds.min.y - 1.0f;
                }
                else
                {
                    SetDestination(new Vector3(transform.position.x,
                        col.GetComponent<BoxCollider2D>().bounds.max.y + 1.0f, 0.0f));

                    isShouldWidth = false;
                    isShouldMax = true;
                    shouldValue = col.GetComponent<BoxCollider2D>().bounds.max.y + 1.0f;
                }
            }
        }
    }

    /// <summary>
    /// The first hit only starts the poison loop, with its delay taken from the flower's lv; while
    /// poisoned, every later hit costs one count directly. Only Init clears isPoisonState.
    /// </summary>
    public void PoisonHit(GameObject flower)
    {
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.SHAKE_CAMERA, this);
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.CREATE_BALCK_BLOOD, this, new Vector3(transform.position.x, transform.position.y, 0.0f));
        if (!isPoisonState)
        {
            poisonDelay = SettingVar.CANNON_POISON_LEVEL[flower.GetComponent<O_Flower>().lv];
            // Before the first poison hit poisonDelay is 0, so timer is at most 0 and the first
            // tick comes without waiting.
            poisonCoroutine = StartCoroutine(Poison());
            isPoisonState = true;
            tmpTimer = 0.0f;
        }
        else
        {
            count--;
            SetScale();
            Damage(gameObject, 0.5f);
            if (count <= 0 && !isDie)
            {
                isDie = true;
                M_SoundManager.Instance.bugKill.Play();
                M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.ADD_WATER, this, SettingVar.BUG_GAIN_WATER);
                M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.KILL_BUG, this, gameObject);

                BloodStruct tmpBlood = new BloodStruct(EnumList.CANNON_KIND.POISON, transform.position - flower.transform.position,
                    new Vector3(transform.position.x, transform.position.y, 0.0f), Random.Range(0, 2));
                M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.CREATE_BLOOD, this, tmpBlood);

                RemoveEventListener();
                DeadBug();
            }
        }
    }

    /// <summary>
    /// Unlike the other hits, the aggro blood burst is posted on every hit, and the death path
    /// posts no extra CREATE_BLOOD.
    /// </summary>
    public void AggroAttack(GameObject flower)
    {
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.SHAKE_CAMERA, this);
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.CREATE_BALCK_BLOOD, this, new Vector3(transform.position.x, transform.position.y, 0.0f));

        BloodStruct tmpBlood = new BloodStruct(EnumList.CANNON_KIND.AGGRO, transform.position - flower.transform.position,
            new Vector3(transform.position.x, transform.position.y, 0.0f), Random.Range(0, 2));
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.CREATE_BLOOD, this, tmpBlood);

        Damage(gameObject, 0.5f);
        count--;
        SetScale();

        if (count <= 0 && !isDie)
        {
            isDie = true;
            
            M_SoundManager.Instance.bugKill.Play();
            
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.ADD_WATER, this, SettingVar.BUG_GAIN_WATER);
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.KILL_BUG, this, gameObject);

            RemoveEventListener();
            DeadBug();
        }
    }

    /// <summary>
    /// Puts the bug in aggro state toward the flower: the line is shown and redrawn each step, the
    /// bug heads for the flower's position at this moment, and later detours return there. count is
    /// not lowered here.
    /// </summary>
    public void AggroHit(GameObject flower)
    {
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.SHAKE_CAMERA, this);
        AggroLine.enabled = true;

        isDOPlayInPause = false;
        transform.DOPause();
        isAggroState = true;

        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.CREATE_BALCK_BLOOD, this, new Vector3(transform.position.x, transform.position.y, 0.0f));

        BloodStruct tmpBlood = new BloodStruct(EnumList.CANNON_KIND.AGGRO, transform.position - flower.transform.position,
            new Vector3(transform.position.x, transform.position.y, 0.0f), Random.Range(0, 2));
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.CREATE_BLOOD, this, tmpBlood);

        Damage(gameObject, 0.5f);

        aggroLinPosition = flower.transform.position;
        // Running after Damage, this turns movement back on at once, so the bug heads for the
        // flower while the stun shake plays.
        SetDestination(flower.transform.position);
    }

    /// <summary>
    /// Stops movement, pauses this transform's tweens and shakes for stunTime. Movement comes back
    /// only from the shake's OnComplete, and not once the game is over. Stun times above 1.1 use
    /// the smaller shake strength, and every caller here passes 0.5.
    /// </summary>
    private void Damage(GameObject target, float stunTime)
    {
        M_SoundManager.Instance.bugHit.Play();
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.SHAKE_CAMERA, this);
        isSetDestination = false;

        target.transform.DOPause();

        if (stunTime > 1.1f)
        {
            target.transform.DOShakePosition(stunTime, 0.01f, 10, 90.0f, false)
                .OnComplete(() =>
                {
                    isSetDestination = M_GameManager.Instance.gameState != EnumList.GAME_STATE.OVER;
                });
        }
        else
        {
            target.transform.DOShakePosition(stunTime, 0.05f, 10, 90.0f, false)
                .OnComplete(() =>
                {
                    isSetDestination = M_GameManager.Instance.gameState != EnumList.GAME_STATE.OVER;
                });
        }
    }

    /// <summary>
    /// Poison tick loop. The first tick comes after timer seconds, then one every poisonDelay
    /// seconds until the game is over. Each tick costs one count and briefly stops movement while
    /// the shake runs.
    /// </summary>
    public IEnumerator Poison()
    {
        yield return new WaitForSeconds(timer);
        poisonSprite.enabled = true;

        // SetUpdate(true) makes the pulse run independently of Time.timeScale. It loops without
        // end until it is paused, and the pulse of an earlier start is killed first.
        poisonSprite.transform.DOKill();
        poisonSprite.transform.DOScale(0.7f, 1.3f).SetLoops(-1, LoopType.Yoyo).SetUpdate(true);
        while (M_GameManager.Instance.gameState != EnumList.GAME_STATE.OVER)
            {
                M_SoundManager.Instance.bugHit.Play();

                M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.CREATE_BALCK_BLOOD, this, new Vector3(transform.position.x, transform.position.y, 0.0f));

                count--;
                SetScale();
                if (count <= 0 && !isDie)
                {
                    isDie = true;
                    M_SoundManager.Instance.bugKill.Play();
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.ADD_WATER, this, SettingVar.BUG_GAIN_WATER);
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.KILL_BUG, this, gameObject);

                    // The poison death burst has a zero direction, unlike the hit deaths, which
                    // use the bullet's up vector or the offset from the flower.
                    BloodStruct tmpBlood = new BloodStruct(EnumList.CANNON_KIND.POISON, new Vector3(0.0f, 0.0f, 0.0f),
                        new Vector3(transform.position.x, transform.position.y, 0.0f), Random.Range(2, 4));
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.CREATE_BLOOD, this, tmpBlood);

                    RemoveEventListener();
                    DeadBug();
                }

                isSetDestination = false;
                transform.DOPause();
                transform.DOShakePosition(0.2f, 0.05f, 10, 90.0f, false)
                .OnComplete(() =>
                    {
                        isSetDestination = M_GameManager.Instance.gameState != EnumList.GAME_STATE.OVER;
                    });

                // Resetting tmpTimer at each tick lets OnPause(true) work out how much of
                // poisonDelay is still left.
                tmpTimer = 0.0f;
                yield return new WaitForSeconds(poisonDelay);
            }
    }

    /// <summary>
    /// Clearing poisonCoroutine stops OnPause(false) from restarting Poison on a dead bug. The bug
    /// is moved back to its parent's origin and the parent object is deactivated.
    /// </summary>
    private void DeadBug()
    {
        if (poisonCoroutine != null)
        {
            StopCoroutine(poisonCoroutine);
        }

        poisonCoroutine = null;
        transform.localPosition = Vector3.zero;
        transform.parent.gameObject.SetActive(false);
    }

    /// <summary>
    /// Sets count without rescaling; SetScale has to be called to match the size.
    /// </summary>
    public void SetCount(int tmpCount)
    {
        count = tmpCount;
    }

    /// <summary>
    /// Example: count 5 gives FIRST_BUG_SCALE + 0.5. From 20 up, the size stays at +2.0, which
    /// equals 0.1 × 20, so growth has no jump at the cap. A count of 0 or less gives
    /// FIRST_BUG_SCALE or smaller, and z scale is always 0.
    /// </summary>
    public void SetScale()
    {
        if (count < 20)
        {
            transform.localScale = new Vector3(SettingVar.FIRST_BUG_SCALE + 0.1f * count,
                SettingVar.FIRST_BUG_SCALE + 0.1f * count, 0.0f);
        }
        else
        {
            transform.localScale = new Vector3(SettingVar.FIRST_BUG_SCALE + 2.0f,
                SettingVar.FIRST_BUG_SCALE + 2.0f, 0.0f);
        }
    }

    public void SetSpeed(float tmp)
    {
        speed = tmp;
    }
}
