public enum EnemyAmountMode
{
}
