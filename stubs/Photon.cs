// Plain stand-in for Photon PUN classic (1.x): there is no server, only one local client that "connects", finds no
// room to join at random, and creates and joins its own room, alone. Callbacks are delivered by name to the active
// MonoBehaviours on a later frame, as PUN does, and held while isMessageQueueRunning is false. RPCs to All run
// locally; RPCs to Others reach no one. OnPhotonSerializeView is never called: PUN sends no updates while alone in a room.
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
    All,
    Others,
    MasterClient,
    AllBuffered,
    OthersBuffered,
    AllViaServer,
    AllBufferedViaServer
}

public struct PhotonMessageInfo
{
}

public class PhotonStream
{
    private readonly List<object> data;
    private int readIndex;

    public PhotonStream(bool write, object[] incomingData)
    {
        isWriting = write;
        data = incomingData == null ? new List<object>() : new List<object>(incomingData);
    }

    public bool isWriting { get; private set; }

    public void SendNext(object obj)
    {
        if (isWriting)
            data.Add(obj);
    }

    public object ReceiveNext()
    {
        return !isWriting && readIndex < data.Count ? data[readIndex++] : null;
    }
}

public class PhotonPlayer
{
    internal PhotonPlayer(bool isLocal)
    {
        IsLocal = isLocal;
    }

    public int ID { get; internal set; } = -1;
    public string NickName { get; set; } = string.Empty;
    public bool IsLocal { get; private set; }
}

public class TypedLobby
{
    public static readonly TypedLobby Default = new TypedLobby();
}

public class RoomOptions
{
    public byte MaxPlayers;
    public bool IsVisible = true;
    public bool IsOpen = true;
}

public class Room
{
    internal Room(string name, RoomOptions options)
    {
        Name = name;
        MaxPlayers = options.MaxPlayers;
        IsVisible = options.IsVisible;
        IsOpen = options.IsOpen;
    }

    public string Name { get; private set; }
    public int PlayerCount { get { return 1; } }
    public byte MaxPlayers { get; set; }
    public bool IsVisible { get; set; }
    public bool IsOpen { get; set; }
}

public class PhotonView : UnityEngine.MonoBehaviour
{
    public int viewID;
    public PhotonPlayer owner;

    public bool isMine
    {
        get { return owner != null && owner.IsLocal; }
    }

    public static PhotonView Get(Component component)
    {
        return component.GetComponent<PhotonView>();
    }

    // The [PunRPC] methods of that name on this GameObject's behaviours run at once for All and MasterClient (this
    // client is the master); no other client exists, so RPCs to Others reach no one.
    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        if (target == PhotonTargets.Others || target == PhotonTargets.OthersBuffered)
            return;
        object[] args = parameters ?? new object[0];
        foreach (UnityEngine.MonoBehaviour mb in GetComponents<UnityEngine.MonoBehaviour>())
        {
            MethodInfo method = PhotonNetwork.FindMethods(mb.GetType(), methodName)
                .FirstOrDefault(m => m.IsDefined(typeof(PunRPC), true) && PhotonNetwork.Fits(m, args));
            if (method != null)
                PhotonNetwork.Invoke(mb, method, args);
        }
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
            {
                var message = pending.Dequeue();
                SendMonoMessage(message.Key, message.Value);
            }
        }
    }

    private static readonly Queue<KeyValuePair<string, object[]>> pending = new Queue<KeyValuePair<string, object[]>>();
    private static Handler handler;
    private static int lastViewSubId;

    public static bool connected { get; private set; }
    public static bool insideLobby { get; private set; }
    public static Room room { get; private set; }
    public static bool inRoom { get { return room != null; } }
    public static PhotonPlayer player { get; private set; } = new PhotonPlayer(true);
    public static bool isMessageQueueRunning = true;
    public static float BackgroundTimeout = 60f;

    public static string playerName
    {
        get { return player.NickName; }
        set { player.NickName = value; }
    }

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

    // No other client has a room, so a random join always fails: OnPhotonRandomJoinFailed(object[] codeAndMsg).
    public static bool JoinRandomRoom()
    {
        if (!connected || inRoom)
            return false;
        Post("OnPhotonRandomJoinFailed", new object[] { (short)32760, "No match found" });
        return true;
    }

    public static bool CreateRoom(string roomName)
    {
        return CreateRoom(roomName, new RoomOptions(), null);
    }

    // Creates the room and joins it as its only player and master client: OnCreatedRoom, then OnJoinedRoom.
    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (!connected || inRoom)
            return false;
        room = new Room(string.IsNullOrEmpty(roomName) ? Guid.NewGuid().ToString() : roomName, roomOptions ?? new RoomOptions());
        insideLobby = false;
        player.ID = 1;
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
        player.ID = -1;
        insideLobby = true;
        Post("OnLeftRoom");
        Post("OnJoinedLobby");
        return true;
    }

    public static void Disconnect()
    {
        if (!connected)
            return;
        if (inRoom)
            Post("OnLeftRoom");
        room = null;
        player.ID = -1;
        connected = false;
        insideLobby = false;
        Post("OnDisconnectedFromPhoton");
    }

    // Instantiates Resources.Load<GameObject>(prefabName); its PhotonViews get new view ids and this client as owner.
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group)
    {
        if (!inRoom)
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room.");
            return null;
        }
        GameObject prefab = Resources.Load<GameObject>(prefabName);
        if (prefab == null)
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Verify the Prefab is in a Resources folder.");
            return null;
        }
        if (prefab.GetComponent<PhotonView>() == null)
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Prefab must have a PhotonView component.");
            return null;
        }
        // As PUN does, the ids are set on the prefab's views for the copy to take them (so Awake sees them), then cleared.
        PhotonView[] views = prefab.GetComponentsInChildren<PhotonView>(true);
        foreach (PhotonView view in views)
        {
            view.viewID = player.ID * 1000 + ++lastViewSubId;
            view.owner = player;
        }
        GameObject go = UnityEngine.Object.Instantiate(prefab, position, rotation);
        foreach (PhotonView view in views)
        {
            view.viewID = 0;
            view.owner = null;
        }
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
        lastViewSubId = 0;
        connected = false;
        insideLobby = false;
        room = null;
        player = new PhotonPlayer(true);
        isMessageQueueRunning = true;
        BackgroundTimeout = 60f;
    }

    private static void Post(string callback, params object[] args)
    {
        if (handler == null)
        {
            var go = new GameObject("PhotonMono");
            UnityEngine.Object.DontDestroyOnLoad(go);
            handler = go.AddComponent<Handler>();
        }
        pending.Enqueue(new KeyValuePair<string, object[]>(callback, args));
    }

    // Calls the callback on every active MonoBehaviour that has a method of that name, as PUN's SendMonoMessage does.
    private static void SendMonoMessage(string callback, object[] args)
    {
        foreach (UnityEngine.MonoBehaviour mb in UnityEngine.Object.FindObjectsOfType<UnityEngine.MonoBehaviour>())
        {
            if (mb == null)
                continue;
            foreach (MethodInfo method in FindMethods(mb.GetType(), callback))
            {
                ParameterInfo[] ps = method.GetParameters();
                if (ps.Length == 0)
                    Invoke(mb, method, new object[0]);
                else if (ps.Length == 1 && ps[0].ParameterType == typeof(object[]) && !Fits(method, args))
                    Invoke(mb, method, new object[] { args });
                else if (Fits(method, args))
                    Invoke(mb, method, args);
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

    internal static bool Fits(MethodInfo method, object[] args)
    {
        ParameterInfo[] ps = method.GetParameters();
        if (ps.Length != args.Length)
            return false;
        for (int i = 0; i < ps.Length; i++)
        {
            if (args[i] == null ? ps[i].ParameterType.IsValueType : !ps[i].ParameterType.IsInstanceOfType(args[i]))
                return false;
        }
        return true;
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
