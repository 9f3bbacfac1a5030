/*
 * Shows a smoothed frame time and frames per second in the top-right corner through immediate-mode
 * GUI.
 */
using UnityEngine;

public class FPS_Display : MonoBehaviour {
    private float deltaTime;

    void Update() {
        if (Time.timeScale <= 0)
            return;

        // An exponential average moving 10% toward each frame: an average of 0.016 with a new
        // frame of 0.026 becomes 0.017. It is skipped while paused because deltaTime is then 0.
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
    }

    void OnGUI() {
        int w = Screen.width, h = Screen.height;

        GUIStyle style = new GUIStyle();

        // Label height and font size are 2% of screen height with integer division, so 1080 gives
        // 21.
        Rect rect = new Rect(0, 0, w, h * 2 / 100);
        style.alignment = TextAnchor.UpperRight;
        style.fontSize = h * 2 / 100;
        style.normal.textColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        float msec = deltaTime * 1000.0f;
        float fps = 1.0f / deltaTime;
        string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
        GUI.Label(rect, text, style);
    }
}
