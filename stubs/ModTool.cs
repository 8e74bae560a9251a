// Stand-in for ModTool's interface assembly, which no registry serves: the base class of every
// behaviour in the mod.
namespace ModTool.Interface {
    public class ModBehaviour : UnityEngine.MonoBehaviour {
    }
}
