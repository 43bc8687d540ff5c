/*
 * Switch that animates its own moving part and toggles only the one device whose id is set in the
 * inspector.
 */
using UnityEngine;

namespace HouseBuilder.Electricity
{
    public class DoubleSwitchController : SwitchController
    {
        [SerializeField]
        private int deviceIndex;

        public override void Interact()
        {
            MoveTransformObject();

            DevicesController.ToggleSingleDeviceById(deviceIndex);
        }
    }
}
