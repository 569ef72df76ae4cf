// Stand-in for the Unity engine's Input: touches, the mouse and keys are set by the host (SetTouches, SetMouse,
// PressKey) instead of read from a device. Button and key "down"/"up" flags last one frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode { Escape }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
        public float pressure { get; set; }
    }

    // Touches and the mouse are independent here: on a device Unity also moves the mouse with the first touch,
    // so a single-finger gesture is given to the game with SetMouse, and several fingers with SetTouches.
    public static class Input
    {
        static Touch[] current = new Touch[0];
        static Vector3 mouse;
        static bool mouseHeld, mouseDown, mouseUp;
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static Touch[] touches { get { return (Touch[])current.Clone(); } }
        public static int touchCount { get { return current.Length; } }
        public static Touch GetTouch(int index) { return current[index]; }
        // Host: whether the device reports the touches' pressure; it does not unless a test says so.
        public static bool touchPressureSupported { get; set; }

        public static Vector3 mousePosition { get { return mouse; } }
        public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }

        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

        // Host: the fingers on the screen for the next frame. After a frame Began and Moved become Stationary,
        // and Ended and Canceled fingers are lifted, as on a device.
        public static void SetTouches(params Touch[] touches) { current = (Touch[])touches.Clone(); }

        // Host: the mouse (button 0) at a screen position, pressed or not; a change of held gives a down or up.
        public static void SetMouse(Vector3 position, bool held)
        {
            mouse = position;
            if (held && !mouseHeld) mouseDown = true;
            if (!held && mouseHeld) mouseUp = true;
            mouseHeld = held;
        }

        // Host: the key is down in the next frame (the Android back button is KeyCode.Escape).
        public static void PressKey(KeyCode key) { keysDown.Add(key); }

        internal static void EndFrame()
        {
            mouseDown = mouseUp = false;
            keysDown.Clear();
            var next = new List<Touch>();
            foreach (Touch t in current)
            {
                if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) continue;
                Touch kept = t;
                kept.phase = TouchPhase.Stationary;
                next.Add(kept);
            }
            current = next.ToArray();
        }

        internal static void Reset()
        {
            current = new Touch[0];
            touchPressureSupported = false;
            mouse = Vector3.zero;
            mouseHeld = mouseDown = mouseUp = false;
            keysDown.Clear();
        }
    }
}
