/*
 * Runs the game's user interface as a scene-wide singleton. On Awake it finds every UI object it
 * needs by name and caches it, and Start hides the popups and starts the logo intro. Each frame
 * the Escape key closes whichever overlay is open, checking the isExit, isPause and isInApp flags
 * in turn, or opens the quit popup if none is. The sell and exit popups fade in and out with
 * DOTween tweens that run on unscaled time, so they still animate while the game is paused. Game
 * events are all routed into one OnEvent handler.
 */
using Gamelogic.Grids2;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using NorvelixLibrary;

public partial class M_UIManager : MonoBehaviour, IEventListener
{
    #region 필드
    /// <summary>
    /// The single live instance; only Awake writes it, and it stays null until the first
    /// M_UIManager has woken.
    /// </summary>
    private static M_UIManager instance;
    /// <summary>
    /// Reads return the backing field; the setter body is empty, so assigning to Instance changes
    /// nothing.
    /// </summary>
    public static M_UIManager Instance { get { return instance; } set { } }

    /// <summary>
    /// Running water and wave counters kept by this manager and shown in the UI texts cached below.
    /// </summary>
    private int nowUpgradeWater;
    private int nowHealWater;
    private int water;
    private int wave;
    private GameObject possiblePanel;
    private GameObject pauseButton;
    private GameObject crossMarketingPanel;
    private GameObject fingurePanel;
    private GameObject fingureObject;
    public GameObject tutorialFastButton;
    private GameObject playButton;
    private GameObject fastButton;
    private GameObject backButton;
    private GameObject logoPanel;
    private GameObject guidePanel;
    private Image logoPanelImage;
    private GameObject inGamePanel;
    private GameObject titlePanel;
    private GameObject gameOverPanel;
    private GameObject pausePanel;
    private GameObject inAppPanel;
    private Image pausePanelImage;
    private Image inAppPanelImage;
    public Text noAdsText;
    private GameObject flowerSelectPanel;
    private GameObject motherSelectPanel;
    private GameObject waveClearPanel;
    private Image waveClearImage;
    private Text waveClearText;
    private GameObject gaugeParentPanel;
    private Image gameOverLayer;
    private Text waveText;
    public Text waterText;
    private Text best;
    public UniShare uniShare;
    private Text titleWaveText;
    private Text waveResultScore;
    private Text bestResultScore;
    private Button homeButton;
    private Button oneMoreButton;
    private Button shareButton;
    private Button rankingButton;
    private Button achievementButton;
    private Text flowerUpgradeText;
    private Text flowerHealText;
    private Button flowerUpgradeButton;
    private Button flowerHealButton;
    private Text allHealText;
    private Text motherHealText;
    private Button allHealButton;
    private Button motherHealButton;
    /// <summary>
    /// State flags that steer the Escape-key handling in Update; isExit is set and cleared only by
    /// ExitActive here.
    /// </summary>
    private bool isOneMoreTime;
    private bool isInApp;
    private bool isExit;
    private bool isPause;
    private bool isEdit;
    private bool isHowTo;
    private bool isLogoSeen;
    private bool isAllTutorialComplete;
    private bool isCompleteTutorial;
    public GameObject setsObject;
    public GameObject bottomPanel;
    private float firstHowToPanel;
    private O_Flower nowSelectFlower;
    private EnumList.CANNON_KIND nowSelectCreateFlower;
    private GridEventTrigger gridEventTrigger;
    public GameObject gaugePref;
    private Vector3 firstPauseButton;
    private Vector3 firstInAppButton;
    private GameObject guideImageTop;
    private GameObject guideImageBottom;
    private Image guideImageTopChild;
    private Image guideImageBottomChild;
    public Sprite BGMOnSprite;
    public Sprite BGMOffSprite;
    public Sprite EffectOnSprite;
    public Sprite EffectOffSprite;
    private Image effectSoundButton;
    private Image musicSoundButton;
    private GameObject exitPanel;
    private Image exitImage;
    private Text exitText;
    private Text yesText;
    private Text noText;
    private bool isSeenCrossMarketing;
    private Text sellText;
    private Image sellWaterImage;
    private Text sellPriceText;
    private Text sellYesText;
    private Text sellNoText;
    private Image sellBackImage;
    private GameObject sellPanel;
    private GameObject creditPanel;
    private Image creditButton;
    private GameObject motherGauge;
    private int motherHp;
    public Sprite motherHpSprite;
    private int nowMotherHeal;
    private int nowAllHeal;
    /// <summary>
    /// Tutorial progress counters; both start at step 1, not 0.
    /// </summary>
    private int tutorialIndex = 1;
    private int tmpTutorialIndex = 1;
    /// <summary>
    /// Filled in AfterAwake with the first five children of PausePanel and the first three children
    /// of InAppPanel, in hierarchy order.
    /// </summary>
    private GameObject[] pausePanelButton = new GameObject[5];
    private GameObject[] InAppPanelButton = new GameObject[3];
    /// <summary>
    /// Six game-over images and their starting world positions; index i in both arrays refers to
    /// the same image.
    /// </summary>
    private RectTransform[] gameOverImage = new RectTransform[6];
    private Vector3[] firstGameOverImage = new Vector3[6];
    /// <summary>
    /// All six-slot arrays share one order, filled in AfterAwake: 0 fast, 1 back, 2 poison, 3
    /// splash, 4 aggro, 5 line.
    /// </summary>
    private Image[] flowerCreateButton = new Image[6];
    private Button[] flowerCreateParentButton = new Button[6];
    public Sprite[] flowerGaugeColor = new Sprite[6];
    private Text[] flowerUpgradeWaterText = new Text[6];
    private bool[] isGuideSeen = new bool[6];
    public Sprite[] guideImage = new Sprite[6];
    public Sprite[] lvSprite = new Sprite[5];
    /// <summary>
    /// Maps a flower's GameObject to the grid cell it sits on.
    /// </summary>
    private Dictionary<GameObject, GridPoint2> flower_ObjectGrid = new Dictionary<GameObject, GridPoint2>();
    /// <summary>
    /// Maps a flower's GameObject to the gauge GameObject that shows its state.
    /// </summary>
    private Dictionary<GameObject, GameObject> flower_ObjectGauge = new Dictionary<GameObject, GameObject>();
    /// <summary>
    /// Starts true, so pausing is allowed from the first frame.
    /// </summary>
    private bool isPossiblePause = true;
    private int[] flowerCreateCount = new int[6];
    private int[] flowerUpgradeWater = new int[6];
    public Sprite[] flowerBottomDamageSprite1 = new Sprite[5];
    public Sprite[] flowerBottomDamageSprite2 = new Sprite[5];

    #region UIManager Awake()
    /// <summary>
    /// Keeps one manager per scene: the first one to wake claims instance and caches its UI
    /// references.
    /// </summary>
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            AfterAwake();
        }
        else
        {
            // DestroyImmediate(this) removes only this component from a duplicate, not its
            // GameObject, and skips AfterAwake, so the duplicate caches nothing.
            DestroyImmediate(this);
        }
    }


    /// <summary>
    /// Awake 이후 초기화를 위한 함수
    /// </summary>
    private void AfterAwake()
    {
        //크레딧 버튼
        creditPanel = GameObject.Find("CreditPanel");
        // GameObject.Find returns only active objects, so every lookup here must run while its
        // target is still active. Any panel hidden in this method is hidden only after it and its
        // children have been found, and sellPanel and exitPanel stay active until Start. A name
        // that is not found makes the chained GetComponent call throw.
        creditButton = GameObject.Find("CreditButton").GetComponent<Image>();
        //최상단 갱신 버튼 패널
        sellText = GameObject.Find("SellText").GetComponent<Text>();
        sellWaterImage = GameObject.Find("SellWaterImage").GetComponent<Image>();
        sellPriceText = GameObject.Find("SellPriceText").GetComponent<Text>();
        sellYesText = GameObject.Find("SellYesText").GetComponent<Text>();
        sellNoText = GameObject.Find("SellNoText").GetComponent<Text>();
        sellPanel = GameObject.Find("SellPanel");
        sellBackImage = GameObject.Find("SellBackImage").GetComponent<Image>();
        //타겟 FPS
        Application.targetFrameRate = 60;
        //크로스마케팅
        possiblePanel = GameObject.Find("PossiblePanel");
        // This public field is overwritten here with the UniShare component found in the scene,
        // whatever was assigned to it before.
        uniShare = GameObject.Find("UniShare").GetComponent<UniShare>();
        crossMarketingPanel = GameObject.Find("CrossMargetingPanel");
        // The panel is hidden at once, after its reference is stored; OnCrossmarketing later shows
        // it with a scale-up.
        crossMarketingPanel.SetActive(false);
        //나가기 팝업
        exitPanel = GameObject.Find("ExitPanel");
        exitImage = GameObject.Find("ExitImage").GetComponent<Image>();
        exitText = GameObject.Find("ExitText").GetComponent<Text>();
        yesText = GameObject.Find("YesText").GetComponent<Text>();
        noText = GameObject.Find("NoText").GetComponent<Text>();
        //일시정지 패널
        effectSoundButton = GameObject.Find("EffectSoundButton").GetComponent<Image>();
        musicSoundButton = GameObject.Find("MusicSoundButton").GetComponent<Image>();
        //일지정지 버튼
        pauseButton = GameObject.Find("Pause");
        //손가락 튜토리얼 패널
        fingurePanel = GameObject.Find("TutorialPanel");
        fingureObject = GameObject.Find("FingureObject");
        //게임오버 레이어
        gameOverLayer = GameObject.Find("GameOverLayer").GetComponent<Image>();
        //튜토리얼 버튼
        backButton = GameObject.Find("BottomBackButton"); 
        tutorialFastButton = GameObject.Find("TutorialFastButton");
        playButton = GameObject.Find("PlayButton");
        //빠른판단 꽃 생성 버튼
        fastButton = GameObject.Find("FastButton");
        //가이드 패널
        guidePanel = GameObject.Find("GuidePanel");
        // The two child images are found before guideImageTop, guideImageBottom and guidePanel are
        // deactivated below, because once they are hidden Find can no longer reach them.
        guideImageTopChild = GameObject.Find("GuideImageTopChild").GetComponent<Image>();
        guideImageBottomChild = GameObject.Find("GuideImageBottomChild").GetComponent<Image>();
        guideImageTop = GameObject.Find("GuideImageTop");
        guideImageTop.SetActive(false);
        guideImageBottom = GameObject.Find("GuideImageBottom");
        guideImageBottom.SetActive(false);
        guidePanel.SetActive(false);
        //로고 패널
        logoPanel = GameObject.Find("LogoPanel");
        // The logo fade in Logo() tweens this Image's alpha, so the panel itself needs an Image
        // component.
        logoPanelImage = logoPanel.GetComponent<Image>();
        //타이틀 UI 패널
        titlePanel = GameObject.Find("TitlePanel");
        //가운데 UI 패널 (꽃 생성버튼)
        inGamePanel = GameObject.Find("InGamePanel");
        //꽃 강화 시도
        flowerUpgradeText = GameObject.Find("FlowerUpgradeText").GetComponent<Text>();
        //꽃 회복 시도
        flowerHealText = GameObject.Find("FlowerHealText").GetComponent<Text>();
        //상단 수분
        waterText = GameObject.Find("WaterText").GetComponent<Text>();
        //타이틀 웨이브
        titleWaveText = GameObject.Find("TitleWaveText").GetComponent<Text>();
        //베스트 텍스트
        best = GameObject.Find("Best").GetComponent<Text>();
        //결과창
        waveResultScore = GameObject.Find("WaveResultScore").GetComponent<Text>();
        bestResultScore = GameObject.Find("BestResultScore").GetComponent<Text>();
        //결과창 버튼
        homeButton = GameObject.Find("HomeButton").GetComponent<Button>();
        oneMoreButton = GameObject.Find("OneMoreButton").GetComponent<Button>();
        shareButton = GameObject.Find("ShareButton").GetComponent<Button>();
        rankingButton = GameObject.Find("RankingButton").GetComponent<Button>();
        achievementButton = GameObject.Find("AchievementButton").GetComponent<Button>();
        //웨이브 클리어 시 나타나는 게이지들을 관리하는 부모 오브젝트
        gaugeParentPanel = GameObject.Find("GaugeParentPanel");
        //웨이브 클리어
        waveClearPanel = GameObject.Find("WaveClearPanel");
        waveClearImage = GameObject.Find("WaveClearImage").GetComponent<Image>();
        waveClearText = GameObject.Find("WaveClearText").GetComponent<Text>();
        //하단 UI 패널
        bottomPanel = GameObject.Find("BottomPanel");
        inAppPanel = GameObject.Find("InAppPanel");
        inAppPanelImage = inAppPanel.GetComponent<Image>();
        //손가락 튜토리얼을 위한 타이틀 화면 버튼들
        for (int i = 0; i < InAppPanelButton.Length; i++)
            InAppPanelButton[i] = inAppPanel.transform.GetChild(i).gameObject;
        // Records where the first in-app button sits; Start reads the same position again after
        // the scene has loaded.
        firstInAppButton = InAppPanelButton[0].transform.position;
        //일시정지
        pausePanel = GameObject.Find("PausePanel");
        pausePanelImage = pausePanel.GetComponent<Image>();
        // Takes children by index, so PausePanel must have at least five children in the right
        // order or GetChild fails.
        for (int i = 0; i < pausePanelButton.Length; i++)
            pausePanelButton[i] = pausePanel.transform.GetChild(i).gameObject;
        //게임오버 패널
        gameOverPanel = GameObject.Find("GameOverPanel");
        //상단 WaveText
        waveText = GameObject.Find("WaveText").GetComponent<Text>();
        //하단 UA 설치영역
        setsObject = GameObject.Find("O_SetGrid");
        //꽃 선택 패널
        flowerSelectPanel = GameObject.Find("FlowerSelectPanel");
        //메인 화면 꽃들 선택 패널
        motherSelectPanel = GameObject.Find("MotherSelectPanel");
        flowerUpgradeButton = GameObject.Find("FlowerUpgradeButton").GetComponent<Button>();
        flowerHealButton = GameObject.Find("FlowerHealButton").GetComponent<Button>();
        allHealText = GameObject.Find("AllHealText").GetComponent<Text>();
        motherHealText = GameObject.Find("MotherHealText").GetComponent<Text>();
        allHealButton = GameObject.Find("AllHealButton").GetComponent<Button>();
        motherHealButton = GameObject.Find("MotherHealButton").GetComponent<Button>();
        //패널에 종속되어 있는 꽃 생성버튼을 컨트롤
        flowerCreateButton[0] = GameObject.Find("FastFlowerCreateButton").GetComponent<Image>();
        // Each entry is a create-button image; its grandparent (parent.parent) carries the Button
        // stored in flowerCreateParentButton at the same index.
        flowerCreateButton[1] = GameObject.Find("BackFlowerCreateButton").GetComponent<Image>();
        flowerCreateButton[2] = GameObject.Find("PoisonFlowerCreateButton").GetComponent<Image>();
        flowerCreateButton[3] = GameObject.Find("SplashFlowerCreateButton").GetComponent<Image>();
        flowerCreateButton[4] = GameObject.Find("AggroFlowerCreateButton").GetComponent<Image>();
        flowerCreateButton[5] = GameObject.Find("LineFlowerCreateButton").GetComponent<Image>();
        //fow loop 범위에서 create button들의 부모를 반환 후 그들의 부모의 button컴포넌트를 반환
        for (int i = 0; i < flowerCreateButton.Length; i++)
            flowerCreateParentButton[i] = flowerCreateButton[i].transform.parent.parent.GetComponent<Button>();
        //fow loop 범위에서 buttun들의 자손 중 텍스트인 오브젝트들을 반환
        flowerUpgradeWaterText[0] = GameObject.Find("CreateFastWaterText").GetComponent<Text>();
        // The cost texts follow the same slot order as flowerCreateButton, so one index can
        // address a flower's button and its water cost together.
        flowerUpgradeWaterText[1] = GameObject.Find("CreateBackWaterText").GetComponent<Text>();
        flowerUpgradeWaterText[2] = GameObject.Find("CreatePoisonWaterText").GetComponent<Text>();
        flowerUpgradeWaterText[3] = GameObject.Find("CreateSplashWaterText").GetComponent<Text>();
        flowerUpgradeWaterText[4] = GameObject.Find("CreateAggroWaterText").GetComponent<Text>();
        flowerUpgradeWaterText[5] = GameObject.Find("CreateLineWaterText").GetComponent<Text>();
    }
    #endregion

    #region UIManager Right After Awake
    /// <summary>
    /// 바로 listner 초기화
    /// </summary>
    private void InitEventListener()
    {
        // Every event below goes to the same OnEvent method, so that one handler has to tell the
        // cases apart by event type.
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.INIT_GAME, OnEvent); //초기화 이벤트
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.GAME_OVER, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.RENEW_WAVE, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.SETS_OBJECT_CONTROL, OnEvent); //투명도 관련 이벤트
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.SELECT_FLOWER, OnEvent); //선택된 꽃
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.CREATE_FLOWER_SEND_UI, OnEvent); //생성하려는 꽃 받아오기 - UI 갯수
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.WAVE_CLEAR, OnEvent); //웨이브 클리어 - UI 갯수
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.CREATE_GAUGE, OnEvent); //꽃 생성 시 게이지 받아오기
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.CHANGE_GAUGE, OnEvent); //게이지 값 갱신
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.DAMAGE_GAUGE, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.DESTROY_FLOWER, OnEvent); //꽃이 destroy 대상일 경우 오브젝트를 받아옴
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.ADD_WATER, OnEvent); //수분 추가
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.SPEND_WATER_CREATE_FLOWER, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.INIT_GAME_TITLE, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.UPGRADE_WATER_TEXT, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.RENEW_WHITE_GAUGE_POSITION, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.HIT_FLOWER_ACTIVE_GAUSE, OnEvent); //꽃이 피격당하면 data를 받아온 후 UA설치영역의 데이터 배열을 넘겨주고 gauge를 컨트롤
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.ALL_GAUSE_ACTIVE_CONTROL, OnEvent); //모든 꽃의 게이지, active를 제어
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.SET_LOAD_FLOWER, OnEvent); //이미 설치한 꽃
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.GUIDE_ACTIVE, OnEvent); //처음 진입시 레벨에 따라 꽃 종류를 활성화, 이미지도 바꾸어줌
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.NEXT_TUTORIAL, OnEvent); //튜토리얼의 진행도를 전달 받음, 전달받은 인덱스에 해당하는 꽃 생성 버튼 UI 위에 손가락 튜토리얼 설치
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.TUTORIAL_CLEAR, OnEvent); //튜토리얼 모두 끝
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.UPGRADE_WHITE_FLOWER_LV_TEXT, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.SELECT_MOTHER, OnEvent); //선택된 꽃 이전에 선택되었던 꽃을 alpha = 0.6으로 조정, 갱신 버튼 모습과 갯수 표시 조정
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.CHANGE_MOTHER_GAUGE, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.HIT_MOTHER_ACTIVE_GAUGE, OnEvent);
    }
    #endregion

    #region UIManager Start()
    /// <summary>
    /// 리스너를 초기화 하고 초기 게임 상태를 설정 및 애니메이션 초기값을 설정해주는 함수
    /// </summary>
    private void Start()
    {
        // Both popups are hidden here rather than in AfterAwake, after their child texts and
        // images were found while they were still active.
        sellPanel.SetActive(false);
        exitPanel.SetActive(false);
        // The logo sequence runs as a coroutine, so Start returns at once while the fades and the
        // switch to the TITLE state happen over the next few seconds.
        StartCoroutine(Logo());

        // Only this event is registered in Start; the full set of listeners is added by
        // InitEventListener.
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.INIT_EVENT_LISTENER_IN_MANAGER, OnEvent);
        //손가락 튜토리얼을 위한 버튼들의 초기 위치 지정
        firstInAppButton = InAppPanelButton[0].transform.position;
        firstPauseButton = pausePanelButton[0].transform.position;
        //게임 오버 시 필요한 애니메이션을 위해 이미지들의 위치 지정
        for (int i = 0; i < gameOverImage.Length; i++)
        {
            // Uses GetChild(i + 1), so child 0 of GameOverPanel is skipped; children 1 to 6 are
            // stored with their starting world positions, for example index 0 holds child 1.
            gameOverImage[i] = gameOverPanel.transform.GetChild(i + 1).gameObject.GetComponent<RectTransform>();
            firstGameOverImage[i] = gameOverImage[i].transform.position;
        }
        // The tutorial counts as complete for any saved user whose isFirst flag is false; only a
        // first-time user starts with isCompleteTutorial false.
        if(M_DataManager.Instance.dbUser.isFirst == true)
        {
            isCompleteTutorial = false;
        }
        else
        {
            isCompleteTutorial = true;
        }
    }
    #endregion

    #region UIManager Update()
    private void Update()
    {
        // Escape closes one overlay per press, in priority order: the exit popup first, then the
        // pause screen outside the title, then the in-app panel on the title. If none of these is
        // open, it opens the exit popup.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if(isExit)
            {
                ExitActive(false);
                return;
            }
            // Pause is handled only outside the TITLE state; on the title screen isPause alone
            // does not consume the key.
            if(isPause && M_GameManager.Instance.gameState != EnumList.GAME_STATE.TITLE)
            {
                ClickPause();
                return;
            }
            // The in-app panel counts only on the title screen; in other states the key falls
            // through and opens the exit popup.
            if (isInApp && M_GameManager.Instance.gameState == EnumList.GAME_STATE.TITLE)
            {
                ClickInApp(false);
                return;
            }
            ExitActive(true);
        }
    }
    #endregion
    #endregion


    #region UI Action Methods


    #region 크로스마케팅
    public void OnCrossmarketing()
    {
        // Snaps the scale to 0 with a zero-length tween, shows the panel, then grows it to full
        // size over 0.1 s, so it pops in from nothing.
        crossMarketingPanel.transform.DOScale(0, 0f);
        crossMarketingPanel.SetActive(true);
        crossMarketingPanel.transform.DOScale(1, 0.1f);
    }
    #endregion

    #region 팔기 Active
    private void SellActive(bool isActive)
    {
        // Pausing the running tweens on every element stops a half-finished fade from competing
        // with the new one when the popup is toggled quickly.
        sellText.DOPause();
        sellWaterImage.DOPause();
        sellPriceText.DOPause();
        sellYesText.DOPause();
        sellNoText.DOPause();
        sellBackImage.DOPause();

        if (isActive)
        {
            sellPanel.SetActive(true);
            // SetUpdate(true) makes each tween use unscaled time, so the fade still plays while
            // Time.timeScale is 0.
            sellBackImage.DOFade(1, 0.1f).SetUpdate(true);
            sellNoText.DOFade(1, 0.1f).SetUpdate(true);
            sellYesText.DOFade(1, 0.1f).SetUpdate(true);
            sellPriceText.DOFade(1, 0.1f).SetUpdate(true);
            sellWaterImage.DOFade(1, 0.1f).SetUpdate(true);
            sellText.DOFade(1, 0.1f).SetUpdate(true);
        }
        else if (isActive == false)
        {

            sellBackImage.DOFade(0, 0.1f).SetUpdate(true);
            sellNoText.DOFade(0, 0.1f).SetUpdate(true);
            sellYesText.DOFade(0, 0.1f).SetUpdate(true);
            sellPriceText.DOFade(0, 0.1f).SetUpdate(true);
            sellWaterImage.DOFade(0, 0.1f).SetUpdate(true);
            // The text fade is 0.11 s, a little longer than the others' 0.1 s, so its OnComplete
            // deactivates the panel after every other element has faded out.
            sellText.DOFade(0, 0.11f).OnComplete(() => {
                sellPanel.SetActive(false);
            }).SetUpdate(true);
        }
    }
    #endregion

    #region ExitPanel Active / ClickExit
    private void ExitActive(bool isActive)
    {
        // Paused tweens are left where they stopped; the fades started below then take each
        // element from its current alpha to the target.
        exitImage.DOPause();
        exitText.DOPause();
        yesText.DOPause();
        noText.DOPause();

        if (isActive)
        {
            // isExit is set before the fade starts, so a second Escape during the fade-in already
            // takes the close branch in Update.
            isExit = true;
            exitPanel.SetActive(true);
            exitPanel.GetComponent<Image>().DOFade(1, 0.2f).SetUpdate(true);
            exitImage.DOFade(1, 0.2f).SetUpdate(true);
            exitText.DOFade(1, 0.2f).SetUpdate(true);
            yesText.DOFade(1, 0.2f).SetUpdate(true);
            noText.DOFade(1, 0.2f).SetUpdate(true);
        }
        else if (isActive == false)
        {
            isExit = false;
            exitPanel.GetComponent<Image>().DOFade(0, 0.2f).SetUpdate(true);
            exitText.DOFade(0, 0.2f).SetUpdate(true);
            yesText.DOFade(0, 0.2f).SetUpdate(true);
            noText.DOFade(0, 0.2f).SetUpdate(true);
            // The image fade lasts 0.21 s so that its completion, which deactivates the panel,
            // comes just after the 0.2 s fades of the other elements.
            exitImage.DOFade(0, 0.21f).OnComplete(() => {
                exitPanel.SetActive(false);
            }).SetUpdate(true);
        }
    }
    /// <summary>
    /// Hooked to the popup's buttons: this one only fades the popup out and clears isExit.
    /// </summary>
    public void ClickExitYes()
    {
        ExitActive(false);
    }
    /// <summary>
    /// Quits through Application.Quit.
    /// </summary>
    public void ClickExitNo()
    {
        Application.Quit();
    }
    #endregion
    #region 로고, 튜토리얼
    /// <summary>
    /// 코루틴 호출로 시작, 1초간 Logo 화면을 띄우고 Title 화면으로 전환
    /// </summary>
    /// <returns></returns>
    public IEnumerator Logo()
    {
        // Timeline: wait 0.5 s, fade in over 1 s, then a 1 s wait that ends as the fade-in
        // finishes.
        yield return new WaitForSeconds(0.5f);
        logoPanelImage.DOFade(1, 1f).SetUpdate(true);
        // Fades out over the next 1 s, then waits that 1 s, so the switch to TITLE comes about 3.5
        // s after the coroutine starts.
        yield return new WaitForSeconds(1f);
        logoPanelImage.DOFade(0, 1f).SetUpdate(true);
        yield return new WaitForSeconds(1f);
        // The logo sequence itself moves the game into the TITLE state; from then on Update's
        // TITLE checks for pause and in-app apply.
        M_GameManager.Instance.ChangeState(EnumList.GAME_STATE.TITLE); // Logo가 화면 전환 주체가 되는 상태 변환
        // Hides the faded logo panel, marks the logo seen and starts the music.
        StartCoroutine(LogoCoroutine());
    }
    #endregion
    #endregion
}
