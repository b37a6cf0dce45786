/*
 * Runs the in-stage HUD: it keeps the water balance and per-slot creation prices, and drives the
 * HP gauge objects that flower_ObjectGauge maps to each flower, plus the separate mother gauge.
 * Button handlers switch between play, edit, pause and tutorial modes. They do this by setting
 * Time.timeScale and DOTween.timeScale, posting PAUSE and ACTIVE_GRID notifications through
 * M_EventManager, and toggling the grid on the O_Sets component. Scene changes first fade
 * logoPanel to opaque, then post CHANGE_SCENE from that fade's completion callback.
 * flower_ObjectGauge and flower_ObjectGrid are cleared together on the title, how-to and
 * tutorial-skip paths, and a destroyed flower's entries are removed from both.
 */
using System.Collections;
using System.Collections.Generic;
using NorvelixLibrary;
using DG.Tweening;
using Gamelogic.Grids2;
using UnityEngine;
using UnityEngine.UI;



public partial class M_UIManager : MonoBehaviour, IEventListener
{
    /// <summary>
    /// Syncs every gauge to its flower after a load, sets the guide flags from the best score,
    /// hides the grid overlay, and refills all gauges once if a one-more-time continue is pending.
    /// </summary>
    private void OnSetLoadFlower()
    {
        foreach (var flower in flower_ObjectGauge)
        {
            GameObject tmp = flower.Key;
            
            // Child 1 is the HP bar; its X scale is hp as a fraction of full HP, set instantly
            // (duration 0). The 1f keeps the division in floats; integer 1 / FIRST_FLOWER_HP would
            // give 0 for any maximum above 1. For example, with a maximum of 10 and hp 4 the bar
            // scales to 0.4.
            flower_ObjectGauge[tmp].transform.GetChild(1).DOScaleX((1f / SettingVar.FIRST_FLOWER_HP) * tmp.GetComponent<O_Flower>().hp , 0f);
            // Child 2 shows the level badge; lv indexes lvSprite directly, so lvSprite needs an
            // entry for every level a flower can reach.
            flower_ObjectGauge[tmp].transform.GetChild(2).gameObject.GetComponent<Image>().sprite = lvSprite[tmp.GetComponent<O_Flower>().lv];
        }

        setsObject.GetComponent<O_Sets>().FlowerObjectLayerInit();

        // Below a best score of 5 every guide is marked unseen so it can show again; from 5 up,
        // all are marked seen.
        if (M_DataManager.Instance.dbUser.bestScore < 5)
        {
            for (int i = 0; i < isGuideSeen.Length; i++)
            {
                isGuideSeen[i] = false;
            }
        }
        else
        {
            for (int i = 0; i < isGuideSeen.Length; i++)
            {
                isGuideSeen[i] = true;
            }
        }
        
        
        setsObject.GetComponent<O_Sets>().GridAlphaControl(false);

        // The flag is cleared before AllGaugeFullCharge so the refill happens only once per
        // continue.
        if (isOneMoreTime)
        {
            isOneMoreTime = false;
            AllGaugeFullCharge();
        }
    }

    /// <summary>
    /// Moves a line flower's gauge to the screen position of its end cells, projected through the
    /// main camera.
    /// </summary>
    private void OnRenewWhiteGaugePosition(GameObject param)
    {
        
        O_Flower flower = param.GetComponent<O_Flower>();

        
        
        
        // For a width-oriented flower the gauge sits at the midpoint of the two end cells' world X
        // and Y, with Z forced to 0.
        if (flower.isWidth)
        {
            flower_ObjectGauge[param].transform.position = Camera.main.WorldToScreenPoint(new Vector3((setsObject.GetComponent<O_Sets>().GridToGameObject(flower.whiteFlowerEndGrid[0]).transform.position.x +
                                                                                                       setsObject.GetComponent<O_Sets>().GridToGameObject(flower.whiteFlowerEndGrid[1]).transform.position.x) * 0.5f,
                (setsObject.GetComponent<O_Sets>().GridToGameObject(flower.whiteFlowerEndGrid[0]).transform.position.y +
                 setsObject.GetComponent<O_Sets>().GridToGameObject(flower.whiteFlowerEndGrid[1]).transform.position.y) * 0.5f,0));
        }
        else
        {
            // Otherwise the gauge goes to the end cell with the smaller grid Y. For example, ends
            // at Y=5 and Y=2 pick the Y=2 cell; if the Y values are equal, end 0 is used.
            if (flower.whiteFlowerEndGrid[0].Y > flower.whiteFlowerEndGrid[1].Y)
            {
                flower_ObjectGauge[param].transform.position = Camera.main.WorldToScreenPoint(setsObject.GetComponent<O_Sets>().GridToGameObject(flower.whiteFlowerEndGrid[1]).transform.position);
            }
            else
            {
                flower_ObjectGauge[param].transform.position = Camera.main.WorldToScreenPoint(setsObject.GetComponent<O_Sets>().GridToGameObject(flower.whiteFlowerEndGrid[0]).transform.position);

            }
        }
    }

    /// <summary>
    /// Tears a flower down: it stops its event handling, plays a shake and fade that run even while
    /// the game is paused, destroys the object when the shake ends, and drops it from both maps.
    /// </summary>
    private void OnDestroyFlower(GameObject param)
    {
        // Listeners are removed first so the dying flower stops reacting to events during its 0.5
        // s removal animation.
        param.GetComponent<O_Flower>().RemoveEventListener();
        if (param.GetComponent<O_Flower>().kind == EnumList.CANNON_KIND.LINE)
        {
            param.GetComponent<O_WhiteFlowerDamage>().RemoveEventListener();
        }
        param.GetComponent<O_Flower>().isDestroy = true;

        Sprite damageSprite;
        
        // Random.Range with int arguments excludes the maximum, so this yields 0 or 1 and picks
        // one of the two damage sprite sets with even odds, indexed by level.
        if (Random.Range(0,2) == 0)
        {
            damageSprite = flowerBottomDamageSprite1[param.GetComponent<O_Flower>().lv];
        }
        else
        {
            damageSprite = flowerBottomDamageSprite2[param.GetComponent<O_Flower>().lv];
        }
        
        param.GetComponent<O_Flower>().DieFlower(damageSprite);
        // The gauge is destroyed at once, but the flower stays in the map until the end of this
        // method because the lines above still look it up.
        Destroy(flower_ObjectGauge[param]);
        // Pauses any tween running on the transform so it can't fight the shake below.
        param.transform.DOPause();

        // SetUpdate(true) runs the shake on unscaled time, so the removal finishes even while
        // Time.timeScale is 0 in edit or pause mode.
        param.transform.DOShakePosition(0.5f, 0.05f, 10, 90, false, true).OnComplete(() =>
        {
            Destroy(param);
            
        }).SetUpdate(true);


        // Non-line flowers fade their own sprite and child 0. Line flowers instead fade the
        // LineRenderer from white to transparent and fade both child sprites. Each fade takes
        // about 0.44–0.45 s, so it ends before the 0.5 s shake destroys the object.
        if (param.GetComponent<O_Flower>().kind != EnumList.CANNON_KIND.LINE)
        {
            param.GetComponent<SpriteRenderer>().DOFade(0, 0.2f + 0.24f).SetUpdate(true);
            param.transform.GetChild(0).GetComponent<SpriteRenderer>().DOFade(0, 0.2f + 0.25f).SetUpdate(true);
        }
        else if (param.GetComponent<O_Flower>().kind == EnumList.CANNON_KIND.LINE)
        {
            param.GetComponent<LineRenderer>().DOColor(new Color2(Color.white,Color.white ),new Color2(new Color(1,1,1,0), new Color(1,1,1,0) ), 0.2f + 0.24f).SetUpdate(true);
            param.transform.GetChild(0).GetComponent<SpriteRenderer>().DOFade(0, 0.2f + 0.25f).SetUpdate(true);
            param.transform.GetChild(1).GetComponent<SpriteRenderer>().DOFade(0, 0.2f + 0.25f).SetUpdate(true);
        }

        // Entries are removed only after every lookup above, so flower_ObjectGauge[param] is still
        // valid during teardown.
        flower_ObjectGrid.Remove(param);
        flower_ObjectGauge.Remove(param);
    }

    /// <summary>
    /// Enters the placement mode the same way ClickEdit does. Unlike ClickEdit, it has no exit
    /// branch: whatever the current mode, it always reinitialises the flower layers, sets
    /// isPossibleClick on the grid trigger, closes both select panels and shows the grid overlay.
    /// </summary>
    public void PossibleClick()
    {
        if (!isEdit)
        {
            Time.timeScale = 0;
            M_SoundManager.Instance.click2.Play();
            backButton.SetActive(false);
            // A create button stays enabled only while water covers its current price; otherwise
            // it is greyed out and made non-interactable.
            for (int i = 0; i < flowerUpgradeWater.Length; i++)
            {
                if (water < flowerUpgradeWater[i])
                {
                    flowerCreateButton[i].color = Color.gray;
                    flowerCreateParentButton[i].interactable = false;
                }
                else
                {
                    flowerCreateButton[i].color = Color.white;
                    flowerCreateParentButton[i].interactable = true;
                }
            }

            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.PAUSE, this, true);
            isEdit = true;

            setsObject.GetComponent<O_Sets>().ClickActiveGrid(true);
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.ACTIVE_GRID, this, true);

            // In READY state only the back button is offered; once play has started, the play
            // button is shown instead.
            if (M_GameManager.Instance.gameState == GAME_STATE.READY)
            {
                fastButton.SetActive(false);
                playButton.SetActive(false);
                backButton.SetActive(true);
            }
            else
            {
                fastButton.SetActive(false);
                playButton.SetActive(true);
                backButton.SetActive(false);
            }

            AllGauseActiveControl(true);


            
        }
        
        setsObject.GetComponent<O_Sets>().FlowerObjectLayerInit();
        gridEventTrigger.isPossibleClick = true;

        flowerSelectPanel.SetActive(false);
        motherSelectPanel.SetActive(false);
        setsObject.GetComponent<O_Sets>().GridAlphaControl(true);


    }


    private void OnInitEventListenerInManager()
    {
        InitEventListener();
    }

    private void OnSetsObjectControl(bool param)
    {
        setsObject.SetActive(param);
    }

    /// <summary>
    /// The restart is deferred until logoPanel has faded to opaque over 0.5 s, while the ad call
    /// runs immediately.
    /// </summary>
    public void ClickRestart()
    {
        M_SoundManager.Instance.click.Play();
        logoPanel.SetActive(true);
        logoPanelImage.DOFade(1, 0.5f).OnComplete(() =>
        {
            Restart();
        });
        MyGameSDK.AdsMgr.getInstance().showExtraAd("ClickRestart");
    }

    /// <summary>
    /// Posts the reload notifications before the scene change to scene index 1, then restores both
    /// time scales so the new scene doesn't start frozen.
    /// </summary>
    private void Restart()
    {
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_SEEN_ADS, this, false);
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.USER_ROAD, this);
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.DATA_ROAD, this);

        // Resets the continue button's tint instantly (duration 0).
        oneMoreButton.image.DOColor(Color.white, 0f);

        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.CHANGE_SCENE, this, 1);

        Time.timeScale = 1;
        DOTween.timeScale = 1;
    }

    /// <summary>
    /// Reactivates the stage and unfreezes time. A no-ads purchase grants Reward directly;
    /// otherwise the reward video is shown.
    /// </summary>
    public void ClickOneMore()
    {
        setsObject.SetActive(true);
        Time.timeScale = 1;
        if (M_DataManager.Instance.dbUser.isBuyNoAds)
        {
            Reward();
        }
        else
        {
            ADSManager.Instance.ShowRewardVideo();
        }


    }

    public void ClickGiveUp()
    {
        M_SoundManager.Instance.click.Play();
        setsObject.GetComponent<O_Sets>().ClickActiveGrid(false);
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.ACTIVE_GRID, this, false);
        // ClickPause toggles the pause state, so its effect here depends on whether the game was
        // already paused.
        ClickPause();
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.GAME_OVER, this);
        setsObject.SetActive(false);
        MyGameSDK.AdsMgr.getInstance().showExtraAd("ClickGiveUp");
    }

    public void ClickTitle()
    {
        // Time is unfrozen before the fade because the fade tween has no SetUpdate(true) and would
        // not advance at timeScale 0.
        Time.timeScale = 1;
        M_SoundManager.Instance.click.Play();
        logoPanel.SetActive(true);
        logoPanelImage.DOFade(1, 0.5f).OnComplete(() =>
        {
            Title();
        });
        MyGameSDK.AdsMgr.getInstance().showExtraAd("ClickTitle");
    }

    private void Title()
    {
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.CHANGE_GAME_STATE, this, GAME_STATE.TITLE);

        flower_ObjectGauge.Clear();
        flower_ObjectGrid.Clear();
        isEdit = false;

        // Destroy takes effect at the end of the frame, so childCount stays constant while this
        // index loop runs and every child is visited.
        for (int i = 0; i < gaugeParentPanel.transform.childCount; i++)
        {
            Destroy(gaugeParentPanel.transform.GetChild(i).gameObject);
        }

        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.CHANGE_SCENE, this, 0);
        Time.timeScale = 1;
        DOTween.timeScale = 1;
    }

    /// <summary>
    /// Charges the current price for slot param, then raises that slot's price. The first creation
    /// adds 50; each later one adds CREATE_FLOWER_RISE_WATER times the number of earlier creations.
    /// For example, the price goes up by 50, then 1×rise, then 2×rise.
    /// </summary>
    private void OnSpendWaterCreateFlower(int param)
    {
        water -= flowerUpgradeWater[param];
        waterText.text = water.ToString();

        if (flowerCreateCount[param] == 0)
        {
            flowerUpgradeWater[param] += 50;
        }
        else if (flowerCreateCount[param] != 0)
        {
            flowerUpgradeWater[param] += SettingVar.CREATE_FLOWER_RISE_WATER * flowerCreateCount[param];
        }
        
        
        // The count is incremented after the price rise, so the rise always uses the number of
        // creations before this one.
        flowerCreateCount[param]++;
        flowerUpgradeWaterText[param].text = flowerUpgradeWater[param].ToString();

        
        // Water and prices have both changed, so every create button's affordability is
        // recomputed.
        for (int i = 0; i < flowerUpgradeWater.Length; i++)
        {
            if (water < flowerUpgradeWater[i])
            {
                flowerCreateButton[i].color = Color.gray;
                flowerCreateParentButton[i].interactable = false;
            }
            else
            {
                flowerCreateButton[i].color = Color.white;
                flowerCreateParentButton[i].interactable = true;
            }
        }
    }

    /// <summary>
    /// Deducts param water and refreshes every create button. The heal handlers call it with 0
    /// purely to refresh the buttons after their own deduction.
    /// </summary>
    private void SpendWaterSendCreate(int param)
    {
        water -= param;
        waterText.text = water.ToString();


        for (int i = 0; i < flowerUpgradeWater.Length; i++)
        {
            if (water < flowerUpgradeWater[i])
            {
                flowerCreateButton[i].color = Color.gray;
                flowerCreateParentButton[i].interactable = false;
            }
            else
            {
                flowerCreateButton[i].color = Color.white;
                flowerCreateParentButton[i].interactable = true;
            }
        }
    }

    /// <summary>
    /// Fills the flower panel for the tapped flower and highlights its grid cell.
    /// </summary>
    private void OnSelectFlower(GameObject param)
    {
        nowSelectFlower = param.GetComponent<O_Flower>();


        // Healing costs FLOWER_HEAL_WATER per missing HP point and is clamped to 0 when hp is at
        // or above full. For example, 3 missing points cost 3×FLOWER_HEAL_WATER.
        nowHealWater = SettingVar.FLOWER_HEAL_WATER * (SettingVar.FIRST_FLOWER_HP - nowSelectFlower.hp);
        if (nowHealWater <= 0)
        {
            nowHealWater = 0;
        }

        flowerHealText.text = nowHealWater.ToString();

        nowUpgradeWater = 0;

        // The upgrade price comes from a table indexed by [kind, lv] and is read only below level
        // 4; at 4 or above the cost stays 0 and the label reads "Max".
        if (nowSelectFlower.lv < 4)
        {
            nowUpgradeWater = SettingVar.FLOWER_UPGRADE_WATER[(int) nowSelectFlower.kind, nowSelectFlower.lv];
        }

        flowerUpgradeText.text = nowUpgradeWater.ToString();


        if (nowSelectFlower.lv >= 4)
        {
            flowerUpgradeText.text = "Max";
        }

        // Upgrade is blocked at max level or when the price exceeds water. Heal is blocked at full
        // HP or when water can't cover it.
        if (nowSelectFlower.lv >= 4 || nowUpgradeWater > water)
        {
            flowerUpgradeButton.interactable = false;
        }
        else
        {
            flowerUpgradeButton.interactable = true;
        }

        if (nowSelectFlower.hp >= SettingVar.FIRST_FLOWER_HP || water < nowHealWater)
        {
            flowerHealButton.interactable = false;
        }
        else
        {
            flowerHealButton.interactable = true;
        }

        flowerSelectPanel.SetActive(true);
        motherSelectPanel.SetActive(false);
        setsObject.GetComponent<O_Sets>().SelectGridAlphaControl(nowSelectFlower.grid);
    }

    private void OnSelectMother()
    {
        RenewMotherSelectPanel();
        flowerSelectPanel.SetActive(false);
        motherSelectPanel.SetActive(true);
        setsObject.GetComponent<O_Sets>().SelectMotherGridAlphaControl();
    }

    /// <summary>
    /// Creates the mother gauge from the shared gauge prefab at the screen position of grid cell
    /// (3, 4), under gaugeParentPanel, so it is destroyed along with the flower gauges on the title
    /// and skip paths.
    /// </summary>
    private void CreateMotherGauge()
    {
        motherGauge = Instantiate(gaugePref,
            Camera.main.WorldToScreenPoint(setsObject.GetComponent<O_Sets>().grid[new GridPoint2(3, 4)].gameObject
                .transform.position), Quaternion.identity, gaugeParentPanel.transform);

        motherGauge.transform.GetChild(1).GetComponent<Image>().sprite = motherHpSprite;
        // Children 0 and 1 stop taking raycasts so the gauge doesn't block taps on the grid
        // beneath it. Child 2, which flower gauges use as the level badge, is hidden.
        motherGauge.transform.GetChild(0).GetComponent<Image>().raycastTarget = false;
        motherGauge.transform.GetChild(1).GetComponent<Image>().raycastTarget = false;
        motherGauge.transform.GetChild(2).gameObject.SetActive(false);
        motherGauge.transform.GetChild(1).DOScaleX((1f / SettingVar.FIRST_MOTHER_HP) * motherHp, 0f);
    }

    /// <summary>
    /// A hit costs 1 HP and a heal restores 1 HP, and the bar is rescaled instantly to hp /
    /// FIRST_MOTHER_HP.
    /// </summary>
    private void OnChangeMotherGauge(bool isHeal)
    {
        Transform gauge = motherGauge.transform.GetChild(1);

        if (!isHeal)
        {
            M_SoundManager.Instance.breakSound.Play();
            motherHp--;
            // GAME_OVER is posted whenever HP after a hit is 0 or below. The bar is rescaled only
            // for HP 0 or above, so it never gets a negative scale.
            if (motherHp <= 0)
            {
                M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.GAME_OVER, this);
            }

            if (motherHp >= 0)
            {
                gauge.DOScaleX((1f / SettingVar.FIRST_MOTHER_HP) * motherHp, 0f);
            }
        }
        else
        {
            motherHp++;
            M_SoundManager.Instance.flowerHeal.Play();
            gauge.DOScaleX((1f / SettingVar.FIRST_MOTHER_HP) * motherHp, 0f);
        }
    }

    /// <summary>
    /// Flashes the mother gauge on a hit. Running fades are paused first, then both images fade in
    /// over 0.2 s on unscaled time and afterwards fade out over 5 s.
    /// </summary>
    private void OnHitMotherActiveGauge()
    {
        motherGauge.transform.GetChild(0).GetComponent<Image>().DOPause();
        motherGauge.transform.GetChild(1).GetComponent<Image>().DOPause();

        motherGauge.transform.GetChild(0).GetComponent<Image>().DOFade(1, 0.2f).OnComplete(() =>
        {
            motherGauge.transform.GetChild(0).GetComponent<Image>().DOFade(0, 5f);
        }).SetUpdate(true);

        motherGauge.transform.GetChild(1).GetComponent<Image>().DOFade(1, 0.2f).OnComplete(() =>
        {
            motherGauge.transform.GetChild(1).GetComponent<Image>().DOFade(0, 5f);
        }).SetUpdate(true);
    }

    /// <summary>
    /// Recomputes the mother-heal and heal-all prices and their button states from the current
    /// water and HP values.
    /// </summary>
    private void RenewMotherSelectPanel()
    {
        nowMotherHeal = SettingVar.MOTHER_HEAL_WATER;
        motherHealText.text = nowMotherHeal.ToString();

        // At full HP the label shows 0, but nowMotherHeal keeps the fixed price; the button below
        // is disabled in that case anyway.
        if (motherHp == SettingVar.FIRST_MOTHER_HP)
        {
            motherHealText.text = "0";
        }

        nowAllHeal = 0;

        // The heal-all price adds up the missing HP of every flower with a gauge, then multiplies
        // by FLOWER_HEAL_WATER. For example, flowers missing 2 and 3 HP give 5×FLOWER_HEAL_WATER.
        foreach (var flower in flower_ObjectGauge.Keys)
        {
            O_Flower tmp = flower.GetComponent<O_Flower>();
            int cnt = SettingVar.FIRST_FLOWER_HP - tmp.hp;
            nowAllHeal += cnt;
        }

        nowAllHeal *= SettingVar.FLOWER_HEAL_WATER;
        allHealText.text = nowAllHeal.ToString();

        if (water >= nowMotherHeal && motherHp < SettingVar.FIRST_MOTHER_HP)
        {
            motherHealButton.interactable = true;
        }
        else
        {
            motherHealButton.interactable = false;
        }


        // Heal-all is enabled only when something is damaged and water covers the total.
        if (water >= nowAllHeal && nowAllHeal != 0)
        {
            allHealButton.interactable = true;
        }
        else
        {
            allHealButton.interactable = false;
        }
    }

    /// <summary>
    /// Heals every mapped flower and charges the nowAllHeal price computed at the last panel
    /// refresh, then refreshes the create buttons and the panel.
    /// </summary>
    public void ClickAllHeal()
    {

        M_SoundManager.Instance.flowerHeal.Play();

        foreach (var flower in flower_ObjectGauge.Keys)
        {
            flower.GetComponent<O_Flower>().HealFlower();
        }

        water -= nowAllHeal;
        waterText.text = water.ToString();
        SpendWaterSendCreate(0);
        RenewMotherSelectPanel();

        Debug.Log("UIManager ClickAllHeal");
        MyGameSDK.AdsMgr.getInstance().showExtraAd("ClickAllHeal");  // 전면 광고 호출
    }
    
    public void ClickMotherHeal()
    {
        M_SoundManager.Instance.flowerHeal.Play();

        // The gauge is raised before water is charged, and RenewMotherSelectPanel runs afterwards
        // so the button states reflect the new HP and balance.
        OnChangeMotherGauge(true);
        water -= nowMotherHeal;
        waterText.text = water.ToString();
        SpendWaterSendCreate(0);
        RenewMotherSelectPanel();

        Debug.Log("UIManager ClickMotherHeal");
        MyGameSDK.AdsMgr.getInstance().showExtraAd("ClickMotherHeal");  // 전면 광고 호출
    }

    /// <summary>
    /// Leaves edit mode the way ClickBack does, then ends the tutorial. It sets tutorialIndex to
    /// 26, destroys all gauge objects, clears both maps, turns off the tutorial flags and loads
    /// scene 1 once the logo fade completes.
    /// </summary>
    public void ClickTutorialSkip()
    {
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.PAUSE, this, false);
        isEdit = false;
        setsObject.GetComponent<O_Sets>().ClickActiveGrid(false);
        setsObject.GetComponent<O_Sets>().ResetSettable(false);
        OnCreateFlowerSendUI();
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.ACTIVE_GRID, this, false);
        AllGauseActiveControl(false);
        
        
        
        flowerSelectPanel.SetActive(false);
        motherSelectPanel.SetActive(false);
        tutorialIndex = 26;
        for (int i = 0; i < gaugeParentPanel.transform.childCount; i++)
        {
            Destroy(gaugeParentPanel.transform.GetChild(i).gameObject);
        }
        flower_ObjectGrid.Clear();
        flower_ObjectGauge.Clear();
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_IS_FIRST, this, false);
        M_GameManager.Instance.isTutorial = false;
        setsObject.GetComponent<O_Sets>().isTutorial = false;

        // Time scales are restored before the fade so the fade tween can run.
        Time.timeScale = 1;
        DOTween.timeScale = 1;
        logoPanel.SetActive(true);
        logoPanelImage.DOFade(1, 0.5f).OnComplete(() =>
        {
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.CHANGE_SCENE, this, 1);
        });
        MyGameSDK.AdsMgr.getInstance().showExtraAd("ClickTutorialSkip");
    }

    /// <summary>
    /// Leaves edit mode, restarts the tutorial at index 1, turns on the tutorial flags and loads
    /// scene 1 once the logo fade completes.
    /// </summary>
    public void ClickHowTo()
    {
        tutorialIndex = 1;
        tmpTutorialIndex = 1;
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.PAUSE, this, false);
        isEdit = false;
        setsObject.GetComponent<O_Sets>().ClickActiveGrid(false);
        setsObject.GetComponent<O_Sets>().ResetSettable(false);
        OnCreateFlowerSendUI();
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.ACTIVE_GRID, this, false);
        AllGauseActiveControl(false);
        
        flowerSelectPanel.SetActive(false);
        motherSelectPanel.SetActive(false);
        setsObject.GetComponent<O_Sets>().isTutorial = true;
        M_GameManager.Instance.isTutorial = true;

        flower_ObjectGrid.Clear();
        flower_ObjectGauge.Clear();
        
        M_SoundManager.Instance.click.Play();
        
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_IS_FIRST, this, true);

        logoPanel.SetActive(true);
        logoPanelImage.DOFade(1, 0.5f).OnComplete(() =>
        {
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.CHANGE_SCENE, this, 1);
        });
        Debug.Log("UIManager ClickHowTo");
        MyGameSDK.AdsMgr.getInstance().showExtraAd("ClickHowTo");  // 전면 광고 호출
    }
    

    public void ClickInApp(bool isActive)
    {
        M_SoundManager.Instance.click.Play();
        StartCoroutine(ControlInAppPanelCoroutine(isActive));
        Debug.Log("UIManager ClickInApp");
        MyGameSDK.AdsMgr.getInstance().showExtraAd("ClickInApp");  // 전면 광고 호출
    }

    /// <summary>
    /// Waits for the end of the frame, then records the no-ads purchase, saves it and updates the
    /// label. The flag check means a repeated call does not save again.
    /// </summary>
    public IEnumerator InApp(bool isActive)
    {
        yield return new WaitForEndOfFrame();



        if (!M_DataManager.Instance.dbUser.isBuyNoAds)
        {
            M_DataManager.Instance.dbUser.isBuyNoAds = true;
            M_SaveAndLoad.Save();
            noAdsText.text = "광고 제거[구매 완료]";
        }




    }


    /// <summary>
    /// Toggles pause. Resuming posts PAUSE false only outside edit mode, because edit mode keeps
    /// the stage paused. In both cases the time scales are set back to 1.
    /// </summary>
    public void ClickPause()
    {
        M_SoundManager.Instance.click.Play();
        if (!isPause)
        {
            StartCoroutine(Pause());
            pausePanel.SetActive(true);
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.PAUSE, this, true);
            isPause = true;
        }
        else
        {
            StartCoroutine(Pause());
            if (!isEdit)
            {
                M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.PAUSE, this, false);
            }

            isPause = false;

            Time.timeScale = 1;
            DOTween.timeScale = 1;

            // setsObject is null-checked here because this path can run after setsObject has gone,
            // for example from ClickGiveUp.
            if (setsObject != null)
            {
                setsObject.GetComponent<O_Sets>().FlowerObjectLayerInit();
            }

        }
    }

    /// <summary>
    /// Toggles edit mode. Entering freezes time, recomputes affordability and activates the grid.
    /// Leaving unfreezes time, resets the settable cells, hides the gauges and posts ACTIVE_GRID
    /// false. Both paths close the select panels.
    /// </summary>
    public void ClickEdit()
    {
        M_SoundManager.Instance.click.Play();
        if (!isEdit)
        {
            Time.timeScale = 0;
            backButton.SetActive(false);
            for (int i = 0; i < flowerUpgradeWater.Length; i++)
            {
                if (water < flowerUpgradeWater[i])
                {
                    flowerCreateButton[i].color = Color.gray;
                    flowerCreateParentButton[i].interactable = false;
                }
                else
                {
                    flowerCreateButton[i].color = Color.white;
                    flowerCreateParentButton[i].interactable = true;
                }
            }

            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.PAUSE, this, true);
            isEdit = true;

            setsObject.GetComponent<O_Sets>().ClickActiveGrid(true);
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.ACTIVE_GRID, this, true);

            if (M_GameManager.Instance.gameState == GAME_STATE.READY)
            {
                fastButton.SetActive(false);
                playButton.SetActive(false);
                backButton.SetActive(true);
            }
            else
            {
                fastButton.SetActive(false);
                playButton.SetActive(true);
                backButton.SetActive(false);
            }

            AllGauseActiveControl(true);
        }
        else
        {
            Time.timeScale = 1;
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.PAUSE, this, false);
            isEdit = false;

            setsObject.GetComponent<O_Sets>().ClickActiveGrid(false);
            setsObject.GetComponent<O_Sets>().ResetSettable(false);
            // OnCreateFlowerSendUI runs after the settable cells are reset and before ACTIVE_GRID
            // false is broadcast, the same order used by ClickBack, ClickTutorialSkip and
            // ClickHowTo.
            OnCreateFlowerSendUI();
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.ACTIVE_GRID, this, false);
            AllGauseActiveControl(false);







            Time.timeScale = 1;
            DOTween.timeScale = 1;


        }

        flowerSelectPanel.SetActive(false);
        motherSelectPanel.SetActive(false);
        
        Debug.Log("UIManager ClickEdit");
        MyGameSDK.AdsMgr.getInstance().showExtraAd("ClickEdit");  // 전면 광고 호출
    }

    /// <summary>
    /// Always leaves edit mode and shows the play button. It cancels any pending line-flower
    /// placement via CancelWhiteFlower before the flower layers are reinitialised.
    /// </summary>
    public void ClickBack()
    {
        M_SoundManager.Instance.click.Play();
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.PAUSE, this, false);
        isEdit = false;
        setsObject.GetComponent<O_Sets>().ClickActiveGrid(false);
        setsObject.GetComponent<O_Sets>().ResetSettable(false);
        OnCreateFlowerSendUI();
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.ACTIVE_GRID, this, false);
        AllGauseActiveControl(false);

        Time.timeScale = 1;
        DOTween.timeScale = 1;
        flowerSelectPanel.SetActive(false);
        motherSelectPanel.SetActive(false);
        fastButton.SetActive(false);
        playButton.SetActive(true);
        backButton.SetActive(false);

        setsObject.GetComponent<O_Sets>().CancelWhiteFlower();
        setsObject.GetComponent<O_Sets>().FlowerObjectLayerInit();
        
        Debug.Log("UIManager ClickBack");
        MyGameSDK.AdsMgr.getInstance().showExtraAd("ClickBack");  // 전면 광고 호출
    }

}
