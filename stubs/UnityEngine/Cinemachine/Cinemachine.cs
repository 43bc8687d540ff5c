// Stand-in for Cinemachine (namespace Cinemachine): virtual cameras with a priority, the brain
// whose live virtual camera is the enabled one, on an active object, of highest Priority (the
// most recently enabled wins a tie) and whose camera takes that camera's pose each LateUpdate, and
// CinemachineCore's list of active brains.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Cinemachine
{
    public interface ICinemachineCamera
    {
        GameObject VirtualCameraGameObject { get; }
    }

    public sealed class CinemachineCore
    {
        public static CinemachineCore Instance { get; } = new CinemachineCore();

        private readonly List<CinemachineBrain> brains = new List<CinemachineBrain>();
        private readonly List<CinemachineVirtualCamera> cameras = new List<CinemachineVirtualCamera>();

        private CinemachineCore() => Engine.Resetting += () => { brains.Clear(); cameras.Clear(); };

        public CinemachineBrain GetActiveBrain(int index) => brains[index];

        internal void Enabled(CinemachineBrain brain) { brains.Remove(brain); brains.Add(brain); }
        internal void Disabled(CinemachineBrain brain) => brains.Remove(brain);
        internal void Enabled(CinemachineVirtualCamera vcam) { cameras.Remove(vcam); cameras.Add(vcam); }
        internal void Disabled(CinemachineVirtualCamera vcam) => cameras.Remove(vcam);

        /// <summary>The enabled virtual camera of highest priority; among equals, the latest enabled.</summary>
        internal ICinemachineCamera Live() =>
            cameras.Where(c => c != null && c.isActiveAndEnabled).Reverse().OrderByDescending(c => c.Priority).FirstOrDefault();
    }

    public class CinemachineVirtualCamera : MonoBehaviour, ICinemachineCamera
    {
        [SerializeField] private int priority = 10;

        public int Priority { get => priority; set => priority = value; }
        public GameObject VirtualCameraGameObject => this == null ? null : gameObject;

        protected virtual void OnEnable() => CinemachineCore.Instance.Enabled(this);
        protected virtual void OnDisable() => CinemachineCore.Instance.Disabled(this);
    }

    public class CinemachineBrain : MonoBehaviour
    {
        public ICinemachineCamera ActiveVirtualCamera => isActiveAndEnabled ? CinemachineCore.Instance.Live() : null;

        private void OnEnable() => CinemachineCore.Instance.Enabled(this);
        private void OnDisable() => CinemachineCore.Instance.Disabled(this);

        /// <summary>The brain's camera takes the live virtual camera's pose after the scripts' Update.</summary>
        private void LateUpdate()
        {
            if (ActiveVirtualCamera?.VirtualCameraGameObject is not GameObject live) return;
            transform.position = live.transform.position;
            transform.rotation = live.transform.rotation;
        }
    }
}
