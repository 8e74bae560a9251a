/*
 * Builds a small scene for one mod behaviour per test, sets the behaviour's private fields by
 * reflection, drives it with Engine.Frame, SendMessage or a direct Run call, and then asserts on
 * the components it changed. Red, Blue, Set, Solid and Ground hold the setup the tests share, and
 * Pixels flattens a texture so whole images can be compared. Engine's object list, the pressed
 * keys and the log listener are static, so Engine.Clear comes first in every test.
 */
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Drives the mod's behaviours the way the host does. The stand-in's scene is static, so these run
/// one after another in this one class, each starting from an empty scene.
/// </summary>
public class ModTests {
    /// <summary>
    /// The blue channels are 0 and 1, so ordering by c.b puts Red before Blue.
    /// </summary>
    static readonly Color Red = new Color(1, 0, 0, 1);
    static readonly Color Blue = new Color(0, 0, 1, 1);

    /// <summary>
    /// A misspelt field name makes GetField return null, and the SetValue call then throws.
    /// </summary>
    static void Set(object target, string field, object value) => target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);

    static Texture2D Solid(Color color) {
        var texture = new Texture2D(16, 8);
        texture.SetPixels(Enumerable.Repeat(color, 16 * 8).ToArray());
        return texture;
    }

    /// <summary>
    /// Reads row by row in the order Texture2D stores pixels: for a width of 16, i = 17 gives (1,
    /// 1).
    /// </summary>
    static Color[] Pixels(Texture2D texture) => Enumerable.Range(0, texture.width * texture.height).Select(i => texture.GetPixel(i % texture.width, i / texture.width)).ToArray();

    /// <summary>
    /// A ground whose renderer shows mat, with a RandomNoise blending red a and blue b under a white contrast.
    /// </summary>
    static RandomNoise Ground(Material mat) {
        var ground = new GameObject("Ground");
        ground.AddComponent<MeshRenderer>().sharedMaterial = mat;
        RandomNoise noise = ground.AddComponent<RandomNoise>();
        Set(noise, "a", Solid(Red));
        Set(noise, "b", Solid(Blue));
        // A white contrast leaves a and b unchanged when multiplied, so blended pixels can equal
        // Red or Blue exactly.
        Set(noise, "contrast", new Color(1, 1, 1, 1));
        return noise;
    }

    [Fact]
    public void ConsoleShowsTheLastLinesOldestFirst() {
        Engine.Clear();
        var console = new GameObject("Console");
        Text text = console.AddComponent<Text>();
        // With maxLines 2 and three logs, only the last two are kept, each followed by a newline.
        console.AddComponent<Console>().maxLines = 2;
        Debug.Log("one");
        Debug.Log("two");
        Debug.Log("three");

        Engine.Frame(true);

        Assert.Equal("two\nthree\n", text.text);
    }

    [Fact]
    public void ConsoleTakesLogsFromSeveralThreadsAtOnce() {
        Engine.Clear();
        var console = new GameObject("Console");
        Text text = console.AddComponent<Text>();
        console.AddComponent<Console>().maxLines = 50;

        // Enough calls at once that, without a lock, two of them overlap on the queue.
        Parallel.For(0, 2000000, i => Application.logMessageReceivedThreaded("line", "", LogType.Log));
        Engine.Frame(true);

        // Two million calls go in, but the text holds exactly the last 50 lines.
        Assert.Equal(string.Concat(Enumerable.Repeat("line\n", 50)), text.text);
    }

    [Fact]
    public void CapsLockSwitchesTheConsoleOffAndOn() {
        Engine.Clear();
        var console = new GameObject("Console");
        Text text = console.AddComponent<Text>();
        console.AddComponent<Console>();
        // The toggle is on its own object because Engine.Frame skips inactive objects, so it still
        // updates while the console object is off.
        new GameObject("Toggle").AddComponent<ConsoleEnabler>();

        Engine.Frame(true, KeyCode.CapsLock);
        Assert.False(console.activeSelf);
        // This line is logged while the console is inactive and does not reach the final text.
        Debug.Log("hidden");
        Engine.Frame(true, KeyCode.CapsLock);
        Assert.True(console.activeSelf);
        Debug.Log("shown");
        Engine.Frame(true);

        Assert.Equal("shown\n", text.text);
    }

    [Fact]
    public void LightComesOnAtItsIntensityAndOTogglesIt() {
        Engine.Clear();
        var lamp = new GameObject("Lamp");
        lamp.transform.SetParent(new GameObject("Player_Human").transform);
        Light light = lamp.AddComponent<Light>();
        light.enabled = false;
        // The intensity of 0.3 differs from Light's default of 1, so the assertion shows the
        // controller applied it.
        Set(new GameObject("Lights").AddComponent<LightController>(), "intensity", 0.3f);

        Engine.Frame(true);
        Assert.True(light.enabled);
        Assert.Equal(0.3f, light.intensity);

        Engine.Frame(true, KeyCode.O);
        Assert.False(light.enabled);
    }

    [Fact]
    public void GrindRemovesFrictionAndDragUntilExit() {
        Engine.Clear();
        var rail = new GameObject("Rail");
        rail.AddComponent<Grind>();
        var board = new GameObject("Board");
        Rigidbody body = board.AddComponent<Rigidbody>();
        body.drag = 0.5f;
        body.angularDrag = 0.3f;
        Collider collider = board.AddComponent<Collider>();
        // A friction of 0.4 differs from the default 0.6, so the exit check shows the stored value
        // coming back and not a default.
        collider.material.dynamicFriction = 0.4f;

        rail.SendMessage("OnTriggerEnter", collider);
        rail.SendMessage("OnTriggerStay", collider);
        Assert.Equal((0f, 0f, 0f, true), (collider.material.dynamicFriction, body.drag, body.angularDrag, body.freezeRotation));

        rail.SendMessage("OnTriggerExit", collider);
        Assert.Equal((0.4f, 0.5f, 0.3f, false), (collider.material.dynamicFriction, body.drag, body.angularDrag, body.freezeRotation));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void TapeRunsThroughPolesInNameOrder(bool loopTape) {
        Engine.Clear();
        var tape = new GameObject("Tape");
        // Creating the poles as 3, 1, 2 shows that the order comes from the names, not from
        // creation or child order; pole 2 sits at (2, 0, 4).
        foreach (int i in new[] { 3, 1, 2 }) {
            var pole = new GameObject(i.ToString());
            pole.transform.SetParent(tape.transform);
            pole.transform.position = new Vector3(i, 0, 2 * i);
        }
        TapeMaker maker = tape.AddComponent<TapeMaker>();
        maker.loopTape = loopTape;
        maker.tapeMat = new Material();
        maker.tapeWidth = 0.2f;

        Engine.Frame(true);

        LineRenderer line = tape.GetComponent<LineRenderer>();
        // A looping tape closes by repeating pole 1 after pole 3.
        int[] order = loopTape ? new[] { 1, 2, 3, 1 } : new[] { 1, 2, 3 };
        Assert.Equal(order.Length, line.positionCount);
        for (int i = 0; i < order.Length; i++)
            Assert.Equal(new Vector3(order[i], 0, 2 * order[i]), line.GetPosition(i));
        Assert.Same(maker.tapeMat, line.material);
        Assert.Equal(0.2f, line.widthMultiplier);
    }

    [Fact]
    public void GenerateBlendsAAndBByTheNoiseMask() {
        Engine.Clear();
        var mat = new Material();
        RandomNoise noise = Ground(mat);
        Set(noise, "aNormal", Solid(Red));
        // The normal maps use the same red and blue, so the _BumpMap blend must match the main
        // texture pixel for pixel.
        Set(noise, "bNormal", Solid(Blue));
        noise.generate = true;

        Engine.Frame(true);

        Assert.False(noise.generate);
        Texture2D texture = mat.mainTexture;
        Assert.Equal((16, 8), (texture.width, texture.height));
        // The colours found are exactly Red and Blue, so thresholding picks one of the two for
        // every pixel and both appear.
        Assert.Equal(new[] { Red, Blue }, Pixels(texture).Distinct().OrderBy(c => c.b));
        Assert.Equal(Pixels(texture), Pixels(mat.GetTexture("_BumpMap")));
        Assert.True(mat.IsKeywordEnabled("_NORMALMAP"));
        // No occlusion textures were set, so no _OcclusionMap is assigned.
        Assert.Null(mat.GetTexture("_OcclusionMap"));
    }

    [Fact]
    public void WithoutThresholdTheBlendFallsBetweenTheColours() {
        Engine.Clear();
        var mat = new Material();
        RandomNoise noise = Ground(mat);
        Set(noise, "doThreshold", false);

        // Run is called directly, without a frame.
        noise.Run();

        Assert.Contains(Pixels(mat.mainTexture), c => c.r > 0 && c.r < 1 && c.b > 0 && c.b < 1);
    }

    [Fact]
    public void CustomNoiseAndMaterialAreUsed() {
        Engine.Clear();
        var rendererMat = new Material();
        RandomNoise noise = Ground(rendererMat);
        var custom = new Material();
        var contrast = new Color(0.5f, 0.5f, 0.5f, 1);
        Set(noise, "contrast", contrast);
        Set(noise, "useCustomNoise", true);
        // An all-black noise selects a everywhere, so each pixel is Red * contrast = (0.5, 0, 0,
        // 1).
        Set(noise, "noise", Solid(new Color(0, 0, 0, 1)));
        Set(noise, "useCustomMaterial", true);
        Set(noise, "mat", custom);
        Set(noise, "aOcclusion", Solid(Red));
        Set(noise, "bOcclusion", Solid(Blue));

        noise.Run();

        // With a custom material, the renderer's material keeps no texture.
        Assert.Null(rendererMat.mainTexture);
        Assert.All(Pixels(custom.mainTexture), c => Assert.Equal(Red * contrast, c));
        Assert.Equal(Pixels(custom.mainTexture), Pixels(custom.GetTexture("_OcclusionMap")));
    }

    [Fact]
    public void EditModeBakesOnceOutsidePlayMode() {
        Engine.Clear();
        var mat = new Material();
        RandomNoise noise = Ground(mat);
        noise.generate = true;
        // Frame(false) updates only ExecuteInEditMode classes; noise.generate staying true shows
        // the bake came through EditMode.
        Set(noise.gameObject.AddComponent<EditMode>(), "generate", true);

        Engine.Frame(false);
        Texture2D baked = mat.mainTexture;
        Assert.NotNull(baked);
        Assert.True(noise.generate);

        Engine.Frame(false);
        // A second editor frame keeps the same texture instance, so the bake happens once.
        Assert.Same(baked, mat.mainTexture);
    }

    [Fact]
    public void NoiseTextureIsGreyAndVaries() {
        Engine.Clear();
        RandomNoiseTexture sheet = new GameObject("Sheet").AddComponent<RandomNoiseTexture>();
        var mat = new Material();
        Set(sheet, "mat", mat);
        Set(sheet, "texSize", new Vector2(6, 4));
        Set(sheet, "sizeFactor", new Vector2(4, 4));
        Set(sheet, "strength", 1f);
        Set(sheet, "generate", true);

        Engine.Frame(true);

        Texture2D texture = mat.mainTexture;
        Assert.Equal((6, 4), (texture.width, texture.height));
        Color[] pixels = Pixels(texture);
        // Grey means r, g, b and a are equal; PerlinNoise clamps its result into 0 to 1.
        Assert.All(pixels, c => Assert.True(c.r == c.g && c.g == c.b && c.b == c.a && c.a >= 0 && c.a <= 1));
        Assert.True(pixels.Distinct().Count() > 1);

        Engine.Frame(true);
        // Assert.True with == is used because the destroyed texture equals null only through
        // Object's operator, not by reference.
        Assert.True(texture == null);
        Assert.NotSame(texture, mat.mainTexture);
    }
}
