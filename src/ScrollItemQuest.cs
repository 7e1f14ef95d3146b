using UnityEngine;

/// <summary>
/// A quest row of the defence page's quest panel (pageDefence.listQuestItem); nothing in the page
/// fills it.
/// </summary>
public class ScrollItemQuest : MonoBehaviour
{
}
