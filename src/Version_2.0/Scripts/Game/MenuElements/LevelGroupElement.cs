/*
 * Fills a pooled level-group tile with its name, background, lock state and star count, and
 * returns the tile to the pool when a scene starts loading. The handler removes itself after
 * despawning. So for the tile to despawn on a later load, Setup must run again each time the tile
 * is reused.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Represents a way to display the level groups.
/// </summary>
public class LevelGroupElement : MonoBehaviour
{

    #region Fields

    [SerializeField]
    private Image background;

    [SerializeField] 
    private Image lockIcon;

    [SerializeField]
    private Text starAchievedText;

    [SerializeField]
    private Text title;

    [SerializeField]
    private Button infiniteMode;

    private RectTransform myTrans;

    private float offset;

    private RectTransform referenceContainer;

    #endregion

    #region Public Methods

    public void Setup(GameLevel level, string name, Sprite graphic, int totalStars, int achievedStars, bool unlocked)
    {
        GameManager.GameStateChanged += HandleGameStateChanged;

        title.text = name;
        background.sprite = graphic;

        lockIcon.gameObject.SetActive(!unlocked);

        if (!unlocked)
        {
            // Color.grey is 0.5 in every channel, so dividing by 1.25 gives 0.4 in each, alpha
            // included. This dims locked groups and makes them slightly transparent.
            background.color = Color.grey / 1.25f;
            starAchievedText.text = "Locked";
        }
        else
        {
            background.color = Color.white;
            // For example, 7 of 12 stars shows "7/12".
            starAchievedText.text = achievedStars.ToString() + "/" + totalStars.ToString();
        }
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Handles changes of the game state.
    /// </summary>
    /// <param name="newState">New state.</param>
    /// <param name="oldState">Old state.</param>
    private void HandleGameStateChanged(GameState newState, GameState oldState)
    {
        // Despawn ourselves when loading
        if (newState != GameState.LoadingScene)
        {
            return;
        }

        Singleton<PoolManager>.Instance.Despawn(gameObject, false);
        GameManager.GameStateChanged -= HandleGameStateChanged;
    }

    #endregion

}
