/*
 * Screen centre in pixels from integer halves; a 1921-pixel width gives 960.
 */
using UnityEngine;

namespace HouseBuilder.Core
{
    public static class Constants
    {
        public static Vector3 CenterPoint => new Vector3(Screen.width / 2, Screen.height / 2);
    }
}
