// Stand-in for the Unity engine: grows in this folder.
namespace UnityEngine
{
}
