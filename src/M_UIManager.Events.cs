/*
 * Turns game events into UI work: OnEvent casts each event's param to the type its handler
 * expects, runs the handler, then calls the ad manager's showExtraAd with a label. Handlers share
 * the partial class's state, mainly wave, water, motherHp, the create-count and upgrade-cost
 * arrays, and the flower_ObjectGrid and flower_ObjectGauge maps keyed by flower GameObject.
 * OnInitGame fills that state from the saved dbData or from fixed tutorial values, and OnWaveClear
 * packs it into a DBData for DATA_SAVE. Gauges made by OnCreateGauge are later moved, rescaled and
 * recolored, and the tutorial coroutine advances whenever OnNextTutorial raises tmpTutorialIndex.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Gamelogic.Grids2;
using DG.Tweening;
using NorvelixLibrary;
using System;

public partial class M_UIManager : MonoBehaviour, IEventListener
{
    #region IEventListener

    /// <summary>
    /// Dispatches on eventType, casting param to each handler's type. A wrong type throws
    /// InvalidCastException, and a null param throws in the int and bool unboxing cases, while a
    /// null GameObject reaches its handler as null. Each case calls showExtraAd only after its
    /// handler returns, so a handler that throws skips it. Event types with no case fall to default
    /// and are ignored without an ad call.
    /// </summary>
    public void OnEvent(EnumList.EVENT_TYPE eventType, Component sender, object param = null)
    {
        switch (eventType)
        {
            // The only handled case that makes no showExtraAd call.
            case EnumList.EVENT_TYPE.INIT_EVENT_LISTENER_IN_MANAGER:
                OnInitEventListenerInManager();
                break;

            case EnumList.EVENT_TYPE.SELECT_FLOWER:
                OnSelectFlower((GameObject)param);

                MyGameSDK.AdsMgr.getInstance().showExtraAd("OnSelectFlower");

                break;

            case EnumList.EVENT_TYPE.CREATE_FLOWER_SEND_UI:
                OnCreateFlowerSendUI();

                MyGameSDK.AdsMgr.getInstance().showExtraAd("OnCreateFlowerSendUI");
                break;

            case EnumList.EVENT_TYPE.INIT_GAME:
                OnInitGame();

                MyGameSDK.AdsMgr.getInstance().showExtraAd("OnInitGame");

                break;

            case EnumList.EVENT_TYPE.WAVE_CLEAR:
                OnWaveClear();

                MyGameSDK.AdsMgr.getInstance().showExtraAd("OnWaveClear");
                break;

            case EnumList.EVENT_TYPE.CREATE_GAUGE:
                OnCreateGauge((FlowerObjectAndGrid)param);

                MyGameSDK.AdsMgr.getInstance().showExtraAd("OnCreateGauge");
                break;

            case EnumList.EVENT_TYPE.CHANGE_GAUGE:
                OnChangeGauge((FlowerObjectAndGrid)param);

                MyGameSDK.AdsMgr.getInstance().showExtraAd("OnChangeGauge");
                break;

            case EnumList.EVENT_TYPE.DAMAGE_GAUGE:
                OnDamageGauge((GameObject)param);

                MyGameSDK.AdsMgr.getInstance().showExtraAd("OnDamageGauge");
                break;

            case EnumList.EVENT_TYPE.DESTROY_FLOWER:
                OnDestroyFlower((GameObject)param);

                MyGameSDK.AdsMgr.getInstance().showExtraAd("OnDestroyFlower");
                break;

            case EnumList.EVENT_TYPE.SPEND_WATER_CREATE_FLOWER:
                OnSpendWaterCreateFlower((int)param);

                MyGameSDK.AdsMgr.getInstance().showExtraAd("OnSpendWaterCreateFlower");
                break;

            case EnumList.EVENT_TYPE.INIT_GAME_TITLE:
                OnInitGameTitle();

                MyGameSDK.AdsMgr.getInstance().showExtraAd("OnInitGameTitle");
                break;

            case EnumList.EVENT_TYPE.UPGRADE_WATER_TEXT:
                OnUpgradeWaterText();

                MyGameSDK.AdsMgr.getInstance().showExtraAd("OnUpgradeWaterText");
                break;

            case EnumList.EVENT_TYPE.RENEW_WHITE_GAUGE_POSITION:
                OnRenewWhiteGaugePosition((GameObject)param);

                MyGameSDK.AdsMgr.getInstance().showExtraAd("OnRenewWhiteGaugePosition");
                break;

            case EnumList.EVENT_TYPE.HIT_FLOWER_ACTIVE_GAUSE:
                OnHitFlowerActiveGause((GameObject)param);

                MyGameSDK.AdsMgr.getInstance().showExtraAd("OnHitFlowerActiveGause");
                break;

            case EnumList.EVENT_TYPE.GAME_OVER:
                OnGameOver();

                MyGameSDK.AdsMgr.getInstance().showExtraAd("OnGameOver");
                break;

            case EnumList.EVENT_TYPE.ALL_GAUSE_ACTIVE_CONTROL:
                AllGauseActiveControl((bool)param);

                MyGameSDK.AdsMgr.getInstance().showExtraAd("AllGauseActiveControl");
                break;

            case EnumList.EVENT_TYPE.ADD_WATER:
                OnAddWater((int)param);

                MyGameSDK.AdsMgr.getInstance().showExtraAd("OnAddWater");
                break;

            case EnumList.EVENT_TYPE.SET_LOAD_FLOWER:
                OnSetLoadFlower();

                MyGameSDK.AdsMgr.getInstance().showExtraAd("OnSetLoadFlower");
                break;

            case EnumList.EVENT_TYPE.GUIDE_ACTIVE:
                OnGuideActive((FlowerObjectAndGrid)param);

                MyGameSDK.AdsMgr.getInstance().showExtraAd("OnGuideActive");
                break;

            case EnumList.EVENT_TYPE.NEXT_TUTORIAL:
                OnNextTutorial();

                MyGameSDK.AdsMgr.getInstance().showExtraAd("OnNextTutorial");
                break;

            case EnumList.EVENT_TYPE.TUTORIAL_CLEAR:
                OnTutorialClear();

                MyGameSDK.AdsMgr.getInstance().showExtraAd("OnTutorialClear");
                break;

            case EnumList.EVENT_TYPE.UPGRADE_WHITE_FLOWER_LV_TEXT:
                OnUpgradeWhiteFlowerLvText();

                MyGameSDK.AdsMgr.getInstance().showExtraAd("OnUpgradeWhiteFlowerLvText");
                break;

            case EnumList.EVENT_TYPE.SELECT_MOTHER:
                OnSelectMother();

                MyGameSDK.AdsMgr.getInstance().showExtraAd("OnSelectMother");
                break;

            case EnumList.EVENT_TYPE.RENEW_WAVE:
                OnRenewWave((int)param);

                MyGameSDK.AdsMgr.getInstance().showExtraAd("OnRenewWave");
                break;

            case EnumList.EVENT_TYPE.CHANGE_MOTHER_GAUGE:
                OnChangeMotherGauge((bool)param);

                MyGameSDK.AdsMgr.getInstance().showExtraAd("OnChangeMotherGauge");
                break;

            case EnumList.EVENT_TYPE.HIT_MOTHER_ACTIVE_GAUGE:
                OnHitMotherActiveGauge();

                MyGameSDK.AdsMgr.getInstance().showExtraAd("OnDamageGauge");
                break;

            case EnumList.EVENT_TYPE.SETS_OBJECT_CONTROL:
                OnSetsObjectControl((bool)param);

                MyGameSDK.AdsMgr.getInstance().showExtraAd("OnSetsObjectControl");
                break;

            default:
                break;
        }
    }
    #endregion

    #region Private Methods

    /// <summary>
    /// Sets each button's sprite from the matching mute flag in dbUser: a muted channel shows its
    /// Off sprite and an unmuted one shows its On sprite.
    /// </summary>
    private void OnSoundControlUi()
    {
        if (M_DataManager.Instance.dbUser.isBGMMute)
        {
            musicSoundButton.sprite = BGMOffSprite;
        }
        else
        {
            musicSoundButton.sprite = BGMOnSprite;
        }

        if (M_DataManager.Instance.dbUser.isEffectMute)
        {
            effectSoundButton.sprite = EffectOffSprite;
        }
        else
        {
            effectSoundButton.sprite = EffectOnSprite;
        }
    }

    /// <summary>
    /// Adds 100 to water and refreshes only the label. Unlike OnAddWater, it does not call
    /// SpendWaterSendCreate.
    /// </summary>
    public void TmpCliackBug()
    {
        water += 100;
        waterText.text = water.ToString();
    }

    /// <summary>
    /// Stores param as wave, which OnWaveClear saves and compares with the best score, and shows it
    /// after the fixed prefix. A param of 7 shows the prefix followed by 7.
    /// </summary>
    private void OnRenewWave(int param)
    {
        waveText.text = "关卡 " + param.ToString();

        wave = param;
    }

    /// <summary>
    /// Snapshots the run into a new DBData, posts it with DATA_SAVE, and then marks that saved data
    /// exists.
    /// </summary>
    private void OnWaveClear()
    {
        waveClearText.text = "关卡 结束";

        #region 데이터내보내기 로직

        DBData tmpDbData = new DBData();
        tmpDbData.water = water;
        tmpDbData.wave = wave;

        #region 꽃생산타워
        // Copies by this class's array lengths, so the DBData arrays must hold at least as many
        // entries.
        for (int i = 0; i < flowerCreateCount.Length; i++)
        {
            tmpDbData.flowerCreateCount[i] = flowerCreateCount[i];
        }
        #endregion

        #region 꽃업그레이드 물량
        for (int i = 0; i < flowerUpgradeWater.Length; i++)
        {
            tmpDbData.flowerUpgradeWater[i] = flowerUpgradeWater[i];
        }
        #endregion

        #region 꽃 리스트
        // Adds one flowerInfo per flower that has a gauge, taking grid, hp, kind, lv and
        // whiteFlowerEndGrid from its O_Flower. A flower that never went through OnCreateGauge is
        // not saved.
        foreach (var item in flower_ObjectGauge)
        {
            GameObject tmpFlower = item.Key;

            O_Flower o_Flower = tmpFlower.GetComponent<O_Flower>();

            flowerInfo t_flowerInfo = new flowerInfo();

            t_flowerInfo.grid = o_Flower.grid;
            t_flowerInfo.hp = o_Flower.hp;
            t_flowerInfo.kind = o_Flower.kind;
            t_flowerInfo.lv = o_Flower.lv;
            t_flowerInfo.whiteFlowerEndGrid = o_Flower.whiteFlowerEndGrid;

            tmpDbData.flowerList.Add(t_flowerInfo);
        }
        #endregion

        #region 어머니 데이터
        tmpDbData.motherHp = motherHp;
        #endregion

        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.DATA_SAVE, this, tmpDbData);
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_IS_HAVE_DATA, this, true);

        // The check reads the stored best before UPDATE_BEST_SCORE is posted, so the leaderboard
        // and achievement calls run only when this wave is strictly higher. Wave 12 against a best
        // of 12 reports nothing.
        if (wave > M_DataManager.Instance.dbUser.bestScore)
        {
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_BEST_SCORE, this, wave);
            SocialPlatformManager.Instance.ReportLeaderBoard();
            SocialPlatformManager.Instance.CheckWaveAchivement();
        }
        #endregion

        // Fast speed ends and the time scale goes back to 1, so a wave that ended sped up or
        // paused does not carry it into the clear banner or the next wave.
        ClickFastCancel();

        // Hides the possible panel before WaveClearCoroutine starts the clear sequence.
        possiblePanel.SetActive(false);

        StartCoroutine(WaveClearCoroutine());
    }

    /// <summary>
    /// Runs the clear banner: a 0.5 s fade-in, a hold until 2.5 s after the start, a 0.5 s
    /// fade-out, then an instant reset through WaveClearInactive. The waits use WaitForSeconds and
    /// so follow Time.timeScale, while the fades are set to ignore it.
    /// </summary>
    public IEnumerator WavePanelActive()
    {
        yield return new WaitForSeconds(0f);

        WaveClearActiveControl(true, 0.5f);

        yield return new WaitForSeconds(2.5f);

        WaveClearActiveControl(false, 0.5f);

        yield return new WaitForSeconds(0.5f);

        WaveClearInactive();
    }

    /// <summary>
    /// Fades the image and text together over time seconds. SetUpdate(true) runs both tweens on
    /// unscaled time, so they play while the game is slowed or paused. Showing activates the panel
    /// first so the fade is visible, and hiding deactivates it only when the image fade completes.
    /// </summary>
    void WaveClearActiveControl(bool isActive, float time)
    {
        if (isActive)
        {
            waveClearPanel.SetActive(true);

            waveClearImage.DOFade(1f, time)
            .SetUpdate(true);

            waveClearText.DOFade(1f, time)
                .SetUpdate(true);
        }
        else
        {
            waveClearImage.DOFade(0, time)
            .SetUpdate(true)
            .OnComplete(() =>
            {
                waveClearPanel.SetActive(false);
            });

            waveClearText.DOFade(0, time)
                .SetUpdate(true);
        }
    }

    /// <summary>
    /// Hides the panel and drops both alphas to 0 with zero-length tweens. The next fade-in then
    /// starts from transparent rather than from wherever an earlier tween stopped.
    /// </summary>
    void WaveClearInactive()
    {
        waveClearPanel.SetActive(false);

        waveClearImage.DOFade(0, 0)
        .SetUpdate(true);

        waveClearText.DOFade(0, 0)
            .SetUpdate(true);
    }

    /// <summary>
    /// Every tenth wave pays a flat 200 instead of tmpWater. Wave 20 adds 200 whatever the param,
    /// and wave 7 with 30 adds 30. Wave 0 also passes the modulo test and gets 200. The label and
    /// SpendWaterSendCreate(0) both run after the change.
    /// </summary>
    public void OnAddWater(int tmpWater)
    {
        if (wave % 10 == 0)
        {
            water += 200;
        }
        else
        {
            water += tmpWater;
        }
        waterText.text = water.ToString();

        SpendWaterSendCreate(0);
    }

    /// <summary>
    /// Returns to the title screen. If the logo has been seen, the logo panel fades out over 0.5 s
    /// and is then deactivated. Cross-marketing opens only while isSeenCrossMarketing is false, and
    /// that flag is then set.
    /// </summary>
    public void OnInitGameTitle()
    {
        if (isLogoSeen)
        {
            logoPanelImage.DOFade(0, 0.5f)
            .OnComplete(() => { logoPanel.SetActive(false); });
        }

        if (!isSeenCrossMarketing)
        {
            OnCrossmarketing();

            isSeenCrossMarketing = true;
        }

        inAppPanel.SetActive(false);
        // The title shows the stored best score, not the current wave.
        titleWaveText.text = "关卡 " + M_DataManager.Instance.dbUser.bestScore.ToString();
        inGamePanel.SetActive(false);
        titlePanel.SetActive(true);
        // Clears any wave-clear banner left mid-fade so it does not show over the title.
        WaveClearInactive();

        isInApp = false;
        isExit = false;
    }

    /// <summary>
    /// Ends a run. It reports a new best if wave beats the stored one, switches the game state to
    /// OVER, saves a newly constructed DBData, and marks that no saved run exists. The result
    /// screen itself waits in the GameOver coroutine.
    /// </summary>
    private void OnGameOver()
    {
        if (wave > M_DataManager.Instance.dbUser.bestScore)
        {
            // bestResultScore and best change here only on a new record; otherwise they keep the
            // text OnInitGame set.
            bestResultScore.text = "最佳 " + wave.ToString();
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_BEST_SCORE, this, wave);

            best.text = "最佳\n" + wave.ToString();

            SocialPlatformManager.Instance.ReportLeaderBoard();
            SocialPlatformManager.Instance.CheckWaveAchivement();
        }

        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.CHANGE_GAME_STATE, this, GAME_STATE.OVER);

        DBData tmpDbData = new DBData();

        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.DATA_SAVE, this, tmpDbData);
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_IS_HAVE_DATA, this, false);

        StartCoroutine(GameOver());
    }

    /// <summary>
    /// After a 2 s WaitForSeconds, hides the logo, title and game panels. It then resets both the
    /// Unity and DOTween time scales to 1, so the result screen animates at normal speed, and
    /// starts the game-over fade.
    /// </summary>
    public IEnumerator GameOver()
    {
        yield return new WaitForSeconds(2f);

        logoPanel.SetActive(false);
        titlePanel.SetActive(false);
        inGamePanel.SetActive(false);

        Time.timeScale = 1;
        DOTween.timeScale = 1;

        possiblePanel.SetActive(false);

        GameOverFadeControl(true);
        StartCoroutine(GameOverCoroutine());

        // Sets isLogoSeen and isSeenCrossMarketing together from dbData.wave: 50 or less clears
        // both, and above 50 sets both. When both are false, the next OnInitGameTitle leaves the
        // logo panel up and opens cross-marketing again. The values are posted with
        // UPDATE_VARIABLE_CLEAR and mirrored in the local fields.
        if (M_DataManager.Instance.dbData.wave <= 50)
        {
            DBData tmpDbData = new DBData();
            tmpDbData.isLogoSeen = false;
            tmpDbData.isSeenCrossMarketing = false;
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_VARIABLE_CLEAR, this, tmpDbData);

            isLogoSeen = false;
            isSeenCrossMarketing = false;
        }
        else
        {
            DBData tmpDbData = new DBData();
            tmpDbData.isLogoSeen = true;
            tmpDbData.isSeenCrossMarketing = true;
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_VARIABLE_CLEAR, this, tmpDbData);

            isLogoSeen = true;
            isSeenCrossMarketing = true;
        }
    }

    /// <summary>
    /// Prepares a run. Both branches reset the same panels and buttons but take state from
    /// different places. A returning player gets wave, water, motherHp, create counts and upgrade
    /// costs from dbData, while a first-time player gets fixed tutorial values and the tutorial
    /// coroutine. Afterwards both clear isExit, turn grid alpha off, call SpendWaterSendCreate(0)
    /// and post INIT_WAVE.
    /// </summary>
    private void OnInitGame()
    {
        // Forces a full garbage collection before the run is set up.
        System.GC.Collect();

        if (!M_DataManager.Instance.dbUser.isFirst)
        {
            #region 초기화 및 데이터 로드 로직

            tutorialFastButton.SetActive(false);

            guidePanel.SetActive(false);
            pauseButton.SetActive(true);

            if (isLogoSeen)
            {
                logoPanelImage.DOFade(0, 0);
                logoPanel.SetActive(false);
            }
            fastButton.SetActive(false);
            playButton.SetActive(true);
            backButton.SetActive(false);

            fingurePanel.SetActive(false);

            // Marks every guide as seen, so OnGuideActive shows nothing until a flag is cleared
            // again.
            for (int i = 0; i < isGuideSeen.Length; i++)
            {
                isGuideSeen[i] = true;
            }

            bestResultScore.text = "最佳 " + M_DataManager.Instance.dbUser.bestScore.ToString();
            best.text = "最佳\n" + M_DataManager.Instance.dbUser.bestScore.ToString();

            // GameObject.Find returns only an active object with this exact name. If there is
            // none, setsObject is null and the GetComponent calls below throw.
            setsObject = GameObject.Find("O_SetGrid");
            setsObject.GetComponent<O_Sets>().InitEventListener();
            setsObject.GetComponent<O_Sets>().ClickActiveGrid(false);

            GameOverFadeControl(false);

            ClickCreditActive(false);

            isPause = false;
            isEdit = false;
            inGamePanel.SetActive(true);
            titlePanel.SetActive(false);

            // Restores each game-over image to its position in firstGameOverImage, which needs at
            // least as many entries as gameOverImage.
            for (int i = 0; i < gameOverImage.Length; i++)
            {
                gameOverImage[i].transform.position = firstGameOverImage[i];
            }

            flowerHealText.text = "0";

            waveClearPanel.SetActive(false);
            gameOverPanel.SetActive(false);
            pausePanel.SetActive(false);
            inAppPanel.SetActive(false);

            #region 세이브파일 로직

            wave = M_DataManager.Instance.dbData.wave;
            water = M_DataManager.Instance.dbData.water;
            motherHp = M_DataManager.Instance.dbData.motherHp;

            CreateMotherGauge();

            waterText.text = water.ToString();
            waveText.text = "关卡 " + wave.ToString();

            // gridEventTrigger comes from the same O_SetGrid object, and the selected flower kind
            // starts as EMPTY so no earlier create choice carries over.
            gridEventTrigger = setsObject.GetComponent<GridEventTrigger>();
            nowSelectCreateFlower = EnumList.CANNON_KIND.EMPTY;

            #region 꽃생산횟수
            for (int i = 0; i < flowerCreateCount.Length; i++)
            {
                flowerCreateCount[i] = M_DataManager.Instance.dbData.flowerCreateCount[i];
            }
            #endregion

            #region 꽃업그레이드 물량
            for (int i = 0; i < flowerUpgradeWater.Length; i++)
            {
                flowerUpgradeWater[i] = M_DataManager.Instance.dbData.flowerUpgradeWater[i];
            }

            // Fills the labels in a second pass once every cost is loaded. flowerUpgradeWaterText
            // needs at least as many entries as flowerUpgradeWater.
            for (int i = 0; i < flowerUpgradeWater.Length; i++)
            {
                flowerUpgradeWaterText[i].text = flowerUpgradeWater[i].ToString();
            }
            #endregion

            flowerSelectPanel.SetActive(false);

            motherSelectPanel.SetActive(false);

            M_GameManager.Instance.isPause = false;

            #endregion
            #endregion
        }
        else if (M_DataManager.Instance.dbUser.isFirst)
        {
            #region 튜토리얼 로직

            isAllTutorialComplete = false;

            pauseButton.SetActive(false);

            // Steps start at 1, the first step Tutoraial handles.
            tmpTutorialIndex = 1;

            // Pauses the running tweens on the finger's first child and resets its scale to 1. A
            // new endless yoyo pulse to 1.5 every 0.5 s then starts on unscaled time, so it keeps
            // pulsing at any time scale.
            fingureObject.transform.GetChild(0).transform.DOPause();
            fingureObject.transform.GetChild(0).transform.localScale = Vector3.one;
            fingureObject.transform.GetChild(0).transform.DOScale(1.5f, 0.5f).SetLoops(-1, LoopType.Yoyo).SetUpdate(true);

            M_GameManager.Instance.isTutorial = true;

            if (isLogoSeen)
            {
                logoPanelImage.DOFade(0, 0);
                logoPanel.SetActive(false);
            }
            tutorialFastButton.SetActive(false);
            fastButton.SetActive(false);
            playButton.SetActive(true);
            backButton.SetActive(false);

            fingurePanel.SetActive(false);

            for (int i = 0; i < isGuideSeen.Length; i++)
            {
                isGuideSeen[i] = true;
            }

            bestResultScore.text = "最佳 " + M_DataManager.Instance.dbUser.bestScore.ToString();
            best.text = "最佳\n" + M_DataManager.Instance.dbUser.bestScore.ToString();

            setsObject = GameObject.Find("O_SetGrid");
            setsObject.GetComponent<O_Sets>().InitEventListener();
            setsObject.GetComponent<O_Sets>().ClickActiveGrid(false);

            GameOverFadeControl(false);

            ClickCreditActive(false);

            isPause = false;
            isEdit = false;
            inGamePanel.SetActive(true);
            titlePanel.SetActive(false);

            for (int i = 0; i < gameOverImage.Length; i++)
            {
                gameOverImage[i].transform.position = firstGameOverImage[i];
            }

            flowerHealText.text = "0";

            waveClearPanel.SetActive(false);
            gameOverPanel.SetActive(false);
            pausePanel.SetActive(false);
            inAppPanel.SetActive(false);

            #region 튜토리얼을 위한 세이브파일 로직

            // The tutorial starts at wave 1 with 400 water, no flowers created, and every upgrade
            // costing 50.
            wave = 1;
            water = 400;
            waterText.text = water.ToString();
            waveText.text = "教程";

            gridEventTrigger = setsObject.GetComponent<GridEventTrigger>();
            nowSelectCreateFlower = EnumList.CANNON_KIND.EMPTY;

            #region 꽃생산횟수
            for (int i = 0; i < flowerCreateCount.Length; i++)
            {
                flowerCreateCount[i] = 0;
            }
            #endregion

            #region 꽃업그레이드 물량
            for (int i = 0; i < flowerUpgradeWater.Length; i++)
            {
                flowerUpgradeWater[i] = 50;
            }

            for (int i = 0; i < flowerUpgradeWater.Length; i++)
            {
                flowerUpgradeWaterText[i].text = flowerUpgradeWater[i].ToString();
            }
            #endregion

            flowerSelectPanel.SetActive(false);

            motherSelectPanel.SetActive(false);

            M_GameManager.Instance.isPause = false;

            StartCoroutine(TutorialCoroutine());

            // UPDATE_IS_FIRST is posted as the inverse of isCompleteTutorial, so isFirst stays
            // true until a tutorial has been completed.
            if (isCompleteTutorial)
            {
                M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_IS_FIRST, this, false);
            }
            else
            {
                M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_IS_FIRST, this, true);
            }

            // O_Sets keeps its own isTutorial flag, separate from M_GameManager's, so it is set
            // here as well.
            setsObject.GetComponent<O_Sets>().isTutorial = true;
            #endregion
            #endregion
        }

        isExit = false;

        setsObject.GetComponent<O_Sets>().GridAlphaControl(false);

        // Runs after water has its new value in either branch.
        SpendWaterSendCreate(0);

        // INIT_WAVE is posted last, after every field above holds its value for the run.
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.INIT_WAVE, this, null);
    }

    #region 글로벌 튜토리얼 로직

    /// <summary>
    /// Shows a step's prompt on the banner text and points the finger at that create button; the
    /// last step hides the finger.
    /// </summary>
    private void SetTutorial(bool isEnd, string message, int buttonIndex)
    {
        // The prompt reuses waveClearText, the same text the wave-clear banner fades.
        waveClearText.text = message;
        fingureObject.transform.position = flowerCreateButton[buttonIndex].transform.position;
        fingureObject.SetActive(!isEnd);
    }

    // Each wait of Tutoraial ends when OnNextTutorial moves the tutorial to its next step.
    private IEnumerator WaitForFlowerCreateButtonClick { get { return WaitForNextTutorial(); } }
    /// <summary>
    /// Each named wait returns a fresh WaitForNextTutorial iterator; the names differ only in the
    /// step they stand for.
    /// </summary>
    private IEnumerator WaitForTutorialUpgrade { get { return WaitForNextTutorial(); } }
    private IEnumerator WaitForTutorialDoubleFlower { get { return WaitForNextTutorial(); } }
    private IEnumerator WaitForTutorialSetShield { get { return WaitForNextTutorial(); } }
    private IEnumerator WaitForTutorialWaveClear { get { return WaitForNextTutorial(); } }

    /// <summary>
    /// Captures the step on entry and yields once per frame until tmpTutorialIndex changes. The
    /// wait ends on the first frame after OnNextTutorial, or anything else, changes the index.
    /// </summary>
    private IEnumerator WaitForNextTutorial()
    {
        int step = tmpTutorialIndex;
        while (tmpTutorialIndex == step)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Walks the steps with sequential ifs. Each step waits until the index moves, and because
    /// OnNextTutorial adds 1, the next if then matches. Starting at index 4 skips steps 1 to 3,
    /// step 8 only hides the finger, and an index above 8 shows nothing. The finger targets buttons
    /// 0, 1, 2, 1, 3, 4 and 5 for steps 1 to 7.
    /// </summary>
    public IEnumerator Tutoraial()
    {
        if (tmpTutorialIndex == 1)
        {
            SetTutorial(false, "꽃을 만드세요.", 0);

            yield return WaitForFlowerCreateButtonClick;
        }

        if (tmpTutorialIndex == 2)
        {
            SetTutorial(false, "원꽃 1레벨을 1레벨 더 높이세요.", 1);

            yield return WaitForTutorialUpgrade;
        }

        if (tmpTutorialIndex == 3)
        {
            SetTutorial(false, "새로운 꽃을 만드세요.", 2);

            yield return WaitForFlowerCreateButtonClick;
        }

        if (tmpTutorialIndex == 4)
        {
            SetTutorial(false, "원꽃 2레벨을 만드세요.", 1);

            yield return WaitForTutorialDoubleFlower;
        }

        if (tmpTutorialIndex == 5)
        {
            SetTutorial(false, "새로운 꽃을 만드세요.", 3);

            yield return WaitForFlowerCreateButtonClick;
        }

        if (tmpTutorialIndex == 6)
        {
            SetTutorial(false, "유도탄을 쏘게 하는 꽃을 만드세요.", 4);

            yield return WaitForTutorialSetShield;
        }

        if (tmpTutorialIndex == 7)
        {
            SetTutorial(false, "웨이브를 끝내세요.", 5);

            yield return WaitForTutorialWaveClear;
        }

        if (tmpTutorialIndex == 8)
        {
            SetTutorial(true, "튜토리얼 종료", 5);
        }
    }
    #endregion

    /// <summary>
    /// Resets the Unity and DOTween time scales to 1 and labels the wave as the tutorial. It then
    /// posts NEXT_TUTORIAL, whose OnEvent case advances tmpTutorialIndex when this listener
    /// receives it, and starts setTutorialCompleteMessage.
    /// </summary>
    private void OnTutorialClear()
    {
        Time.timeScale = 1;
        DOTween.timeScale = 1;

        waveText.text = "教程";

        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.NEXT_TUTORIAL, this, null);

        StartCoroutine(setTutorialCompleteMessage());
    }

    /// <summary>
    /// Uses the same banner timing as WavePanelActive: a 0.5 s fade-in, a hold until 2.5 s, a 0.5 s
    /// fade-out, then a reset.
    /// </summary>
    public IEnumerator TutorialPanelActive()
    {
        yield return new WaitForSeconds(0f);

        WaveClearActiveControl(true, 0.5f);

        yield return new WaitForSeconds(2.5f);

        WaveClearActiveControl(false, 0.5f);

        yield return new WaitForSeconds(0.5f);

        WaveClearInactive();
    }

    /// <summary>
    /// Raising tmpTutorialIndex ends whichever WaitForNextTutorial loop is running, and
    /// tutorialIndex mirrors the new step.
    /// </summary>
    public void OnNextTutorial()
    {
        tmpTutorialIndex += 1;

        tutorialIndex = tmpTutorialIndex;
    }

    #region Flower Gauge / Damage Gauge / Destroy Gauge

    /// <summary>
    /// Registers a new flower. Its grid goes into flower_ObjectGrid, and a gauge goes into
    /// flower_ObjectGauge under the same flower key. The gauge is instantiated under
    /// gaugeParentPanel at the grid cell's screen point.
    /// </summary>
    private void OnCreateGauge(FlowerObjectAndGrid param)
    {
        flower_ObjectGrid.Add(param.flowerObject, param.grid);

        GameObject newGauge = Instantiate(gaugePref,
            Camera.main.WorldToScreenPoint(setsObject.GetComponent<O_Sets>().grid[param.grid].gameObject.transform.position),
            Quaternion.identity,
            gaugeParentPanel.transform);

        flower_ObjectGauge.Add(param.flowerObject, newGauge);

        // Child 1 is the fill, and its sprite is picked from flowerGaugeColor with the flower's
        // kind as the index. Both children stop taking raycasts, so the gauge does not block input
        // to whatever lies beneath it.
        newGauge.transform.GetChild(1).GetComponent<Image>().sprite = flowerGaugeColor[(int)param.flowerObject.GetComponent<O_Flower>().kind];

        newGauge.transform.GetChild(0).GetComponent<Image>().raycastTarget = false;
        newGauge.transform.GetChild(1).GetComponent<Image>().raycastTarget = false;

        // The fill width is hp as a fraction of SettingVar.FIRST_FLOWER_HP. With a full hp of 4
        // and param.hp of 3, scale X is 1/4 × 3 = 0.75, set by a zero-length tween.
        newGauge.transform.GetChild(1).DOScaleX(1f / SettingVar.FIRST_FLOWER_HP * param.hp, 0);

        // LINE flowers get no guide; every other kind posts GUIDE_ACTIVE with the same param.
        if (param.flowerObject.GetComponent<O_Flower>().kind != EnumList.CANNON_KIND.LINE)
        {
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.GUIDE_ACTIVE, this, param);
        }
    }

    /// <summary>
    /// Shows a one-time guide for the flower's kind, which indexes isGuideSeen and guideImage. A
    /// grid Y above half of GRID_HEIGHT uses the bottom image, and at or below it the top image.
    /// Either image pops from scale 0 to 1 in 0.08 s over a panel dimmed to 0.4 alpha, on unscaled
    /// time. Nothing happens once the kind's flag is true.
    /// </summary>
    private void OnGuideActive(FlowerObjectAndGrid param)
    {
        if (param.grid.Y > SettingVar.GRID_HEIGHT / 2 && isGuideSeen[(int)param.flowerObject.GetComponent<O_Flower>().kind] == false)
        {
            guidePanel.SetActive(true);

            guidePanel.GetComponent<Image>().DOFade(0.4f, 0.02f).SetUpdate(true);

            guideImageBottomChild.transform.DOScale(0f, 0f).SetUpdate(true);

            guideImageBottom.transform.position = Camera.main.WorldToScreenPoint(param.flowerObject.transform.position);

            guideImageBottom.SetActive(true);

            guideImageBottomChild.sprite = guideImage[(int)param.flowerObject.GetComponent<O_Flower>().kind];

            guideImageBottomChild.transform.DOScale(1f, 0.08f).SetUpdate(true);

            isGuideSeen[(int)param.flowerObject.GetComponent<O_Flower>().kind] = true;
        }
        else if (param.grid.Y <= SettingVar.GRID_HEIGHT / 2 && isGuideSeen[(int)param.flowerObject.GetComponent<O_Flower>().kind] == false)
        {
            guidePanel.SetActive(true);

            guidePanel.GetComponent<Image>().DOFade(0.4f, 0.02f).SetUpdate(true);

            guideImageTopChild.transform.DOScale(0f, 0f).SetUpdate(true);

            guideImageTop.transform.position = Camera.main.WorldToScreenPoint(param.flowerObject.transform.position);

            guideImageTop.SetActive(true);

            guideImageTopChild.sprite = guideImage[(int)param.flowerObject.GetComponent<O_Flower>().kind];

            guideImageTopChild.transform.DOScale(1f, 0.08f).SetUpdate(true);

            isGuideSeen[(int)param.flowerObject.GetComponent<O_Flower>().kind] = true;
        }
    }

    /// <summary>
    /// Closes the guide. The dim panel clears at once, then the top image, or the bottom one if the
    /// top is inactive, shrinks to 0 in 0.08 s. The image is deactivated on its step completion and
    /// the panel on completion.
    /// </summary>
    public void ClickGuide()
    {
        guidePanel.GetComponent<Image>().DOFade(0f, 0f).SetUpdate(true);

        if (guideImageTop.activeSelf)
        {
            guideImageTopChild.transform.DOScale(0f, 0.08f).SetUpdate(true)
            .OnStepComplete(() => { guideImageTop.SetActive(false); })
            .OnComplete(() => { guidePanel.SetActive(false); });
        }
        else
        {
            guideImageBottomChild.transform.DOScale(0f, 0.08f).SetUpdate(true)
            .OnStepComplete(() => { guideImageBottom.SetActive(false); })
            .OnComplete(() => { guidePanel.SetActive(false); });
        }
    }

    /// <summary>
    /// Updates the stored grid and moves the gauge to the flower's own screen position rather than
    /// its grid cell's. The flower must already have a gauge from OnCreateGauge.
    /// </summary>
    private void OnChangeGauge(FlowerObjectAndGrid param)
    {
        flower_ObjectGrid[param.flowerObject] = param.grid;

        flower_ObjectGauge[param.flowerObject].transform.position
            = Camera.main.WorldToScreenPoint(param.flowerObject.transform.position);
    }

    /// <summary>
    /// Rescales the fill to the flower's current hp, applies damage visuals if hp is below full,
    /// then recolors the fill.
    /// </summary>
    private void OnDamageGauge(GameObject param)
    {
        Transform gauge = flower_ObjectGauge[param].transform.GetChild(1);

        gauge.DOScaleX(1f / SettingVar.FIRST_FLOWER_HP * param.GetComponent<O_Flower>().hp, 0);

        if (param.GetComponent<O_Flower>().kind != EnumList.CANNON_KIND.LINE &&
            param.GetComponent<O_Flower>().hp < SettingVar.FIRST_FLOWER_HP)
        {
            Sprite tmpDamageSprite;

            // Random.Range with int bounds excludes the maximum, so this is an even pick between
            // the two sprite sets, each indexed by the flower's lv.
            if (UnityEngine.Random.Range(0, 2) == 0)
            {
                tmpDamageSprite = flowerBottomDamageSprite1[param.GetComponent<O_Flower>().lv];
            }
            else
            {
                tmpDamageSprite = flowerBottomDamageSprite2[param.GetComponent<O_Flower>().lv];
            }

            param.GetComponent<O_Flower>().DamageFlower(tmpDamageSprite);
        }
        else if (param.GetComponent<O_Flower>().kind == EnumList.CANNON_KIND.LINE &&
            param.GetComponent<O_Flower>().hp < SettingVar.FIRST_FLOWER_HP)
        {
            // A damaged LINE flower goes through DamageWhiteFlower instead of a damage sprite.
            param.GetComponent<O_Flower>().DamageWhiteFlower();
        }

        // In the tutorial the fill turns red on any hit and goes back to the kind sprite and white
        // only at full hp. Outside it, red marks hp of 1 or less. With a full hp of 3, the first
        // hit to 2 stays white and the second hit to 1 turns red.
        if (M_GameManager.Instance.isTutorial)
        {
            gauge.GetComponent<Image>().sprite = flowerGaugeColor[5];
            gauge.GetComponent<Image>().color = Color.red;

            if (param.GetComponent<O_Flower>().hp == SettingVar.FIRST_FLOWER_HP)
            {
                gauge.GetComponent<Image>().sprite =
                    flowerGaugeColor[(int)param.GetComponent<O_Flower>().kind];

                gauge.GetComponent<Image>().color = Color.white;
            }
        }
        else
        {
            if (param.GetComponent<O_Flower>().hp <= 1)
            {
                gauge.GetComponent<Image>().sprite =
                    flowerGaugeColor[5];

                gauge.GetComponent<Image>().color = Color.red;
            }
            else if (param.GetComponent<O_Flower>().hp > 1)
            {
                gauge.GetComponent<Image>().sprite =
                    flowerGaugeColor[(int)param.GetComponent<O_Flower>().kind];

                gauge.GetComponent<Image>().color = Color.white;
            }
        }
    }

    /// <summary>
    /// Restores each gauged flower's hp to SettingVar.FIRST_FLOWER_HP and resets its fill to full
    /// width, the kind sprite and white.
    /// </summary>
    private void AllGaugeFullCharge()
    {
        foreach (var item in flower_ObjectGauge)
        {
            GameObject flower = item.Key;

            flower.GetComponent<O_Flower>().hp = SettingVar.FIRST_FLOWER_HP;

            Transform gauge = flower_ObjectGauge[flower].transform.GetChild(1);

            gauge.DOScaleX(1, 0);

            gauge.GetComponent<Image>().sprite =
                flowerGaugeColor[(int)flower.GetComponent<O_Flower>().kind];

            gauge.GetComponent<Image>().color = Color.white;
        }
    }
    #endregion

    #endregion
}
