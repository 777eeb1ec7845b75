/*
 * Pauses the game while this object is active, setting Time.timeScale to 0 on enable and back to 1
 * on disable.
 */
using UnityEngine;

public class PauseMenuController : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    void OnDisable()
    {
        Time.timeScale = 1;
    }

    void OnEnable()
    {
        Time.timeScale = 0;
    }


}
