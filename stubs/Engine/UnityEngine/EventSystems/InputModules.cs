// Stand-in for UnityEngine.EventSystems: the input modules, components with nothing to do here (the host feeds input).
namespace UnityEngine.EventSystems
{
    public abstract class BaseInputModule : UIBehaviour
    {
    }

    public class StandaloneInputModule : BaseInputModule
    {
    }
}
