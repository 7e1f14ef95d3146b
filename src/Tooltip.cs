using UnityEngine;

/// <summary>
/// The defence page's tooltip panel (pageDefence.tooltip); nothing in the page opens it, tooltips
/// go through GC.SetTooltip.
/// </summary>
public class Tooltip : MonoBehaviour
{
}
