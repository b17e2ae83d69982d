using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif

namespace Animmal.AP
{
    public enum ANIMATORSTYLE
    {
        fourlegged,
        flying,
        bipedal,
        human
    }
}
