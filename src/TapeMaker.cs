/*
 * Draws a tape through this object's children, once, on the first Update. It adds a LineRenderer
 * and reads each child's position by name. With loopTape on, the line returns to the first pole.
 * It then gets the tape material, width, tiled texturing and camera-facing alignment. Positions
 * are read only once, so poles moved later leave the line unchanged.
 */
using UnityEngine;

public class TapeMaker : ModTool.Interface.ModBehaviour {
    public Material tapeMat;
    public bool loopTape;
    public float tapeWidth = 0.05f;
    
    bool isGenerated;

    // Update is called once per frame
    void Update() {
        if (!isGenerated) {
            CreateTape();
            isGenerated = true;
            Debug.Log("Done generating");
        }
    }
    void CreateTape() {
        Debug.Log("Starting");

        LineRenderer line = gameObject.AddComponent<LineRenderer>();

        // One slot per child, so every child is taken as a pole.
        GameObject[] poles = new GameObject[transform.childCount];

        Debug.Log("Initialization complete");

        // Children must be named "1" to the child count. These names, not the hierarchy order, set
        // the drawing order. A missing name makes Find return null, and reading .gameObject then
        // throws.
        for (int i = 1; i < poles.Length + 1; i++) {
            poles[i - 1] = transform.Find(i.ToString()).gameObject;

            Debug.Log("Set pole" + i);
        }
        Debug.Log("Set poles");

        if (loopTape) {
            // One extra slot to close the loop. With 3 poles there are 4 positions, and the last
            // is pole 1 again.
            Vector3[] linPos = new Vector3[transform.childCount + 1];
            
            for (int i = 0; i < linPos.Length - 1; i++) {
                linPos[i] = poles[i].transform.position;
                Debug.Log("Set position" + i);
            }

            Debug.Log("Set position");
            linPos[linPos.Length - 1] = poles[0].transform.position;
            Debug.Log("Looped");

            line.positionCount = linPos.Length;
            line.SetPositions(linPos);
        }
        else {
            Vector3[] linPos = new Vector3[transform.childCount];

            for (int i = 0; i < linPos.Length; i++) {
                linPos[i] = poles[i].transform.position;
                Debug.Log("Set position" + i);
            }

            line.positionCount = linPos.Length;
            line.SetPositions(linPos);
            Debug.Log("Set positions");

            Debug.Log("Done");
        }
        
        line.material = tapeMat;

        line.widthMultiplier = tapeWidth;
        // Tile repeats the texture along the length of the line instead of stretching it once.
        line.textureMode = LineTextureMode.Tile;
        // View makes the tape face the camera.
        line.alignment = LineAlignment.View;
        Debug.Log("Set parameters");
    }
}
