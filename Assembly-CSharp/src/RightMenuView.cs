/*
 * A context menu with rename and remove buttons. Each click first hides the menu, then raises
 * OnRenameClick or OnRemoveClick. Listeners are added in OnEnable and removed in OnDisable, so
 * reopening the menu does not stack duplicates. While the menu is enabled, Update watches for any
 * mouse-button press and raises OnLeaving when the selected UI object is neither the menu nor one
 * of its buttons.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class RightMenuView : MonoBehaviour
{
    [SerializeField]private Button RenameButton;
    [SerializeField]private Button RemoveButton;

    public UnityEvent OnLeaving;
    public UnityEvent OnRenameClick;
    public UnityEvent OnRemoveClick;

    private void OnEnable()
    {
        // The hide listeners are added before the event handlers, so the menu is hidden before
        // OnRenameClick or OnRemoveClick runs.
        RenameButton.onClick.AddListener(HideRightMenu);
        RemoveButton.onClick.AddListener(HideRightMenu);

        RenameButton.onClick.AddListener(RenameHandler);
        RemoveButton.onClick.AddListener(RemoveHandler);
    }

    private void OnDisable()
    {
        RenameButton.onClick.RemoveListener(HideRightMenu);
        RemoveButton.onClick.RemoveListener(HideRightMenu);

        RenameButton.onClick.RemoveListener(RenameHandler);
        RemoveButton.onClick.RemoveListener(RemoveHandler);
    }
    private void Update()
    {
        if(CheckClickOutOfArea())
        {
            OnLeaving?.Invoke();
        }
    }

    /// <summary>
    /// Returns true for a left, right or middle press while the EventSystem's selection is
    /// something else; a null selection also counts as outside.
    /// </summary>
    private bool CheckClickOutOfArea()
    {
        if(Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1) ||Input.GetMouseButtonDown(2))
        {
            if(gameObject != null)
            {
                var selectedObj = EventSystem.current.currentSelectedGameObject;
                if(selectedObj != gameObject && selectedObj != RenameButton.gameObject && selectedObj != RemoveButton.gameObject)
                {
                    return true;
                }
            }
        }
        return false;
    }


    private void HideRightMenu()
    {
        gameObject.SetActive(false);
    }

    private void RenameHandler()
    {
        OnRenameClick?.Invoke();
    }

    private void RemoveHandler()
    {
        OnRemoveClick?.Invoke();
    }
}
