/*
 * Builds the high score table once at Start, with one hidden row for each of HighScoreManager's
 * MaxEntries. Each row is wrapped in a HighScoreElement and kept in HighScoreElements, so rows can
 * be filled and shown later by index.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class SpawnHighScoreTableUI : Singleton<SpawnHighScoreTableUI>
{
    public RectTransform highScoreElementPrefab;
    public RectTransform highScoreEntryContainer;

    public List<HighScoreElement> HighScoreElements = new List<HighScoreElement>();

    private void Start()
    {
        SpawnHighScores();
    }

    /// <summary>
    /// Spawn the highscores
    /// </summary>
    private void SpawnHighScores()
    {
        for (int i = 0; i < Singleton<HighScoreManager>.Instance.MaxEntries; i++)
        {
            RectTransform newEntry = Instantiate(highScoreElementPrefab).transform as RectTransform;
            // Passing false keeps the prefab's local layout instead of preserving its world
            // position under the new parent.
            newEntry.SetParent(highScoreEntryContainer, false);

            // Child 0 is the score text, child 1 the stage text and child 2 holds the mech icons.
            // The true argument also collects icons that are currently inactive.
            HighScoreElements.Add(new HighScoreElement(newEntry.GetChild(0).GetComponent<Text>(), newEntry.GetChild(1).GetComponent<Text>(), newEntry.gameObject, newEntry.GetChild(2).GetComponentsInChildren<Image>(true)));

            newEntry.gameObject.SetActive(false);
        }
    }

    private void MoveUIElement(RectTransform element, Vector2 moveVector)
    {
        element.anchoredPosition += moveVector;
    }
}

/// <summary>
/// Holds references into one table row; Show and Hide toggle that row's GameObject.
/// </summary>
public class HighScoreElement
{
    public Image[] PlayerMechIcons;
    public Text Score, Stage;

    private GameObject myGameObject;

    public HighScoreElement(Text score, Text stage, GameObject myGameObject, Image[] mechIcons)
    {
        PlayerMechIcons = mechIcons;
        Score = score;
        Stage = stage;
        this.myGameObject = myGameObject;
    }

    public void Show() { myGameObject.SetActive(true); }
    public void Hide() { myGameObject.SetActive(false); }
}
