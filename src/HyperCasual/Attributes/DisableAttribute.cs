using UnityEngine;

namespace HyperCasual.Attributes
{
    /// <summary>
    /// Shows a serialized field read-only in the inspector.
    /// </summary>
    public class DisableAttribute : PropertyAttribute
    {
    }
}
