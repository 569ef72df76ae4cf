using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The island select of the campaign (scene "CampaignIsland"): island A opens map A, island B
/// map B.
/// </summary>
public class UICampaignIsland : MonoBehaviour
{
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            ButtonBack();
        }
    }

    public void ButtonIslandA()
    {
        LoadSceneWithButtonSound("CampaignMapA");
    }

    public void ButtonIslandB()
    {
        LoadSceneWithButtonSound("CampaignMap");
    }

    public void ButtonBack()
    {
        LoadSceneWithButtonSound("MainMenu");
    }

    void LoadSceneWithButtonSound(string sceneName)
    {
        SingletonBehaviour<SoundController>.instance.PlayButtonClickSound();
        SceneManager.LoadScene(sceneName);
    }
}
