using UnityEngine;

/// <summary>
/// The battle field behind the dungeon; its collider takes the taps that miss every unit and cell.
/// </summary>
public class BattleBackground : MonoBehaviour
{
    public BoxCollider boxCollider;
}
