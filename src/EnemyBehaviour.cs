using UnityEngine;

/// <summary>
/// A single-player enemy: its kind, the spawn point it holds, its arrows and the hits it takes.
/// </summary>
public class EnemyBehaviour : MonoBehaviour
{
    [SerializeField] private EnemyType type;

    public EnemyType Type
    {
        get { return type; }
    }

    public int SpawnPointIndex { get; set; }

    public void ResetEnemyArrow()
    {
    }

    public void HeadShotEnemy(Rigidbody2D part, ArrowType arrowType)
    {
    }

    public void LegShotEnemy(Rigidbody2D part, ArrowType arrowType, string arrowName)
    {
    }
}
