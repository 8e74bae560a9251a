/*
 * On its first Update, switches on the first Light under Player_Human and sets its intensity.
 * After that, the O key toggles that light.
 */
using UnityEngine;

public class LightController : ModTool.Interface.ModBehaviour {

    bool isLightSetUp = false;

    [SerializeField]
    private float intensity = 0.5f;

    // Update is called once per frame
    void Update() {
        // The flag makes the setup run once, on the first frame.
        if (!isLightSetUp) {
            GameObject.Find("Player_Human").GetComponentInChildren<Light>().enabled = true;
            GameObject.Find("Player_Human").GetComponentInChildren<Light>().intensity = intensity;
            isLightSetUp = true;
        }

        if (Input.GetKeyDown(KeyCode.O)) {
            // Reads the light's current state and writes back the opposite.
            GameObject.Find("Player_Human").GetComponentInChildren<Light>().enabled = !GameObject.Find("Player_Human").GetComponentInChildren<Light>().enabled;
        }
    }
}
