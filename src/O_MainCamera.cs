/*
 * Shakes the main camera whenever a SHAKE_CAMERA event arrives, always starting from the position
 * it had at Start.
 */
using UnityEngine;
using DG.Tweening;
using NorvelixLibrary;

public class O_MainCamera : MonoBehaviour, IEventListener
{
    private Camera thisCamera;
    private Vector3 firstCameraPosition;

	void Start()
	{
        thisCamera = GetComponent<Camera>();
        InitEventListener();

        firstCameraPosition = transform.position;
    }

    private void InitEventListener()
    {
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.SHAKE_CAMERA, OnEvent);
    }

    public void OnEvent(EnumList.EVENT_TYPE eventType, Component sender, object param = null)
    {
        switch (eventType)
        {
            case EnumList.EVENT_TYPE.SHAKE_CAMERA:
                OnShakeCamera();
                break;
        }
    }

    private void OnShakeCamera()
    {
        // Killing the running shake and snapping back to the start position keeps overlapping
        // shakes from drifting the camera; SetUpdate(true) runs the 0.05 second shake on unscaled
        // time, so it also plays while the time scale is zero.
        thisCamera.DOKill();
        transform.position = firstCameraPosition;
        thisCamera.DOShakePosition(0.05f, 0.1f, 10, 90, true).SetUpdate(true);
    }
}
