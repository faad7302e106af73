/*
 * Shows a fraction by stretching the indicator to that share of the background's width, measured
 * in OnEnable, at the background's full height, with optional percent text. Example: width 200 and
 * Percentage 0.5 give a 100-wide indicator and "50%". The serialized value is drawn only once
 * Percentage is set.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ProgressBar : MonoBehaviour
{
    [SerializeField]
    Image background;
    [SerializeField]
    Image indicator;
    [SerializeField]
    TextMeshProUGUI percentText;
    [SerializeField]
    float percentage = 1f;
    float width_BG;
    float height_BG;
    public float Percentage
    {
        get{return percentage;}
        set
        {
            percentage = value;
            UpdateProgress();
        }
    }
    private void OnEnable()
    {
        RectTransform rect = background.gameObject.GetComponent<RectTransform>();
        width_BG = rect.rect.width;
        height_BG = rect.rect.height;
    }

    void UpdateProgress()
    {
        indicator.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(width_BG * percentage, height_BG);
        if(percentText != null)
        {
            percentText.text = (percentage * 100).ToString() + "%";
        }
    }
}
