// Does the host's part: builds the scene the mod expects, runs frames and prints what the mod did.
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

// The Text must be on the same object as Console, since Show reads this Text to report what the
// console printed.
var consoleObject = new GameObject("Console");
Text text = consoleObject.AddComponent<Text>();
consoleObject.AddComponent<Console>().maxLines = 4;
new GameObject("Console toggle").AddComponent<ConsoleEnabler>();

var lamp = new GameObject("Lamp");
lamp.transform.SetParent(new GameObject("Player_Human").transform);
Light light = lamp.AddComponent<Light>();
// Starts off, so the first play frame shows whether LightController switches it on.
light.enabled = false;
new GameObject("Light switch").AddComponent<LightController>();

var tape = new GameObject("Tape");
for (int i = 1; i <= 3; i++) {
    var pole = new GameObject(i.ToString());
    pole.transform.SetParent(tape.transform);
    // Poles named 1 to 3 sit at (2,1,1), (4,1,0) and (6,1,1), so each printed tape point shows
    // which pole it came from.
    pole.transform.position = new Vector3(2 * i, 1, i % 2);
}
TapeMaker maker = tape.AddComponent<TapeMaker>();
// With the loop on, the tape should come back to pole 1: four points, not three.
maker.loopTape = true;
maker.tapeMat = new Material();

var rail = new GameObject("Rail");
rail.AddComponent<Grind>();
var board = new GameObject("Board");
Rigidbody body = board.AddComponent<Rigidbody>();
body.drag = 0.5f;
body.angularDrag = 0.3f;
Collider collider = board.AddComponent<Collider>();

var ground = new GameObject("Ground");
// The chained assignment keeps groundMat as the very material the renderer shows, so the blend can
// be read from it after baking.
Material groundMat = ground.AddComponent<MeshRenderer>().sharedMaterial = new Material();
Color red = new Color(1, 0, 0, 1), blue = new Color(0, 0, 1, 1);
RandomNoise noise = ground.AddComponent<RandomNoise>();
Set(noise, "a", Solid(red));
Set(noise, "b", Solid(blue));
// White contrast leaves a and b unscaled, so each blend pixel should match red or blue exactly;
// '?' marks any pixel that matches neither.
Set(noise, "contrast", new Color(1, 1, 1, 1));
// Lets the ground bake on the non-playing frame below, before any play frame runs.
Set(ground.AddComponent<EditMode>(), "generate", true);

var sheetMat = new Material();
RandomNoiseTexture sheet = new GameObject("Noise sheet").AddComponent<RandomNoiseTexture>();
Set(sheet, "mat", sheetMat);
Set(sheet, "texSize", new Vector2(6, 4));
Set(sheet, "sizeFactor", new Vector2(4, 4));
Set(sheet, "strength", 1f);
Set(sheet, "generate", true);

// Not playing, so only the edit-mode bake is expected to run; the tape, light and console stay
// untouched until the play frames.
Engine.Frame(false);
Show("Editor frame (not playing)");
Texture2D blend = groundMat.mainTexture;
for (int y = 0; y < blend.height; y++)
    Print("blend (a or b): " + new string(Enumerable.Range(0, blend.width).Select(x => blend.GetPixel(x, y).Equals(red) ? 'a' : blend.GetPixel(x, y).Equals(blue) ? 'b' : '?').ToArray()));
Engine.Frame(true);
Show("First play frame");
Engine.Frame(true, KeyCode.O);
Show("Frame with O");
foreach (string message in new[] { "OnTriggerEnter", "OnTriggerStay", "OnTriggerExit" }) {
    // The messages are sent by hand with the board's collider, so grinding is shown without any
    // physics step.
    rail.SendMessage(message, collider);
    Show(message + " sent to the rail with the board");
}
Engine.Frame(true, KeyCode.CapsLock);
Show("Frame with CapsLock");
// The second CapsLock should bring the console back after the first hid it.
Engine.Frame(true, KeyCode.CapsLock);
Show("Another frame with CapsLock");

void Show(string step) {
    Print("== " + step);
    Print($"console: \"{text.text.Replace("\n", " | ")}\", active {consoleObject.activeSelf}");
    Print($"light: on {light.enabled}, intensity {light.intensity}");
    LineRenderer line = tape.GetComponent<LineRenderer>();
    // Before TapeMaker has run there may be no LineRenderer, and then the tape line prints no
    // points.
    Print("tape: " + string.Join(" ", Enumerable.Range(0, line?.positionCount ?? 0).Select(i => line.GetPosition(i)).Select(p => $"({p.x}, {p.y}, {p.z})")));
    Print($"board: friction {collider.material.dynamicFriction}, drag {body.drag}, angular drag {body.angularDrag}, rotation frozen {body.freezeRotation}");
    Texture2D sheetTexture = sheetMat.mainTexture;
    Print("noise, first row: " + (sheetTexture == null ? "" : string.Join(" ", Enumerable.Range(0, sheetTexture.width).Select(x => sheetTexture.GetPixel(x, 0).a.ToString("0.00")))));
}

static void Print(string line) => System.Console.WriteLine(line);

// A field name that doesn't match gives a null FieldInfo, so a misspelt name throws here.
static void Set(object target, string field, object value) => target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);

static Texture2D Solid(Color color) {
    var texture = new Texture2D(16, 8);
    texture.SetPixels(Enumerable.Repeat(color, 16 * 8).ToArray());
    return texture;
}
