/*
 * Passes the given URL string straight to Application.OpenURL.
 */
using UnityEngine;

public class LinkOpener : MonoBehaviour
{
    public void OpenLink(string link)
    {
        Application.OpenURL(link);
    }
}
