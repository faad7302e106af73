/*
 * Exposes the side panel, overlay view and reminding panel; ExpandButton reads through
 * sidePanelView, so that field must be assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIView : MonoBehaviour
{
    [SerializeField] SidePanelView sidePanelView;
    [SerializeField] OverlayView overlayView;
    [SerializeField] GameObject remindingPanel;

    public SidePanelView SidePanelView => sidePanelView;
    public OverlayView OverlayView => overlayView;
    public GameObject RemindingPanel => remindingPanel;
    public Button ExpandButton => sidePanelView.ExpandButton;
}
