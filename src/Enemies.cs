/// <summary>
/// Spawn point indexes held by special enemies. The dragon holds spawn point 0 and hands it back
/// through GameManager.KillEnemy.
/// </summary>
public static class Enemies
{
    public const int DRAGON = 0;
}
