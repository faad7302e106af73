/*
 * A Unity component whose Start and Update bodies are both empty.
 */
using UnityEngine;

public class SidePanelController : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {

    }
}
