/*
 * A starmap entry that names one campaign level and its briefing, and maps the level to a scene
 * number at Start.
 */
using UnityEngine;

public class StarmapElement : MonoBehaviour
{
    public GameLevel CampaignLevel;

    [SerializeField]
    private string operationName;

    public string Briefing;

    private Scene campaignScene;
    public Scene CampaignScene
    {
        get { return campaignScene; }
    }

    public string OperationName
    {
        get 
        { 
            // Level value 0 shows as "Operation #1", then a new line, then operationName.
            return "Operation #" + ((int)CampaignLevel + 1) + "\n" + operationName; 
        }
    }

    private void Start()
    {
        // The scene is the level value plus 3, so level 0 maps to scene value 3. CampaignScene is
        // not set until Start runs.
        campaignScene = (Scene)((int)CampaignLevel + 3);
    }
}
