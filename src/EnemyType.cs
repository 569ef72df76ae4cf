/// <summary>
/// Kind of a single-player enemy (EnemyBehaviour.Type), one per enemy prefab that GameManager
/// spawns. A Bogatyr keeps its helmet when hit by an arrow that is not Strong.
/// </summary>
public enum EnemyType
{
    Green,
    Yellow,
    Red,
    Janissary,
    Bogatyr,
    Templar,
    TemplarBoss,
    TemplarBossBig
}
