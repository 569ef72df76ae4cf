using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The duel lobby (scene "Lobby"): connects to Photon, joins a random room or creates one for two,
/// and loads "MultiMain" once a second player is in. When no one joins within botWaitTime, the
/// room is closed and the duel is played against the bot, with random gear and one of botNames.
/// </summary>
public class UILobby : MonoBehaviour
{
    [SerializeField] string gameVersion = "1.0";
    [SerializeField] float botWaitTime = 10f;
    [SerializeField] string[] botNames;

    void Start()
    {
        // A duel left during its countdown leaves the queue paused, and the lobby needs its
        // callbacks.
        PhotonNetwork.isMessageQueueRunning = true;

        // Back from a duel the client is still connected; otherwise OnJoinedLobby follows the
        // connection.
        if (!PhotonNetwork.connected)
            PhotonNetwork.ConnectUsingSettings(gameVersion);
        else if (PhotonNetwork.insideLobby)
            PhotonNetwork.JoinRandomRoom();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            ButtonBack();
        }
    }

    void OnJoinedLobby()
    {
        PhotonNetwork.JoinRandomRoom();
    }

    void OnPhotonRandomJoinFailed()
    {
        PhotonNetwork.CreateRoom(null, new RoomOptions { MaxPlayers = 2 }, null);
    }

    void OnJoinedRoom()
    {
        // A room found at random already holds its creator; a created one waits for a player.
        if (PhotonNetwork.room.PlayerCount == 2)
            LoadDuel(false);
        else
            StartCoroutine(_WaitForOpponent());
    }

    void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        StopAllCoroutines();
        LoadDuel(false);
    }

    IEnumerator _WaitForOpponent()
    {
        yield return new WaitForSeconds(botWaitTime);

        PhotonNetwork.room.IsOpen = false;
        PhotonNetwork.room.IsVisible = false;

        // Bow, helmet, armor, arrow and shield, in the order MultiGameContPhoton reads them.
        InventoryController.instance.MultiBotItems = new int[] {
            Random.Range(0, (int)BowType.SorcererBow + 1),
            Random.Range(0, (int)HelmetType.TopHat + 1),
            Random.Range(0, (int)ArmorType.SorcererArmor + 1),
            Random.Range(0, (int)ArrowType.Strong + 1),
            Random.Range(0, (int)ShieldType.Permeable + 1)
        };
        InventoryController.instance.MultiEnemyName = botNames[Random.Range(0, botNames.Length)];
        LoadDuel(true);
    }

    void LoadDuel(bool withBot)
    {
        InventoryController.instance.MultiPlayWithBot = withBot;
        // Held until MultiGameContPhoton's countdown is over, so nothing from the opponent arrives
        // before the duel scene is up.
        PhotonNetwork.isMessageQueueRunning = false;
        SceneManager.LoadScene("MultiMain");
    }

    public void ButtonBack()
    {
        SingletonBehaviour<SoundController>.instance.PlayButtonClickSound();
        // Leaving the room keeps anyone else from joining a player who has gone.
        if (PhotonNetwork.inRoom)
            PhotonNetwork.LeaveRoom();
        SceneManager.LoadScene("MainMenu");
    }
}
