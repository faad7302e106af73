/*
 * Exposes the serialized delete-config overlay item as a MessageboxView by casting.
 */
using UnityEngine;

public class DetailsOverlayView : MonoBehaviour
{
    public MessageboxView DeleteConfig => (MessageboxView)deleteConfig;

    [SerializeField] private OverlayItem deleteConfig;
}
