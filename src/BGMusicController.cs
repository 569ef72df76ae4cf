/*
 * Keeps one AudioSource playing background music that follows the active scene. Start lets the
 * object survive scene loads, applies the saved MusicOn setting and subscribes SceneChanged to
 * Unity's active-scene event. SceneChanged picks a clip by scene name, and for SingleMain by the
 * campaign mode and level held by the inventory singleton. The public methods let other code
 * change the volume or switch to the after-level-10 track on the same source.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class BGMusicController : SingletonBehaviour<BGMusicController> {

    [SerializeField] private AudioSource source;
    [SerializeField] private AudioClip mainMenuClip;
    [SerializeField] private AudioClip trainingClip;
    [SerializeField] private AudioClip singlePlayerClip;
    [SerializeField] private AudioClip singlePlayerAfterLevel10Clip;
    [SerializeField] private AudioClip mapClip;
    [SerializeField] private AudioClip campaignClip;
    [SerializeField] private AudioClip dragonClip;
    [SerializeField] private AudioClip japanClip;

    private void Start()
    {
        // Without this the object would be destroyed on the next scene load and SceneChanged would
        // stop running.
        DontDestroyOnLoad(gameObject);

        //if music is off
        int soundState = EncryptedPlayerPrefs.GetInt("MusicOn", 1);
        if (soundState == 0)
        {
            VolumeOff();
        }

        SceneManager.activeSceneChanged += SceneChanged;
    }

    void SceneChanged(Scene previousScene, Scene newScene)
    {
        //main menu scene
        if (newScene.name == "MainMenu" && source.clip != mainMenuClip)
        {
            // The clip check keeps the music going without a restart between scenes that share a
            // clip, such as CampaignIsland and CampaignMap. A scene name that matches no branch
            // leaves the current music as it is.
            source.Stop();
            source.clip = mainMenuClip;
            source.Play();
        }
        //traiining scene
        else if (newScene.name == "Training" && source.clip != trainingClip)
        {
            source.Stop();
            source.clip = trainingClip;
            source.Play();
        }
        //campaign map/island scene
        else if ((newScene.name == "CampaignIsland" || newScene.name == "CampaignMap" || newScene.name == "CampaignMapA") && source.clip != mapClip)
        {
            source.Stop();
            source.clip = mapClip;
            source.Play();
        }
        //single player scene
        else if (newScene.name == "SingleMain")
        {
            if (SingletonBehaviour<InventoryController>.instance.CampaignMode == false)
            {
                if (source.clip != singlePlayerClip)
                {
                    source.Stop();
                    source.clip = singlePlayerClip;
                    source.Play();
                }
            }
            else
            {
                // In campaign mode the track restarts on every entry, even when the same clip is
                // already set. A level listed in DragonLevels gets dragonClip, and any other
                // campaign level gets campaignClip.
                source.Stop();
                if (SingletonBehaviour<InventoryController>.instance.DragonLevels.Contains(SingletonBehaviour<InventoryController>.instance.CampaignLevel))
                {
                    source.clip = dragonClip;
                }
                else
                {
                    source.clip = campaignClip;
                }
                source.Play();
            }
        }
        //multiplayer scene
        else if (newScene.name == "MultiMain")
        {
            // Picks one of four clips at random and restarts on every entry, with no check against
            // the current clip.
            source.Stop();
            if (Random.value < 0.25f)
            {
                source.clip = singlePlayerClip;
            }
            else if (Random.value < 0.5f)
            {
                source.clip = trainingClip;
            }
            else if (Random.value < 0.75f)
            {
                source.clip = mainMenuClip;
            }
            else
            {
                source.clip = singlePlayerAfterLevel10Clip;
            }
            source.Play();
        }
        //single player japan scene
        else if (newScene.name == "SingleMainJapan" && source.clip != japanClip)
        {
            source.Stop();
            source.clip = japanClip;
            source.Play();
        }
    }

    /// <summary>
    /// Switches to the after-level-10 track only when it is not already set. Play then starts the
    /// source from the clip's beginning, without a Stop call first.
    /// </summary>
    public void SinglePlayerAfterLevel10Music()
    {
        if (source.clip != singlePlayerAfterLevel10Clip)
        {
            source.clip = singlePlayerAfterLevel10Clip;
            source.Play();
        }
    }

    public void VolumeOff()
    {
        // Unity's implicit bool check is false both for an unassigned and for a destroyed
        // AudioSource, so these volume calls do nothing in that case.
        if (source)
            source.volume = 0f;
    }

    public void VolumeOn()
    {
        if (source)
            source.volume = 0.8f;
    }

    public void SetVolume(float v)
    {
        if (source)
            source.volume = v;
    }
}
