public enum PopupAnimation
{
    None,
    PopupGrowAndFadeOut
}
