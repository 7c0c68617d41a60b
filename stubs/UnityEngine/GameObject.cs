// Stand-in for the engine's GameObject.
namespace UnityEngine
{
    public class GameObject
    {
    }
}
