/// <summary>
/// A monster unit, the component of the monster pool's units; everything it does is Unit's.
/// </summary>
public class Monster : Unit
{
}
