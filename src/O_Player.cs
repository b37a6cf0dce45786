/*
 * Looks up six cannon objects by name, hides them, then listens for three game events. INIT_CANNON
 * shows the cannon chosen in the game manager's nowCannon, while START_GAME and INIT_GAME both
 * start the player spinning.
 */
using UnityEngine;
using DG.Tweening;
using NorvelixLibrary;

public class O_Player : MonoBehaviour, IEventListener {
    private GameObject cannonFast;
    private GameObject cannonBack;
    private GameObject cannonPoison;
    private GameObject cannonSplash;
    private GameObject cannonLazer;
    private GameObject cannonStun;

    void Start() {
        // GameObject.Find only returns active objects, so every lookup has to happen before the
        // SetActive(false) calls below. A missing name gives null and the matching SetActive call
        // then throws.
        cannonFast = GameObject.Find("O_CannonFast");
        cannonBack = GameObject.Find("O_CannonBack");
        cannonPoison = GameObject.Find("O_CannonPoison");
        cannonSplash = GameObject.Find("O_CannonSplash");
        cannonLazer = GameObject.Find("O_CannonLazer");
        cannonStun = GameObject.Find("O_CannonStun");

        cannonFast.SetActive(false);
        cannonBack.SetActive(false);
        cannonPoison.SetActive(false);
        cannonSplash.SetActive(false);
        cannonLazer.SetActive(false);
        cannonStun.SetActive(false);

        // Registration happens in Start, so events raised before this object starts are not
        // received.
        InitEventListener();
    }

    private void InitEventListener() {
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.INIT_CANNON, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.START_GAME, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.INIT_GAME, OnEvent);
    }

    public void OnEvent(EnumList.EVENT_TYPE eventType, Component sender, object param = null) {
        switch (eventType) {
            case EnumList.EVENT_TYPE.INIT_CANNON:
                OnInitCannon();
                break;
            case EnumList.EVENT_TYPE.START_GAME:
                OnStartGame();
                break;
            // INIT_GAME shares the START_GAME handler and also starts the rotation.
            case EnumList.EVENT_TYPE.INIT_GAME:
                OnStartGame();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Only turns a cannon on and never hides the others, so a second INIT_CANNON can leave two
    /// cannons showing.
    /// </summary>
    private void OnInitCannon() {
        switch (M_GameManager.Instance.nowCannon) {
            case EnumList.CANNON_KIND.FAST: cannonFast.SetActive(true); break;
            case EnumList.CANNON_KIND.BACK: cannonBack.SetActive(true); break;
            case EnumList.CANNON_KIND.POISON: cannonPoison.SetActive(true); break;
            case EnumList.CANNON_KIND.SPLASH: cannonSplash.SetActive(true); break;
            case EnumList.CANNON_KIND.LAZER: cannonLazer.SetActive(true); break;
            case EnumList.CANNON_KIND.STUN: cannonStun.SetActive(true); break;
            default: break;
        }
    }

    private void OnStartGame() {
        // Turns the player through 360 degrees on z every 8 seconds, which is 45 degrees per
        // second at a steady rate from the linear curve. FastBeyond360 makes it a full turn rather
        // than the zero-length shortest path, and SetLoops(-1) repeats it without end.
        transform.DORotate(new Vector3(0, 0, 360f), 8f, RotateMode.FastBeyond360).SetLoops(-1).SetEase(AnimationCurve.Linear(0, 0, 1, 1));
    }
}
