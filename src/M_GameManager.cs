/*
 * Keeps a single persistent game manager that reacts to event-bus messages by updating pause,
 * speed and game-state fields and by switching scenes. Start registers its listeners, builds the
 * state components, broadcasts the saved sound settings, shows or hides the banner, and then loads
 * the stage scene when saved user data exists or the title scene when it does not. A scene change
 * clears listeners except the re-registration event and then loads the scene asynchronously. When
 * loading ends, it posts that event so this manager's OnEvent is registered again, followed by an
 * init event for the stage or title scene.
 */
using NorvelixLibrary;
using NorvelixLibrary.EnumList;
using NorvelixLibrary.EventManager;
using S.GameManager;
using System.Collections;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;

public class M_GameManager : MonoBehaviour, IEventListener, IStateObject
{
    private static M_GameManager instance;

    public CANNON_KIND nowCannon;

    private StateManager stateManager;
    private State stageState;
    private State titleState;
    private State storeState;
    public bool isTutorial;
    //튜토리얼 여부

    public bool isPause;
    //일시정지 여부

    public bool isFast;

    public GAME_STATE gameState;
    //현재 게임 상태

    //get set
    public static M_GameManager Instance
    {
        get { return instance; }
        set { }
    }

    private void Awake()
    {
        // The first instance claims the singleton and survives scene loads; any later instance
        // destroys its own GameObject at once.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
            AfterAwake();
        }
        else
        {
            DestroyImmediate(gameObject);
            DestroyImmediate(this);
        }
    }

    private void AfterAwake()
    {
        // Keeps the device screen from dimming while the game runs.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    /// <summary>
    /// Each call adds OnEvent for these five events, so it runs in Start and again whenever
    /// INIT_EVENT_LISTENER_IN_MANAGER arrives after a scene change has dropped them.
    /// </summary>
    private void InitEventListener()
    {
        M_EventManager.Instance.AddListener(EVENT_TYPE.INIT_GAME, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.CHANGE_SCENE, OnEvent);

        M_EventManager.Instance.AddListener(EVENT_TYPE.PAUSE, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.CHANGE_GAME_STATE, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.FAST_SPEED, OnEvent);
    }

    private void Start()
    {
        // Registered on its own because OnChangeScene keeps this one event when it clears the
        // others, and it is what restores the rest.
        M_EventManager.Instance.AddListener(EVENT_TYPE.INIT_EVENT_LISTENER_IN_MANAGER, OnEvent);
        InitEventListener();
        InitState();

        M_EventManager.Instance.PostNotification(EVENT_TYPE.USER_ROAD, this);

        // The stored mute flags go out as bool parameters, so sound listeners start in step with
        // the saved settings.
        M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_IS_BGM_MUTE, this, M_DataManager.Instance.dbUser.isBGMMute);
        M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_IS_EFFECT_MUTE, this, M_DataManager.Instance.dbUser.isEffectMute);

        Debug.Log("noAds status: " + M_DataManager.Instance.dbUser.isBuyNoAds);
        if (M_DataManager.Instance.dbUser.isBuyNoAds)
        {
            Debug.Log("hide banner");
            ADSManager.Instance.HideBanner();
        }
        else
        {
            Debug.Log("show banner");
            ADSManager.Instance.ShowBanner();
        }

        // Both branches post DATA_ROAD, and only the scene index differs: 1 loads the stage when
        // isHaveData is true, otherwise 0 loads the title.
        if (M_DataManager.Instance.dbUser.isHaveData)
        {
            M_EventManager.Instance.PostNotification(EVENT_TYPE.DATA_ROAD, this);
            // The scene change goes through the event bus, so it relies on the CHANGE_SCENE
            // listener added above and reaches OnChangeScene through OnEvent.
            M_EventManager.Instance.PostNotification(EVENT_TYPE.CHANGE_SCENE, this, 1);
        }
        else
        {
            M_EventManager.Instance.PostNotification(EVENT_TYPE.DATA_ROAD, this);
            M_EventManager.Instance.PostNotification(EVENT_TYPE.CHANGE_SCENE, this, 0);
        }
    }

    /// <summary>
    /// Must be started with StartCoroutine; it waits four seconds of scaled game time and then
    /// shows the banner.
    /// </summary>
    public IEnumerator ShowAds()
    {
        yield return new WaitForSeconds(4.0f);
        ADSManager.Instance.ShowBanner();
    }

    //State Function
    public void InitState()
    {
        // Adds the StateManager and the three state components to this GameObject, so calling this
        // a second time would attach duplicates.
        stateManager = gameObject.AddComponent<StateManager>();
        stageState = gameObject.AddComponent<S_GameManager_Stage>();
        titleState = gameObject.AddComponent<S_GameManager_Title>();
        storeState = gameObject.AddComponent<S_GameManager_Store>();
        stateManager.AddState(titleState);
        stateManager.AddState(stageState);
        stateManager.AddState(storeState);
    }

    public void OnEvent(EVENT_TYPE eventType, Component sender, object param = null)
    {
        // Each param must match its event: an int for CHANGE_SCENE, a bool for PAUSE and
        // FAST_SPEED, and a GAME_STATE for CHANGE_GAME_STATE, or the cast throws. Other event
        // types are ignored.
        switch (eventType)
        {
            case EVENT_TYPE.INIT_EVENT_LISTENER_IN_MANAGER:
                OnInitEventListenerInManager();
                break;
            case EVENT_TYPE.CHANGE_SCENE:
                OnChangeScene((int)param);
                break;
            case EVENT_TYPE.INIT_GAME:
                OnInitGame();
                break;
            case EVENT_TYPE.PAUSE:
                OnPause((bool)param);
                break;
            case EVENT_TYPE.CHANGE_GAME_STATE:
                ChangeState((GAME_STATE)param);
                break;
            case EVENT_TYPE.FAST_SPEED:
                OnFastSpeed((bool)param);
                break;
        }
    }

    private void OnFastSpeed(bool param)
    {
        // isFast ends up equal to param in both branches.
        if (param)
        {
            isFast = true;
        }
        else if(param == false)
        {
            isFast = false;
        }
        
    }

    private void OnInitEventListenerInManager()
    {
        InitEventListener();
    }

    public void OnInitGame()
    {
        // INIT_GAME is posted after the stage scene has loaded, so each stage entry starts at
        // READY.
        gameState = GAME_STATE.READY;
    }

    private void OnPause(bool isPaused)
    {
        isPause = isPaused;
    }

    public void ChangeState(GAME_STATE param)
    {
        this.gameState = param;
    }

    //상태를 변경하는 큰 메서드
    public void OnChangeScene(int sceneNum)
    {
        // Keeping only the re-registration event means events posted during the load do not reach
        // this manager until SceneLoading posts it again.
        M_EventManager.Instance.RemoveAllExceptEvent(EVENT_TYPE.INIT_EVENT_LISTENER_IN_MANAGER);
        // An index outside 0 to 2 selects no state, but SceneLoading still loads that build index.
        switch (sceneNum)
        {
            //판씬 타이틀이네
            case 0:
                OnChangeState(titleState);
                break;
            //일단 패씬스테이지
            case 1:
                OnChangeState(stageState);
                break;
            case 2:
                OnChangeState(storeState);
                break;
        }
        StartCoroutine(SceneLoading(sceneNum));
    }

    //씬에 대한 상태 진행
    public void OnChangeState(State state)
    {
    }

    //씬로드로 한다네
    public IEnumerator SceneLoading(int sceneNum)
    {
        // sceneNum is used as a build index, so 0, 1 and 2 must match the scene order in the build
        // settings.
        AsyncOperation sceneLoad = SceneManager.LoadSceneAsync(sceneNum);
        //씬로드를 비동기로 해서
        while (!sceneLoad.isDone)
        {
            yield return null;
        }
        // This is posted only after isDone, so re-registration happens once the new scene has
        // finished loading.
        M_EventManager.Instance.PostNotification(EVENT_TYPE.INIT_EVENT_LISTENER_IN_MANAGER, this);

        // Scene 2 receives only the re-registration event and no init event.
        if (sceneNum == 1)
        {
            M_EventManager.Instance.PostNotification(EVENT_TYPE.INIT_GAME, this);
        }
        else if (sceneNum == 0)
        {
            M_EventManager.Instance.PostNotification(EVENT_TYPE.INIT_GAME_TITLE, this);
        }
    }

}
