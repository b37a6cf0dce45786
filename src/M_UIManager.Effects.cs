/*
 * Coroutines that run the UI manager's timed transitions: tutorial completion, the in-app and
 * pause panels, the logo fade, the wave-clear banner and the game-over sequence. Each one staggers
 * DOTween tweens with yields so that elements move in one after another. Several of them read or
 * set shared flags such as isAllTutorialComplete, isInApp, isPossiblePause and isLogoSeen. The
 * pause and game-over paths pair SetUpdate(true) tweens with WaitForSecondsRealtime so they keep
 * animating while the time scale is stopped. The other effects use scaled waits. The waits only
 * take effect when these are run through StartCoroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using DG.Tweening;

using UnityEngine.UI;

using NorvelixLibrary;

using System;

using Gamelogic.Grids2;

public partial class M_UIManager : MonoBehaviour, IEventListener
{
    /// <summary>
    /// Works in two stages across calls. The first call only shows the "1/2" banner and sets
    /// isAllTutorialComplete, then returns. The next call does the real teardown, posts the events
    /// and leads into the scene change.
    /// </summary>
    public IEnumerator setTutorialCompleteMessage()
    {
        if (isAllTutorialComplete == false)
        {
            waveClearText.text = "Tutorial Clear 1/2";
            WaveClearActiveControl(true, 0.3f);
            fastButton.SetActive(false);

            backButton.SetActive(false);
            playButton.SetActive(true);

            yield return new WaitForSeconds(1);
            WaveClearActiveControl(false, 0.3f);

            isAllTutorialComplete = true;
            yield break;
        }

        // From here on the method runs only once the first stage has already set
        // isAllTutorialComplete.
        tutorialIndex = 26;

        // 튜토리얼이 클리어되면 ui매니저의 게이지 딕셔너리를 초기화하고
        for (int i = 0; i < gaugeParentPanel.transform.childCount; i++) {
            // Unity defers Destroy until the end of the frame, so childCount stays the same during
            // the loop and every child is still reached by index.
            Destroy(gaugeParentPanel.transform.GetChild(i).gameObject);
        }

        // Both maps are emptied here. Otherwise later loops over them, such as the game-over fade,
        // would still reach entries from the tutorial.
        flower_ObjectGrid.Clear();
        flower_ObjectGauge.Clear();

        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_IS_FIRST, this, false);

        // The game manager and O_Sets each keep their own isTutorial flag, so both must be
        // cleared.
        M_GameManager.Instance.isTutorial = false;
        setsObject.GetComponent<O_Sets>().isTutorial = false;

        waveClearText.text = "Tutorial Clear";

        WaveClearActiveControl(true, 0.3f);

        // The banner stays up for 2s. The 0.3s wait after hiding it matches the 0.3s hide time, so
        // the logo starts only after the banner has gone.
        yield return new WaitForSeconds(2f);

        WaveClearActiveControl(false, 0.3f);

        yield return new WaitForSeconds(0.3f);

        logoPanel.SetActive(true);
        // RequestSceneChange runs only once the logo has fully faded in, after the banner has finished
        // hiding.
        logoPanelImage.DOFade(1, 0.5f).OnComplete(RequestSceneChange);
    }

    /// <summary>
    /// When true, this fades the overlay to 0.8 alpha and slides the three buttons to local x 0.5,
    /// each starting 0.03s after the one before. When false, it sends them back and turns the panel
    /// off after about 0.26s.
    /// </summary>
    public IEnumerator inAppEffect(bool isActive)
    {
        if (isActive == true)
        {
            isInApp = true;

            inAppPanel.SetActive(true);

            inAppPanelImage.DOFade(0.8f, 0.5f);
            InAppPanelButton[0].transform.DOLocalMoveX(0.5f, 0.2f);

            yield return new WaitForSeconds(0.03f);

            InAppPanelButton[1].transform.DOLocalMoveX(0.5f, 0.2f);

            yield return new WaitForSeconds(0.03f);

            InAppPanelButton[2].transform.DOLocalMoveX(0.5f, 0.2f);

            yield return new WaitForSeconds(0.2f);
        }

        else
        {
            isInApp = false;

            inAppPanelImage.DOFade(0, 0.5f);
            // The return uses world-space DOMoveX, while the entry uses local x, so
            // firstInAppButton.x is read as a world position.
            InAppPanelButton[0].transform.DOMoveX(firstInAppButton.x, 0.2f);

            yield return new WaitForSeconds(0.03f);

            InAppPanelButton[1].transform.DOMoveX(firstInAppButton.x, 0.2f);

            yield return new WaitForSeconds(0.03f);

            InAppPanelButton[2].transform.DOMoveX(firstInAppButton.x, 0.2f);

            yield return new WaitForSeconds(0.2f);

            inAppPanel.SetActive(false);
        }
    }


    /// <summary>
    /// This opens or closes depending on isPause but never changes isPause itself. isPossiblePause
    /// works as a lock for about 0.32s (four 0.03s gaps plus 0.2s), so a call made mid-animation
    /// matches neither branch and does nothing.
    /// </summary>
    public IEnumerator pauseEffect()
    {
        if (isPause == false && isPossiblePause == true)
        {
            isPossiblePause = false;

            pausePanelImage.DOFade(1, 0.5f).SetUpdate(true);
            pausePanelButton[0].transform.DOLocalMoveX(0.5f, 0.2f).SetUpdate(true);

            yield return new WaitForSecondsRealtime(0.03f);

            pausePanelButton[1].transform.DOLocalMoveX(0.5f, 0.2f).SetUpdate(true);

            yield return new WaitForSecondsRealtime(0.03f);

            pausePanelButton[2].transform.DOLocalMoveX(0.5f, 0.2f).SetUpdate(true);

            yield return new WaitForSecondsRealtime(0.03f);

            pausePanelButton[3].transform.DOLocalMoveX(0.5f, 0.2f).SetUpdate(true);

            yield return new WaitForSecondsRealtime(0.03f);

            pausePanelButton[4].transform.DOLocalMoveX(0.5f, 0.2f).SetUpdate(true);

            yield return new WaitForSecondsRealtime(0.2f);

            isPossiblePause = true;
        }

        else if (isPause == true && isPossiblePause == true)
        {
            isPossiblePause = false;

            pausePanelImage.DOFade(0, 0.5f).SetUpdate(true);
            pausePanelButton[0].transform.DOMoveX(firstPauseButton.x, 0.2f).SetUpdate(true);

            yield return new WaitForSecondsRealtime(0.03f);

            pausePanelButton[1].transform.DOMoveX(firstPauseButton.x, 0.2f).SetUpdate(true);

            yield return new WaitForSecondsRealtime(0.03f);

            pausePanelButton[2].transform.DOMoveX(firstPauseButton.x, 0.2f).SetUpdate(true);

            yield return new WaitForSecondsRealtime(0.03f);

            pausePanelButton[3].transform.DOMoveX(firstPauseButton.x, 0.2f).SetUpdate(true);

            yield return new WaitForSecondsRealtime(0.03f);

            pausePanelButton[4].transform.DOMoveX(firstPauseButton.x, 0.2f).SetUpdate(true);

            yield return new WaitForSecondsRealtime(0.2f);

            isPossiblePause = true;
            pausePanel.SetActive(false);
        }

        // Every path reaches this line, including a call that was refused by the lock.
        yield return null;
    }

    /// <summary>
    /// The wait is in scaled time. isLogoSeen is set as soon as the fade starts, not when
    /// HideLogoPanel runs.
    /// </summary>
    public IEnumerator logoFadeOut()
    {
        yield return new WaitForSeconds(1);

        logoPanelImage.DOFade(0, 0.5f).OnComplete(HideLogoPanel);
        isLogoSeen = true;

        M_SoundManager.Instance.BGMPlayControl(true);
        OnSoundControlUi();
    }

    public IEnumerator waveClearEffect()
    {
        WaveClearActiveControl(true, 0.3f);
        fastButton.SetActive(false);

        backButton.SetActive(false);
        playButton.SetActive(true);

        yield return new WaitForSecondsRealtime(1);

        System.GC.Collect();

        WaveClearActiveControl(false, 0.3f);
        possiblePanel.SetActive(true);

        // Every tenth wave (10, 20, 30 and so on) shows an interstitial ad, unless the user has
        // bought the no-ads option.
        if (wave % 10 == 0)
        {
            if (M_DataManager.Instance.dbUser.isBuyNoAds == false)
            {
                ADSManager.Instance.ShowInterstitial();
            }
        }
    }

    public IEnumerator gameOverEffect()
    {
        gameOverPanel.SetActive(true);
        ClickFastCancel();

        // LINE cannons fade a LineRenderer plus two child sprites; other kinds fade their own
        // sprite and first child, so a LINE flower needs at least two children.
        foreach (KeyValuePair<GameObject, GameObject> flowerGauge in flower_ObjectGauge)
        {
            GameObject flower = flowerGauge.Key;

            if (flower.GetComponent<O_Flower>().kind != EnumList.CANNON_KIND.LINE)
            {
                flower.GetComponent<SpriteRenderer>().DOColor(Color.black, SettingVar.GAME_OVER_STOP_DELAY).SetUpdate(true);
                flower.transform.GetChild(0).GetComponent<SpriteRenderer>().DOColor(Color.black, SettingVar.GAME_OVER_STOP_DELAY).SetUpdate(true);
            }
            else if (flower.GetComponent<O_Flower>().kind == EnumList.CANNON_KIND.LINE)
            {
                // This tweens from a fixed white pair rather than from the line's current colours,
                // so the line snaps to white before it darkens.
                flower.GetComponent<LineRenderer>().DOColor(new Color2(Color.white, Color.white),
                    new Color2(Color.black, Color.black), SettingVar.GAME_OVER_STOP_DELAY).SetUpdate(true);
                flower.transform.GetChild(0).GetComponent<SpriteRenderer>().DOColor(Color.black, SettingVar.GAME_OVER_STOP_DELAY).SetUpdate(true);
                flower.transform.GetChild(1).GetComponent<SpriteRenderer>().DOColor(Color.black, SettingVar.GAME_OVER_STOP_DELAY).SetUpdate(true);
            }
        }
        
        // The overlay fades over twice GAME_OVER_STOP_DELAY while the wait is only one delay. This
        // means the sounds and the result start halfway through the darkening.
        AllGauseActiveControl(false);
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.PAUSE, this, true);
        gameOverLayer.DOFade(1, SettingVar.GAME_OVER_STOP_DELAY * 2).SetUpdate(true);
        yield return new WaitForSecondsRealtime(SettingVar.GAME_OVER_STOP_DELAY);

        M_SoundManager.Instance.gameOver.Play();
        M_SoundManager.Instance.breakSound.Play();

        waveResultScore.text = wave.ToString();

        for (int i = 0; i < gameOverImage.Length; i++)
        {
            // Each image slides to its local origin in 0.25s. The 0.25s wait below matches this
            // before the final fade.
            gameOverImage[i].transform.DOLocalMove(new Vector3(0, 0, 0), 0.25f).SetUpdate(true);
        }

        // Grid input is turned off directly on O_Sets and also through the ACTIVE_GRID event, for
        // any other listeners.
        setsObject.GetComponent<O_Sets>().ClickActiveGrid(false);
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.ACTIVE_GRID, this, false);

        yield return new WaitForSecondsRealtime(0.25f);

        GameOverFadeControl(true);
    }
}
