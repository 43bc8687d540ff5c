/*
 * Shakes whichever Cinemachine virtual camera is live at call time, using DOTween with the
 * configured duration and strength, vibrato 10 and randomness 60.
 */
using Cinemachine;
using DG.Tweening;
using UnityEngine;

public class CameraShake : MonoBehaviour
{
    [SerializeField] private float shakeDuration = 1f;
    [SerializeField] private Vector2 shakeAmount = new Vector2(1f, 1f);

    private GameObject playerCamera;

    public void DoCameraShake()
    {
        playerCamera = CinemachineCore.Instance.GetActiveBrain(0).ActiveVirtualCamera.VirtualCameraGameObject;
        playerCamera.transform.DOShakePosition(shakeDuration, shakeAmount, 10, 60f);
    }
}
