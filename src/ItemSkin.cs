/*
 * Fills one character card from CharacterUnlocking.characterUnlocks[index]. UpdateData sets the
 * name, gem icon, requirement text, button label, interactability and click listener according to
 * the unlock requirement or selection state. It then replaces the model preview with a new
 * instance of the character's FBX. Coin and kill-count progress are read from PlayerPrefs keys.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemSkin : MonoBehaviour
{
    public Text Name;
    public Text Require;
    public Text SelectLabel;
    public GameObject FBX;
    public Button Selected;
    public Image iconGem;

    public void UpdateData(int index)
    {
        var character = CharacterUnlocking.Instance.characterUnlocks[index];

        Name.text = character.Name;

        // Reads the gem icon from this card's own character model prefab.
        var model = character.FBX.GetComponent<Model>();
        // If the model prefab has no Model component, the previous sprite stays.
        if (model != null)
        {
            iconGem.sprite = model.gemIcon;
        }


        Require.text = string.Empty;

        // Reset before branching so a reused card starts interactable with the rank icon hidden.
        // Only the Rank branch shows that icon again.
        Selected.interactable = true;
        Require.transform.GetChild(0).gameObject.SetActive(false);

        if (!character.Unlocked)
        {
            switch (character.requireUnlock)
            {
                case RequireUnlock.Coin:
                    // Amount is formatted with thousands separators, for example 1500 shows "Buy
                    // 1,500 star(s)".
                    Require.text = "Buy " + character.Amount.ToString("#,##0") + " star(s)";
                    SelectLabel.text = "BUY";
                    // Old listeners are removed first so repeated UpdateData calls don't stack
                    // purchase handlers.
                    Selected.onClick.RemoveAllListeners();
                    Selected.onClick.AddListener(() => {
                        // Pays Amount from the coins kept in PlayerPrefs "coin"; too few change nothing.
                        var coin = PlayerPrefs.GetInt("coin", 0);
                        if (coin < character.Amount) return;
                        // For example, 500 coins and Amount 300 leave 200 stored before
                        // UnlockCharacter runs.
                        PlayerPrefs.SetInt("coin", coin - character.Amount);
                        CharacterUnlocking.Instance.UnlockCharacter(index);
                    });
                    break;

                case RequireUnlock.KillEnemy:
                    // Unlocks once the stored kill count reaches Amount. With Amount 10, the 10th
                    // kill unlocks.
                    var kill = character.Amount - PlayerPrefs.GetInt("killEnemy", 0);
                    if(kill <= 0){            
                        // This marks the character unlocked only on the in-memory entry and makes
                        // the card selectable at once.
                        character.Unlocked = true;
                        Require.text = string.Empty;
                        SelectLabel.text = "SELECT";
                        Selected.interactable = true;
                        Selected.onClick.RemoveAllListeners();
                        Selected.onClick.AddListener(() => { CharacterUnlocking.Instance.SelectCharacter(index); });
                    }else{
                        Require.text = "Kill " + kill.ToString("#,##0") + " enemy(s)";
                        SelectLabel.text = "LOCKED";
                        Selected.interactable = false;
                    }
                    break;

                case RequireUnlock.Level:
                    Require.text = "Require LVL " + character.Amount;
                    SelectLabel.text = "LOCKED";
                    Selected.interactable = false;
                    break;
                case RequireUnlock.Win:
                    // Remaining wins use the "winTime" key and are clamped to zero, so "Win 0
                    // times" can show while the card stays locked.
                    var win = character.Amount - PlayerPrefs.GetInt("winTime", 0);
                    if(win < 0){
                        win = 0;
                    }
                    Require.text = "Win "  + win.ToString("#,##0") + " times";
                    SelectLabel.text = "LOCKED";
                    Selected.interactable = false;
                    break;
                
                case RequireUnlock.CompleteTuornament:
                    Require.text = "Complete the tournament";
                    SelectLabel.text = "LOCKED";
                    Selected.interactable = false;
                    break;
                case RequireUnlock.Rank:
                    Require.text = "Requires level " + character.Amount + " rank";
                    SelectLabel.text = "LOCKED";
                    Selected.interactable = false;
                    // RankIcons supplies the rank sprite for index Amount, shown on Require's
                    // first child.
                    Require.transform.GetChild(0).GetComponent<Image>().sprite = RankIcons.Instance.GetImageFromIdx(character.Amount);
                    Require.transform.GetChild(0).gameObject.SetActive(true);
                    break;
                default:
                    break;
            }
        }
        else
        {
            // The current selection is shown as SELECTED with the button disabled.
            if (CharacterUnlocking.Instance.selectedCharacter == index)
            {
                SelectLabel.text = "SELECTED";
                Selected.interactable = false;
            }
            else
            {
                SelectLabel.text = "SELECT";
                Selected.onClick.RemoveAllListeners();
                Selected.onClick.AddListener(() =>
                {
                    CharacterUnlocking.Instance.SelectCharacter(index);
                });
            }
        }

        // Destroy is deferred to the end of the frame, so removing children while looping over
        // them is allowed. The old preview disappears after the new one is added.
        foreach (Transform child in FBX.transform)
        {
            if (child.gameObject)
            {
                Destroy(child.gameObject);
            }
        }
        // Passing false keeps the prefab's local position, rotation and scale under the FBX
        // holder.
        Instantiate(character.FBX, FBX.transform, false);
    }

    public void OnSelected()
    {

    }
}
