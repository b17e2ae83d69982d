using DG.Tweening;
using UnityEngine;

public class CameraRig : MonoBehaviour
{
    [SerializeField] private Transform Target;
    private Vector3 defaultDir;
    private float defaultDistance;
    private float currentDistance;
    [SerializeField] private float ratioBySize = 1f;
    
    // Start is called before the first frame update
    void Start()
    {
        // Only the direction is kept as-is. The distance is rebuilt from the target's scale every
        // frame.
        defaultDir = this.transform.position - Target.position;
        defaultDistance = defaultDir.magnitude / (1 + ratioBySize);
        defaultDir = defaultDir.normalized;

        currentDistance = defaultDistance;
    }

    // Update is called once per frame
    void Update()
    {
        // Example: start distance 15 and ratio 0.5 give a base of 10. That is 15 at scale 1 and 20
        // at scale 2.
        currentDistance = defaultDistance * (1 + ratioBySize * Target.localScale.x);
        this.transform.position = Target.position + defaultDir * currentDistance;
    }
    
    public void ChangeTarget(Transform newTarget)
    {
        Target = newTarget;
    }
}
