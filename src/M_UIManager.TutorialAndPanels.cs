/*
 * Runs the guided tutorial as a coroutine step machine, ends it in two stages, and animates the
 * in-app and pause panels. Tutorial() loops while tutorialIndex is below 26. Each numbered branch
 * does one step, moves the finger pointer to the next target and sets the index to 0. The loop
 * then idles frame by frame until other code writes the next step number. TutorialClear runs at
 * the end of a tutorial wave: the first call only shows a banner and sets isAllTutorialComplete,
 * and the second tears down the gauges and turns the tutorial flags off. The panel coroutines
 * slide their buttons in one after another with short staggered waits.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NorvelixLibrary;
using UnityEngine.UI;
using DG.Tweening;
using Gamelogic.Grids2;
using Gamelogic.Extensions;
using UnityEngine.SceneManagement;

public partial class M_UIManager : MonoBehaviour, IEventListener
{
    /// <summary>
    /// All waits in the step branches are realtime, because steps 3 and 20 post PAUSE and the game
    /// may stand still while the coroutine keeps going.
    /// </summary>
    IEnumerator Tutorial()
    {
        // Both counters start at step 1, so the first frame shows the finger over the play button.
        tutorialIndex = 1;
        tmpTutorialIndex = 1;

        // Entries 0, 3 and 5 are cleared; these are the same indices later passed to
        // ClickPickFlower in steps 5, 22 and 8.
        isGuideSeen[0] = false;
        isGuideSeen[3] = false;
        isGuideSeen[5] = false;
        fingurePanel.SetActive(true);

        // Both Unity's and DOTween's time scales are set back to 1, so the tutorial starts at
        // normal speed whatever scale was set before.
        Time.timeScale = 1;
        DOTween.timeScale = 1;

        // Only step 25 sets 26 here; TutorialClear also writes 26, which makes a running loop
        // leave at its next check.
        while (tutorialIndex < 26)
        {
            // Index 0 is the idle state. Yielding here is what keeps the loop from spinning
            // forever within one frame and freezing the game.
            if (tutorialIndex == 0) yield return null;
            else if (tutorialIndex == 1)
            {
                fingureObject.transform.position = playButton.transform.position;
                fingureObject.SetActive(true);
                // The index drops to 0 so this step runs once. For example, step 1 places the
                // finger and then waits; step 2 runs only when other code sets tutorialIndex to 2.
                tutorialIndex = 0;
                yield return null;
            }
            else if (tutorialIndex == 2)
            {
                fingureObject.SetActive(false);
                ClickStartGame();
                tutorialIndex = 0;
                fastButton.SetActive(false);
                tutorialFastButton.SetActive(true);
                yield return null;
            }
            else if (tutorialIndex == 3)
            {
                // Passing true tells listeners to pause; O_Bullet, for instance, zeroes its
                // velocity. The finger then points at a fixed screen spot.
                M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.PAUSE, this, true);

                // This is a fraction of the screen in pixels; on a 1080x1920 screen it lands at
                // (648, 768).
                fingureObject.transform.position = new Vector2((Screen.width * 0.6f), (Screen.height * 0.4f));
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
                // The 0.2 s realtime wait lets the edit UI come up before flowerCreateButton[0]'s
                // position is read for the finger.
                yield return new WaitForSecondsRealtime(0.2f);
                fingureObject.transform.position = flowerCreateButton[0].transform.position;
                fingureObject.SetActive(true);
                tutorialIndex = 0;
                yield return null;
            }
            else if (tutorialIndex == 5)
            {
                // The grid cell's world position is converted to screen pixels because the finger
                // is placed in screen space.
                fingureObject.transform.position = Camera.main.WorldToScreenPoint(setsObject.GetComponent<O_Sets>().Grid[new GridPoint2(3, 3)].transform.position);
                fingureObject.SetActive(true);
                ClickPickFlower(0);
                tutorialIndex = 0;
                yield return null;
            }
            else if (tutorialIndex == 6)
            {
                setsObject.GetComponent<O_Sets>().TutorialCreate(new GridPoint2(3, 3));
                // The point is offset from the top guide image's position by 30% of the bottom
                // guide image's size, right in x and down in y. A 400x200 size moves the finger
                // 120 right and 60 down.
                fingureObject.transform.position = new Vector2((guideImageTopChild.rectTransform.position.x + (guideImageBottomChild.rectTransform.sizeDelta.x * 0.3f)), (guideImageTopChild.rectTransform.position.y - (guideImageBottomChild.rectTransform.sizeDelta.y * 0.3f)));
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
                // The finger moves to the first of two cells, (3,1) and then (5,1), that steps 9
                // and 10 fill in turn.
                fingureObject.transform.position = Camera.main.WorldToScreenPoint(setsObject.GetComponent<O_Sets>().Grid[new GridPoint2(3, 1)].transform.position);
                fingureObject.SetActive(true);
                tutorialIndex = 0;
                yield return null;
            }
            else if (tutorialIndex == 9)
            {
                setsObject.GetComponent<O_Sets>().TutorialCreateFirstWhite(new GridPoint2(3, 1));
                fingureObject.transform.position = Camera.main.WorldToScreenPoint(setsObject.GetComponent<O_Sets>().Grid[new GridPoint2(5, 1)].transform.position);
                fingureObject.SetActive(true);
                tutorialIndex = 0;
                yield return null;
            }
            else if (tutorialIndex == 10)
            {
                setsObject.GetComponent<O_Sets>().TutorialCreateSecondWhite(new GridPoint2(5, 1));
                fingureObject.transform.position = new Vector2((guideImageTopChild.rectTransform.position.x + (guideImageBottomChild.rectTransform.sizeDelta.x * 0.3f)), (guideImageTopChild.rectTransform.position.y - (guideImageBottomChild.rectTransform.sizeDelta.y * 0.3f)));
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
                // Play and back are hidden, so the tutorial fast button shown below is the only
                // way on.
                playButton.SetActive(false);
                backButton.SetActive(false);
                ClickEdit();
                fastButton.SetActive(false);
                fingureObject.SetActive(false);
                tutorialIndex = 0;
                // The index is zeroed before the wait, so the next frames idle instead of
                // re-running step 14 while the delay runs.
                yield return new WaitForSecondsRealtime(0.2f);
                tutorialFastButton.SetActive(true);
                yield return null;
            }
            else if (tutorialIndex == 15)
            {
                tutorialFastButton.SetActive(false);
                fingureObject.transform.position = Camera.main.WorldToScreenPoint(setsObject.GetComponent<O_Sets>().Grid[new GridPoint2(4, 1)].transform.position);
                // The position is set first, and the finger only appears after one realtime
                // second.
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
                // The cell at (4,1) is selected so that the heal button pointed at next acts on
                // it.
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
                ClickBack();
                fingureObject.SetActive(false);
                
                // The wait gives ClickBack's UI change time to settle before the play button's
                // position is read.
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
                M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.PAUSE, this, true);

                fingureObject.transform.position = new Vector2((Screen.width * 0.7f), (Screen.height * 0.6f));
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
                // Unlike steps 6 and 10, both the position and the size here come from the bottom
                // guide image.
                fingureObject.transform.position = new Vector2((guideImageBottomChild.rectTransform.position.x + (guideImageBottomChild.rectTransform.sizeDelta.x * 0.3f)), (guideImageBottomChild.rectTransform.position.y - (guideImageBottomChild.rectTransform.sizeDelta.y * 0.3f)));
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
                fastButton.SetActive(false);
                playButton.SetActive(false);
                backButton.SetActive(false);
                ClickEdit();
                fastButton.SetActive(false);
                fingureObject.SetActive(false);
                yield return new WaitForSecondsRealtime(0.2f);
                tutorialFastButton.SetActive(true);
                // This sets 26 directly instead of 0, so the while condition fails and the loop
                // ends.
                tutorialIndex = 26;
                yield return null;
            }
        }

        // Pauses any DOTween tween on the finger's first child once the steps are over.
        fingureObject.transform.GetChild(0).transform.DOPause();

        // The counters are reset to 1, so a later run of Tutorial starts again from its first
        // step.
        tutorialIndex = 1;
        tmpTutorialIndex = 1;
        yield return null;
    }

    /// <summary>
    /// This works in two stages, keyed on isAllTutorialComplete: the first call marks part one
    /// done, and the next call finishes the tutorial.
    /// </summary>
    IEnumerator TutorialClear()
    {
        if (!isAllTutorialComplete)
        {
            waveClearText.text = "教程 1/2";
            WaveClearActiveControl(true, 0.3f);
            fastButton.SetActive(false);
            backButton.SetActive(false);
            playButton.SetActive(true);
            // WaitForSeconds uses scaled time, so this banner waits on Time.timeScale, unlike the
            // realtime waits in Tutorial.
            yield return new WaitForSeconds(1f);
            WaveClearActiveControl(false, 0.3f);

            isAllTutorialComplete = true;
        }
        else
        {
            // Writing 26 ends a still-running Tutorial loop at its next check.
            tutorialIndex = 26;
            // Unity's Destroy takes effect at the end of the frame, so childCount and the child
            // order stay fixed during this loop and every child is reached.
            for (int i = 0; i < gaugeParentPanel.transform.childCount; i++)
            {
                Destroy(gaugeParentPanel.transform.GetChild(i).gameObject);
            }
            // The two collections are cleared along with the gauges destroyed above.
            flower_ObjectGrid.Clear();
            flower_ObjectGauge.Clear();

            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_IS_FIRST, this, false);
            M_GameManager.Instance.isTutorial = false;

            // O_Sets keeps its own tutorial flag, so it must be turned off separately from the
            // game manager's.
            setsObject.GetComponent<O_Sets>().isTutorial = false;

            waveClearText.text = "教程 结束";
            WaveClearActiveControl(true, 0.3f);
            // The end banner stays for 2 s of scaled time, then gets 0.3 s to fade out before the
            // logo panel appears.
            yield return new WaitForSeconds(2f);

            WaveClearActiveControl(false, 0.3f);
            yield return new WaitForSeconds(0.3f);

            logoPanel.SetActive(true);
            // The logo image fades in over 0.5 s, and WaveClearActiveControl(false, 0.3f) is
            // called again when the fade completes.
            logoPanelImage.DOFade(1, 0.5f).OnComplete(delegate { WaveClearActiveControl(false, 0.3f); });
        }
    }

    /// <summary>
    /// The buttons slide in 0.03 s apart, for about 0.26 s in all; nothing here blocks a second
    /// call while one is running. The waits and tweens here use scaled time, unlike Pause.
    /// </summary>
    IEnumerator ControlInAppPanelCoroutine(bool isActive)
    {
        if (isActive)
        {
            // isInApp changes at the start of either branch, not after the animation.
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
            // Closing moves each button back in world space to firstInAppButton.x, while opening
            // moves it in local space to x 0.5.
            InAppPanelButton[0].transform.DOMoveX(firstInAppButton.x, 0.2f);
            yield return new WaitForSeconds(0.03f);
            InAppPanelButton[1].transform.DOMoveX(firstInAppButton.x, 0.2f);
            yield return new WaitForSeconds(0.03f);
            InAppPanelButton[2].transform.DOMoveX(firstInAppButton.x, 0.2f);
            yield return new WaitForSeconds(0.2f);
            // The panel is turned off only after the last wait, so the slide-out stays visible.
            inAppPanel.SetActive(false);
        }
    }

    /// <summary>
    /// This animates the panel according to isPause but does not change isPause. isPossiblePause is
    /// false during an animation, so any call in that time falls through to the final yield. Each
    /// branch takes about 0.32 s of real time: four 0.03 s gaps and 0.2 s.
    /// </summary>
    IEnumerator Pause()
    {
        if (!isPause && isPossiblePause)
        {
            isPossiblePause = false;
            // SetUpdate(true) makes the tweens ignore Time.timeScale, so the panel animates even
            // while the game is paused.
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
            // The flag is set back only after the last button's 0.2 s tween has had time to
            // finish.
            isPossiblePause = true;
        }
        else if (isPause && isPossiblePause)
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
            // The panel is hidden after the buttons are back at firstPauseButton.x and the flag is
            // free again.
            pausePanel.SetActive(false);
        }
        yield return null;
    }
}
