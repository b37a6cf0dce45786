/*
 * Runs one placed flower tower: Awake picks its kind from the object's tag, trigger callbacks keep
 * the enemies inside its range in a list, and the Attack coroutine repeatedly targets the nearest
 * of them. The back, fast and splash kinds launch a pooled bullet, the poison kind applies
 * PoisonHit and posts a gas event, and the aggro kind pulls enemies with AggroHit and then runs
 * AggroAttack on them at a fixed interval. Game events keep the lists current and pause or resume
 * the coroutines, storing how much of the cooldown was left. HitFlower counts damage with a short
 * grace period and posts destroy events at zero hp.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using NorvelixLibrary;
using Gamelogic.Grids2;

public class O_Flower : MonoBehaviour, IEventListener
{
    public GameObject bulletFastPrefab;
    public GameObject bulletBackPrefab;
    public GameObject bulletPoisonPrefab;
    public GameObject bulletSplashPrefab;
    public GameObject bulletStunPrefab;
    public GameObject bulletAggroPrefab;

    private GameObject lazerBullet;
    private GameObject nowBullet;
    private Coroutine shotBallCoroutine;
    private Coroutine aggroAttackCoroutine;

    private SpriteRenderer cannonRenderer;
    private SpriteRenderer bottomRenderer;

    private EZObjectPools.EZObjectPool bulletBack;
    private EZObjectPools.EZObjectPool bulletFast;
    private EZObjectPools.EZObjectPool bulletSplash;

    /// <summary>
    /// Enemies currently inside this flower's trigger; each enter adds an entry and each exit, kill
    /// or destroy event removes one.
    /// </summary>
    List<GameObject> bugList = new List<GameObject>();

    /// <summary>
    /// True while an AggroAttack coroutine is running, so Attack starts at most one at a time.
    /// </summary>
    private bool isAggroNow;
    private bool isAttackPossible = true;
    /// <summary>
    /// Cleared by HitFlower and set again by PossibleHit 0.6 seconds later; hits in between are
    /// dropped unless the game is paused.
    /// </summary>
    private bool isPossibleHit = true;

    private float ballTerm;
    private float lazerTerm;
    private GameObject cannonObject;

    private int flowerLever;
    /// <summary>
    /// Seconds since the last shot began, counted up in Update to just past SEED_TERM; OnPause
    /// turns it into the remaining wait stored in timer.
    /// </summary>
    private float tmpTimer;
    /// <summary>
    /// Initial wait of a newly started Attack coroutine; zero until a pause sets it.
    /// </summary>
    private float timer;

    /// <summary>
    /// Seconds since the last AggroAttack tick, capped the same way as tmpTimer.
    /// </summary>
    private float tmpTimer2;
    private float timer2;

    private Coroutine attackCoroutine;

    private bool isPause = false;
    /// <summary>
    /// Set when a hit arrives during a pause; a single deferred hit is applied on resume however
    /// many arrived.
    /// </summary>
    private bool inPauseDamage = false;

    /// <summary>
    /// Tracked enemies already in the aggro state, compared with CANNON_AGGRO_LEVEL[lv] to cap how
    /// many enemies may be held.
    /// </summary>
    private int nowAggroCount;

    /// <summary>
    /// Tracked enemies not yet in the aggro state, rebuilt on each Attack pass as the aggro kind's
    /// candidate targets.
    /// </summary>
    List<GameObject> aggroBugList = new List<GameObject>();
    /// <summary>
    /// Enemies this aggro flower has pulled and keeps damaging through AggroAttack.
    /// </summary>
    List<GameObject> inAggroBugList = new List<GameObject>();

    public List<GridPoint2> whiteFlowerGrid = new List<GridPoint2>();
    public List<GridPoint2> whiteFlowerEndGrid = new List<GridPoint2>();

    public int hp = SettingVar.FIRST_FLOWER_HP;

    public GridPoint2 flowerGrid;

    public bool isWidth;
    public int flowerRange;
    public bool isDestroy;

    public GridPoint2 grid;
    /// <summary>
    /// Upgrade level; indexes the per-level tables for fast cooldown and aggro capacity and is
    /// copied onto each bullet.
    /// </summary>
    public int lv;
    public EnumList.CANNON_KIND kind;

    void Awake()
    {
        // The tag decides the kind; the line kind gets no bullet prefab and, in Start, no Attack
        // coroutine.
        if (gameObject.activeSelf)
        {
            if (gameObject.CompareTag("CannonFast")) //파란색
            {
                nowBullet = bulletFastPrefab;
                kind = EnumList.CANNON_KIND.FAST;
            }
            else if (gameObject.CompareTag("CannonBack")) //주황색
            {
                nowBullet = bulletBackPrefab;
                kind = EnumList.CANNON_KIND.BACK;
            }
            else if (gameObject.CompareTag("CannonPoison")) //녹색
            {
                nowBullet = bulletPoisonPrefab;
                kind = EnumList.CANNON_KIND.POISON;
            }
            else if (gameObject.CompareTag("CannonSplash")) //보라색
            {
                nowBullet = bulletSplashPrefab;
                kind = EnumList.CANNON_KIND.SPLASH;
            }
            else if (gameObject.CompareTag("CannonAggro")) //분홍색
            {
                nowBullet = bulletAggroPrefab;
                kind = EnumList.CANNON_KIND.AGGRO;
            }
            else if (gameObject.CompareTag("CannonLine")) //빨간색
            {
                kind = EnumList.CANNON_KIND.LINE;
            }
        }
    }

    void Start()
    {
        InitEventListener();

        // Child 0 is the cannon part that turns toward targets and squashes on each shot.
        cannonObject = transform.GetChild(0).gameObject;

        if (kind != EnumList.CANNON_KIND.LINE)
        {
            // StartCoroutine runs Attack up to its first wait at once, and a paused game stops it
            // right away below; OnPause starts a fresh one on resume.
            attackCoroutine = StartCoroutine(Attack());
        }

        if (M_GameManager.Instance.isPause && kind != EnumList.CANNON_KIND.LINE)
        {
            StopCoroutine(attackCoroutine);
        }

        cannonRenderer = cannonObject.GetComponent<SpriteRenderer>();
        bottomRenderer = GetComponent<SpriteRenderer>();

        // Every flower looks up the same named pool objects, so the pools are shared across
        // flowers; only the back, fast and splash kinds draw from them.
        bulletBack = GameObject.Find("O_BulletBack").GetComponent<EZObjectPools.EZObjectPool>();
        bulletFast = GameObject.Find("O_BulletFast").GetComponent<EZObjectPools.EZObjectPool>();
        bulletSplash = GameObject.Find("O_BulletSplash").GetComponent<EZObjectPools.EZObjectPool>();
    }

    void Update()
    {
        // The counters stop growing once past their delay, so they exceed it by at most one
        // frame's time.
        if (tmpTimer2 <= SettingVar.AGGRO_ATTACK_DELAY)
        {
            tmpTimer2 += Time.deltaTime;
        }

        if (tmpTimer <= SettingVar.SEED_TERM)
        {
            tmpTimer += Time.deltaTime;
        }
    }

    private void InitEventListener()
    {
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.START_GAME, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.INIT_GAME, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.KILL_BUG, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.PAUSE, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.DESTROY_BUG, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.WAVE_CLEAR, OnEvent);
    }

    /// <summary>
    /// Public so the owner can unsubscribe before the flower goes away; the event list has to match
    /// InitEventListener, since any type left out stays subscribed.
    /// </summary>
    public void RemoveEventListener()
    {
        M_EventManager.Instance.RemoveListener(EnumList.EVENT_TYPE.START_GAME, OnEvent);
        M_EventManager.Instance.RemoveListener(EnumList.EVENT_TYPE.INIT_GAME, OnEvent);
        M_EventManager.Instance.RemoveListener(EnumList.EVENT_TYPE.KILL_BUG, OnEvent);
        M_EventManager.Instance.RemoveListener(EnumList.EVENT_TYPE.PAUSE, OnEvent);
        M_EventManager.Instance.RemoveListener(EnumList.EVENT_TYPE.DESTROY_BUG, OnEvent);
        M_EventManager.Instance.RemoveListener(EnumList.EVENT_TYPE.WAVE_CLEAR, OnEvent);
    }

    public void OnEvent(EnumList.EVENT_TYPE eventType, Component sender, object param = null)
    {
        // The param cast depends on the event: kill and destroy must carry the enemy GameObject
        // and pause a bool, or the cast throws.
        switch (eventType)
        {
            case EnumList.EVENT_TYPE.START_GAME:
                OnStartGame();
                break;
            case EnumList.EVENT_TYPE.INIT_GAME:
                OnStartGame();
                break;
            case EnumList.EVENT_TYPE.KILL_BUG:
                OnKillBug((GameObject)param);
                break;
            case EnumList.EVENT_TYPE.DESTROY_BUG:
                OnDestroyBug((GameObject)param);
                break;
            case EnumList.EVENT_TYPE.PAUSE:
                OnPause((bool)param);
                break;
            case EnumList.EVENT_TYPE.WAVE_CLEAR:
                OnWaveClear();
                break;
        }
    }

    void OnWaveClear()
    {
        // With all three lists empty the next wave starts with no tracked, candidate or held
        // enemies, and a running AggroAttack ends at its next check.
        bugList.Clear();
        inAggroBugList.Clear();
        aggroBugList.Clear();
    }

    private void OnStartGame()
    {
        if (gameObject.activeSelf)
        {
            ballTerm = SettingVar.FIRST_BALL_TERM;
            lazerTerm = 0.8f;
        }
    }

    private void OnPause(bool param)
    {
        if (kind != EnumList.CANNON_KIND.LINE)
        {
            // A zero-length tween undoes the squash of an interrupted shot, on both pause and
            // resume.
            cannonObject.transform.DOScaleX(1, 0);
        }

        if (param)
        {
            if (kind != EnumList.CANNON_KIND.LINE)
            {
                cannonObject.transform.localScale = Vector3.one;
            }

            // Store the wait left until the next shot; for example, if SEED_TERM were 1 second and
            // 0.3 seconds had passed, the resumed Attack first waits 0.7 seconds.
            timer = SettingVar.SEED_TERM - tmpTimer;
            timer2 = SettingVar.AGGRO_ATTACK_DELAY - tmpTimer2;
            if (kind != EnumList.CANNON_KIND.LINE)
            {
                StopCoroutine(attackCoroutine);
            }

            // isAggroNow guards the stop, since aggroAttackCoroutine refers to a live run only
            // while that flag is set.
            if (kind == EnumList.CANNON_KIND.AGGRO && isAggroNow)
            {
                StopCoroutine(aggroAttackCoroutine);
            }

            isPause = true;
        }

        else
        {
            // A hit taken during the pause is applied first, once.
            if (inPauseDamage)
            {
                inPauseDamage = false;
                HitFlower();
            }

            if (kind != EnumList.CANNON_KIND.LINE)
            {
                // The new Attack begins with the stored timer as its initial wait, so the cooldown
                // carries on instead of restarting.
                attackCoroutine = StartCoroutine(Attack());
            }

            if (kind == EnumList.CANNON_KIND.AGGRO && isAggroNow)
            {
                // The first aggro tick after resume waits a full AGGRO_ATTACK_DELAY.
                timer2 = SettingVar.AGGRO_ATTACK_DELAY;
                aggroAttackCoroutine = StartCoroutine(AggroAttack());
            }

            isPause = false;
        }
    }

    private void OnKillBug(GameObject param)
    {
        // Removing the enemy from both lists keeps Attack and AggroAttack from touching it;
        // aggroBugList needs no change because each Attack pass rebuilds it.
        if (bugList.Contains(param))
        {
            bugList.Remove(param);
        }

        if (inAggroBugList.Contains(param))
        {
            inAggroBugList.Remove(param);
        }
    }

    private void OnDestroyBug(GameObject param)
    {
        // Same cleanup as OnKillBug, for the DESTROY_BUG event.
        if (bugList.Contains(param))
        {
            bugList.Remove(param);
        }

        if (inAggroBugList.Contains(param))
        {
            inAggroBugList.Remove(param);
        }
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        if (col.gameObject.CompareTag("Enemy"))
        {
            // No duplicate check: an enemy entering twice is listed twice, and each exit removes
            // one entry.
            bugList.Add(col.gameObject);
        }
    }

    void OnTriggerExit2D(Collider2D col)
    {
        if (col.gameObject.CompareTag("Enemy"))
        {
            bugList.Remove(col.gameObject);
        }
    }

    /// <summary>
    /// Loops for the flower's lifetime, waiting one frame per idle pass; when it finds a target it
    /// acts, plays a 0.2 second squash, then waits the kind's cooldown.
    /// </summary>
    public IEnumerator Attack()
    {
        // timer is zero on the first run and the remaining cooldown after a pause.
        yield return new WaitForSeconds(timer);
        while (true)
        {
            if (bugList.Count > 0 && !isPause)
            {
                if (kind == EnumList.CANNON_KIND.POISON)
                {
                    // Poisoned enemies are dropped from tracking entirely, so they are not
                    // targeted again unless they re-enter the trigger; the list may end up empty,
                    // which the next check handles.
                    for (int i = bugList.Count - 1; i >= 0; i--)
                    {
                        if (bugList[i].GetComponent<O_Enemy>().isPoisonState)
                        {
                            bugList.Remove(bugList[i]);
                        }
                    }
                }

                else if (kind == EnumList.CANNON_KIND.AGGRO)
                {
                    // Rebuild the candidates from scratch: every tracked enemy not yet in the
                    // aggro state.
                    for (int i = aggroBugList.Count - 1; i >= 0; i--)
                    {
                        aggroBugList.RemoveAt(i);
                    }

                    nowAggroCount = bugList.Count;

                    for (int i = bugList.Count - 1; i >= 0; i--)
                    {
                        if (!bugList[i].GetComponent<O_Enemy>().isAggroState && !aggroBugList.Contains(bugList[i]))
                        {
                            aggroBugList.Add(bugList[i]);
                        }
                    }

                    // Example: five tracked enemies with two already aggroed leave three
                    // candidates and nowAggroCount 2, so a flower whose CANNON_AGGRO_LEVEL[lv] is
                    // 3 may pull one more.
                    nowAggroCount = bugList.Count - aggroBugList.Count;
                }
            }

            // With a tracked enemy and no pause, this reduces to: non-aggro kinds always act,
            // while the aggro kind acts only if it has a candidate and nowAggroCount is below
            // CANNON_AGGRO_LEVEL[lv].
            if (bugList.Count > 0 && !isPause && !((bugList.Count <= 0 || kind == EnumList.CANNON_KIND.AGGRO) && (aggroBugList.Count <= 0 || kind != EnumList.CANNON_KIND.AGGRO || nowAggroCount >= SettingVar.CANNON_AGGRO_LEVEL[lv])))
            {
                // Restart the elapsed-time count that a pause uses to work out the remaining
                // cooldown.
                tmpTimer = 0;
                GameObject targetBug;

                if (kind == EnumList.CANNON_KIND.AGGRO)
                {
                    // Pick the candidate nearest the flower, starting from the first entry; on
                    // equal distance the earlier entry stays.
                    targetBug = aggroBugList[0];
                    for (int i = 0; i < aggroBugList.Count; i++)
                    {
                        if (aggroBugList[i] == null)
                        {
                            continue;
                        }

                        if (Vector3.Distance(transform.position, aggroBugList[i].transform.position) < Vector3.Distance(transform.position, targetBug.transform.position))
                        {
                            targetBug = aggroBugList[i];
                        }
                    }
                }

                else
                {
                    // Same nearest-enemy search, over every tracked enemy.
                    targetBug = bugList[0];
                    for (int i = 0; i < bugList.Count; i++)
                    {
                        if (bugList[i] == null)
                        {
                            continue;
                        }

                        if (Vector3.Distance(transform.position, bugList[i].transform.position) < Vector3.Distance(transform.position, targetBug.transform.position))
                        {
                            targetBug = bugList[i];
                        }
                    }
                }

                if (targetBug != null && kind != EnumList.CANNON_KIND.AGGRO && kind != EnumList.CANNON_KIND.POISON)
                {
                    // Direction from cannon to target in the XY plane; the bullet appears 0.1
                    // units along it from the cannon.
                    var dir = new Vector3(targetBug.transform.position.x, targetBug.transform.position.y, 0) - new Vector3(cannonObject.transform.position.x, cannonObject.transform.position.y, 0);

                    GameObject bullet = null;

                    switch (kind)
                    {
                        case EnumList.CANNON_KIND.BACK:
                            bulletBack.TryGetNextObject(cannonObject.transform.position + dir.normalized * 0.1f, Quaternion.identity, out bullet);
                            break;

                        case EnumList.CANNON_KIND.FAST:
                            bulletFast.TryGetNextObject(cannonObject.transform.position + dir.normalized * 0.1f, Quaternion.identity, out bullet);
                            break;

                        case EnumList.CANNON_KIND.SPLASH:
                            bulletSplash.TryGetNextObject(cannonObject.transform.position + dir.normalized * 0.1f, Quaternion.identity, out bullet);
                            break;
                    }

                    // The bullet gets the flower's position and level, and the cannon turns its up
                    // axis toward the target.
                    bullet.GetComponent<O_Bullet>().launchPos = transform.position;
                    bullet.GetComponent<O_Bullet>().lv = lv;
                    cannonObject.transform.up = dir;
                    Rigidbody2D rigidbody = bullet.GetComponent<Rigidbody2D>();
                    bullet.transform.up = targetBug.transform.position - cannonObject.transform.position;
                    // A pooled bullet keeps the velocity of its last flight, so it is cleared
                    // before the force, as in O_Bullet.OnFastSpeed. Fast mode scales the launch
                    // force by FAST_SPEED, so bullets keep pace with the sped-up game.
                    rigidbody.velocity = Vector2.zero;
                    if (M_GameManager.Instance.isFast)
                    {
                        rigidbody.AddForce(bullet.transform.up * SettingVar.BALL_VELOCITY * SettingVar.FAST_SPEED);
                    }

                    else if (!M_GameManager.Instance.isFast)
                    {
                        rigidbody.AddForce(bullet.transform.up * SettingVar.BALL_VELOCITY);
                    }
                }

                else if (targetBug != null && kind == EnumList.CANNON_KIND.AGGRO) //돋보기꽃의 경우
                {
                    // The target is pulled and held; the first pull starts the AggroAttack loop,
                    // whose first tick waits a full AGGRO_ATTACK_DELAY.
                    targetBug.GetComponent<O_Enemy>().AggroHit(gameObject);
                    inAggroBugList.Add(targetBug);

                    if (inAggroBugList.Count > 0 && !isAggroNow)
                    {
                        isAggroNow = true;
                        timer2 = SettingVar.AGGRO_ATTACK_DELAY;
                        aggroAttackCoroutine = StartCoroutine(AggroAttack());
                    }
                }

                else if (targetBug != null && kind == EnumList.CANNON_KIND.POISON)
                {
                    targetBug.GetComponent<O_Enemy>().PoisonHit(gameObject);
                    // The flower's position is sent with the gas event.
                    M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.CREATE_POISON_GAS, this, transform.position);
                }

                // Squash the cannon to half width over 0.2 seconds, then tween it back while the
                // cooldown runs.
                cannonObject.transform.DOScaleX(0.5f, 0.2f);
                M_SoundManager.Instance.flowerThrow.Play();
                yield return new WaitForSeconds(0.2f);
                cannonObject.transform.DOScaleX(1, 0.2f);

                if (kind == EnumList.CANNON_KIND.FAST)
                {
                    // The fast kind's cooldown comes from its level table; all other kinds wait
                    // SEED_TERM.
                    yield return new WaitForSeconds(SettingVar.CANNON_FAST_LEVEL[lv]);
                }

                else
                {
                    yield return new WaitForSeconds(SettingVar.SEED_TERM);
                }

            }

            // Idle passes wait one frame so the loop never blocks the game.
            yield return null;
        }
    }

    /// <summary>
    /// Waits timer2, then every AGGRO_ATTACK_DELAY calls AggroAttack on each held enemy, ending
    /// once none are held; clearing isAggroNow lets the next pull start a new run.
    /// </summary>
    public IEnumerator AggroAttack()
    {
        yield return new WaitForSeconds(timer2);
        while (inAggroBugList.Count > 0)
        {
            tmpTimer2 = 0;
            // Walking from the end keeps the remaining indexes valid if an entry is removed while
            // looping.
            for (int i = inAggroBugList.Count - 1; i >= 0; i--) //돋보기꽃이 끌고 있는 적
            {
                inAggroBugList[i].GetComponent<O_Enemy>().AggroAttack(gameObject);
            }
            yield return new WaitForSeconds(SettingVar.AGGRO_ATTACK_DELAY);
        }

        isAggroNow = false;
    }

    public void UpgradeFlower(Sprite topSprite, Sprite bottomSprite, bool isUpgrade)
    {
        // Without isUpgrade only the sprites change and the level stays.
        if (isUpgrade)
        {
            lv++;
        }

        // Re-read child 0 so this works even before Start has assigned the field.
        cannonObject = transform.GetChild(0).gameObject;

        if (kind != EnumList.CANNON_KIND.LINE)
        {
            cannonObject.GetComponent<SpriteRenderer>().sprite = topSprite;
            GetComponent<SpriteRenderer>().sprite = bottomSprite;
        }

        else
        {
            // The line kind has two top parts, children 0 and 1, and both take the top sprite; its
            // own sprite is left as is.
            transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = topSprite; //맨 위
            transform.GetChild(1).GetComponent<SpriteRenderer>().sprite = topSprite; //맨 위
        }

    }

    public void HealFlower()
    {
        // Healing restores full hp rather than a fixed amount; the gauge event refreshes the
        // display, and non-line kinds pulse wider for 0.3 seconds and back in 0.1.
        hp = SettingVar.FIRST_FLOWER_HP;
        //토끼꽃 회복 이펙트
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.DAMAGE_GAUGE, this, gameObject);
        if (kind != EnumList.CANNON_KIND.LINE)
        {
            cannonObject.transform.DOScaleX(1.3f, 0.3f).OnComplete(() =>
            {
                cannonObject.transform.DOScaleX(1, 0.1f);
            });
        }
    }

    public void HitFlower()
    {
        // A hit during a pause is remembered for resume, while one inside the grace period outside
        // a pause is lost.
        if (!M_GameManager.Instance.isPause && isPossibleHit)
        {
            isPossibleHit = false;
            StartCoroutine(PossibleHit());
            hp--;
            if (hp > 0)
            {
                //꽃이 적에게 맞은 뒤의 체력 게이지
                M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.DAMAGE_GAUGE, this, gameObject);
            }

            else if (hp <= 0 && !isDestroy)
            {
                // At zero hp the flower releases what it holds: a line disables its collider and
                // calls SetDestination on tracked enemies, and an aggro flower stops attacking and
                // frees every enemy it pulled.
                if (kind == EnumList.CANNON_KIND.LINE) //선줄기
                {
                    GetComponent<EdgeCollider2D>().enabled = false;
                    for (int i = 0; i < bugList.Count; i++)
                    {
                        bugList[i].GetComponent<O_Enemy>().SetDestination();
                    }
                }

                else if (kind == EnumList.CANNON_KIND.AGGRO) //돋보기꽃
                {
                    StopCoroutine(attackCoroutine);
                    for (int i = 0; i < inAggroBugList.Count; i++)
                    {
                        inAggroBugList[i].GetComponent<O_Enemy>().SetDestination();
                        inAggroBugList[i].GetComponent<O_Enemy>().isAggroState = false;
                        inAggroBugList[i].GetComponent<O_Enemy>().AggroLine.enabled = false;
                    }
                }

                M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.DESTROY_FLOWER_IN_SETS, this, gameObject);
                M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.DESTROY_FLOWER, this, gameObject);
            }
        }

        else if (M_GameManager.Instance.isPause)
        {
            inPauseDamage = true;
        }
    }

    /// <summary>
    /// Runs the same release steps as destruction at zero hp, without touching hp or posting
    /// destroy events.
    /// </summary>
    public void SellLineOrAggro() //선줄기, 돋보기 판매 시
    {
        if (kind == EnumList.CANNON_KIND.LINE) //선줄기
        {
            GetComponent<EdgeCollider2D>().enabled = false;

            for (int i = 0; i < bugList.Count; i++)
            {
                bugList[i].GetComponent<O_Enemy>().SetDestination();
            }
        }

        else if (kind == EnumList.CANNON_KIND.AGGRO) //돋보기꽃
        {
            StopCoroutine(attackCoroutine);
            for (int i = 0; i < inAggroBugList.Count; i++)
            {
                inAggroBugList[i].GetComponent<O_Enemy>().SetDestination();
                inAggroBugList[i].GetComponent<O_Enemy>().isAggroState = false;
                inAggroBugList[i].GetComponent<O_Enemy>().AggroLine.enabled = false;
            }
        }
    }

    /// <summary>
    /// Ends the hit grace period that HitFlower starts.
    /// </summary>
    public IEnumerator PossibleHit()
    {
        yield return new WaitForSeconds(0.6f);
        isPossibleHit = true;
        yield break;
    }

    public void DamageFlower(Sprite damageSprite) //회색
    {
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.HIT_FLOWER_ACTIVE_GAUSE, this, gameObject);

        // The current sprite is restored when the shake ends. HitFlower ignores hits for 0.6
        // seconds, longer than the shake, so an earlier shake has restored it by the next call.
        Sprite tmpSprite = bottomRenderer.sprite;
        bottomRenderer.sprite = damageSprite;
        // Pausing tweens on the transform holds an earlier shake before the new one begins.
        transform.DOPause();
        // Shake for 0.5 seconds at strength 0.05, vibrato 10 and randomness 90, fading out.
        transform.DOShakePosition(0.5f, 0.05f, 10, 90, false, true).OnComplete(() =>
        {
            bottomRenderer.sprite = tmpSprite;
        });
    }

    public void DamageWhiteFlower() //하얀 꽃
    {
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.HIT_FLOWER_ACTIVE_GAUSE, this, gameObject);

        // The white flower shakes both top children, more briefly and weakly than DamageFlower,
        // and keeps its sprites.
        transform.GetChild(0).DOPause(); //맨 위
        transform.GetChild(0).DOShakePosition(0.3f, 0.03f, 10, 90, false, true);
        transform.GetChild(1).DOPause(); //맨 위
        transform.GetChild(1).DOShakePosition(0.3f, 0.03f, 10, 90, false, true);
    }

    public void DieFlower(Sprite damageSprite) //적군에게 딱 맞았을 때
    {
        M_SoundManager.Instance.flowerDie.Play();

        if (kind != EnumList.CANNON_KIND.LINE)
        {
            // Line kinds keep their sprite; for them only the sound plays.
            bottomRenderer.sprite = damageSprite;
        }
    }
}
