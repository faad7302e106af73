/*
 * Shows a battery level as one of five UI images. SetBattery picks a quarter-width band from a
 * fraction, and the chosen helper activates that image's GameObject and deactivates the other
 * four.
 */
using UnityEngine;
using UnityEngine.UI;

public class BatteryIcon : MonoBehaviour
{
    /// <summary>
    /// Each of the five Image references is set in the Inspector, and every helper touches all
    /// five.
    /// </summary>
    [SerializeField] Image icon_0;
    [SerializeField] Image icon_25;
    [SerializeField] Image icon_50;
    [SerializeField] Image icon_75;
    [SerializeField] Image icon_100;

    /// <summary>
    /// Takes a fraction where 1 is full. Each band includes its lower bound and excludes its upper
    /// one, so 0.25 shows icon_25 and 0.74 shows icon_50.
    /// </summary>
    public void SetBattery(float battery){
        if (battery >= 0 && battery < 0.25f){
            SetBattery0();

        }else if(battery >= 0.25 && battery < 0.5){
            SetBattery25();
        }
        else if(battery >= 0.5 && battery < 0.75){
            SetBattery50();
        }
        else if(battery >= 0.75 && battery < 1){
            SetBattery75();
        }
        else
        {
            // Values of 1 or more land here and show the full icon.
            SetBattery100();
        }

    }

    /// <summary>
    /// Every helper writes all five states, so the result never depends on which icon was shown
    /// before.
    /// </summary>
    void SetBattery0(){
        icon_0.gameObject.SetActive(true);
        icon_25.gameObject.SetActive(false);
        icon_50.gameObject.SetActive(false);
        icon_75.gameObject.SetActive(false);
        icon_100.gameObject.SetActive(false);
    }
    void SetBattery25(){
        icon_0.gameObject.SetActive(false);
        icon_25.gameObject.SetActive(true);
        icon_50.gameObject.SetActive(false);
        icon_75.gameObject.SetActive(false);
        icon_100.gameObject.SetActive(false);
    }
    void SetBattery50(){
        icon_0.gameObject.SetActive(false);
        icon_25.gameObject.SetActive(false);
        icon_50.gameObject.SetActive(true);
        icon_75.gameObject.SetActive(false);
        icon_100.gameObject.SetActive(false);

    }
    void SetBattery75(){
        icon_0.gameObject.SetActive(false);
        icon_25.gameObject.SetActive(false);
        icon_50.gameObject.SetActive(false);
        icon_75.gameObject.SetActive(true);
        icon_100.gameObject.SetActive(false);
    }
    void SetBattery100(){
        icon_0.gameObject.SetActive(false);
        icon_25.gameObject.SetActive(false);
        icon_50.gameObject.SetActive(false);
        icon_75.gameObject.SetActive(false);
        icon_100.gameObject.SetActive(true);
    }
}
