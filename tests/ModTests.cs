using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Drives the mod's behaviours the way the host does. The stand-in's scene is static, so these run
/// one after another in this one class, each starting from an empty scene.
/// </summary>
public class ModTests {
    static void Set(object target, string field, object value) => target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void TapeRunsThroughPolesInNameOrder(bool loopTape) {
        Engine.Clear();
        var tape = new GameObject("Tape");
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
        int[] order = loopTape ? new[] { 1, 2, 3, 1 } : new[] { 1, 2, 3 };
        Assert.Equal(order.Length, line.positionCount);
        for (int i = 0; i < order.Length; i++)
            Assert.Equal(new Vector3(order[i], 0, 2 * order[i]), line.GetPosition(i));
        Assert.Same(maker.tapeMat, line.material);
        Assert.Equal(0.2f, line.widthMultiplier);
    }
}
