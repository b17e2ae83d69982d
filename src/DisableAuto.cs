using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// On an attack's slash effect: the hit effects it leaves on the fighter it strikes, one picked at random.
/// </summary>
public class DisableAuto : MonoBehaviour
{
    public List<GameObject> effectHit = new List<GameObject>();
}
