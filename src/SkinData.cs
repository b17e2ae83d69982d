/*
 * Asset holding a skin's model prefab and whether its colour can be changed.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Snowballio/Create SkinData", fileName = "SkinData")]
public class SkinData : ScriptableObject {
    public Model SkinPrefab;
    public bool CanChangeColor;
}
