// Stand-in for Unity's UnityEngine.EventSystems: the input modules, as plain components (no pointer input arrives; tests click with Button.onClick.Invoke()).
namespace UnityEngine.EventSystems
{
    public class StandaloneInputModule : MonoBehaviour { }

    public class TouchInputModule : MonoBehaviour { }
}
