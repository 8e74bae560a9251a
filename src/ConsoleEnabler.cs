/*
 * Finds the scene object named "Console" and switches it on or off each time Caps Lock is pressed.
 */
using UnityEngine;

public class ConsoleEnabler : ModTool.Interface.ModBehaviour {
    GameObject console;

    // Update is called once per frame
    void Update() {
        // The lookup repeats every frame until an object is found.
        if (console == null) {
            console = GameObject.Find("Console");
        }
        if (Input.GetKeyDown(KeyCode.CapsLock)) {
            console.SetActive(!console.activeSelf);
        }
    }
}
