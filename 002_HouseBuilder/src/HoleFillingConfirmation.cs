/*
 * A confirmation overlay for restoring dug terrain. Showing it turns cursor activity on and
 * closing turns it off, and confirming asks the digging controller to restore the original terrain
 * before closing.
 */
using EssentialAssets.UI;

public class HoleFillingConfirmation : CanvasOverlay
{
    public void Show()
    {
        Singleton<Crosshair>.Instance.SetCursorActivity(true);

        Open();
        gameObject.SetActive(true);
    }

    public override void Close()
    {
        Singleton<Crosshair>.Instance.SetCursorActivity(false);

        base.Close();
        gameObject.SetActive(false);
    }

    public void RestoreOriginalTerrain()
    {
        Singleton<DiggingController>.Instance.RestoreOriginalTerrain();
        Close();
    }
}
