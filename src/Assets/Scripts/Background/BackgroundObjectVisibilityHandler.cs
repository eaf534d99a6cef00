/*
 * Tells the parent to reset whenever this renderer leaves every camera's view; DontRequireReceiver
 * allows parents without a Reset method.
 */
using UnityEngine;

public class BackgroundObjectVisibilityHandler : MonoBehaviour
{

    private Transform myParent;

    private void Start()
    {
        myParent = transform.parent;
    }

    private void OnBecameInvisible()
    {
        myParent.SendMessage("Reset", SendMessageOptions.DontRequireReceiver);
    }
}
