// Stands in for the Unity editor API (UnityEditor, UnityEditor.SceneManagement): only named in
// usings inside #if UNITY_EDITOR, which is never defined here, so the namespaces are empty.
namespace UnityEditor
{
}

namespace UnityEditor.SceneManagement
{
}
