// Stand-in for the Input System package's UnityEngine.InputSystem.HID namespace: a game file
// imports it and uses nothing from it; nothing reads from HID devices here.
namespace UnityEngine.InputSystem.HID
{
    public class HID { }
}
