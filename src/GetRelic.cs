using UnityEngine;

/// <summary>
/// The panel of a relic just gained (pageDefence.itemGetRelic); the page only hides it, when the
/// day is set and when a click skips the gain.
/// </summary>
public class GetRelic : MonoBehaviour
{
}
