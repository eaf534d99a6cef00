/*
 * Makes a Text blink by cross-fading its alpha between MinAlpha and MaxAlpha every
 * ChangeOverPeriod seconds. A MyColor left at Color.clear takes the high-score entry color
 * instead. After StopAndResetColor, the next tick fades to MaxAlpha, cancels the repeat and
 * destroys only this component, not the Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextAlphaPump : MonoBehaviour
{
    public float MaxAlpha = 1f;
    public float MinAlpha = 0.3f;
    public float ChangeOverPeriod = 0.5f;
    public Color MyColor = Color.clear;

    private Text textComponent;
    private bool changeToMaxAlpha;
    private bool resetColor;

    void Awake ()
    {
        textComponent = GetComponent<Text> ();

		this.MyColor = this.MyColor == Color.clear ? UpdateHighScoreUI.HighScoreEntryColor : this.MyColor;

        InvokeRepeating ("ChangeColor", Time.fixedDeltaTime, ChangeOverPeriod);
    }

    void ChangeColor ()
    {
        textComponent.CrossFadeColor (new Color (MyColor.r, MyColor.g, MyColor.b, changeToMaxAlpha || resetColor ? MaxAlpha : MinAlpha), ChangeOverPeriod, true, true);
        changeToMaxAlpha = !changeToMaxAlpha;

        if (resetColor)
        {
            CancelInvoke ("ChangeColor");
            Destroy (this);
        }
    }

    public void StopAndResetColor ()
    {
        resetColor = true;
    }
}
