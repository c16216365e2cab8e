// Stand-in for the Unity engine's scene management, which the scripts name and do not call.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
    }
}
