/*
 * Lays out one pie slice of the roulette wheel from a reward's probability and its running start
 * fraction, both as fractions of a full turn. The base image fills that fraction and is rotated
 * clockwise by the accumulated start. Text and icon are turned by half the slice angle and
 * coloured with the reward's text colour.
 */
using UnityEngine;
using UnityEngine.UI;

public class RoulettePart : MonoBehaviour
{
    [SerializeField] private Image Base;
    [SerializeField] private Text message;
    [SerializeField] private Image icon;
    [SerializeField] private Text subText;

    public void Set(RouletteUI.RewardData reward)
    {
        var startAngle = -reward.accumulationProb * 360;
        var endAngle = -(reward.accumulationProb + reward.probability) * 360;
        // Example: accumulationProb 0.25 and probability 0.2 give start −90°, end −162° and angle
        // −36°.
        var angle = (endAngle - startAngle) * 0.5f;

        // Assumes the image uses radial fill, so a fill amount of 0.2 draws a fifth of a circle.
        Base.fillAmount = reward.probability;
        Base.transform.localRotation = Quaternion.Euler(0, 0, -reward.accumulationProb * 360);
        Base.color = reward.baseColor;

        icon.sprite = reward.icon;
        message.text = reward.text;
        subText.text = reward.subText;

        message.color = reward.textColor;
        subText.color = reward.textColor;
        icon.color = reward.textColor;

        message.transform.localRotation = Quaternion.Euler(0, 0, angle);
        subText.transform.localRotation = Quaternion.Euler(0, 0, angle);
        icon.transform.localRotation = Quaternion.Euler(0, 0, angle);
    }
}
