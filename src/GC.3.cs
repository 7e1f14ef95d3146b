using UnityEngine;

/// <summary>
/// The part of GC that needs TooltipScroll: it comes into the build with TooltipScroll.
/// </summary>
public partial class GC : MonoBehaviour {

    /// <summary>
    /// The shared tooltip; GC.SetTooltip makes it on first use.
    /// </summary>
    public static TooltipScroll tooltipScroll { get; set; }
}
