/*
 * Marker PropertyAttribute with no members or behavior of its own.
 */
using UnityEngine;

namespace Assets.scripts.Extensions
{
    public class ReadOnlyInspectorAttribute : PropertyAttribute
    {
    }
}
