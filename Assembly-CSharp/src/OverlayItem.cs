/*
 * Base for overlays that show or hide themselves by toggling their GameObject.
 */
using UnityEngine;

public class OverlayItem : MonoBehaviour
{
    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
