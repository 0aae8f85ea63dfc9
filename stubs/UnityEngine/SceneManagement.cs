// Stand-in of the Unity engine: placeholder so that `using UnityEngine.SceneManagement;` resolves (nothing in it is called).
namespace UnityEngine.SceneManagement { public static class SceneManager { } }
