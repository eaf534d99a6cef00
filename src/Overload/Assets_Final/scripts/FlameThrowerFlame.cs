/*
 * Visual for a flame projectile. It spins a child quad at a random speed and recolours the quad's
 * mesh from a gradient as the linked projectile slows. Setup must be given the projectile before
 * Update can recolour.
 */
using UnityEngine;

public class FlameThrowerFlame : MonoBehaviour
{
    [SerializeField]
    private Gradient flameGradient;
    [SerializeField]
    private Gradient smokeGradient;
    Renderer spriteRend;
    MeshFilter flameMeshFilter;
    Transform spriteTrans;
    float rotationSpeed;

    Projectile connectedProjectile;


    
    void Awake()
    {
        // Uses the first renderer found among the object and its children; that renderer's
        // transform and mesh filter are the ones spun and recoloured.
        spriteRend = GetComponentInChildren<Renderer>();
        spriteTrans = spriteRend.transform;
        flameMeshFilter = spriteRend.GetComponent<MeshFilter>();
    }


	// Update is called once per frame
	void Update ()
	{
        spriteTrans.Rotate(Vector3.forward, rotationSpeed * Time.deltaTime);
        if(connectedProjectile != null)
        {
            // 0 at full speed and rising toward 1 as the projectile slows, e.g. a current speed of
            // 3 out of 10 gives 0.7.
            float currentValue = 1.0f - (connectedProjectile.currentSpeed / connectedProjectile.speed);
            // Skipped once the speed ratio reaches zero, so the last colour stays.
            if (currentValue < 1.0f)
            {
                ProjectileManager.SetQuadMesh(ref flameMeshFilter, flameGradient.Evaluate(currentValue));
            }
        }

	}



    public void Setup(Projectile projectile)
    {
        connectedProjectile = projectile;
        spriteTrans.localPosition = Vector3.zero;
        // Random start angle and spin speed keep flames from different shots from looking
        // identical.
        spriteTrans.eulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(-360.0f, 360.0f));
        rotationSpeed = UnityEngine.Random.Range(15.0f, 45.0f);
        // Starts at the gradient's full-speed colour.
        ProjectileManager.SetQuadMesh(ref flameMeshFilter, flameGradient.Evaluate(0.0f));
    }
}
