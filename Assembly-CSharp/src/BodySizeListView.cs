/*
 * Shows one toggle item per body size config under a shared ToggleGroup, and reports item toggles,
 * renames and context-menu actions to listeners as list indices. Items are made from a template as
 * children of this object and kept in BodySizeItemViews, whose order is the index every callback
 * uses. LastActionIndex records the item of the latest right-click or addition, and the
 * right-click menu acts on it: rename goes straight to that item, while remove only raises
 * OnRemoveButtonClick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[RequireComponent(typeof(ToggleGroup))]
public class BodySizeListView : MonoBehaviour
{
    public delegate void _OnRenameComplete(int index, string name);

    public delegate void _OnToggleChanged(int index);

    public _OnToggleChanged OnToggleChanged;

    public _OnRenameComplete OnRenameComplete;
    public List<BodySizeItemView> BodySizeItemViews { get; private set; } = new List<BodySizeItemView>();
    public event Action OnRemoveButtonClick;

    /// <summary>
    /// Set by TriggerRightClickMenu and by each newly added item, and read by the menu's rename
    /// action, so it must name a listed item when rename is clicked.
    /// </summary>
    public int LastActionIndex;

    [SerializeField] GameObject bodySizeItemTemplate;

    [SerializeField] private RightMenuView rightMenuView;

    [SerializeField] private ToggleGroup toggleGroup;
    private void Awake()
    {
        rightMenuView.OnRenameClick.AddListener(() =>
        {
            TriggerBodySizeItemRename(LastActionIndex);
        });
        rightMenuView.OnRemoveClick.AddListener(() => { OnRemoveButtonClick?.Invoke(); });
        rightMenuView.OnLeaving.AddListener(DisableRightClickMenu);
    }

    public void SetDirty(int index)
    {
        // The index follows BodySizeItemViews order; an index out of range throws
        // ArgumentOutOfRangeException.
        BodySizeItemViews[index].SetDirtyColor();
    }

    public void AddBodySizeConfig(BodySizeConfig bodySizeConfig)
    {
        InstantiateBodysizeConfig(bodySizeConfig);
    }

    public void RemoveBodySizeConfig(BodySizeConfig bodySizeConfig)
    {
        // Items are matched by display name, so only the first item with that name is removed; the
        // loop breaks right after removal because the list has just shifted.
        for (int i = 0; i < BodySizeItemViews.Count; ++i)
        {
            if (BodySizeItemViews[i].ItemName == bodySizeConfig.name)
            {
                BodySizeItemView itemView = BodySizeItemViews[i];
                BodySizeItemViews.Remove(itemView);
                Destroy(itemView.gameObject);
                break;
            }
        }
    }

    public void TriggerRightClickMenu(BodySizeItemView bodySizeItemView)
    {
        // IndexOf gives -1 for an item not in the list, and that -1 would then reach the rename
        // action.
        LastActionIndex = BodySizeItemViews.IndexOf(bodySizeItemView);
        rightMenuView.gameObject.SetActive(true);
        // Making the menu the last sibling draws it above the items before it is moved to the
        // mouse's screen position.
        rightMenuView.gameObject.transform.SetAsLastSibling();
        rightMenuView.gameObject.transform.position = Input.mousePosition;
    }

    public void TriggerBodySizeItemRename(int index)
    {
        BodySizeItemViews.ElementAt(index).StartNamingItem();
    }

    public void DisableRightClickMenu()
    {
        rightMenuView.gameObject.SetActive(false);
    }

    private void InstantiateBodysizeConfig(BodySizeConfig config)
    {
        GameObject bodysizeItemGO = Instantiate(bodySizeItemTemplate, gameObject.transform);
        bodysizeItemGO.SetActive(true);
        BodySizeItemView bodySizeItemView = bodysizeItemGO.GetComponent<BodySizeItemView>();
        bodySizeItemView.ItemName = config.name;
        bodySizeItemView.IsCustomize = config.isCustomize;
        bodySizeItemView.SetToggleGroup(toggleGroup);
        bodySizeItemView.OnToggleSwitchOn += OnToggleSwitchOn;
        BodySizeItemViews.Add(bodySizeItemView);
        // The item was just appended, so this is Count - 1.
        int index = BodySizeItemViews.IndexOf(bodySizeItemView);
        // The index is looked up at the rename, since removing an earlier item moves this one.
        bodySizeItemView.OnRename += (itemView) => { OnRenameComplete?.Invoke(BodySizeItemViews.IndexOf(itemView), itemView.ItemName); };
        LastActionIndex = index;
    }

    private void OnToggleSwitchOn(BodySizeItemView itemView)
    {
        // Listeners get the item's current position, which shifts down by one for each earlier
        // item removed.
        int index = BodySizeItemViews.IndexOf(itemView);
        OnToggleChanged?.Invoke(index);
    }
}
