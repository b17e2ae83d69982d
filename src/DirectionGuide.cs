using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An arrow at the screen edge pointing toward an off-screen bot. Hidden while the bot is on
/// screen or dead.
/// </summary>
public class DirectionGuide : MonoBehaviour
{
    public new Camera camera;
    [SerializeField] private Image arrow;
    /// <summary>
    /// Distance in pixels from the screen edge to the arrow.
    /// </summary>
    [SerializeField] private float margin = 60f;

    private BallHolderController target;

    public void Init(BallHolderController target, Color color)
    {
        this.target = target;
        arrow.color = color;
        UpdatePosition();
    }

    public void UpdatePosition()
    {
        if (target == null || target.isDead)
        {
            gameObject.SetActive(false);
            return;
        }
        var center = new Vector3(Screen.width, Screen.height, 0) * 0.5f;
        var p = camera.WorldToScreenPoint(target.transform.position);
        var onScreen = p.z > 0 && p.x >= 0 && p.x <= Screen.width && p.y >= 0 && p.y <= Screen.height;
        // A point behind the camera projects mirrored, so it is turned back around the center.
        if (p.z < 0) p = center * 2 - p;
        gameObject.SetActive(!onScreen);
        if (onScreen) return;

        var dir = new Vector3(p.x - center.x, p.y - center.y, 0);
        // Stretches the direction to the margin box around the screen; for example, a bot far to
        // the right puts the arrow at the right edge's margin.
        var scale = Mathf.Min((center.x - margin) / Mathf.Abs(dir.x), (center.y - margin) / Mathf.Abs(dir.y));
        transform.position = center + dir * scale;
        transform.rotation = Quaternion.Euler(0, 0, Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg);
    }
}
