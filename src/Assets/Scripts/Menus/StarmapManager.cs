/*
 * Points the campaign starmap camera at the selected level. A loaded campaign selects its current
 * level. Each selection starts a one-second MovementPulse from the current look point to the new
 * element; Update samples it every frame until it reports done. Selection also moves the reticule
 * and raises StarmapLevelChanged. The object turns itself off when the menu leaves Campaign, and
 * it holds its event subscriptions only while enabled.
 */
using UnityEngine;
using System.Collections.Generic;

public class StarmapManager : MonoBehaviour
{
	public delegate void StarmapAction(StarmapElement element);

    public event StarmapAction StarmapLevelChanged;

    public Camera StarmapCamera;
    public List<StarmapElement> LevelObjectsOnStarmap;
    public Transform StarmapSelectionReticule;

    private Vector3 lookAtTarget;
    private MovementPulse lookAtPulse;
    private int selectedLevelIndex;

    /// <summary>
    /// Indexes LevelObjectsOnStarmap directly, and OnCampaignChanged casts GameLevel to int for
    /// that index, so the list order must follow GameLevel's integer values.
    /// </summary>
    public StarmapElement SelectedLevelElement { get { return LevelObjectsOnStarmap[selectedLevelIndex]; } }

    void HandleMenuChanged (NewMenuManager.Menu oldMenu, NewMenuManager.Menu newMenu)
    {
		if (oldMenu != NewMenuManager.Menu.Campaign)
			return;

		gameObject.SetActive (false);
    }

    void OnDisable ()
    {
        NewMenuManager.MenuChanged -= HandleMenuChanged;
        CampaignManager.CampaignLoaded -= OnCampaignChanged;
    }

    void OnEnable ()
    {
        NewMenuManager.MenuChanged += HandleMenuChanged;
        CampaignManager.CampaignLoaded += OnCampaignChanged;
    }

    private void OnCampaignChanged (Campaign newCampaign)
    {
        SelectLevelOnStarmap ((int)newCampaign.CurrentLevel.GameLevel);
        // Set right after the pulse starts; while the pulse runs, Update replaces it with the
        // pulse position from the next frame on.
        lookAtTarget = LevelObjectsOnStarmap[(int)newCampaign.CurrentLevel.GameLevel].transform.position;
    }

    void Start ()
    {

    }

    void Update ()
    {
        // Once the pulse is done the reference is dropped, and lookAtTarget keeps the last sampled
        // position, so the camera stays on the element.
        if (lookAtPulse != null)
        {
            lookAtTarget = lookAtPulse.Position;
            if (lookAtPulse.IsDone)
                lookAtPulse = null;
        }

        StarmapCamera.transform.LookAt(lookAtTarget);
    }

    private void SelectNextLevel ()
    {
        // Stops at the last element instead of wrapping.
        if (selectedLevelIndex == LevelObjectsOnStarmap.Count - 1)
            return;

        SelectLevelOnStarmap (selectedLevelIndex + 1);
    }

    private void SelectPreviousLevel ()
    {
        // Stops at the first element instead of wrapping.
        if (selectedLevelIndex == 0)
            return;

        SelectLevelOnStarmap (selectedLevelIndex - 1);
    }

    private void SelectLevelOnStarmap (GameLevel level)
    {
        SelectLevelOnStarmap ((int)level);
    }
        private void SelectLevelOnStarmap (int index)
        {
        // If a transition is still running, the new pulse starts from its current position, so a
        // quick second selection bends smoothly instead of jumping back to the old element.
        Vector3 previousLookAt = lookAtPulse == null ? LevelObjectsOnStarmap[selectedLevelIndex].transform.position : lookAtPulse.Position;

            lookAtPulse = new MovementPulse (previousLookAt, LevelObjectsOnStarmap[index].transform.position, 1f, Curves.Instance.smoothTransitionCurve);

            selectedLevelIndex = index;
            StarmapSelectionReticule.position = SelectedLevelElement.transform.position;

            // Every case falls through to the same block, so each level raises the event the same
            // way.
            switch (LevelObjectsOnStarmap[selectedLevelIndex].CampaignLevel)
            {
                case GameLevel.AsteroidField:
                case GameLevel.WaterWorld:
                case GameLevel.RobotFactory:
                case GameLevel.UnstableSun:
                default:
                {
					StarmapLevelChanged (LevelObjectsOnStarmap[index]);
                    break;
                }
            }

        }
}
