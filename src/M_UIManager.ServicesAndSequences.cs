/*
 * Holds the UI manager's button handlers, a Reward path that resumes a run after a game over, and
 * coroutines that sequence the logo, wave clear, game over and tutorial screens. Most handlers
 * forward to singleton service managers (purchases, social platform, ads, sharing), while state
 * changes reach the rest of the game as M_EventManager notifications carrying an EVENT_TYPE and a
 * payload. GameOverCoroutine and Reward mirror each other: one darkens flowers, slides the game
 * over images in and pauses, and the other slides them back, resets flags and panels and unpauses.
 * TutorialCoroutine is a numbered state machine on tutorialIndex that idles at 0 between steps.
 * Most tweens use SetUpdate(true), so they run on unscaled time and still play while
 * Time.timeScale is reduced or paused.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using NorvelixLibrary;
using NorvelixLibrary.EnumList;

using DG.Tweening;
using Gamelogic.Grids2;

public partial class M_UIManager : MonoBehaviour, IEventListener
{
    #region BUTTON_FUNCTION

    /// <summary>
    /// 광고 제거 구매
    /// </summary>
    public void ClickBuyNoAds()
    {
        // The literal 0 is passed through to the purchase manager unchanged; the result of the
        // purchase is not handled here.
        IapManager.Instance.BuyNOADS(0);
        Debug.Log("UIManager ClickBuyNoAds");
    }

    /// <summary>
    ///  구매 복원
    /// </summary>
    public void ClickRestore()
    {
        IapManager.Instance.RestorePurchases();
        Debug.Log("UIManager ClickRestore");
    }

    /// <summary>
    ///  구글 플레이 업적 창으로 이동
    /// </summary>
    public void ClickAchivements()
    {
        SocialPlatformManager.Instance.ShowAchivements();
        Debug.Log("UIManager ClickAchivements");
    }

    /// <summary>
    /// 구글 플레이 리더보드 창으로 이동
    /// </summary>
    public void ClickLeaderBoard()
    {
        SocialPlatformManager.Instance.ShowLeaderBoard();
        Debug.Log("UIManager ClickLeaderBoard");
    }

    /// <summary>
    /// Only logs; no other action is taken on this button.
    /// </summary>
    public void ClickLike()
    {
        Debug.Log("UIManager ClickLike");
    }

    /// <summary>
    /// Only logs, like ClickLike.
    /// </summary>
    public void ClickStar()
    {
        Debug.Log("UIManager ClickStar");
    }
    /// <summary>
    /// UniShare를 통해서 플레이 중인 게임 캡쳐 이미지 공유
    /// </summary>
    public void ClickShare()
    {
        uniShare.TakeScreenshotAndShare();
        Debug.Log("UIManager ClickShare");
    }

    /// <summary>
    /// Resumes a run after a game over: clears gauges and lookup tables, posts READY, ONE_MORE and
    /// PAUSE false, restores time scales, resets panels to the in-game layout and slides the game
    /// over images back to their saved positions.
    /// </summary>
    public void Reward()
    {
        // Destroy is deferred to the end of the frame, so childCount and GetChild(i) stay stable
        // while this loop walks every gauge child.
        for (int i = 0; i < gaugeParentPanel.transform.childCount; i++)
        {
            Destroy(gaugeParentPanel.transform.GetChild(i).gameObject);
        }

        flower_ObjectGauge.Clear();
        flower_ObjectGrid.Clear();

        M_SoundManager.Instance.click.Play();
        M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_SEEN_ADS, this, true);
        M_EventManager.Instance.PostNotification(EVENT_TYPE.CHANGE_GAME_STATE, this, GAME_STATE.READY);
        M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_IS_HAVE_DATA, this, true);
        // Both Unity and DOTween time scales go back to 1 before ONE_MORE is posted, so listeners
        // react to that event at normal speed.
        Time.timeScale = 1f;
        DOTween.timeScale = 1f;
        M_EventManager.Instance.PostNotification(EVENT_TYPE.ONE_MORE, this, null);
        GameOverFadeControl(false);
        isPause = false;
        isEdit = false;
        inGamePanel.SetActive(true);
        titlePanel.SetActive(false);
        waveClearPanel.SetActive(false);
        pausePanel.SetActive(false);
        playButton.SetActive(true);
        backButton.SetActive(false);
        fastButton.SetActive(false);
        flowerSelectPanel.SetActive(false);
        motherSelectPanel.SetActive(false);
        // Clears any flower type picked for placement before the run resumes.
        nowSelectCreateFlower = CANNON_KIND.EMPTY;

        // Starts at 1 because element 0 is moved separately below, where its tween completion also
        // hides gameOverPanel.
        for (int i = 1; i < gameOverImage.Length; i++)
        {
            gameOverImage[i].transform.DOMove(firstGameOverImage[i], 0.25f).SetUpdate(true);
        }

        foreach (KeyValuePair<GameObject, GameObject> flowerGauge in flower_ObjectGauge)
        {
            GameObject flower = flowerGauge.Key;

            if (flower.GetComponent<O_Flower>().kind != CANNON_KIND.LINE)
            {
                flower.GetComponent<SpriteRenderer>().DOColor(Color.black, SettingVar.GAME_OVER_STOP_DELAY).SetUpdate(true);
                flower.transform.GetChild(0).GetComponent<SpriteRenderer>().DOColor(Color.white, SettingVar.GAME_OVER_STOP_DELAY);
            }
            else if (flower.GetComponent<O_Flower>().kind == CANNON_KIND.LINE)
            {

                flower.GetComponent<LineRenderer>().DOColor(new Color2(Color.black, Color.black), new Color2(Color.white, Color.white), SettingVar.GAME_OVER_STOP_DELAY).SetUpdate(true);
                flower.transform.GetChild(0).GetComponent<SpriteRenderer>().DOColor(Color.white, SettingVar.GAME_OVER_STOP_DELAY).SetUpdate(true);
                flower.transform.GetChild(1).GetComponent<SpriteRenderer>().DOColor(Color.white, SettingVar.GAME_OVER_STOP_DELAY).SetUpdate(true);
            }
        }

        // The payload 1 is passed as given to the scene-change listeners.
        M_EventManager.Instance.PostNotification(EVENT_TYPE.CHANGE_SCENE, this, 1);
        Time.timeScale = 1f;
        DOTween.timeScale = 1f;
        // The panel is deactivated only when this 0.25-second slide ends, so it stays visible
        // while the images move out.
        gameOverImage[0].transform.DOMove(firstGameOverImage[0], 0.25f).OnComplete(() =>
        {
            gameOverPanel.SetActive(false);
        }).SetUpdate(true);

        // Undoes the PAUSE true that GameOverCoroutine posts.
        M_EventManager.Instance.PostNotification(EVENT_TYPE.PAUSE, this, false);
        // Set last, after the panels and events above are restored.
        isOneMoreTime = true;
    }



    public void showBanner()
    {
        ADSManager.Instance.ShowBanner();
    }
    public void hideBanner()
    {
        ADSManager.Instance.HideBanner();
    }
    #endregion

    /// <summary>
    /// Used as the completion callback of the logo fade in LogoCoroutine.
    /// </summary>
    void HideLogoPanel()
    {
        logoPanel.SetActive(false);
    }

    void RequestSceneChange()
    {
        M_EventManager.Instance.PostNotification(EVENT_TYPE.CHANGE_SCENE, this, 1);
    }

    /// <summary>
    /// Holds the logo for 1 second of scaled time, then fades it out over 0.5 seconds; the panel is
    /// hidden only when the fade completes.
    /// </summary>
    IEnumerator LogoCoroutine()
    {
        yield return new WaitForSeconds(1f);
        logoPanelImage.DOFade(0f, 0.5f).OnComplete(HideLogoPanel);
        // Set right after the fade starts, not when it ends, so the logo counts as seen during the
        // fade and background music starts at the same moment.
        isLogoSeen = true;
        M_SoundManager.Instance.BGMPlayControl(true);
        OnSoundControlUi();
    }


    /// <summary>
    /// Shows the wave clear banner for one real-time second, then hides it and shows possiblePanel;
    /// real-time waiting keeps that second the same length at any time scale.
    /// </summary>
    IEnumerator WaveClearCoroutine()
    {
        // The banner is shown with 0.3, and later hidden with 0.3, via WaveClearActiveControl; the
        // play button replaces fast and back for the next wave.
        WaveClearActiveControl(true, 0.3f);
        fastButton.SetActive(false);
        backButton.SetActive(false);
        playButton.SetActive(true);
        yield return new WaitForSecondsRealtime(1);

        // Forces a full garbage collection between waves, while the banner is still on screen and
        // no wave is running.
        System.GC.Collect();
        WaveClearActiveControl(false, 0.3f);
        possiblePanel.SetActive(true);

        // Interstitial shows only on multiples of ten and only when no-ads has not been bought, so
        // wave 20 shows one but wave 15 does not.
        if (wave % 10 == 0 && M_DataManager.Instance.dbUser.isBuyNoAds == false)
        {
            ADSManager.Instance.ShowInterstitial();
        }
    }

    /// <summary>
    /// Game over sequence in order: show panel, cancel fast mode, darken flowers, hide gauges,
    /// pause, fade the layer, wait, play sounds, slide images in, disable the grid, then
    /// GameOverFadeControl(true).
    /// </summary>
    IEnumerator GameOverCoroutine()
    {
        gameOverPanel.SetActive(true);
        ClickFastCancel();
        // Non-line flowers have one child sprite; line flowers use a LineRenderer plus two child
        // sprites, hence the two branches.
        foreach (KeyValuePair<GameObject, GameObject> flowerGauge in flower_ObjectGauge)
        {
            GameObject flower = flowerGauge.Key;

            if (flower.GetComponent<O_Flower>().kind != CANNON_KIND.LINE)
            {

                flower.GetComponent<SpriteRenderer>().DOColor(Color.black, SettingVar.GAME_OVER_STOP_DELAY).SetUpdate(true);
                flower.transform.GetChild(0).GetComponent<SpriteRenderer>().DOColor(Color.black, SettingVar.GAME_OVER_STOP_DELAY).SetUpdate(true);
            }
            else if (flower.GetComponent<O_Flower>().kind == CANNON_KIND.LINE)
            {
                // The Color2 pair tweens both ends of the line from white to black; Reward tweens
                // the same renderer back from black to white.
                flower.GetComponent<LineRenderer>().DOColor(new Color2(Color.white, Color.white), new Color2(Color.black, Color.black), SettingVar.GAME_OVER_STOP_DELAY).SetUpdate(true);
                flower.transform.GetChild(0).GetComponent<SpriteRenderer>().DOColor(Color.black, SettingVar.GAME_OVER_STOP_DELAY).SetUpdate(true);
                flower.transform.GetChild(1).GetComponent<SpriteRenderer>().DOColor(Color.black, SettingVar.GAME_OVER_STOP_DELAY).SetUpdate(true);
            }
        }
        AllGauseActiveControl(false);
        M_EventManager.Instance.PostNotification(EVENT_TYPE.PAUSE, this, true);
        // The layer fades over twice GAME_OVER_STOP_DELAY, while the wait below is one delay, so
        // the sounds play with the layer about halfway faded; with a delay of 0.5, the fade takes
        // 1 second and the sounds start at 0.5.
        gameOverLayer.DOFade(1f, SettingVar.GAME_OVER_STOP_DELAY * 2).SetUpdate(true);
        yield return new WaitForSecondsRealtime(SettingVar.GAME_OVER_STOP_DELAY);
        M_SoundManager.Instance.gameOver.Play();
        M_SoundManager.Instance.breakSound.Play();

        // The wave number reached is what the result screen shows as the score.
        waveResultScore.text = wave.ToString();
        for (int i = 0; i < gameOverImage.Length; i++)
        {
            // Slides every image to its local origin; Reward moves them back with DOMove to
            // firstGameOverImage, which are world positions, so those must be captured while the
            // images still sit at their starting places.
            gameOverImage[i].transform.DOLocalMove(new Vector3(0, 0, 0), 0.25f).SetUpdate(true);
        }

        // The grid is turned off directly on O_Sets and also announced through ACTIVE_GRID for
        // other listeners.
        setsObject.GetComponent<O_Sets>().ClickActiveGrid(false);
        M_EventManager.Instance.PostNotification(EVENT_TYPE.ACTIVE_GRID, this, false);
        // Waits for the 0.25-second slide to finish before the final fade control runs.
        yield return new WaitForSecondsRealtime(0.25f);
        GameOverFadeControl(true);
    }

    #region TUTORIAL
    /// <summary>
    /// Each numbered step runs the action for the tap just made, moves the pointer to the next
    /// target and sets tutorialIndex to 0. At 0 the loop yields every frame until tutorialIndex is
    /// set to the next step number; this coroutine itself only ever assigns 0, 1 and 26.
    /// </summary>
    IEnumerator TutorialCoroutine()
    {
        tutorialIndex = 1;
        tmpTutorialIndex = 1;
        // Resets guide flags 0, 3 and 5 so the tutorial starts with them cleared.
        isGuideSeen[0] = false;
        isGuideSeen[3] = false;
        isGuideSeen[5] = false;
        fingurePanel.SetActive(true);
        // Time scales are reset so the tutorial's scaled waits and tweens run at normal speed.
        Time.timeScale = 1f;
        DOTween.timeScale = 1f;

        // Only step 25 sets 26, which ends the loop.
        while (tutorialIndex < 26)
        {
            if (tutorialIndex == 0)
            {
                yield return null;
            }
            else if (tutorialIndex == 1)
            {
                fingureObject.transform.position = playButton.transform.position;
                fingureObject.SetActive(true);
                // Dropping to 0 makes this step run once; it runs again only if tutorialIndex is
                // set back to its number.
                tutorialIndex = 0;
                yield return null;
            }
            else if (tutorialIndex == 2)
            {
                fingureObject.SetActive(false);
                ClickStartGame();
                tutorialIndex = 0;
                fastButton.SetActive(false);
                // During tutorial waves, tutorialFastButton is shown in place of fastButton.
                tutorialFastButton.SetActive(true);
                yield return null;
            }
            else if (tutorialIndex == 3)
            {
                M_EventManager.Instance.PostNotification(EVENT_TYPE.PAUSE, this, true);
                // The pointer uses screen pixels, so on a 1080x1920 screen it lands at (648, 768);
                // grid targets are converted with WorldToScreenPoint for the same reason.
                fingureObject.transform.position = new Vector2(Screen.width * 0.6f, Screen.height * 0.4f);
                fingureObject.SetActive(true);
                tutorialIndex = 0;
                yield return null;
            }
            else if (tutorialIndex == 4)
            {
                fingureObject.SetActive(false);
                ClickEdit();
                fastButton.SetActive(false);
                tutorialFastButton.SetActive(false);
                // After ClickEdit, the pointer is placed only after 0.2 real seconds, so it reads
                // flowerCreateButton[0]'s position after that delay.
                yield return new WaitForSecondsRealtime(0.2f);
                fingureObject.transform.position = flowerCreateButton[0].transform.position;
                fingureObject.SetActive(true);
                tutorialIndex = 0;
                yield return null;
            }
            else if (tutorialIndex == 5)
            {
                fingureObject.transform.position = Camera.main.WorldToScreenPoint(setsObject.GetComponent<O_Sets>().Grid[new GridPoint2(3, 3)].transform.position);
                fingureObject.SetActive(true);
                // The picked flower index matches the button the pointer just showed, as with 5
                // and 3 in later steps.
                ClickPickFlower(0);
                tutorialIndex = 0;
                yield return null;
            }
            else if (tutorialIndex == 6)
            {
                // Places the picked flower at the grid cell the pointer indicated in step 5.
                setsObject.GetComponent<O_Sets>().TutorialCreate(new GridPoint2(3, 3));
                // Offsets the pointer right and down by 30% of the bottom guide image's size; a
                // size of 200x100 shifts it by +60 x and -30 y.
                fingureObject.transform.position = new Vector2(guideImageTopChild.rectTransform.position.x + guideImageBottomChild.rectTransform.sizeDelta.x * 0.3f, guideImageTopChild.rectTransform.position.y - guideImageBottomChild.rectTransform.sizeDelta.y * 0.3f);
                fingureObject.SetActive(true);
                tutorialIndex = 0;
                yield return null;
            }
            else if (tutorialIndex == 7)
            {
                ClickGuide();
                fingureObject.transform.position = flowerCreateButton[5].transform.position;
                fingureObject.SetActive(true);
                tutorialIndex = 0;
                yield return null;
            }
            else if (tutorialIndex == 8)
            {
                ClickPickFlower(5);
                fingureObject.transform.position = Camera.main.WorldToScreenPoint(setsObject.GetComponent<O_Sets>().Grid[new GridPoint2(3, 1)].transform.position);
                fingureObject.SetActive(true);
                tutorialIndex = 0;
                yield return null;
            }
            else if (tutorialIndex == 9)
            {
                // The first and second white placements go to cells (3,1) and (5,1), and step 13
                // upgrades the white flower at (2,1).
                setsObject.GetComponent<O_Sets>().TutorialCreateFirstWhite(new GridPoint2(3, 1));
                fingureObject.transform.position = Camera.main.WorldToScreenPoint(setsObject.GetComponent<O_Sets>().Grid[new GridPoint2(5, 1)].transform.position);
                fingureObject.SetActive(true);
                tutorialIndex = 0;
                yield return null;
            }
            else if (tutorialIndex == 10)
            {
                setsObject.GetComponent<O_Sets>().TutorialCreateSecondWhite(new GridPoint2(5, 1));
                fingureObject.transform.position = new Vector2(guideImageTopChild.rectTransform.position.x + guideImageBottomChild.rectTransform.sizeDelta.x * 0.3f, guideImageTopChild.rectTransform.position.y - guideImageBottomChild.rectTransform.sizeDelta.y * 0.3f);
                fingureObject.SetActive(true);
                tutorialIndex = 0;
                yield return null;
            }
            else if (tutorialIndex == 11)
            {
                ClickGuide();
                fingureObject.transform.position = flowerUpgradeButton.transform.position;
                fingureObject.SetActive(true);
                tutorialIndex = 0;
                yield return null;
            }
            else if (tutorialIndex == 12)
            {
                ClickFlowerUpgrade();
                fingureObject.transform.position = Camera.main.WorldToScreenPoint(setsObject.GetComponent<O_Sets>().Grid[new GridPoint2(2, 1)].transform.position);
                fingureObject.SetActive(true);
                tutorialIndex = 0;
                yield return null;
            }
            else if (tutorialIndex == 13)
            {
                setsObject.GetComponent<O_Sets>().TutorialUpgradeWhite(new GridPoint2(2, 1));
                fingureObject.transform.position = playButton.transform.position;
                fingureObject.SetActive(true);
                tutorialIndex = 0;
                yield return null;
            }
            else if (tutorialIndex == 14)
            {
                // Play and back are hidden, and fastButton after ClickEdit, so only
                // tutorialFastButton is offered once the wave runs.
                playButton.SetActive(false);
                backButton.SetActive(false);
                ClickEdit();
                fastButton.SetActive(false);
                fingureObject.SetActive(false);
                tutorialIndex = 0;
                yield return new WaitForSecondsRealtime(0.2f);
                tutorialFastButton.SetActive(true);
                yield return null;
            }
            else if (tutorialIndex == 15)
            {
                tutorialFastButton.SetActive(false);
                // The pointer is moved now but shown only after one real second.
                fingureObject.transform.position = Camera.main.WorldToScreenPoint(setsObject.GetComponent<O_Sets>().Grid[new GridPoint2(4, 1)].transform.position);
                yield return new WaitForSecondsRealtime(1f);
                fingureObject.SetActive(true);
                tutorialIndex = 0;
                yield return null;
            }
            else if (tutorialIndex == 16)
            {
                ClickEdit();
                fastButton.SetActive(false);
                tutorialFastButton.SetActive(false);
                // Selects the flower at (4,1) so the heal button in the next step acts on it.
                setsObject.GetComponent<O_Sets>().TutorialSelect(new GridPoint2(4, 1));
                fingureObject.SetActive(false);
                yield return new WaitForSecondsRealtime(0.2f);
                fingureObject.transform.position = flowerHealButton.transform.position;
                fingureObject.SetActive(true);
                tutorialIndex = 0;
                yield return null;
            }
            else if (tutorialIndex == 17)
            {
                ClickFlowerHeal();

                fingureObject.transform.position = backButton.transform.position;
                fingureObject.SetActive(true);
                tutorialIndex = 0;

                yield return null;
            }
            else if (tutorialIndex == 18)
            {
                // Leaves edit mode; the pointer then moves to the play button after 0.2 real
                // seconds.
                ClickBack();
                fingureObject.SetActive(false);

                yield return new WaitForSecondsRealtime(0.2f);
                fingureObject.transform.position = playButton.transform.position;
                fingureObject.SetActive(true);
                tutorialIndex = 0;
                yield return null;
            }
            else if (tutorialIndex == 19)
            {
                ClickStartGame();
                fingureObject.SetActive(false);
                tutorialIndex = 0;
                fastButton.SetActive(false);
                yield return new WaitForSecondsRealtime(0.2f);
                tutorialFastButton.SetActive(true);
                yield return null;
            }
            else if (tutorialIndex == 20)
            {
                M_EventManager.Instance.PostNotification(EVENT_TYPE.PAUSE, this, true);
                // Same screen-fraction placement as step 3, at 70% width and 60% height.
                fingureObject.transform.position = new Vector2(Screen.width * 0.7f, Screen.height * 0.6f);
                fingureObject.SetActive(true);
                tutorialIndex = 0;
                yield return null;
            }
            else if (tutorialIndex == 21)
            {
                fingureObject.SetActive(false);
                ClickEdit();
                fastButton.SetActive(false);
                tutorialFastButton.SetActive(false);
                yield return new WaitForSecondsRealtime(0.2f);
                fingureObject.transform.position = flowerCreateButton[3].transform.position;
                fingureObject.SetActive(true);
                tutorialIndex = 0;
                yield return null;
            }
            else if (tutorialIndex == 22)
            {
                fingureObject.transform.position = Camera.main.WorldToScreenPoint(setsObject.GetComponent<O_Sets>().Grid[new GridPoint2(4, 6)].transform.position);
                fingureObject.SetActive(true);
                ClickPickFlower(3);
                tutorialIndex = 0;
                yield return null;
            }
            else if (tutorialIndex == 23)
            {
                setsObject.GetComponent<O_Sets>().TutorialCreate(new GridPoint2(4, 6));
                // Here both position and size come from the bottom guide image, unlike steps 6 and
                // 10.
                fingureObject.transform.position = new Vector2(guideImageBottomChild.rectTransform.position.x + guideImageBottomChild.rectTransform.sizeDelta.x * 0.3f, guideImageBottomChild.rectTransform.position.y - guideImageBottomChild.rectTransform.sizeDelta.y * 0.3f);
                fingureObject.SetActive(true);
                tutorialIndex = 0;
                yield return null;
            }
            else if (tutorialIndex == 24)
            {
                ClickGuide();
                fingureObject.transform.position = playButton.transform.position;
                fingureObject.SetActive(true);
                tutorialIndex = 0;
                yield return null;
            }
            else if (tutorialIndex == 25)
            {
                // fastButton is hidden both before and after ClickEdit, leaving only
                // tutorialFastButton visible.
                fastButton.SetActive(false);
                playButton.SetActive(false);
                backButton.SetActive(false);
                ClickEdit();
                fastButton.SetActive(false);
                fingureObject.SetActive(false);
                yield return new WaitForSecondsRealtime(0.2f);
                tutorialFastButton.SetActive(true);
                // Setting 26 here instead of 0 ends the loop after this step's yield.
                tutorialIndex = 26;
                yield return null;
            }
        }
        // Pauses the tweens running on the pointer's first child once the tutorial ends.
        fingureObject.transform.GetChild(0).transform.DOPause();
        // Resets both indices to 1, matching their values at the start of a run.
        tutorialIndex = 1;
        tmpTutorialIndex = 1;
        yield return null;
    }
    #endregion
}
