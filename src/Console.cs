/*
 * Shows the latest log messages in the UI Text on this object. While the component is enabled,
 * HandleLog receives every message, on whatever thread logged it, and rebuilds one string under a
 * lock. Update then copies that string into the Text on the main thread.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class Console : ModTool.Interface.ModBehaviour {
    private Text text;
    /// <summary>
    /// Must be at least 1: with 0, Dequeue runs on an empty queue and throws.
    /// </summary>
    public int maxLines = 8;
    Queue<string> queue = new Queue<string>();
    string currentText = "";

    private void OnEnable() {
        Application.logMessageReceivedThreaded += HandleLog;
        text = GetComponent<Text>();
    }

    void OnDisable() {
        Application.logMessageReceivedThreaded -= HandleLog;
    }

    void HandleLog(string logString, string stackTrace, LogType type) {
        // Logs can come from several threads at once, so one call at a time changes the queue.
        lock (queue) {
            // Keeps at most maxLines entries. With 8, the ninth message drops the oldest.
            if (queue.Count >= maxLines)
                queue.Dequeue();

            queue.Enqueue(logString);
            var builder = new StringBuilder();
            foreach (string st in queue) {
                builder
                .Append(st)
                .Append("\n");
            }
            // The finished string replaces currentText in one assignment, so Update never sees a
            // half-built text.
            currentText = builder.ToString();
        }
    }

    void Update() {
        // Writing to the Text happens here, on the main thread, not in the threaded log callback.
        text.text = currentText;

        if (Input.GetKeyDown(KeyCode.CapsLock)) {
            text.color = new Color(0, 0, 0, 255 - text.color.a);
        }
    }
}
