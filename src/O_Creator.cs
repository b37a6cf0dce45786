/*
 * Runs a scene's enemy spawning, flower placement and hit effects from a central event bus. Start
 * subscribes to a fixed list of event types, and OnEvent unboxes each payload and routes it to a
 * private handler. START_GAME sizes the wave's bug budget from the wave number and starts the
 * CreateBlock coroutine. That coroutine spawns bugs in timed batches from the screen edges, or
 * four boss bugs when the wave is divisible by ten, while KILL_BUG counts survivors down and at
 * zero posts the wave-advance, clear and state-change events. Pausing stops the coroutine and
 * keeps the time left before the next batch, which Update measures in tmpTimer.
 */
using DG.Tweening;
using UnityEngine;
using System.Collections;
using NorvelixLibrary;

/// <summary>
/// Implements IEventListener so the event manager can deliver every subscribed event to OnEvent;
/// ClickPickFlower and the public coroutines are the only other entry points.
/// </summary>
public class O_Creator : MonoBehaviour, IEventListener {
    #region Public Variable
    [Header("레벨 관련")]
    public int level = 0;
    /// <summary>
    /// Step of the scripted tutorial spawn sequence in CreateBlockActual: steps 0 and 1 each place
    /// one fixed bug and advance, and step 2 is final and stays. Nothing in this class resets it.
    /// </summary>
    public int tutorialNum;

    private SpriteRenderer backgroundSprite;
    [Header("벌레 혹은 블록")]
    public GameObject[] bugPrefab = new GameObject[4];
    public GameObject[] blockPrefab = new GameObject[1];
    /// <summary>
    /// Parent of every boss bug; OnOneMore clears the board by walking its children.
    /// </summary>
    private GameObject bugParnet;
    /// <summary>
    /// Indexed by the CANNON_KIND value held in pickFlower, so the array order must follow that
    /// enum.
    /// </summary>
    public GameObject[] flowerPrefab = new GameObject[6];

    private GameObject motherBottom;
    public GameObject poisonGas;

    [Header("기타")]
    public GameObject bloodObject;
    /// <summary>
    /// Each coloured set is indexed by BloodStruct.bloodKind in OnCreateBlood, so bloodKind must
    /// stay within the array length.
    /// </summary>
    public Sprite[] pinkBlood = new Sprite[4];
    public Sprite[] blueBlood = new Sprite[4];
    public Sprite[] purpleBlood = new Sprite[4];
    public Sprite[] yellowBlood = new Sprite[4];
    public Sprite[] greenBlood = new Sprite[4];
    /// <summary>
    /// OnCreateBlackBlood picks one of the first two entries at random.
    /// </summary>
    public Sprite[] blackBlood = new Sprite[2];

    public Sprite dieMotherFlower;
    public Sprite dieMotherFlowerBottom;
    /// <summary>
    /// Captured in Start from the live renderers so that OnOneMore can undo the dead sprites that
    /// GameOver swaps in.
    /// </summary>
    private Sprite motherFlower;
    private Sprite motherFlowerBottom;
    public GameObject particlePrefab;
    /// <summary>
    /// White flower waiting for its second point. The first-point event or
    /// SET_MOVE_WHITE_FLOWER_OBJECT sets it, and CreateWhiteFlowerSecond clears it to null, so each
    /// second-point event uses it up.
    /// </summary>
    private GameObject nowActiveWhiteFlower;
    public GameObject bombPrefab;

    /// <summary>
    /// Seconds left in the OnItemStop countdown.
    /// </summary>
    private int stopTimer;
    /// <summary>
    /// Handle of the CreateBlock coroutine; it is non-null once any wave has started, and OnPause
    /// uses that to decide whether to restart spawning.
    /// </summary>
    private Coroutine createBlockCoroutine;
    private Coroutine createItemCoroutine;
    private Coroutine stopCoroutine;
    /// <summary>
    /// Current wave number; it sets the bug budget, bug health and speed, and whether the wave is a
    /// boss wave.
    /// </summary>
    private int wave;
    private Transform characterPos;
    /// <summary>
    /// Flower kind used by OnCreateFlower and OnLoadFlower; OnCreateWhiteFlowerFirst also
    /// overwrites it with LINE.
    /// </summary>
    private EnumList.CANNON_KIND pickFlower;

    private GameObject motherGrid;

    #endregion

    #region Private Variable
    // 시간 관련
    private float tmpTimer = 0;
    /// <summary>
    /// tmpTimer above counts seconds since the last batch; CreateBlock resets it and Update
    /// advances it. timer is the delay CreateBlock waits before its next batch: normally 0, and set
    /// by OnPause to what remained of BLOCK_TERM.
    /// </summary>
    private float timer = 0;
    private bool isPause = false;

    // 벌레 및 블럭 관련
    private int remainBugCount;
    /// <summary>
    /// remainBugCount above is how many bugs are still to be spawned this wave and falls to 0 as
    /// batches go out; liveBugCount is how many are still to be killed, and only OnKillBug lowers
    /// it.
    /// </summary>
    private int liveBugCount;

    /// <summary>
    /// Pool for regular bugs and blood splats; its objects are reused, so each spawn resets the
    /// state it later changes.
    /// </summary>
    public EZObjectPools.EZObjectPool bugPool;
    public EZObjectPools.EZObjectPool bloodPool;
    #endregion

    /// <summary>
    /// Looks up scene objects by name, so O_Hill, O_BugParent, BackgroundSprite, MotherBottom and
    /// MotherGrid must exist when Start runs. GameObject.Find returns null otherwise, and the
    /// member accesses that follow throw.
    /// </summary>
    void Start() {
        InitEventListener();

        characterPos = GameObject.Find("O_Hill").transform;
        bugParnet = GameObject.Find("O_BugParent");
        backgroundSprite = GameObject.Find("BackgroundSprite").GetComponent<SpriteRenderer>();
        wave = 0;
        motherBottom = GameObject.Find("MotherBottom");
        motherGrid = GameObject.Find("MotherGrid");

        motherFlower = characterPos.GetComponent<SpriteRenderer>().sprite;
        motherFlowerBottom = motherBottom.GetComponent<SpriteRenderer>().sprite;

        Rect tmpB = backgroundSprite.sprite.textureRect;
        Rect tmpA = backgroundSprite.sprite.rect;
        tmpB.Set(tmpA.x, backgroundSprite.sprite.rect.y, Screen.width, Screen.height);
    }

    /// <summary>
    /// Advances tmpTimer by scaled frame time until it passes BLOCK_TERM, then leaves it. Its only
    /// use is OnPause's remaining-time calculation, and CreateBlock sets it back to 0 at each
    /// batch.
    /// </summary>
    void Update() {
        if(tmpTimer <= SettingVar.BLOCK_TERM) {
            tmpTimer += Time.deltaTime;
        }
    }
    #region Event Listener
    /// <summary>
    /// Registers OnEvent for each listed type; the switch in OnEvent decides which of them do
    /// anything here.
    /// </summary>
    private void InitEventListener() {
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.START_GAME, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.INIT_GAME, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.ADD_SCORE, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.DESTROY_BLOCK, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.PLUS_WAVE, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.BOMB, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.CREATE_BLOOD, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.CREATE_BALCK_BLOOD, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.CREATE_FLOWER, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.PICK_FLOWER, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.CREATE_WHITE_FLOWER_FIRST, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.CREATE_WHITE_FLOWER_SECOND, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.ACTIVE_GRID, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.PAUSE, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.SET_MOVE_WHITE_FLOWER_OBJECT, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.GAME_OVER, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.KILL_BUG, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.CREATE_POISON_GAS, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.UPGRADE_WHITE_FLOWER_SECOND, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.MOVE_WHITE_FLOWER_SECOND, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.ONE_MORE, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.LOAD_FLOWER, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.LOAD_WHITE_FLOWER_SECOND, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.INIT_WAVE, OnEvent);
    }

    /// <summary>
    /// Each case casts param to the exact type its handler takes. Value-type payloads such as
    /// Vector3, int and bool are unboxed, so a poster that sends a different type causes an
    /// InvalidCastException. Types without a case fall through and are ignored.
    /// </summary>
    public void OnEvent(EnumList.EVENT_TYPE eventType, Component sender, object param = null) {
        switch (eventType) {
            case EnumList.EVENT_TYPE.ADD_SCORE:
                OnAddScore();
                break;
            case EnumList.EVENT_TYPE.DESTROY_BLOCK:
                OnDestroyBlock((Vector3)param);
                break;
            case EnumList.EVENT_TYPE.PLUS_WAVE:
                OnPlusWave((int)param);
                break;
            case EnumList.EVENT_TYPE.BOMB:
                OnBomb((BombLevel)param);
                break;
            case EnumList.EVENT_TYPE.CREATE_BLOOD:
                OnCreateBlood((BloodStruct)param);
                break;
            case EnumList.EVENT_TYPE.CREATE_BALCK_BLOOD:
                OnCreateBlackBlood((Vector3)param);
                break;
            case EnumList.EVENT_TYPE.CREATE_FLOWER:
                OnCreateFlower((Vector3)param);
                break;
            case EnumList.EVENT_TYPE.LOAD_FLOWER:
                OnLoadFlower((Vector3)param);
                break;
            case EnumList.EVENT_TYPE.PICK_FLOWER:
                OnPickFlower((EnumList.CANNON_KIND)param);
                break;
            case EnumList.EVENT_TYPE.CREATE_WHITE_FLOWER_FIRST:
                OnCreateWhiteFlowerFirst((Vector3)param);
                break;
            case EnumList.EVENT_TYPE.CREATE_WHITE_FLOWER_SECOND:
                OnCreateWhiteFlowerSecond((Vector3)param);
                break;
            case EnumList.EVENT_TYPE.LOAD_WHITE_FLOWER_SECOND:
                OnLoadWhiteFlowerSecond((Vector3)param);
                break;
            case EnumList.EVENT_TYPE.MOVE_WHITE_FLOWER_SECOND:
                OnMoveWhiteFlowerSecond((Vector3)param);
                break;
            case EnumList.EVENT_TYPE.UPGRADE_WHITE_FLOWER_SECOND:
                OnUpgradeWhiteFlowerSecond((Vector3)param);
                break;
            case EnumList.EVENT_TYPE.ACTIVE_GRID:
                OnActiveGrid((bool)param);
                break;
            case EnumList.EVENT_TYPE.PAUSE:
                OnPause((bool)param);
                break;
            case EnumList.EVENT_TYPE.SET_MOVE_WHITE_FLOWER_OBJECT:
                OnSetMoveWhiteFlowerObject((GameObject)param);
                break;
            case EnumList.EVENT_TYPE.GAME_OVER:
                OnGameOver();
                break;
            case EnumList.EVENT_TYPE.KILL_BUG:
                OnKillBug();
                break;
            case EnumList.EVENT_TYPE.CREATE_POISON_GAS:
                OnCreatePoisonGas((Vector3) param);
                break;
            case EnumList.EVENT_TYPE.ONE_MORE:
                OnOneMore();
                break;
            case EnumList.EVENT_TYPE.INIT_WAVE:
                OnInitWave();
                break;
            case EnumList.EVENT_TYPE.START_GAME:
                OnStartGame();
                break;
        }
    }

    /// <summary>
    /// A tutorial always runs as wave 1; otherwise the wave comes from M_DataManager's dbData.
    /// </summary>
    private void OnInitWave() {
        if (!M_GameManager.Instance.isTutorial) {
            wave = M_DataManager.Instance.dbData.wave;
        }
        else if (M_GameManager.Instance.isTutorial)
        {
            wave = 1;
        }
    }

    /// <summary>
    /// Restores the living mother sprites and removes every child of bugParnet, first posting
    /// DESTROY_BUG with the bug object and removing its listener. Unity defers Destroy to the end
    /// of the frame, so childCount stays fixed during the loop and index i still reaches each
    /// child.
    /// </summary>
    private void OnOneMore() {
        characterPos.GetComponent<SpriteRenderer>().sprite = motherFlower;
        motherBottom.GetComponent<SpriteRenderer>().sprite = motherFlowerBottom;
        for (int i = 0; i < bugParnet.transform.childCount; i++) {
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.DESTROY_BUG, this, bugParnet.transform.GetChild(i).GetChild(0).gameObject);

            bugParnet.transform.GetChild(i).GetChild(0).GetComponent<O_Enemy>().RemoveEventListener();

            Destroy(bugParnet.transform.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Sizes the wave: remainBugCount and liveBugCount both start at wave × BUG_UP_IN_WAVE, except
    /// on waves divisible by ten, which use exactly 4 to match the four boss bugs. timer is zeroed
    /// so the first batch appears at once.
    /// </summary>
    private void OnStartGame() {
        remainBugCount = wave * SettingVar.BUG_UP_IN_WAVE;
        liveBugCount = remainBugCount;
        // Waves 10 and 20 both give 4 whatever BUG_UP_IN_WAVE is, and wave 0 also passes this
        // test.
        if(wave % 10 == 0) {
            liveBugCount = 4;
            remainBugCount = 4;
        }

        timer = 0;
        createBlockCoroutine = StartCoroutine(CreateBlock());
        tmpTimer = 0;
    }

    /// <summary>
    /// Runs once per KILL_BUG. When the live count reaches zero outside the OVER state, it posts
    /// PLUS_WAVE with 1, which this class also receives in OnPlusWave. It then posts the tutorial
    /// or wave clear notice and a switch to READY.
    /// </summary>
    private void OnKillBug() {
        liveBugCount--;
        if(liveBugCount <= 0 && M_GameManager.Instance.gameState != GAME_STATE.OVER) {
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.PLUS_WAVE, this, 1);
            if (M_GameManager.Instance.isTutorial)
            {
                M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.TUTORIAL_CLEAR, this, null);
            }
            else
            {
                M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.WAVE_CLEAR, this, null);
            }
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.CHANGE_GAME_STATE, this, GAME_STATE.READY);
        }
    }

    private void OnPickFlower(EnumList.CANNON_KIND param) {
        pickFlower = param;
    }

    private void OnGameOver() {
        StartCoroutine(GameOver());
    }

    /// <summary>
    /// Waits GAME_OVER_STOP_DELAY seconds of scaled time before showing the dead mother sprites;
    /// OnOneMore puts the living ones back.
    /// </summary>
    public IEnumerator GameOver() {
        yield return new WaitForSeconds(SettingVar.GAME_OVER_STOP_DELAY);
        characterPos.GetComponent<SpriteRenderer>().sprite = dieMotherFlower;
        motherBottom.GetComponent<SpriteRenderer>().sprite = dieMotherFlowerBottom;
    }

    /// <summary>
    /// Adds param to wave and broadcasts the new value with RENEW_WAVE; OnAddScore does the same
    /// with a fixed step of 1.
    /// </summary>
    private void OnPlusWave(int param) {
        wave += param;
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.RENEW_WAVE, this, wave);
    }

    #region Flower Control
    private void OnActiveGrid(bool param) {
    }

    /// <summary>
    /// Spawns the picked flower near param. x is jittered within ±FLOWER_RANDOM_MOVE_RANGE, and y
    /// always lands between one and two ranges below the point: with param (0, 5) and a range of
    /// 0.1, x falls in [-0.1, 0.1] and y in [4.8, 4.9]. The flower then goes to grid placement, and
    /// the water cost for its kind is posted.
    /// </summary>
    private void OnCreateFlower(Vector3 param) {
        GameObject tmpFlower = Instantiate(flowerPrefab[(int)pickFlower], new Vector3(Random.Range(param.x - SettingVar.FLOWER_RANDOM_MOVE_RANGE, param.x + SettingVar.FLOWER_RANDOM_MOVE_RANGE), Random.Range(param.y - SettingVar.FLOWER_RANDOM_MOVE_RANGE * 2, param.y - SettingVar.FLOWER_RANDOM_MOVE_RANGE * 1), param.z), Quaternion.identity);
        tmpFlower.transform.parent = transform;
        // SetUpdate(true) runs the tween on unscaled time, so it still plays while Time.timeScale
        // is 0.
        tmpFlower.transform.DOScale(SettingVar.FIRST_FLOWER_SCALE, 0.1f).SetUpdate(true);

        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.SET_FLOWER_GRID, this, tmpFlower);
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.SPEND_WATER_CREATE_FLOWER, this, (int)pickFlower);
    }

    /// <summary>
    /// Same spawn and grid hand-off as OnCreateFlower but with no SPEND_WATER notice, so a loaded
    /// flower is not charged.
    /// </summary>
    private void OnLoadFlower(Vector3 param) {
        GameObject tmpFlower = Instantiate(flowerPrefab[(int)pickFlower], new Vector3(Random.Range(param.x - SettingVar.FLOWER_RANDOM_MOVE_RANGE, param.x + SettingVar.FLOWER_RANDOM_MOVE_RANGE), Random.Range(param.y - SettingVar.FLOWER_RANDOM_MOVE_RANGE * 2, param.y - SettingVar.FLOWER_RANDOM_MOVE_RANGE * 1), param.z), Quaternion.identity);
        tmpFlower.transform.parent = transform;
        tmpFlower.transform.DOScale(SettingVar.FIRST_FLOWER_SCALE, 0.1f);

        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.SET_FLOWER_GRID, this, tmpFlower);
    }

    /// <summary>
    /// Grows the gas to scale 2 while fading it out over the same second, and destroys it when the
    /// fade completes.
    /// </summary>
    private void OnCreatePoisonGas(Vector3 param) {
        GameObject tmpPref = Instantiate(poisonGas, param, Quaternion.identity);
        tmpPref.transform.DOScale(2, 1f);
        tmpPref.GetComponent<SpriteRenderer>().DOFade(0, 1f).OnComplete(() => {
            Destroy(tmpPref);
        });
    }
     #endregion

    /// <summary>
    /// Pausing stores the time still left before the next batch and stops the spawn coroutine.
    /// Resuming starts a fresh CreateBlock, which first waits that stored time: with a BLOCK_TERM
    /// of 3 and tmpTimer at 1, timer becomes 2. remainBugCount survives the restart, so the wave
    /// carries on where it stopped.
    /// </summary>
    private void OnPause(bool param) {
        if (param) {
            timer = SettingVar.BLOCK_TERM - tmpTimer;

            if (createBlockCoroutine != null) {
                StopCoroutine(createBlockCoroutine);
            }

            isPause = true;
        }
        else {
            // Only restarts if a wave has started at some point; before the first START_GAME the
            // handle is null and resuming spawns nothing.
            if (createBlockCoroutine != null) {
                createBlockCoroutine = StartCoroutine(CreateBlock());
            }

            isPause = false;
        }
    }

    /// <summary>
    /// First half of the two-point white flower. It sets pickFlower to LINE, which stays picked
    /// afterwards, spawns the LINE prefab at param and collapses the LineRenderer to a single
    /// point. The colliders stay off until CreateWhiteFlowerSecond sizes them, and the object waits
    /// in nowActiveWhiteFlower for that call.
    /// </summary>
    private void OnCreateWhiteFlowerFirst(Vector3 param) {
        pickFlower = EnumList.CANNON_KIND.LINE;

        GameObject tmpCannon = Instantiate(flowerPrefab[(int)pickFlower], param, Quaternion.identity); 
        tmpCannon.transform.GetChild(0).DOScale(SettingVar.FIRST_FLOWER_SCALE, 0.1f).SetUpdate(true);

        nowActiveWhiteFlower = tmpCannon;
        nowActiveWhiteFlower.GetComponent<LineRenderer>().SetPosition(0, new Vector3(param.x, param.y, 0));
        nowActiveWhiteFlower.GetComponent<LineRenderer>().SetPosition(1, new Vector3(param.x, param.y, 0));

        nowActiveWhiteFlower.GetComponent<BoxCollider2D>().enabled = false;
        nowActiveWhiteFlower.GetComponent<EdgeCollider2D>().enabled = false;
        tmpCannon.transform.parent = transform;

        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.SET_FLOWER_GRID, this, tmpCannon);
    }

    /// <summary>
    /// Lets another component choose which existing white flower the next second-point event
    /// reshapes.
    /// </summary>
    private void OnSetMoveWhiteFlowerObject(GameObject param) {
        nowActiveWhiteFlower = param;
    }

    /// <summary>
    /// Builds the line and posts the LINE water cost. The load variant posts nothing, the move
    /// variant posts nothing, and the upgrade variant posts a level-text notice instead.
    /// </summary>
    private void OnCreateWhiteFlowerSecond(Vector3 param) {
        CreateWhiteFlowerSecond(param);
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.SPEND_WATER_CREATE_FLOWER, this, (int)EnumList.CANNON_KIND.LINE);
    }

    private void OnLoadWhiteFlowerSecond(Vector3 param) {
        CreateWhiteFlowerSecond(param);
    }

    private void OnMoveWhiteFlowerSecond(Vector3 param) {
        CreateWhiteFlowerSecond(param);
    }

    private void OnUpgradeWhiteFlowerSecond(Vector3 param) {
        CreateWhiteFlowerSecond(param);
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPGRADE_WHITE_FLOWER_LV_TEXT, this, false);
    }

    /// <summary>
    /// Requires nowActiveWhiteFlower to be set. It moves child 1 and the line's end to param, then
    /// picks the dominant axis of the offset from child 0 to child 1. The BoxCollider2D is fitted
    /// along that axis with thickness FIRST_COLLIDER_X and an offset of half the span from the
    /// object's origin. The EdgeCollider2D sits 0.4 of that thickness to one side, and the end
    /// sprites are rotated to match.
    /// </summary>
    private void CreateWhiteFlowerSecond(Vector3 param) {
        nowActiveWhiteFlower.transform.GetChild(1).position = new Vector3(param.x, param.y, 0);
        nowActiveWhiteFlower.transform.GetChild(1).DOScale(SettingVar.FIRST_FLOWER_SCALE, 0.1f).SetUpdate(true);
        nowActiveWhiteFlower.GetComponent<LineRenderer>().SetPosition(1, new Vector3(param.x, param.y, 0));

        Transform fromTransform = nowActiveWhiteFlower.transform.GetChild(0);
        Transform toTransform = nowActiveWhiteFlower.transform.GetChild(1);

        Vector2 fromPos = fromTransform.position;
        Vector2 toPos = toTransform.position;
        float diffX = toPos.x - fromPos.x;
        float diffY = toPos.y - fromPos.y;
        float absDiffX = Mathf.Abs(diffX);
        float absDiffY = Mathf.Abs(diffY);


        BoxCollider2D tmpBoxCollider = nowActiveWhiteFlower.GetComponent<BoxCollider2D>();
        tmpBoxCollider.enabled = true;
        EdgeCollider2D tmpEdgeCollider = nowActiveWhiteFlower.GetComponent<EdgeCollider2D>();
        tmpEdgeCollider.enabled = true;

        // The line counts as horizontal when |dx| > |dy|; a tie counts as vertical. From (0, 0) to
        // (3, 1): dx is 3 and dy is 1, so the box is 3 wide by FIRST_COLLIDER_X tall with offset
        // (1.5, 0).
        if (absDiffX > absDiffY) {
            tmpBoxCollider.size = new Vector2(absDiffX, SettingVar.FIRST_COLLIDER_X);
            tmpBoxCollider.offset = new Vector2(diffX * 0.5f, 0);

            // The edge goes on the side away from characterPos: above the line when the character
            // is below the object's origin, otherwise below it.
            if (characterPos.position.y < tmpBoxCollider.transform.position.y) {
                tmpEdgeCollider.offset = new Vector2(diffX * 0.5f, SettingVar.FIRST_COLLIDER_X * 0.4f);
            }
            else {
                tmpEdgeCollider.offset = new Vector2(diffX * 0.5f, -SettingVar.FIRST_COLLIDER_X * 0.4f);
            }

            // The two ends are turned 90° toward each other, depending on which one lies to the
            // left.
            if (fromPos.x > toPos.x) {
                fromTransform.DORotate(new Vector3(0, 0, -90), 0).SetUpdate(true);
                toTransform.DORotate(new Vector3(0, 0, 90), 0).SetUpdate(true);
            }
            else {
                fromTransform.DORotate(new Vector3(0, 0, 90), 0).SetUpdate(true);
                toTransform.DORotate(new Vector3(0, 0, -90), 0).SetUpdate(true);
            }

            // WidthLine and HeightLine mark the chosen orientation on the object.
            nowActiveWhiteFlower.tag = "WidthLine";

            // The edge points span the box length plus 0.15 beyond each end.
            tmpEdgeCollider.points = new Vector2[] { 
                new Vector2(-tmpBoxCollider.size.x * 0.5f - 0.15f, tmpEdgeCollider.offset.y),
                new Vector2(tmpBoxCollider.size.x * 0.5f + 0.15f, tmpEdgeCollider.offset.y)};
        }
        else {
            tmpBoxCollider.size = new Vector2(SettingVar.FIRST_COLLIDER_X, absDiffY);
            tmpBoxCollider.offset = new Vector2(0, diffY * 0.5f);

            if (characterPos.position.x < tmpBoxCollider.transform.position.x) {
                tmpEdgeCollider.offset = new Vector2(SettingVar.FIRST_COLLIDER_X * 0.4f, diffY * 0.5f);
            }
            else {
                tmpEdgeCollider.offset = new Vector2(-SettingVar.FIRST_COLLIDER_X * 0.4f, diffY * 0.5f);
            }

            // Whichever end is lower is turned 180°; the upper end keeps its rotation.
            if (fromPos.y < toPos.y) {
                fromTransform.DORotate(new Vector3(0, 0, 180), 0).SetUpdate(true);
            }
            else {
                toTransform.DORotate(new Vector3(0, 0, 180), 0).SetUpdate(true);
            }

            nowActiveWhiteFlower.tag = "HeightLine";

            tmpEdgeCollider.points = new Vector2[] {
                new Vector2(tmpEdgeCollider.offset.x, -tmpBoxCollider.size.y * 0.5f - 0.15f),
                new Vector2(tmpEdgeCollider.offset.x, tmpBoxCollider.size.y * 0.5f + 0.15f)};
        }

        nowActiveWhiteFlower = null;
    }

    /// <summary>
    /// Takes a splat from bloodPool and resets the scale to 0 and the alpha to 1, because each
    /// splat ends its last use faded out and inactive. It then grows the splat to 0.8 and fades it
    /// over 3 seconds before deactivating it.
    /// </summary>
    private void OnCreateBlackBlood(Vector3 position) {
        GameObject tmpPrefab;
        bloodPool.TryGetNextObject(position, Quaternion.identity, out tmpPrefab);
        tmpPrefab.transform.DOScale(0, 0);
        tmpPrefab.GetComponent<SpriteRenderer>().DOFade(1, 0);
        tmpPrefab.GetComponent<SpriteRenderer>().sprite = blackBlood[Random.Range(0, 2)];
        tmpPrefab.transform.up = characterPos.position + tmpPrefab.transform.position;
        tmpPrefab.transform.DOScale(0.8f, 0.1f);
        tmpPrefab.GetComponent<SpriteRenderer>().DOFade(0, 3f).OnComplete(() => {
            tmpPrefab.SetActive(false);
        });
    }

    #region Block Control
    /// <summary>
    /// Public coroutine that stops the spawn coroutine and posts SET_IS_DESTINATION false. It then
    /// counts stopTimer down from 8, one scaled second at a time, and posts true. It does not
    /// restart spawning itself.
    /// </summary>
    public IEnumerator OnItemStop() {
        stopTimer = 8;
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.SET_IS_DESTINATION, this, false);
        StopCoroutine(createBlockCoroutine);
        while(stopTimer > 0) {
            yield return new WaitForSeconds(1f);
            stopTimer--;
        }
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.SET_IS_DESTINATION, this, true);
    }

    private void OnAddScore() {
        wave++;
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.RENEW_WAVE, this, wave);
    }

    /// <summary>
    /// Spawns a particle effect at param and destroys it when a 2-second scale tween to 1
    /// completes.
    /// </summary>
    private void OnDestroyBlock(Vector3 param) {
        GameObject tmpParticle = Instantiate(particlePrefab, param, Quaternion.identity);
        tmpParticle.transform.DOScale(1f, 2f).OnComplete(delegate { Destroy(tmpParticle); });
    }

    /// <summary>
    /// bomb.lv indexes CANNON_SPLASH_LEVEL for the final scale. The bomb reaches that scale in 0.1
    /// s, holds it through a second 1.8 s tween to the same value, then fades for 0.5 s and is
    /// destroyed: about 2.4 s in all, at a random angle from 0 to 180 degrees.
    /// </summary>
    private void OnBomb(BombLevel bomb) {
        GameObject tmpBomb = Instantiate(bombPrefab, bomb.position, Quaternion.identity);
        tmpBomb.transform.DORotate(new Vector3(0, 0, Random.Range(0f, 180f)), 0);
        tmpBomb.transform.DOScale(SettingVar.CANNON_SPLASH_LEVEL[bomb.lv], 0.1f).OnComplete(() => {
            tmpBomb.transform.DOScale(SettingVar.CANNON_SPLASH_LEVEL[bomb.lv], 1.8f).OnComplete(() => {
                tmpBomb.GetComponent<SpriteRenderer>().DOFade(0, 0.5f).OnComplete(() => { Destroy(tmpBomb); });
            });
        });
    }

    /// <summary>
    /// Same pooled reset and fade cycle as OnCreateBlackBlood, with a 0.2 s grow to scale 1 and a 5
    /// s fade. The sprite colour follows bloodType, and any kind not listed keeps the sprite the
    /// pooled object already had.
    /// </summary>
    private void OnCreateBlood(BloodStruct param) {
        GameObject tmpPrefab;
        bloodPool.TryGetNextObject(param.position, Quaternion.identity, out tmpPrefab);
        tmpPrefab.transform.DOScale(0, 0);
        tmpPrefab.GetComponent<SpriteRenderer>().DOFade(1, 0);
        // FAST maps to purple; bloodKind indexes the four sprites of each colour.
        if (param.bloodType == EnumList.CANNON_KIND.FAST) {
            tmpPrefab.GetComponent<SpriteRenderer>().sprite = purpleBlood[param.bloodKind];
        }
        else if(param.bloodType == EnumList.CANNON_KIND.BACK) {
            tmpPrefab.GetComponent<SpriteRenderer>().sprite = blueBlood[param.bloodKind];
        }
        else if(param.bloodType == EnumList.CANNON_KIND.POISON) {
            tmpPrefab.GetComponent<SpriteRenderer>().sprite = greenBlood[param.bloodKind];
        }
        else if(param.bloodType == EnumList.CANNON_KIND.SPLASH) {
            tmpPrefab.GetComponent<SpriteRenderer>().sprite = yellowBlood[param.bloodKind];
        }
        else if(param.bloodType == EnumList.CANNON_KIND.AGGRO) {
            tmpPrefab.GetComponent<SpriteRenderer>().sprite = pinkBlood[param.bloodKind];
        }
        tmpPrefab.transform.up = param.upPos;
        tmpPrefab.transform.DOScale(1f, 0.2f);
        tmpPrefab.GetComponent<SpriteRenderer>().DOFade(0, 5f).OnComplete(() => {
            tmpPrefab.SetActive(false);
        });
    }

    /// <summary>
    /// Spawns the wave in batches: each pass waits timer, resets both timers, spawns, then waits
    /// BLOCK_TERM. On boss waves the first loop runs once, because CreateBossBlockActual zeroes
    /// remainBugCount, and the second loop is then skipped. On other waves only the second loop
    /// runs, until the budget is spent.
    /// </summary>
    public IEnumerator CreateBlock() {
        while(wave % 10 == 0 && remainBugCount > 0) {
            yield return new WaitForSeconds(timer);
            timer = 0;
            tmpTimer = 0;
            CreateBossBlockActual();
            yield return new WaitForSeconds(SettingVar.BLOCK_TERM);
        }
        while (remainBugCount > 0) {
            yield return new WaitForSeconds(timer);
            timer = 0;
            tmpTimer = 0;
            CreateBlockActual();
            yield return new WaitForSeconds(SettingVar.BLOCK_TERM);
        }
        timer = 0;
    }

    /// <summary>
    /// Places four boss bugs, one on each screen edge within the middle 60% of that edge. Health is
    /// 8 on wave 10 and equal to the wave number on later boss waves, so wave 20 gives 20.
    /// </summary>
    private void CreateBossBlockActual() {
        if(wave == 10) {
            InitBossBug(Camera.main.ScreenToWorldPoint(new Vector2(0, Random.Range(Screen.height * 0.2f, Screen.height * 0.8f))), 8, 1.2f);
            InitBossBug(Camera.main.ScreenToWorldPoint(new Vector2(Screen.width, Random.Range(Screen.height * 0.2f, Screen.height * 0.8f))), 8, 1.2f);
            InitBossBug(Camera.main.ScreenToWorldPoint(new Vector2(Random.Range(Screen.width * 0.2f, Screen.width * 0.8f), 0)), 8, 1.2f);
            InitBossBug(Camera.main.ScreenToWorldPoint(new Vector2(Random.Range(Screen.width * 0.2f, Screen.width * 0.8f), Screen.height)), 8, 1.2f);
        }
        else {
            InitBossBug(Camera.main.ScreenToWorldPoint(new Vector2(0, Random.Range(Screen.height * 0.2f, Screen.height * 0.8f))), wave, 1.2f);
            InitBossBug(Camera.main.ScreenToWorldPoint(new Vector2(Screen.width, Random.Range(Screen.height * 0.2f, Screen.height * 0.8f))), wave, 1.2f);
            InitBossBug(Camera.main.ScreenToWorldPoint(new Vector2(Random.Range(Screen.width * 0.2f, Screen.width * 0.8f), 0)), wave, 1.2f);
            InitBossBug(Camera.main.ScreenToWorldPoint(new Vector2(Random.Range(Screen.width * 0.2f, Screen.width * 0.8f), Screen.height)), wave, 1.2f);
        }
        // The whole boss budget goes out at once, which ends the boss loop in CreateBlock.
        remainBugCount = 0;
    }

    /// <summary>
    /// Boss bugs are instantiated under bugParnet rather than taken from the pool. Speed is 1.2 up
    /// to wave 20 and rises by 0.01 per wave after that, so wave 30 gives 1.3.
    /// </summary>
    private void InitBossBug(Vector2 createPos, int tmpHp, float tmpSpeed) {
        GameObject tmpBlock = Instantiate(bugPrefab[DecideBug()], createPos, Quaternion.identity, bugParnet.transform);
        O_Enemy block = tmpBlock.GetComponentInChildren<O_Enemy>();
        block.Init();
        block.SetDestination(characterPos.position);
        block.SetCount(tmpHp);
        block.speed = tmpSpeed;
        block.transform.up = motherGrid.transform.position - block.transform.position;

        block.SetScale();

        if (wave > 20) {
            block.SetSpeed(1.2f + 0.01f * (wave - 20));
        }
        else {
            block.SetSpeed(1.2f);
        }
    }

    /// <summary>
    /// Takes one batch of BUG_COME_ONCE from remainBugCount, or the remainder if fewer are left.
    /// With 7 left and a batch of 3, the calls spawn 3, 3, then 1: 7−3=4, 4−3=1, then 1−3 is below
    /// 0, so 1 is restored, spawned, and the count set to 0.
    /// </summary>
    private void CreateBlockActual() {
        remainBugCount -= SettingVar.BUG_COME_ONCE;
        int tmpNum;
        if(remainBugCount < 0) {
            remainBugCount += SettingVar.BUG_COME_ONCE;
            tmpNum = remainBugCount;
            remainBugCount = 0;
        }
        else {
            tmpNum = SettingVar.BUG_COME_ONCE;
        }
        for (int i = 0; i < tmpNum; i++) {
            // The int form of Random.Range excludes the maximum, so p is 0 to 3: top, right,
            // bottom or left edge. The top position is lowered from the top edge by an amount
            // proportional to the screen width.
            int p = Random.Range(0, 4);
            Vector2 pos = new Vector2(0, 0);
            Vector2 worldPos = new Vector2(0, 0);

            switch (p) {
                case 0:
                    pos = new Vector2(Random.Range(0f, Screen.width), Screen.height - Screen.width * 0.15625f);
                    worldPos = Camera.main.ScreenToWorldPoint(pos);
                    break;
                case 1:
                    pos = new Vector2(Screen.width, Random.Range(0f, Screen.height));
                    worldPos = Camera.main.ScreenToWorldPoint(pos);
                    break;
                case 2:
                    pos = new Vector2(Random.Range(0f, Screen.width), 0);
                    worldPos = Camera.main.ScreenToWorldPoint(pos);
                    break;
                case 3:
                    pos = new Vector2(0, Random.Range(0f, Screen.height));
                    worldPos = Camera.main.ScreenToWorldPoint(pos);
                    break;
            }

            // In a tutorial the random position is discarded. The first bug spawns at a fixed
            // bottom point with flag 1, the second near the top right with flag 2, and every later
            // one at another fixed top point with flag 0.
            if (tutorialNum == 0 && M_GameManager.Instance.isTutorial) {
                pos = new Vector2(Screen.height * 0.3f, 0);
                worldPos = Camera.main.ScreenToWorldPoint(pos);
                tutorialNum++;
                InitBug(worldPos, 1);
            } else if (tutorialNum == 1 && M_GameManager.Instance.isTutorial) {
                pos = new Vector2(Screen.width * 0.8f, Screen.height - Screen.width * 0.15625f);
                worldPos = Camera.main.ScreenToWorldPoint(pos);
                tutorialNum++;
                InitBug(worldPos, 2);
            } else if(tutorialNum == 2 && M_GameManager.Instance.isTutorial) {
                pos = new Vector2(Screen.width * 0.83f, Screen.height - Screen.width * 0.15625f);
                worldPos = Camera.main.ScreenToWorldPoint(pos);
                InitBug(worldPos, 0);
            }
            else
            {
                InitBug(worldPos, 0);
            }
        }
    }

    private int DecideBug() {
        return 0;
    }

    private void InitBlock(Vector2 createPos, int count) {
        GameObject tmpBlock = Instantiate(blockPrefab[DecideBlock()], createPos, Quaternion.identity);
        O_Enemy block = tmpBlock.GetComponentInChildren<O_Enemy>();
        block.SetDestination(characterPos.position);
    }

    /// <summary>
    /// Pulls a bug from bugPool and re-initialises it with Init and the setters below. Health is
    /// Random.Range(1, 2 + wave / 5), using integer division and an exclusive maximum: waves 0 to 4
    /// always give 1, and wave 12 gives 1 to 3. Speed is 0.75 through wave 20, then 0.01 more per
    /// wave, so wave 25 gives 0.80.
    /// </summary>
    private void InitBug(Vector2 createPos, int isTutorial) {
        GameObject tmpBug;
        bugPool.TryGetNextObject(createPos, Quaternion.identity, out tmpBug);
        O_Enemy bug = tmpBug.GetComponentInChildren<O_Enemy>();
        bug.Init();
        bug.SetDestination(characterPos.position);
        bug.SetCount(Random.Range(1, 2 + wave / 5));
        // The bug faces MotherGrid, while its destination is the characterPos position.
        bug.transform.up = motherGrid.transform.position - bug.transform.position;
        bug.isTutorialTop = isTutorial;

        bug.SetScale();

        if (wave > 20) {
            bug.SetSpeed(0.75f + 0.01f * (wave - 20));
        }
        else {
            bug.SetSpeed(0.75f);
        }
    }

    private int DecideBlock() {
        int lastProb = 0;
        int i;
        for (i = 0; i < SettingVar.ENEMY_KIND_COUNT; i++) {
            lastProb += SettingVar.ENEMY_KIND_PROB[i];
        }

        int randomNum = Random.Range(0, lastProb);

        int tmpProb = 0;
        for (int j = 0; j < SettingVar.ENEMY_KIND_COUNT; j++) {
            tmpProb += SettingVar.ENEMY_KIND_PROB[j];
            if (randomNum < tmpProb) {
                return j;
            }
        }
        return 0;
    }
    #endregion
    #endregion

    /// <summary>
    /// Sets the flower kind straight from an int, without the PICK_FLOWER event; the value must be
    /// a valid CANNON_KIND index into flowerPrefab.
    /// </summary>
    public void ClickPickFlower(int flower) {
        pickFlower = (EnumList.CANNON_KIND)flower;
    }
}
