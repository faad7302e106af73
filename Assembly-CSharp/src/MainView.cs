/*
 * Gives access to the body, UI and details views. On Start it subscribes so that each side-panel
 * body-size request reads the details view's field values and resizes the human model.
 */
using UnityEngine;

public class MainView : MonoBehaviour
{
    [SerializeField] private HumanBodyView humanBodyView;
    [SerializeField] private UIView uiView;
    [SerializeField] private DetailsView detailsView;

    public HumanBodyView HumanBodyView => humanBodyView;
    public UIView UIView => uiView;
    public DetailsView DetailsView => detailsView;
    

    private void Start()
    {
        uiView.SidePanelView.UpdateBodySizeRequest += UpdateHumanModel;
    }

    private void Update()
    {
        
    }

    /// <summary>
    /// GetBodyConfig parses the input text, so a malformed field throws here and ResizeBodyParts is
    /// not reached.
    /// </summary>
    private void UpdateHumanModel()
    {
        BodySizeConfig bodysize = detailsView.InputFieldGroupView.GetBodyConfig();
        humanBodyView.ResizeBodyParts(bodysize);
    }
}
