public enum PlayerType
{
    Enemy,
    Player1,
    Player2,
    Player3,
    Player4
}
