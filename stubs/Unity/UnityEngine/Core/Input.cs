// Stand-in for UnityEngine.Input (Unity engine): the player's input, handed over by the host or a test for one frame
// through the Set* additions (not Unity API); EngineLoop clears it at the end of each frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode { None = 0, KeypadEnter = 271 }

    public struct Touch
    {
        public int fingerId { get; set; }

        public Vector2 position { get; set; }

        public Vector2 deltaPosition { get; set; }

        public TouchPhase phase { get; set; }

        public int tapCount { get; set; }
    }

    public static class Input
    {
        static Touch[] touches = new Touch[0];
        static readonly bool[] buttonDown = new bool[3], buttonHeld = new bool[3], buttonUp = new bool[3];
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static readonly HashSet<string> buttonsDown = new HashSet<string>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; private set; }

        /// <summary>
        /// The flag is only stored here and touches never show up as mouse buttons or position,
        /// while in Unity, with it on, touches also drive the mouse input.
        /// </summary>
        public static bool simulateMouseWithTouches { get; set; } = true;

        public static int touchCount { get { return touches.Length; } }

        public static Touch GetTouch(int index)
        {
            return touches[index];
        }

        public static bool GetMouseButton(int button)
        {
            return buttonHeld[button];
        }

        public static bool GetMouseButtonDown(int button)
        {
            return buttonDown[button];
        }

        public static bool GetMouseButtonUp(int button)
        {
            return buttonUp[button];
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return keysDown.Contains(key);
        }

        /// <summary>
        /// A name that was not set gives false here, and GetAxis gives 0 for one; Unity throws an
        /// ArgumentException for a button or axis name not defined in its input settings.
        /// </summary>
        public static bool GetButtonDown(string buttonName)
        {
            return buttonsDown.Contains(buttonName);
        }

        public static float GetAxis(string axisName)
        {
            float value;
            return axes.TryGetValue(axisName, out value) ? value : 0f;
        }

        public static void SetTouchesForFrame(Touch[] frameTouches)
        {
            touches = frameTouches;
        }

        // The pointer stays where it was put.
        public static void SetMousePosition(Vector3 position)
        {
            mousePosition = position;
        }

        public static void SetMouseButtonForFrame(int button, bool down, bool held, bool up)
        {
            buttonDown[button] = down;
            buttonHeld[button] = held;
            buttonUp[button] = up;
        }

        public static void SetKeyForFrame(KeyCode key)
        {
            keysDown.Add(key);
        }

        public static void SetButtonForFrame(string buttonName)
        {
            buttonsDown.Add(buttonName);
        }

        public static void SetAxis(string axisName, float value)
        {
            axes[axisName] = value;
        }

        internal static void EndFrame()
        {
            touches = new Touch[0];
            for (int i = 0; i < 3; i++)
            {
                buttonDown[i] = buttonHeld[i] = buttonUp[i] = false;
            }
            keysDown.Clear();
            buttonsDown.Clear();
            axes.Clear();
        }

        internal static void Reset()
        {
            EndFrame();
            mousePosition = Vector3.zero;
            simulateMouseWithTouches = true;
        }
    }
}
