/*
 * Waits three seconds after the scene starts, initializes Google Play Games through
 * GPGSController, then loads the MainMenu scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SplashScript : MonoBehaviour
{
    private void Start()
    {
        StartCoroutine(_Switch2MainScene());
    }

    IEnumerator _Switch2MainScene()
    {
        yield return new WaitForSeconds(3);
        SingletonBehaviour<GPGSController>.instance.InitializeGooglePlayGames();
        SceneManager.LoadScene("MainMenu");
    }
}
