using UnityEngine;

/// <summary>
/// The player's input: pressing and dragging steers along the drag as seen from the camera, harder the longer the
/// drag; releasing stops.
/// </summary>
public class SwipeController : ISnowBallInput
{
    [SerializeField] private Camera viewCamera;
    [SerializeField] private float fullDragLength = 100f;

    private Vector3 pressPosition;

    private void Update()
    {
        if (Input.GetMouseButtonDown(0)) pressPosition = Input.mousePosition;
        if (!Input.GetMouseButton(0))
        {
            Direction = Vector3.zero;
            return;
        }

        var drag = (Input.mousePosition - pressPosition) / fullDragLength;
        var forward = viewCamera.transform.forward;
        var right = viewCamera.transform.right;
        forward.y = 0;
        right.y = 0;
        Direction = right.normalized * drag.x + forward.normalized * drag.y;
    }
}
