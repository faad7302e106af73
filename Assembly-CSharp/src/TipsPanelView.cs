/*
 * A paged tips overlay. Awake clones the indicator template once per sprite under IndicatorRegion.
 * Each enable returns to page 0 and refreshes the image, arrows and indicators. SwitchNext and
 * SwitchPrev move one page, or log instead at either end. The toggle is tied to the PlayerPrefs
 * key "showTips": on stores 0, and off stores 1.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TipsPanelView : OverlayItem
{
    private const string LOG_TAG = "[TipsPanelView] ";
    [SerializeField] Button leftButton;
    [SerializeField] Button rightButton;
    [SerializeField] Sprite[] tipsImages;

    [SerializeField] Image currentImage;

    [SerializeField] GameObject IndicatorRegion;
    [SerializeField] Image indicator_template;

    [SerializeField] Color indicatorColor_normal;
    [SerializeField] Color indicatorColor_current;
    [SerializeField] Toggle showTipsToggle;

    List<Image> indicators;

    int currentIndex;

    /// <summary>
    /// Awake runs before the first OnEnable, so the indicators exist when UpdateIndicators first
    /// runs.
    /// </summary>
    void Awake()
    {
        InitializeIndicators();
    }

    void OnEnable()
    {
        // Needs at least one sprite: with an empty tipsImages, the lookup of index 0 in
        // UpdateMainScreen throws.
        currentIndex = 0;

        UpdateMainScreen();
        UpdateBrowsingArrow();
        UpdateIndicators();
        
        // The listener is added before isOn is set, so a changed isOn writes the key again with
        // the same meaning. Example: a stored 1 gives isShown true and isOn false, and
        // SetPlayerPref(false) stores 1. A missing key reads as 0, so the toggle starts on.
        showTipsToggle.onValueChanged.AddListener(SetPlayerPref);
        bool isShown = PlayerPrefs.GetInt("showTips") > 0;
        showTipsToggle.isOn = !isShown;
    }

    void OnDisable()
    {
        showTipsToggle.onValueChanged.RemoveListener(SetPlayerPref);
    }

    public void SwitchNext()
    {
        if(!IsLastIndex())
        {
            currentIndex++;
            UpdateMainScreen();
            UpdateBrowsingArrow();
            UpdateIndicators();
        }
        else
        {
            CustomLog.LoggerEx.LogInfo($"{LOG_TAG}SwitchNext: Index out of range");
        }
    }

    public void SwitchPrev()
    {
        if(!IsFirstIndex())
        {
            currentIndex--;
            UpdateMainScreen();
            UpdateBrowsingArrow();
            UpdateIndicators();
        }
        else
        {
            CustomLog.LoggerEx.LogInfo($"{LOG_TAG}SwitchPrev: Index out of range");
        }
    }

    bool IsFirstIndex()
    {
        return currentIndex == 0;
    }

    bool IsLastIndex()
    {
        // With a single sprite, both checks are true and both arrows stay hidden.
        return currentIndex == tipsImages.Length - 1;
    }

    void InitializeIndicators()
    {
        indicators = new List<Image>();
        for(int i = 0; i < tipsImages.Length; i++)
        {
            var obj = Instantiate(indicator_template.gameObject, IndicatorRegion.transform);
            obj.SetActive(true);
            indicators.Add(obj.GetComponent<Image>());
        }
    }

    void UpdateMainScreen()
    {
        currentImage.sprite = tipsImages[currentIndex];
    }

    void UpdateBrowsingArrow()
    {
        if(IsFirstIndex())
        {
            leftButton.gameObject.SetActive(false);
        }
        else
        {
            leftButton.gameObject.SetActive(true);
        }

        if(IsLastIndex())
        {
            rightButton.gameObject.SetActive(false);
        }
        else
        {
            rightButton.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Resets every indicator to the normal color, then marks only the current page's indicator.
    /// </summary>
    void UpdateIndicators()
    {
        foreach(var obj in indicators)
        {
            obj.color = indicatorColor_normal;
        }

        indicators[currentIndex].color = indicatorColor_current;
    }

    /// <summary>
    /// The mapping is reversed: the toggle being on stores 0, which OnEnable reads as isShown
    /// false.
    /// </summary>
    void SetPlayerPref(bool isOn)
    {
        if(isOn)
        {
            PlayerPrefs.SetInt("showTips", 0);
        }
        else
        {
            PlayerPrefs.SetInt("showTips", 1);
        }
    }
}
