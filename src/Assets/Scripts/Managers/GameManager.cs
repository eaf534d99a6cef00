using System;
using UnityEngine;

/// <summary>
/// Stores game meta-data.
/// </summary>
[Serializable]
public class GameInfo
{
    /// <summary>
    /// Gets or sets the current level.
    /// </summary>
    /// <value>The current level.</value>
    public GameLevel CurrentLevel
    {
        // Unity serializes fields, not auto-properties, so the current level is neither shown in
        // the inspector nor saved with the other values; it only holds what code sets at runtime.
        get;
        set;
    }

    /// <summary>
    /// Game Name
    /// </summary>
    [Tooltip("Game Name")]
    public string Name;
    /// <summary>
    /// Current amount of players playing.
    /// </summary>
    [Tooltip("Current amount of players playing.")]
    [Range(0, 4)]
    public int CurrentPlayerAmount;
    /// <summary>
    /// Game version. [Major build number].[Minor build number].[Revision]
    /// </summary>
    [Tooltip("[Major build number].[Minor build number].[Revision]")]
    public string Version = "0.0.0";
    /// <summary>
    /// Maximum amount of players per match.
    /// </summary>
    [Tooltip("Maximum amount of players per match.")]
    [Range(1, 4)]
    public int MaxPlayerAmount = 4;
    public bool BostonDemo = true;
}
