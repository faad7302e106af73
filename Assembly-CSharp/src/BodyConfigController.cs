/// <summary>
/// Keeps the body size list, the measurement fields and the side panel's details in step with the
/// configs held by the model.
/// </summary>
public class BodyConfigController : IController
{
    const string CUSTOM_NAME = "Custom ";

    UIView view;
    BodyManagerView bodyManager;
    InputFieldGroupView fields;
    MessageboxView deleteBox;
    ModelsManager models;

    public BodyConfigController(UIView view, DetailsView detailsView, ModelsManager models)
    {
        this.view = view;
        this.bodyManager = detailsView.BodyManagerView;
        this.fields = detailsView.InputFieldGroupView;
        this.deleteBox = detailsView.OverlayView.DeleteConfig;
        this.models = models;
    }

    /// <summary>
    /// The New listener must run before the manager's own ScrollToBottom, which selects the item
    /// just added; the manager adds that in its Awake, when the details view first opens.
    /// </summary>
    public override void Enable()
    {
        models.OnBodySizeConfigInit += FillList;
        bodyManager.OnBodyConfigChange += ShowConfig;
        bodyManager.OnRenameComplete += models.RenameBodySizeConfig;
        bodyManager.OnRemoveButtonClick += deleteBox.Show;
        deleteBox.OnConfirm += RemoveConfig;
        bodyManager.NewButton.onClick.AddListener(NewConfig);
        bodyManager.SaveButton.onClick.AddListener(SaveConfig);
    }

    public override void Disable()
    {
        models.OnBodySizeConfigInit -= FillList;
        bodyManager.OnBodyConfigChange -= ShowConfig;
        bodyManager.OnRenameComplete -= models.RenameBodySizeConfig;
        bodyManager.OnRemoveButtonClick -= deleteBox.Show;
        deleteBox.OnConfirm -= RemoveConfig;
        bodyManager.NewButton.onClick.RemoveListener(NewConfig);
        bodyManager.SaveButton.onClick.RemoveListener(SaveConfig);
    }

    void FillList()
    {
        foreach (var config in models.BodySizeConfigList)
        {
            bodyManager.AddBodyConfig(config);
        }
        fields.SetBodyConfig(models.BodySizeConfigList[models.DefaultBodySizeIndex]);
    }

    void ShowConfig(int index)
    {
        fields.SetBodyConfig(models.BodySizeConfigList[index]);
    }

    /// <summary>
    /// A custom copy of the fields under the first free name "Custom N". A field that is not a
    /// number throws here.
    /// </summary>
    void NewConfig()
    {
        BodySizeConfig config = fields.GetBodyConfig();
        int n = 1;
        while (models.BodySizeConfigList.Exists(c => c.name == CUSTOM_NAME + n))
        {
            n++;
        }
        config.name = CUSTOM_NAME + n;
        config.isCustomize = true;
        models.AddBodySizeConfig(config);
        bodyManager.AddBodyConfig(config);
    }

    /// <summary>
    /// Only a custom config takes the fields' values; a preset stays as it is. Either way the
    /// selected config goes to the side panel and the figure is resized.
    /// </summary>
    void SaveConfig()
    {
        int index = bodyManager.CurrentSelectedIndex;
        BodySizeConfig config = models.BodySizeConfigList[index];
        if (config.isCustomize)
        {
            string name = config.name;
            config = fields.GetBodyConfig();
            config.name = name;
            config.isCustomize = true;
            models.BodySizeConfigList[index] = config;
        }
        view.SidePanelView.BodySizeInfoView.SetBodyConfig(config);
        view.SidePanelView.UpdateBodySizeData();
        fields.SetDirtyFlag(false);
    }

    void RemoveConfig()
    {
        int index = bodyManager.LastActionIndex;
        BodySizeConfig config = models.BodySizeConfigList[index];
        models.RemoveBodySizeConfig(index);
        bodyManager.RemoveBodyConfig(config);
    }
}
