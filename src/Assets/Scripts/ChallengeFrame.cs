using UnityEngine;

public class ChallengeFrame : MonoBehaviour {
    public Challenge ChallengeSettings;
}
