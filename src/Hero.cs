/// <summary>
/// A hero unit, the component of the HeroUnit prefab; everything it does is Unit's.
/// </summary>
public class Hero : Unit
{
}
