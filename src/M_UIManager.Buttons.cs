/*
 * Handles the in-game button presses of M_UIManager: starting and pausing play, fast-forward,
 * selling, upgrading and healing flowers, picking a flower to place, the sound toggles and the
 * game-over panel. Most handlers post an EVENT_TYPE through M_EventManager so other listeners do
 * the game work, then adjust this manager's panels and buttons and the O_Sets component on
 * setsObject. Handlers share state: isEdit, nowSelectFlower, nowSelectCreateFlower, water, the
 * per-kind create counts and prices, and the flower_ObjectGauge and flower_ObjectGrid dictionaries
 * keyed by flower GameObject. Every handler here that changes Time.timeScale also sets
 * DOTween.timeScale to the same value, and most UI tweens use SetUpdate(true) so they still run
 * when the game clock is slowed or stopped.
 */
using NorvelixLibrary;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;
using Gamelogic.Grids2;
using MyGameSDK;

public partial class M_UIManager : MonoBehaviour, IEventListener
{
    //게임 중 클릭
    #region Button OnClick()
    public void ClickStartGame()
    {
        M_SoundManager.Instance.click.Play();
        // Gauges are faded out on both paths before the game state is checked, so they are hidden
        // whether play is starting or resuming.
        AllGauseActiveControl(false);
        // Any state other than PLAY counts as "not running yet", and this branch switches the
        // state to PLAY; if the game is already in PLAY, the else branch runs instead.
        if (M_GameManager.Instance.gameState != GAME_STATE.PLAY)
        {
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.CHANGE_GAME_STATE, this, GAME_STATE.PLAY);

            // When not editing, the stage simply starts; the edit branch below first tears down
            // the placement UI and then starts the stage.
            if (!isEdit)//stage Play
            {
                M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.START_GAME, this, null);
                            Time.timeScale = 1f;
                            DOTween.timeScale = 1;
                            Debug.Log("UIManager GameStart");
                            AdsMgr.getInstance().showExtraAd("GameStart");
            }
            else if (isEdit)//stage Edit
            {
                backButton.SetActive(true);
                M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.PAUSE, this, false);


                // isEdit is cleared before the grid and selection are reset, so later calls in
                // this pass see the stage as out of edit mode.
                isEdit = false;
                setsObject.GetComponent<O_Sets>().ClickActiveGrid(false);
                setsObject.GetComponent<O_Sets>().ResetSettable(false);
                // OnCreateFlowerSendUI shrinks the create buttons and clears
                // nowSelectCreateFlower, so a half-chosen flower does not remain selected once
                // play begins.
                OnCreateFlowerSendUI();

                M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.ACTIVE_GRID, this, false);

                flowerSelectPanel.SetActive(false);
                motherSelectPanel.SetActive(false);
                M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.START_GAME, this, null);
                            Time.timeScale = 1f;
                            DOTween.timeScale = 1;
                            Debug.Log("UIManager GamePause");
                            AdsMgr.getInstance().showExtraAd("GamePause");
            }
            // This runs after either start path, so the flower layer is re-initialised however
            // play was entered.
            setsObject.GetComponent<O_Sets>().FlowerObjectLayerInit();

            // While play runs, only the fast-forward button is shown; play and back are hidden.
            fastButton.SetActive(true);
            playButton.SetActive(false);
             backButton.SetActive(false);
        }
        else if (M_GameManager.Instance.gameState == GAME_STATE.PLAY)
        {
            // Reached when the state is already PLAY: posts PAUSE with false and closes edit mode,
            // the grid and the panels, then restores normal speed.
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.PAUSE, this, false);
            isEdit = false;
            setsObject.GetComponent<O_Sets>().ClickActiveGrid(false);
            setsObject.GetComponent<O_Sets>().ResetSettable(false);
            // Unlike the edit path above, this path also calls CancelWhiteFlower, dropping any
            // pending LINE-kind placement.
            setsObject.GetComponent<O_Sets>().CancelWhiteFlower();
            OnCreateFlowerSendUI();
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.ACTIVE_GRID, this, false);


            AllGauseActiveControl(false);
            Time.timeScale = 1f;
            DOTween.timeScale = 1;
            flowerSelectPanel.SetActive(false);
            motherSelectPanel.SetActive(false);

            
            fastButton.SetActive(true);
            playButton.SetActive(false);
            backButton.SetActive(false);
            setsObject.GetComponent<O_Sets>().FlowerObjectLayerInit();
            Debug.Log("UIManager GamePause");
            AdsMgr.getInstance().showExtraAd("GamePause");
        }

    }
    public void ClickFast()//빨리감기 누른 경우
    {
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.FAST_SPEED, this, true);//m_EM에 FAST_SPEED공표
        // Unity's clock and DOTween's global scale are both set to SettingVar.FAST_SPEED;
        // ClickFastCancel sets both back to 1.
        Time.timeScale = SettingVar.FAST_SPEED;
        DOTween.timeScale = SettingVar.FAST_SPEED;
        Debug.Log("UIManager ClickFast");
        AdsMgr.getInstance().showExtraAd("ClickFast");
    }
    public void ClickFastCancel()//빨리감기 취소하는 경우
    {
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.FAST_SPEED, this, false);
        Time.timeScale = 1f;
        DOTween.timeScale = 1;
        Debug.Log("UIManager ClickFastCancel");
        AdsMgr.getInstance().showExtraAd("FastCancel");
    }
    public void ClickFlowerMove()
    {
        M_SoundManager.Instance.click.Play();
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.MOVE_FLOWER, this, false);

        flowerSelectPanel.SetActive(false);
        motherSelectPanel.SetActive(false);
        Debug.Log("UIManager ClickFlowerMove");
        AdsMgr.getInstance().showExtraAd("ClickFlowerMove");
    }
    public void ClickFlowerSell()
    {
        // The price shown here is computed the same way as the refund in SellGainWater: 50 plus
        // one table entry per level, always read from row 0 of FLOWER_UPGRADE_WATER. For example,
        // a flower with lv 2 shows 50 + FLOWER_UPGRADE_WATER[0,0] + FLOWER_UPGRADE_WATER[0,1];
        // with lv 0 it shows 50.
        int nowSellPrice = 0; // 꽃 판매할 때 얻는 금액

        nowSellPrice += 50; // 기본적으로 기본 금액을 준다.
        for (int i = 0; i < nowSelectFlower.lv; i++) // 한 레벨당 판매대금에 계속 추가
        {
            nowSellPrice += SettingVar.FLOWER_UPGRADE_WATER[0, i];
        }

        sellPriceText.text = nowSellPrice.ToString();


        // This only shows the price and opens the sell confirmation; water is paid out only when
        // ClickSellYes runs.
        SellActive(true);
        Debug.Log("UIManager ClickFlowerSell");
        AdsMgr.getInstance().showExtraAd("ClickFlowerSell");
    }
    public void ClickSellYes()
    {
        M_SoundManager.Instance.click.Play();
        // The refund is applied first, while nowSelectFlower's lv and kind can still be read.
        SellGainWater(nowSelectFlower);
        //본인은 게임에서 파는 행위만 하였으니 이벤트 매니저에게 알림을 보낸다.
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.SELL_FLOWER, this, nowSelectFlower);

        // The gauge is destroyed through the dictionary lookup before its key is removed; if these
        // two lines were swapped, the lookup would throw.
        Destroy(flower_ObjectGauge[nowSelectFlower.gameObject]);
        flower_ObjectGauge.Remove(nowSelectFlower.gameObject);//G_Gauge
        flower_ObjectGrid.Remove(nowSelectFlower.gameObject);//G_Grid
        nowSelectFlower.RemoveEventListener();
        // Listeners are removed and the flower's line or aggro behaviour is stopped before the
        // GameObject is destroyed.
        nowSelectFlower.SellLineOrAggro();//mushroom라인 이펙트끄기 공격 지금 수행중이었다면 false
        // Only LINE-kind flowers carry an O_WhiteFlowerDamage component that also listens for
        // events, so only that kind needs this extra removal.
        if (nowSelectFlower.kind == EnumList.CANNON_KIND.LINE)
        {
            nowSelectFlower.gameObject.GetComponent<O_WhiteFlowerDamage>().RemoveEventListener();
        }
        // The flower's GameObject is destroyed last, after every lookup through
        // nowSelectFlower.gameObject has finished.
        Destroy(nowSelectFlower.gameObject);
        flowerSelectPanel.SetActive(false);
        motherSelectPanel.SetActive(false);
        SellActive(false);
        Debug.Log("UIManager ClickSellYes");
    }
    public void ClickSellNo()
    {
        SellActive(false);
        Debug.Log("UIManager ClickSellNo");
    }
    /// <summary>
    /// Gives the sell refund and rolls back the creation price of that kind. Must run before the
    /// flower is destroyed, since it reads flower.lv and flower.kind.
    /// </summary>
    private void SellGainWater(O_Flower flower)
    {
        // This refund repeats the formula used for the price in ClickFlowerSell, so the amount
        // paid out matches the price that was displayed.
        water += 50;
        for (int i = 0; i < flower.lv; i++)
        {
            water += SettingVar.FLOWER_UPGRADE_WATER[0, i];
        }

        waterText.text = water.ToString();
        // The create count for this kind drops by one, and the next creation price is rolled back
        // to match. At 0 it resets to the base of 50. Otherwise it drops by
        // CREATE_FLOWER_RISE_WATER times the new count: going from 3 to 2 subtracts 2 ×
        // CREATE_FLOWER_RISE_WATER.
        flowerCreateCount[(int)flower.kind]--;
        if (flowerCreateCount[(int)flower.kind] == 0)
        {
            flowerUpgradeWater[(int)flower.kind] = 50;
        }
        else if (flowerCreateCount[(int)flower.kind] != 0)
        {
            flowerUpgradeWater[(int)flower.kind] -= SettingVar.CREATE_FLOWER_RISE_WATER * flowerCreateCount[(int)flower.kind];
        }
        flowerUpgradeWaterText[(int)flower.kind].text = flowerUpgradeWater[(int)flower.kind].ToString();
        // Calling SpendWaterSendCreate with 0 spends nothing and only passes the updated water on
        // to the create side.
        SpendWaterSendCreate(0);
    }



    public void ClickFlowerUpgrade()
    {

        M_SoundManager.Instance.flowerUpgrade.Play();

        // LINE-kind flowers take a separate upgrade path through WHITE_FLOWER_UPGRADE; every other
        // kind upgrades right here.
        if (nowSelectFlower.kind != EnumList.CANNON_KIND.LINE)
        {

            // lv is read before UPGRADE_FLOWER is posted, and gauge child 2 is given
            // lvSprite[value + 1], the sprite one past the level that was read. For example, lv 1
            // shows lvSprite[2].
            int value = nowSelectFlower.lv;
            flower_ObjectGauge[nowSelectFlower.gameObject].transform.GetChild(2).GetComponent<Image>().sprite = lvSprite[value + 1];



            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPGRADE_FLOWER, this, false);
            // The upgrade-cost text and button are refreshed first, then OnSelectFlower is called
            // again to rebuild the selection UI for the same flower.
            OnUpgradeWaterText();
            OnSelectFlower(nowSelectFlower.gameObject);
            //꽃 업그레이드후 4까지 됐으면 업적 기능 호출
            if (value == 3)
            {
                M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_IS_COMPLETE_FLOWER, this, (int)nowSelectFlower.kind);
            }


        }
        else if (nowSelectFlower.kind == EnumList.CANNON_KIND.LINE)
        {
            // For LINE kind, the whole flower is sent in the event and the panels are closed. The
            // level sprite and the completion check are handled separately in
            // OnUpgradeWhiteFlowerLvText, which uses the same value + 1 and value == 3 rules.
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.WHITE_FLOWER_UPGRADE, this, nowSelectFlower);

            flowerSelectPanel.SetActive(false);
            motherSelectPanel.SetActive(false);

        }
        setsObject.GetComponent<O_Sets>().FlowerObjectLayerSelect(nowSelectFlower.gameObject);
        AdsMgr.getInstance().showExtraAd("FlowerUpgrade");
    }

    private void OnUpgradeWhiteFlowerLvText()
    {
        if (nowSelectFlower.kind == EnumList.CANNON_KIND.LINE)
        {
            int value = nowSelectFlower.lv;
            flower_ObjectGauge[nowSelectFlower.gameObject].transform.GetChild(2).GetComponent<Image>().sprite = lvSprite[value + 1];

            if (value == 3)
            {
                M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_IS_COMPLETE_FLOWER, this, (int)EnumList.CANNON_KIND.LINE);
            }
        }
    }

    /// <summary>
    /// nowUpgradeWater is spent first; then the button is set from the next level's cost, read at
    /// FLOWER_UPGRADE_WATER[kind, lv].
    /// </summary>
    private void OnUpgradeWaterText()
    {
        SpendWaterSendCreate(nowUpgradeWater);
        int minWater = 0;
        // The table is read only while lv is below 4, so at level 4 or more minWater stays 0. In
        // that case the "0" text is replaced by "Max" and the button is disabled.
        if(nowSelectFlower.lv < 4)
        {
            minWater = SettingVar.FLOWER_UPGRADE_WATER[(int)nowSelectFlower.kind, nowSelectFlower.lv];

        }
        flowerUpgradeText.text = minWater.ToString();
        if( nowSelectFlower.lv >= 4)
        {
            flowerUpgradeText.text = "Max";
        }
        // The button stays enabled only when the flower is below level 4 and the current water
        // covers the next cost. For example, with lv 2, a cost of 30 and water 20, it is disabled.
        if(nowSelectFlower.lv >= 4 || minWater > water)
        {
            flowerUpgradeButton.interactable = false;
            return;
        }
        flowerUpgradeButton.interactable = true;
    }
    public void ClickFlowerHeal()
    {
        M_SoundManager.Instance.flowerHeal.Play();
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.HEAL_FLOWER, this, false);
        flowerSelectPanel.SetActive(false);
        motherSelectPanel.SetActive(false);
        // nowHealWater is spent, and then the heal button state is set from the remaining water.
        SpendWaterSendCreate(nowHealWater);
        // 꽃이 풀피인 경우와 && 비용이 꽃의 보유 물양보다 많은 경우 => (물이 적은 경우)
        if (nowSelectFlower.hp >= SettingVar.FIRST_FLOWER_HP && water < nowHealWater)
        {
            flowerHealButton.interactable = false;
        }
        else
        {
            flowerHealButton.interactable = true;
        }
        Debug.Log("UIManager ClickFlowerHeal");
        AdsMgr.getInstance().showExtraAd("ClickFlowerHeal");
    }
    public void ClickCancelEdit()//편집완료 버튼
    {
        M_SoundManager.Instance.click.Play();
        Debug.Log("UIManager ClickCancelEdit");
    }
    public void ClickCancelPause()
    {
        M_SoundManager.Instance.click.Play();
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.PAUSE, this, false);
        Debug.Log("UIManager ClickCancelPause");
    }
    public void ClickChangeCannon(int cannonKind)
    {

        // Time.timeScale and DOTween's timeScale are reset before the scene changes, so a paused or
        // fast-forwarded scale does not carry over into the next scene.
        M_GameManager.Instance.nowCannon = (EnumList.CANNON_KIND)cannonKind;
        Time.timeScale = 1f;
        DOTween.timeScale = 1;
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.CHANGE_SCENE, this, 0);
        Debug.Log("UIManager ClickChangeCannon");
    }
    /// <summary>
    /// Toggles the choice of which flower kind to place. Picking the current kind again clears the
    /// choice; picking another kind switches to it. cannonKind is used directly as an index into
    /// flowerCreateButton, so it must be a valid index there.
    /// </summary>
    public void ClickPickFlower(int cannonKind)
    {
        M_SoundManager.Instance.click.Play();
        PossibleClick();
        // Every create button first shrinks to 0.7 scale; only the newly chosen one is grown back
        // to 1 below. SetUpdate(true) lets these tweens run while the game is paused.
        for (int i = 0; i < flowerCreateButton.Length; i++)
        {
            flowerCreateButton[i].transform.DOPause();
            flowerCreateButton[i].transform.DOScale(0.7f, 0.2f).SetUpdate(true);
        }
        // Second press on the same kind: placement is cancelled, the grid goes back to click mode,
        // and the selection becomes EMPTY.
        if ((int)nowSelectCreateFlower == cannonKind)
        {
            if (nowSelectCreateFlower == EnumList.CANNON_KIND.LINE)
            {
                setsObject.GetComponent<O_Sets>().CancelWhiteFlower();
            }
            setsObject.GetComponent<O_Sets>().ResetSettable(false);
            setsObject.GetComponent<O_Sets>().ClickActiveGrid(true);
            nowSelectCreateFlower = EnumList.CANNON_KIND.EMPTY;
        }
        else
        {
            // A pending LINE placement is cancelled whenever the choice moves away from LINE, in
            // both branches.
            if (nowSelectCreateFlower == EnumList.CANNON_KIND.LINE)
            {
                setsObject.GetComponent<O_Sets>().CancelWhiteFlower();
            }
            flowerCreateButton[cannonKind].transform.DOScale(1f, 0.2f).SetUpdate(true);
            setsObject.GetComponent<O_Sets>().ClickPickFlower(cannonKind);
            nowSelectCreateFlower = (EnumList.CANNON_KIND)cannonKind;
        }
        Debug.Log("UIManager ClickPickFlower");
    }
    public void ClickBGMControl()
    {
        // The stored mute flag is read, and the opposite value is posted; the sprite is set to
        // show the state being switched to. For example, if muted is true, the On sprite is shown
        // and false is posted.
        if (M_DataManager.Instance.dbUser.isBGMMute)//true == 음소거
        {
            musicSoundButton.sprite = BGMOnSprite;
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_IS_BGM_MUTE, this, false);//false
        }
        else
        {
            musicSoundButton.sprite = BGMOffSprite;
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_IS_BGM_MUTE, this, true);//true
        }
    }
    public void ClickEffectControl()
    {
        // Works like ClickBGMControl, but for the effect-sound flag and sprite.
        if (M_DataManager.Instance.dbUser.isEffectMute) //true == 음소거
        {
            effectSoundButton.sprite = EffectOnSprite;
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_IS_EFFECT_MUTE, this, false);//음소거 설정을 변경한다.

        }
        else
        {
            effectSoundButton.sprite = EffectOffSprite;
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_IS_EFFECT_MUTE, this, true);//음소거 설정을 변경한다.
        }
    }
    /// <summary>
    /// This clears only the create-button visuals and nowSelectCreateFlower; callers reset the
    /// O_Sets grid and placement themselves.
    /// </summary>
    private void OnCreateFlowerSendUI()//UI정리,primaryData
    {
        for (int i = 0; i < flowerCreateButton.Length; i++)
        {
            flowerCreateButton[i].transform.DOPause();
            flowerCreateButton[i].transform.DOScale(0.7f, 0.2f).SetUpdate(true);
        }
        nowSelectCreateFlower = EnumList.CANNON_KIND.EMPTY;
    }
    private void GameOverFadeControl(bool isActive)
    {
        if (isActive)
        {
            // The one-more button is offered only when dbUser.isSeenAds is false. If it is true,
            // the button is faded in grey and stays non-interactable.
            if (M_DataManager.Instance.dbUser.isSeenAds == false)
            {
                oneMoreButton.interactable = true;
                // The buttons' enabled flags are set only in OnComplete, so they cannot be clicked
                // while still fading in.
                oneMoreButton.image.DOFade(1, 0.2f).SetUpdate(true).OnStepComplete(() => { oneMoreButton.image.color = Color.white; }).OnComplete(() => { oneMoreButton.enabled = true; });
            }
            else if (M_DataManager.Instance.dbUser.isSeenAds == true)
            {
                oneMoreButton.image.DOColor(Color.gray, 0.2f).SetUpdate(true);
                oneMoreButton.interactable = false;
                oneMoreButton.image.DOFade(1, 0.2f).SetUpdate(true);
            }
            waveResultScore.DOFade(1, 0.2f).SetUpdate(true);
            bestResultScore.DOFade(1, 0.2f).SetUpdate(true);
            creditButton.DOFade(1.0f, 0.2f).SetUpdate(true);
            // The fades use SetUpdate(true), so the panel appears even if Time.timeScale is 0 at
            // game over.
            homeButton.image.DOFade(1, 0.2f).SetUpdate(true).OnComplete(() => { homeButton.enabled = true; });
            shareButton.image.DOFade(1, 0.2f).SetUpdate(true).OnComplete(() => { shareButton.enabled = true; });
            rankingButton.image.DOFade(1, 0.2f).SetUpdate(true).OnComplete(() => { rankingButton.enabled = true; });
            achievementButton.image.DOFade(1, 0.2f).SetUpdate(true).OnComplete(() => { achievementButton.enabled = true; });
        }
        else if (isActive == false)
        {
            // Hiding is instant: buttons are disabled first, then every element is set to alpha 0
            // with zero duration. gameOverLayer is faded out here but not faded back in above.
            homeButton.enabled = false;
            oneMoreButton.enabled = false;
            shareButton.enabled = false;
            rankingButton.enabled = false;
            achievementButton.enabled = false;
            waveResultScore.DOFade(0, 0).SetUpdate(true);
            bestResultScore.DOFade(0, 0).SetUpdate(true);
            homeButton.image.DOFade(0, 0).SetUpdate(true);
            oneMoreButton.image.DOFade(0, 0).SetUpdate(true);
            shareButton.image.DOFade(0, 0).SetUpdate(true);
            rankingButton.image.DOFade(0, 0).SetUpdate(true);
            achievementButton.image.DOFade(0, 0).SetUpdate(true);
            gameOverLayer.DOFade(0, 0).SetUpdate(true);
            creditButton.DOFade(0, 0).SetUpdate(true);
        }
        Debug.Log("UIManager GameOverFadeControl");
        AdsMgr.getInstance().showExtraAd("GameOverFadeControl");
    }
    public void ClickCreditActive(bool isActive)//스테이지 UI에서 크레딧 버튼에 의해 클릭.
    {
        if (isActive)
        {
            creditPanel.SetActive(true);
        }
        else
        {
            creditPanel.SetActive(false);
        }
        Debug.Log("UIManager ClickCreditActive");
    }
    /// <summary>
    /// Each gauge has three Image children: 0 and 1 are faded together with 2, and 2 holds the
    /// level sprite set in ClickFlowerUpgrade. Running tweens are paused before each new fade, so
    /// an earlier fade does not pull against the new target.
    /// </summary>
    private void AllGauseActiveControl(bool isActive)
    {
        if (isActive)
        {
            foreach (KeyValuePair<GameObject, GameObject> flowerGauge in flower_ObjectGauge)
            {
                GameObject gauge = flowerGauge.Value;
                gauge.transform.GetChild(0).GetComponent<Image>().DOPause();
                gauge.transform.GetChild(1).GetComponent<Image>().DOPause();
                gauge.transform.GetChild(2).GetComponent<Image>().DOPause();
                gauge.transform.GetChild(0).GetComponent<Image>().DOFade(1.0f, 0.2f).SetUpdate(true);
                gauge.transform.GetChild(1).GetComponent<Image>().DOFade(1f, 0.2f).SetUpdate(true);
                gauge.transform.GetChild(2).GetComponent<Image>().DOFade(1f, 0.2f).SetUpdate(true);
            }
            // motherGauge may be null, and is then skipped; every entry in flower_ObjectGauge is
            // assumed to be a live gauge.
            if (motherGauge != null)
            {
                motherGauge.transform.GetChild(0).GetComponent<Image>().DOPause();
                motherGauge.transform.GetChild(1).GetComponent<Image>().DOPause();
                motherGauge.transform.GetChild(2).GetComponent<Image>().DOPause();
                motherGauge.transform.GetChild(0).GetComponent<Image>().DOFade(1, 0.2f).SetUpdate(true);
                motherGauge.transform.GetChild(1).GetComponent<Image>().DOFade(1, 0.2f).SetUpdate(true);
                motherGauge.transform.GetChild(2).GetComponent<Image>().DOFade(1, 0.2f).SetUpdate(true);
            }
        }
        else if (isActive == false)
        {
            foreach (KeyValuePair<GameObject, GameObject> flowerGauge in flower_ObjectGauge)
            {
                GameObject gauge = flowerGauge.Value;
                gauge.transform.GetChild(0).GetComponent<Image>().DOPause();
                gauge.transform.GetChild(1).GetComponent<Image>().DOPause();
                gauge.transform.GetChild(2).GetComponent<Image>().DOPause();
                gauge.transform.GetChild(0).GetComponent<Image>().DOFade(0f, 0.2f).SetUpdate(true);
                gauge.transform.GetChild(1).GetComponent<Image>().DOFade(0f, 0.2f).SetUpdate(true);
                gauge.transform.GetChild(2).GetComponent<Image>().DOFade(0f, 0.2f).SetUpdate(true);
            }
            if (motherGauge != null)
            {
                motherGauge.transform.GetChild(0).GetComponent<Image>().DOPause();
                motherGauge.transform.GetChild(1).GetComponent<Image>().DOPause();
                motherGauge.transform.GetChild(2).GetComponent<Image>().DOPause();
                motherGauge.transform.GetChild(0).GetComponent<Image>().DOFade(0f, 0.2f).SetUpdate(true);
                motherGauge.transform.GetChild(1).GetComponent<Image>().DOFade(0f, 0.2f).SetUpdate(true);
                motherGauge.transform.GetChild(2).GetComponent<Image>().DOFade(0f, 0.2f).SetUpdate(true);
            }
        }
    }
    /// <summary>
    /// Flashes children 0 and 1 of a flower's gauge: they fade in over 0.2 s unscaled, then fade
    /// out over 5 s. The fade-out tween has no SetUpdate(true), so it follows the game's time
    /// scale. param must be a key in flower_ObjectGauge, and the level icon in child 2 is not
    /// touched.
    /// </summary>
    private void OnHitFlowerActiveGause(GameObject param)
    {

        flower_ObjectGauge[param].transform.GetChild(0).GetComponent<Image>().DOPause();
        flower_ObjectGauge[param].transform.GetChild(1).GetComponent<Image>().DOPause();
        flower_ObjectGauge[param].transform.GetChild(0).GetComponent<Image>().DOFade(1, 0.2f).SetUpdate(true).OnComplete(() => { flower_ObjectGauge[param].transform.GetChild(0).GetComponent<Image>().DOFade(0, 5); });
        flower_ObjectGauge[param].transform.GetChild(1).GetComponent<Image>().DOFade(1, 0.2f).SetUpdate(true).OnComplete(() => { flower_ObjectGauge[param].transform.GetChild(1).GetComponent<Image>().DOFade(0, 5); });



    }
    private void OnActiveGause(GameObject param, bool isAll)
    {
    }
    #endregion
}
