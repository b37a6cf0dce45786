using UnityEngine;
using NorvelixLibrary;

/// <summary>
/// A projectile that reacts to pause and fast-speed events by resetting its force, and disables
/// itself once off screen.
/// </summary>
public class O_Bullet : MonoBehaviour, IEventListener
{
    Rigidbody2D ballRigidbody;
    public Vector3 launchPos;
    public int lv;

    // Awake, not Start: the body must be at hand before OnEnable registers the listeners.
    void Awake()
    {
        ballRigidbody = GetComponent<Rigidbody2D>();
    }

    // A pooled bullet is handed out again after a hit or an exit removed its listeners, so they
    // are registered each time it is enabled.
    void OnEnable()
    {
        InitEventListener();
    }

    void OnDisable()
    {
        RemoneEventListener();
    }

    void InitEventListener()
    {
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.PAUSE, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.FAST_SPEED, OnEvent);
    }

    public void RemoneEventListener()
    {
        M_EventManager.Instance.RemoveListener(EnumList.EVENT_TYPE.PAUSE, OnEvent);
        M_EventManager.Instance.RemoveListener(EnumList.EVENT_TYPE.FAST_SPEED, OnEvent);
    }

    public void OnEvent(EnumList.EVENT_TYPE eventType, Component sender, object param = null)
    {
        switch (eventType)
        {
            case EnumList.EVENT_TYPE.PAUSE:
                OnPause((bool)param);
                break;
            case EnumList.EVENT_TYPE.FAST_SPEED:
                OnFastSpeed((bool)param);
                break;
            default:
                break;
        }
    }

    void OnPause(bool param)
    {
        if (param)
        {
            // Zeroing velocity freezes the bullet. On resume, force is applied along transform.up,
            // so the direction comes from the rotation, not the old velocity.
            ballRigidbody.velocity = Vector2.zero;
        }
        else if (!param)
        {
            // Resumes at the speed of the current mode, as O_Flower launches.
            ballRigidbody.AddForce(transform.up * SettingVar.BALL_VELOCITY * (M_GameManager.Instance.isFast ? SettingVar.FAST_SPEED : 1f));
        }
    }

    void OnFastSpeed(bool param)
    {
        // A paused bullet stays still; OnPause(false) gives it the speed of the mode then.
        if (M_GameManager.Instance.isPause)
        {
            return;
        }
        if (param)
        {
            // Velocity is cleared before the force is applied; otherwise the new force would add
            // to the current speed instead of replacing it.
            ballRigidbody.velocity = Vector2.zero;
            ballRigidbody.AddForce(transform.up * SettingVar.BALL_VELOCITY * SettingVar.FAST_SPEED);
        }
        else if (!param)
        {
            ballRigidbody.velocity = Vector2.zero;
            ballRigidbody.AddForce(transform.up * SettingVar.BALL_VELOCITY);
        }
    }

    void Update()
    {
        Vector3 screenPos = Camera.main.WorldToScreenPoint(transform.position);
        if (screenPos.x > Screen.width || screenPos.x < 0 || screenPos.y > Screen.height || screenPos.y < 0)
        {
            // Listeners are removed before deactivating, so an off-screen bullet no longer
            // receives pause or speed events.
            RemoneEventListener();
            gameObject.SetActive(false);
        }
    }
}
