/*
 * Wraps a BodySizeListView and passes its toggle, rename and remove events on to outside
 * listeners. It also tracks the selected index and shows the selected item's name in a header
 * label. AddBodyConfig and RemoveBodyConfig update BodySizeConfigs and the list view together,
 * which keeps the two in step.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

public class BodyManagerView : MonoBehaviour
{
    public delegate void _OnBodyConfigChange(int index);
    public delegate void _OnRenameComplete(int index, string name);

    [SerializeField] private TextMeshProUGUI selectedText;
    [SerializeField] private ToggleGroup toggleGroup;
    [SerializeField] private BodySizeListView bodySizeListView;
    [SerializeField] private ScrollRect scroll;

    [SerializeField] private Button newButton;
    [SerializeField] private Button saveButton;

    public List<BodySizeConfig> BodySizeConfigs { get; private set; } = new List<BodySizeConfig>();
    public _OnRenameComplete OnRenameComplete;
    public _OnBodyConfigChange OnBodyConfigChange;

    public bool IsDirty;
    public int LastActionIndex => bodySizeListView.LastActionIndex;
    public int CurrentSelectedIndex { get; private set; }

    public event System.Action OnRemoveButtonClick;
    public event System.Action ResetDirtyRequest;

    public Button NewButton => newButton;
    public Button SaveButton => saveButton;

    private void Awake()
    {
        // Handlers run in subscription order. CurrentSelectedIndex and OnBodyConfigChange are
        // updated before the header label changes and before ResetDirtyRequest is raised.
        bodySizeListView.OnToggleChanged += OnToggleDelegate;
        bodySizeListView.OnToggleChanged += ChangeSelectedText;
        bodySizeListView.OnToggleChanged += index => { ResetDirtyRequest?.Invoke(); };
        bodySizeListView.OnRemoveButtonClick += () => { OnRemoveButtonClick?.Invoke(); };
        bodySizeListView.OnRenameComplete += (index, name) => { OnRenameComplete?.Invoke(index, name); };
        // After a rename, the header is refreshed only when the renamed item is the one currently
        // selected.
        bodySizeListView.OnRenameComplete += (index, name) => UpdateSelectedTextAfterNaming(index);
        newButton.onClick.AddListener(ScrollToBottom);
    }

    public void SetDirtyColor()
    {
        // Only the currently selected item is marked dirty.
        bodySizeListView.SetDirty(CurrentSelectedIndex);
    }

    public void AddBodyConfig(BodySizeConfig bodySizeConfig)
    {
        BodySizeConfigs.Add(bodySizeConfig);
        bodySizeListView.AddBodySizeConfig(bodySizeConfig);
    }

    public void RemoveBodyConfig(BodySizeConfig bodySizeConfig)
    {
        BodySizeConfigs.Remove(bodySizeConfig);
        bodySizeListView.RemoveBodySizeConfig(bodySizeConfig);
    }

    public void TriggerBodySizeItemRename(int index)
    {
        bodySizeListView.TriggerBodySizeItemRename(index);
    }
    private void UpdateSelectedTextAfterNaming(int index)
    {
        if (index == CurrentSelectedIndex)
        {
            ChangeSelectedText(index);
        }
    }

    private void ChangeSelectedText(int index)
    {
        // ElementAt uses the toggle index directly, so the index must be within BodySizeItemViews;
        // an out-of-range index throws.
        var item = bodySizeListView.BodySizeItemViews.ElementAt(index);
        selectedText.text = item.ItemName;
    }

    public void ScrollToBottom()
    {
        // Turning the toggle on at LastActionIndex runs the toggle handlers wired in Awake if that
        // toggle was off, so the new item becomes the selection.
        bodySizeListView.BodySizeItemViews[LastActionIndex].ToggleOn();
        StartCoroutine(ForceScrollDown());
    }

    private void OnToggleDelegate(int index)
    {

        CurrentSelectedIndex = index;
        OnBodyConfigChange?.Invoke(index);
    }

    IEnumerator ForceScrollDown()
    {
        // Waiting to the end of the frame lets layout include newly added items. Forcing canvas
        // updates around the assignment of 0, which is the bottom in ScrollRect's normalized
        // space, keeps the position from being computed against an outdated content size.
        yield return new WaitForEndOfFrame();
        Canvas.ForceUpdateCanvases();
        scroll.verticalNormalizedPosition = 0;
        Canvas.ForceUpdateCanvases();
    }

}
