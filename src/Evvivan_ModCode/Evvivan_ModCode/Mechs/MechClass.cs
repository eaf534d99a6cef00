public enum MechClass
{
    SilverWolf,
    BlueFalcon,
    RedTiger,
    BlackBear,
    None
}
