/*
 * Relays the local bow state to the opponent and passes one-off match messages between peers,
 * handing all game logic to the MultiGameContPhoton singleton. While a match is neither over nor
 * paused, the writing side sends the bow state on every third serialize tick. The reading side
 * turns the received byte into one of four enemy bow-pull calls. Each Send method invokes one or
 * two of the PunRPC handlers below by name on the other clients, and each handler passes its
 * arguments straight to the controller.
 */
using UnityEngine;

/// <summary>
/// A network object of its own, made by the match controller; bow state is streamed through
/// OnPhotonSerializeView, discrete match events go through buffered RPCs.
/// </summary>
public class MultiSerializerScript : Photon.MonoBehaviour
{
    /// <summary>
    /// Counts serialize ticks on the writing side only, and is reset to 0 after each send, so it
    /// cycles 1, 2, 3.
    /// </summary>
    private int serializeCounter = 0;

    private void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        // Returning here skips both writing and reading for this tick.
        if (MultiGameContPhoton.instance.IsGameOver || MultiGameContPhoton.instance.IsGamePaused)
            return;

        if (stream.isWriting)
        {
            ++serializeCounter;

            // Ticks 1 and 2 send nothing, and tick 3 sends and resets, so the bow state goes out
            // on one tick in three.
            if ((serializeCounter % 3) == 0)
            {
                stream.SendNext(MultiGameContPhoton.instance.BowState);
                serializeCounter = 0;
            }
        }
        else
        {
            // Only values 1 to 4 trigger a call, so any other byte leaves the enemy bow unchanged.
            byte bowState = (byte)stream.ReceiveNext();

            if (bowState == 1)
            {
                MultiGameContPhoton.instance.BowPullEnemy1();
            }
            else if (bowState == 2)
            {
                MultiGameContPhoton.instance.BowPullEnemy2();
            }
            else if (bowState == 3)
            {
                MultiGameContPhoton.instance.BowPullEnemy3();
            }
            else if (bowState == 4)
            {
                MultiGameContPhoton.instance.BowPullEnemy4();
            }
        }
    }

    #region Photon Messages Send

    public void SendPosAndNameRequestRPC()
    {
        // OthersBuffered sends to every other client and keeps the call on the server, so a player
        // who joins later also receives it.
        photonView.RPC("PosAndNameReqReceived", PhotonTargets.OthersBuffered);
    }

    public void SendPlayerPosAndNAmeRPC(Vector3 pos, string pName)
    {
        // Position and name travel as two separate buffered RPCs.
        photonView.RPC("SetEnemyStartPosition", PhotonTargets.OthersBuffered, pos);
        photonView.RPC("SetEnemyName", PhotonTargets.OthersBuffered, pName);
    }

    public void SendPlayerKilledRPC()
    {
        photonView.RPC("PlayerKilled", PhotonTargets.OthersBuffered);
    }

    public void SendRematchRPC(bool accept)
    {
        photonView.RPC("Rematch", PhotonTargets.OthersBuffered, accept);
    }

    public void SendCurrentItemsRPC(int[] items)
    {
        photonView.RPC("CurrentItems", PhotonTargets.OthersBuffered, items);
    }

    #endregion

    #region Photon Messages RPC

    [PunRPC]
    void PosAndNameReqReceived()
    {
        MultiGameContPhoton.instance.PosAndNameReqReceived();
    }

    [PunRPC]
    void SetEnemyStartPosition(Vector3 pos)
    {
        MultiGameContPhoton.instance.SetEnemyStartPosition(pos);
    }

    [PunRPC]
    void SetEnemyName(string eName)
    {
        MultiGameContPhoton.instance.SetEnemyName(eName);
    }

    [PunRPC]
    void PlayerKilled()
    {
        MultiGameContPhoton.instance.PlayerKilled();
    }

    [PunRPC]
    void Rematch(bool accept)
    {
        MultiGameContPhoton.instance.ReceivedRematchRPC(accept);
    }

    [PunRPC]
    void CurrentItems(int[] items)
    {
        MultiGameContPhoton.instance.EnemyCurrentItemsListReceived(items);
    }

    #endregion
}
