/*
 * A single selectable row in the body-size list: a Toggle whose state recolors the row and raises
 * OnToggleSwitchOn, plus an inline TMP input field for renaming. StartNamingItem swaps the label
 * for the input field. When editing ends, FinishNamingItem swaps them back and raises OnRename
 * only if the text changed. Right-clicks on rows marked IsCustomize are forwarded to the parent
 * BodySizeListView.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Toggle))]
[RequireComponent(typeof(Image))]
public class BodySizeItemView : MonoBehaviour, IPointerClickHandler
{
    [SerializeField] private Color ToggleOff_BG_Color = Color.white;
    [SerializeField] private Color ToggleOn_BG_Color = Color.white;
    /// <summary>
    /// Used only by SetDirtyColor; the next toggle change sets the normal colors again.
    /// </summary>
    [SerializeField] private Color ToggleOn_BG_Dirty_Color = Color.white;
    [SerializeField] private Color Text_Color = Color.white;
    [SerializeField] private Color Text_Dirty_Color = Color.white;

    [SerializeField] private TMP_InputField inputField;
    [SerializeField] private Toggle toggle;
    private Image image;

    public bool IsDirty;

    public string ItemName
    {
        get
        {
            return _ItemName;
        }
        set
        {
            _ItemName = value;
            // The setter also updates the visible label, so assigning through ItemName rather than
            // _ItemName keeps the label and the stored name in step.
            text_ItemName.text = value;
        }
    }

    [SerializeField] private TextMeshProUGUI text_ItemName;

    private BodySizeListView bodySizeListView;

    private string _ItemName;
    public bool IsCustomize
    {
        get;
        set;
    }

    public event System.Action<BodySizeItemView> OnToggleSwitchOn;
    public event System.Action<BodySizeItemView> OnRename;

    private void OnEnable()
    {
        // References are fetched on every enable. The listeners added here are removed in
        // OnDisable, so each enable/disable cycle leaves one subscription of each.
        toggle = GetComponent<Toggle>();
        image = GetComponent<Image>();
        bodySizeListView = GetComponentInParent<BodySizeListView>();

        // The input field stays hidden until StartNamingItem shows it.
        inputField.gameObject.SetActive(false);

        toggle.onValueChanged.AddListener(OnValueChanged);
        toggle.onValueChanged.AddListener(ChangeToggleColor);
        // Ending an edit in the input field calls FinishNamingItem through RenameItem.
        inputField.onEndEdit.AddListener(RenameItem);
    }
    private void OnDisable()
    {
        toggle.onValueChanged.RemoveListener(OnValueChanged);
        toggle.onValueChanged.RemoveListener(ChangeToggleColor);
        inputField.onEndEdit.RemoveListener(RenameItem);
    }


    public void SetToggleGroup(ToggleGroup group)
    {
        toggle.group = group;
    }

    public void ToggleOn()
    {
        toggle.isOn = true;
    }

    public void SetDirtyColor()
    {
        image.color = ToggleOn_BG_Dirty_Color;
        text_ItemName.color = Text_Dirty_Color;
    }

    public void StartNamingItem()
    {
        inputField.gameObject.SetActive(true);
        inputField.text = ItemName;
        inputField.Select();
        text_ItemName.gameObject.SetActive(false);
    }
    public void FinishNamingItem()
    {
        // If the text is unchanged, the name is left alone and OnRename is not raised.
        if (inputField.text != ItemName)
        {
            ItemName = inputField.text;
            OnRename?.Invoke(this);
        }
        text_ItemName.gameObject.SetActive(true);
        inputField.gameObject.SetActive(false);
    }
    /// <summary>
    /// Hides the editor without reading its text, so the name stays as it was.
    /// </summary>
    public void AbortNamingItem()
    {
        text_ItemName.gameObject.SetActive(true);
        inputField.gameObject.SetActive(false);
    }
    private void RenameItem(string text)
    {
        FinishNamingItem();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Right)
        {
            // The menu is offered only for rows flagged IsCustomize that sit under a
            // BodySizeListView; left and middle clicks are ignored.
            if (bodySizeListView != null && IsCustomize)
            {
                bodySizeListView.TriggerRightClickMenu(this);
            }
        }
    }

    private void OnValueChanged(bool isOn)
    {
        // Only switching on is reported; switching off raises no event.
        if (isOn)
        {
            OnToggleSwitchOn?.Invoke(this);
        }
    }

    private void ChangeToggleColor(bool isOn)
    {
        if (isOn)
        {
            image.color = ToggleOn_BG_Color;
            text_ItemName.color = Text_Color;
        }
        else
        {
            image.color = ToggleOff_BG_Color;
            text_ItemName.color = Text_Color;
        }
    }
}
