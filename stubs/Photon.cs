// Plain stand-in for Photon PUN classic (1.x): there is no server, only one local client that "connects", finds no
// room to join at random, and creates and joins its own room, alone. Callbacks are delivered by name to the active
// MonoBehaviours on a later frame, as PUN does, and held while isMessageQueueRunning is false. RPCs to Others reach
// no one. OnPhotonSerializeView is never called: PUN sends no updates while alone in a room.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        public PhotonView photonView
        {
            get { return PhotonView.Get(this); }
        }
    }
}

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

public enum PhotonTargets
{
    Others,
    OthersBuffered
}

public struct PhotonMessageInfo
{
}

// No stream is ever made: OnPhotonSerializeView is never called.
public class PhotonStream
{
    public bool isWriting
    {
        get { return false; }
    }

    public void SendNext(object obj)
    {
    }

    public object ReceiveNext()
    {
        return null;
    }
}

public class PhotonPlayer
{
    internal PhotonPlayer(bool isLocal)
    {
        IsLocal = isLocal;
    }

    public bool IsLocal { get; private set; }
}

public class TypedLobby
{
}

public class RoomOptions
{
    public byte MaxPlayers;
}

public class Room
{
    internal Room()
    {
    }

    public int PlayerCount { get { return 1; } }
    public bool IsVisible { get; set; } = true;
    public bool IsOpen { get; set; } = true;
}

public class PhotonView : UnityEngine.MonoBehaviour
{
    public PhotonPlayer owner;

    public bool isMine
    {
        get { return owner != null && owner.IsLocal; }
    }

    public static PhotonView Get(Component component)
    {
        return component.GetComponent<PhotonView>();
    }

    // No other client exists, so RPCs to Others reach no one.
    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
    }
}

public static class PhotonNetwork
{
    private class Handler : UnityEngine.MonoBehaviour
    {
        // Answers to operations sent while dispatching come on a later frame, as over a network.
        private void Update()
        {
            for (int n = pending.Count; n > 0 && isMessageQueueRunning && pending.Count > 0; n--)
                SendMonoMessage(pending.Dequeue());
        }
    }

    private static readonly Queue<string> pending = new Queue<string>();
    private static Handler handler;

    public static bool connected { get; private set; }
    public static bool insideLobby { get; private set; }
    public static Room room { get; private set; }
    public static bool inRoom { get { return room != null; } }
    public static PhotonPlayer player { get; } = new PhotonPlayer(true);
    public static bool isMessageQueueRunning = true;
    public static float BackgroundTimeout = 60f;

    // Connects to the (local) master server and, as autoJoinLobby does, joins the default lobby: OnJoinedLobby.
    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (connected)
            return false;
        connected = true;
        insideLobby = true;
        Post("OnJoinedLobby");
        return true;
    }

    // No other client has a room, so a random join always fails: OnPhotonRandomJoinFailed.
    public static bool JoinRandomRoom()
    {
        if (!connected || inRoom)
            return false;
        Post("OnPhotonRandomJoinFailed");
        return true;
    }

    // Creates the room and joins it as its only player and master client: OnCreatedRoom, then OnJoinedRoom.
    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (!connected || inRoom)
            return false;
        room = new Room();
        insideLobby = false;
        Post("OnCreatedRoom");
        Post("OnJoinedRoom");
        return true;
    }

    // Leaves the room and, back on the master server, the default lobby is joined again: OnLeftRoom, OnJoinedLobby.
    public static bool LeaveRoom()
    {
        if (!inRoom)
            return false;
        room = null;
        insideLobby = true;
        Post("OnLeftRoom");
        Post("OnJoinedLobby");
        return true;
    }

    // Instantiates Resources.Load<GameObject>(prefabName), in a room and with a PhotonView only; its PhotonViews get
    // this client as owner.
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group)
    {
        GameObject prefab = inRoom ? Resources.Load<GameObject>(prefabName) : null;
        if (prefab == null || prefab.GetComponent<PhotonView>() == null)
            return null;
        // The owner is set on the prefab's views for the copy to take it (so Awake sees it), then cleared.
        PhotonView[] views = prefab.GetComponentsInChildren<PhotonView>(true);
        foreach (PhotonView view in views)
            view.owner = player;
        GameObject go = UnityEngine.Object.Instantiate(prefab, position, rotation);
        foreach (PhotonView view in views)
            view.owner = null;
        return go;
    }

    public static void Destroy(GameObject targetGo)
    {
        if (targetGo != null)
            UnityEngine.Object.Destroy(targetGo);
    }

    internal static void Reset()
    {
        pending.Clear();
        if (handler != null)
            UnityEngine.Object.Destroy(handler.gameObject);
        handler = null;
        connected = false;
        insideLobby = false;
        room = null;
        isMessageQueueRunning = true;
        BackgroundTimeout = 60f;
    }

    private static void Post(string callback)
    {
        if (handler == null)
        {
            var go = new GameObject("PhotonMono");
            UnityEngine.Object.DontDestroyOnLoad(go);
            handler = go.AddComponent<Handler>();
        }
        pending.Enqueue(callback);
    }

    // Calls the callback on every active MonoBehaviour that has a method of that name and no parameters, as PUN's
    // SendMonoMessage does.
    private static void SendMonoMessage(string callback)
    {
        foreach (UnityEngine.MonoBehaviour mb in UnityEngine.Object.FindObjectsOfType<UnityEngine.MonoBehaviour>())
        {
            if (mb == null)
                continue;
            foreach (MethodInfo method in FindMethods(mb.GetType(), callback))
            {
                if (method.GetParameters().Length == 0)
                    Invoke(mb, method, new object[0]);
            }
        }
    }

    // Methods of that name, public or not, on the type and its base classes (an override counted once).
    internal static IEnumerable<MethodInfo> FindMethods(Type type, string name)
    {
        var found = new List<MethodInfo>();
        for (Type t = type; t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
        {
            foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (m.Name == name && !found.Any(f => f.GetBaseDefinition() == m.GetBaseDefinition()))
                    found.Add(m);
            }
        }
        return found;
    }

    internal static void Invoke(UnityEngine.MonoBehaviour mb, MethodInfo method, object[] args)
    {
        try
        {
            method.Invoke(mb, args);
        }
        catch (TargetInvocationException e)
        {
            ExceptionDispatchInfo.Capture(e.InnerException).Throw();
        }
    }
}
