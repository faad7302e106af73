/*
 * Spins a loading icon while enabled. Each enable resets the icon to identity rotation and starts
 * a coroutine that turns it by -15 degrees about z every interval seconds, and disabling stops
 * that coroutine.
 */
using System.Collections;
using UnityEngine;

public class LoadingRotator : MonoBehaviour
{
    [SerializeField] GameObject loadingIcon;
    [SerializeField] float interval;
    Coroutine coroutine;

    private void OnEnable()
    {
        Reset();
        coroutine = StartCoroutine(Rotation());
    }

    private void OnDisable()
    {
        StopCoroutine(coroutine);
    }

    void Reset()
    {
        loadingIcon.transform.rotation = Quaternion.identity;
    }

    IEnumerator Rotation()
    {
        while (true)
        {
            loadingIcon.transform.Rotate(0f, 0f, -15);
            yield return new WaitForSeconds(interval);
        }
    }
}
