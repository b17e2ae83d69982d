/*
 * Makes a list of toggle buttons act as tabs bound to an int setting. Clicking one stores its
 * index and highlights only that button.
 */
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UnityEngine.EventSystems;

public class ButtonTabController : MonoBehaviour
{
    [SerializeField] private List<EffectButtonToggle> buttons;

    public void Init(ReactiveProperty<int> setting)
    {
        var index = 0;
        foreach (var button in buttons)
        {
            // Each click handler keeps its own copy of the index.
            var buttonIndex = index++;
            button.onClick.AddListener(() =>
            {
                setting.Value = buttonIndex;
                ChangeState(button);
            });
        }
        
        // setting.Value must be a valid index into buttons.
        ChangeState(buttons[setting.Value]);
    }

    private void ChangeState(EffectButtonToggle clicked)
    {
        foreach (var button in buttons)
        {
            button.ChangeContents(false);
        }
        
        clicked.ChangeContents(true);
    }
}
