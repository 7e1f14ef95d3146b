/// <summary>
/// The event choices pooled on the defence page (pageDefence.listEventItem): an event choice as
/// ScrollItemActionEvent shows it.
/// </summary>
public class EventDistItem : ScrollItemActionEvent
{
}
