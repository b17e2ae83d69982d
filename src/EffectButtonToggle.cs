using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// A button that shows an on or off look.
/// </summary>
public class EffectButtonToggle : MonoBehaviour
{
    [SerializeField] private Button button;
    [SerializeField] private GameObject onContents;
    [SerializeField] private GameObject offContents;

    public UnityEvent onClick => button.onClick;

    public void ChangeContents(bool on)
    {
        onContents.SetActive(on);
        offContents.SetActive(!on);
    }
}
