/*
 * Builds vertex, triangle, colour and sometimes UV arrays for projectile visuals and writes them
 * into a MeshFilter's mesh. It also keeps a small amount of shared state that some builders read.
 * In Awake the component copies colours from its bullet-glow template meshes, and colours and
 * positions from its muzzle-flash templates, into fixed-size tables. SetBulletGlowMesh and
 * SetMuzzleFlashMesh later read those tables through the singleton instance, so they need an
 * instance whose Awake has already run. SetWaveMesh and the gravity property also read the
 * instance, and SetRailgunMesh reads another manager; the other builders work from their arguments
 * alone. While enabled, the component listens for game-state changes and, when play starts, sets
 * which bullet and target physics layers may collide according to the friendly-fire option.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The static members reach this component through Singleton&lt;ProjectileManager&gt;.Instance. The
/// builders are static and take the target MeshFilter by ref, so callers need no reference to this
/// component.
/// </summary>
public class ProjectileManager : Singleton<ProjectileManager>
{
    public GameObject projectilePrefab;

    /// <summary>
    /// Serialized so it can be set on the scene object and read through the static
    /// ProjectileGravity property; the default points down the y axis with magnitude 9.81.
    /// </summary>
    [SerializeField]
    Vector2 projectileGravity = new Vector2(0, -9.81f);

    /// <summary>
    /// Glow templates chosen by the meshIndex argument of SetBulletGlowMesh. Their vertices, uvs
    /// and triangles are read on every call, while their colours are cached once in Awake.
    /// </summary>
    [SerializeField]
    Mesh[] bulletGlowMeshes;
    /// <summary>
    /// Cache of template glow colours, one row per template and 128 slots per row. Row 0 is all
    /// white, so multiplying by it leaves the caller's tint unchanged. The other rows hold the
    /// template's own vertex colours, and unused slots keep default(Color), which is transparent
    /// black.
    /// </summary>
    Color[,] bulletGlowColours;

    /// <summary>
    /// Muzzle flash templates. SetMuzzleFlashMesh takes uvs and triangles from these, but positions
    /// and colours from the two caches below.
    /// </summary>
    [SerializeField]
    Mesh[] muzzleFlashMeshes;
    /// <summary>
    /// Cached muzzle flash colours, 22 per template, the same count as the vertex array that
    /// SetMuzzleFlashMesh builds.
    /// </summary>
    Color[,] muzzleFlashColours;
    /// <summary>
    /// Cached muzzle flash positions, also 22 per template; a template with fewer vertices leaves
    /// the remaining slots at Vector3.zero.
    /// </summary>
    Vector3[,] muzzleFlashVerts;

    [SerializeField]
    bool usePlayerColors = false;

    /// <summary>
    /// Static shortcut to the serialized gravity on whichever ProjectileManager the singleton
    /// currently holds.
    /// </summary>
    public static Vector2 ProjectileGravity
    {
        get { return Singleton<ProjectileManager>.Instance.projectileGravity; }
    }

    public bool UsePlayerColors
    {
        get { return usePlayerColors; }
    }

    /// <summary>
    /// Reference mesh that SetWaveMesh reshapes and recolours via SetMesh.
    /// </summary>
    public Mesh waveMesh;

    // Use this for initialization
    void Awake()
    {
        ///Store colours in bulletglow mesh

        bulletGlowColours = new Color[bulletGlowMeshes.Length, 128];

        // A template with more than 128 vertex colours would run past the end of its row and throw
        // IndexOutOfRangeException, so glow templates must stay within that size.
        for (int i = 0; i < bulletGlowMeshes.Length; i++)
        {
            // Make first one empty, so we know to use the current tint
            if (i == 0)
            {
                // Row 0 ignores its template's colours and fills every slot with white, so glow
                // index 0 is drawn purely in the tint passed to SetBulletGlowMesh.
                for (int j = 0; j < 128; j++)
                    bulletGlowColours[i, j] = Color.white;
            }

            // Otherwise, ink the meshes
            else
            {
                // Copies as many colours as the template has. A template without vertex colours
                // returns an empty array and leaves its row at transparent black.
                for (int j = 0; j < bulletGlowMeshes[i].colors.Length; j++)
                {
                    bulletGlowColours[i, j] = bulletGlowMeshes[i].colors[j];
                }
            }
        }

        ///Store colours in muzzle flash mesh

        muzzleFlashColours = new Color[muzzleFlashMeshes.Length, 22];

        // The same copy for muzzle flash colours, limited to 22 slots per template; a template
        // with more than 22 colours throws here.
        for (int i = 0; i < muzzleFlashMeshes.Length; i++)
        {
            for (int j = 0; j < muzzleFlashMeshes[i].colors.Length; j++)
            {
                muzzleFlashColours[i, j] = muzzleFlashMeshes[i].colors[j];
            }
        }

        ///Store vertices in muzzle flash mesh

        muzzleFlashVerts = new Vector3[muzzleFlashMeshes.Length, 22];

        // Positions are cached the same way, so SetMuzzleFlashMesh can rescale them without
        // touching the template meshes.
        for (int i = 0; i < muzzleFlashMeshes.Length; i++)
        {
            for (int j = 0; j < muzzleFlashMeshes[i].vertices.Length; j++)
            {
                muzzleFlashVerts[i, j] = muzzleFlashMeshes[i].vertices[j];
            }
        }
    }

    /// <summary>
    /// Unsubscribing mirrors OnEnable: a disabled or destroyed manager stops receiving game-state
    /// events, and the static event keeps no reference to it.
    /// </summary>
    void OnDisable()
    {
        GameManager.GameStateChanged -= HandleGameStateChanged;
    }

    /// <summary>
    /// Subscribes while enabled; the handler only acts on the PreGame-to-InGame transition.
    /// </summary>
    void OnEnable()
    {
        GameManager.GameStateChanged += HandleGameStateChanged;
    }

    /// <summary>
    /// Physics settings change only when play starts from PreGame. The friendly-fire option is
    /// therefore read once at that moment, and a change made during play takes effect at the next
    /// such start.
    /// </summary>
    void HandleGameStateChanged(GameState newState, GameState oldState)
    {
        if (newState == GameState.InGame && oldState == GameState.PreGame)
        {
            // The third argument of IgnoreLayerCollision is true to ignore, so enemy bullets and
            // enemies are ignored unless friendly fire is Enemies or Both. Example: with Players
            // selected the expression is !(false || false), which is true, and the two layers pass
            // through each other.
            Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("EnemyBullets"), LayerMask.NameToLayer("Enemies"), !(OptionsManager.FriendlyFire == FriendlyFireMode.Enemies || OptionsManager.FriendlyFire == FriendlyFireMode.Both));
            // The same rule for player bullets against players: the pair is ignored unless the
            // option is Players or Both.
            Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("PlayerBullets"), LayerMask.NameToLayer("Players"), !(OptionsManager.FriendlyFire == FriendlyFireMode.Players || OptionsManager.FriendlyFire == FriendlyFireMode.Both));
        }
    }

    /// Specific bullets

    // Generic utility bullet - jagged diamond
    public static void SetHalfCircleBulletMesh(ref MeshFilter meshFilter, Color primaryColor, Color secondaryColor, float size = 1, float tailLength = 1, float tailWideness = 1, float hardness = 0.8f)
    {
        // Mesh
        Vector3[] vertices = new Vector3[25]
            {
            new Vector3(0, 0, 0),

            new Vector3(0, -tailLength, 0) * size, // Square corners
            new Vector3(0, -tailLength, 1 * tailWideness * hardness) * size,
            new Vector3(0, 0, 1) * hardness * size,
            new Vector3(0, 0.383f, 0.923f) * hardness * size, // Main diamond
            new Vector3(0, 0.707f, 0.707f) * hardness * size,
            new Vector3(0, 0.923f, 0.383f) * hardness * size,
            new Vector3(0, 1, 0) * hardness * size,
            new Vector3(0, 0.923f, -0.383f) * hardness * size,
            new Vector3(0, 0.707f, -0.707f) * hardness * size,
            new Vector3(0, 0.383f, -0.923f) * hardness * size,
            new Vector3(0, 0, -1) * hardness * size,
            new Vector3(0, -tailLength, -1 * tailWideness * hardness) * size,
            new Vector3(0, -tailLength, -1 * tailWideness) * size,

            new Vector3(0, 0, -1) * size,

            new Vector3(0, 0.383f, -0.923f) * size, // Main circle
            new Vector3(0, 0.707f, -0.707f) * size,
            new Vector3(0, 0.923f, -0.383f) * size,
            new Vector3(0, 1, 0) * size,
            new Vector3(0, 0.923f, 0.383f) * size,
            new Vector3(0, 0.707f, 0.707f) * size,
            new Vector3(0, 0.383f, 0.923f) * size,
            new Vector3(0, 0, 1) * size,

            new Vector3(0, -tailLength, 1 * tailWideness) * size,

            new Vector3(0, Mathf.Max(-tailLength, -1), 0) * size, // Close
            };

        // Vertex 0 is the centre. Vertices 1–12 form the inner outline: tail points 1, 2 and 12
        // plus a semicircle 3–11 of radius hardness*size toward +y. Vertices 13–23 form the outer
        // outline at full size, all with x = 0 in the y–z plane. The first twelve triangles cover
        // the inner outline around the centre, and the rest stitch it to the outer outline.
        // Colours put primary at the centre, secondary on the semicircle and black elsewhere.
        // Example with defaults: vertex 2 is (0,-1,0.8) and its outer partner 23 is (0,-1,1).
        int[] triangles = new int[]
            {
                1, 3, 0, // Square back
                1, 2, 3,
                0, 3, 4, // Diamond mid
                0, 4, 5,
                0, 5, 6,
                0, 6, 7,
                0, 7, 8,
                0, 8, 9,
                0, 9, 10,
                0, 10, 11,
                0, 11, 1,
                11, 12, 1, // Square front
                2, 22, 3,
                2, 23, 22,

                3, 22, 4, // Diamond mid
                22, 21, 4,
                4, 21, 5,
                21, 20, 5,
                5, 20, 6,
                20, 19, 6,
                6, 19, 7,
                19, 18, 7,

                7, 18, 17,
                7, 17, 8,
                8, 17, 16,
                8, 16, 9,
                9, 16, 15,
                9, 15, 10,
                10, 15, 14,
                10, 14, 11,
                11, 14, 12,
                14, 13, 12
            };

        // Colors
        Color[] colours = new Color[]
            {
                primaryColor,
                Color.black,
                Color.black,
                secondaryColor,
                secondaryColor,
                secondaryColor,
                secondaryColor,
                secondaryColor,
                secondaryColor,
                secondaryColor,
                secondaryColor,
                secondaryColor,
                Color.black,
                Color.black,
                Color.black,
                Color.black,
                Color.black,
                Color.black,
                Color.black,
                Color.black,
                Color.black,
                Color.black,
                Color.black,
                Color.black,
                Color.black
            };

        // Clear empties the old arrays so that a vertex array of a different size does not clash
        // with the previous triangle list. Vertices go in before triangles because Unity checks
        // triangle indices against the current vertex count, and the colour array must match that
        // count. Reading meshFilter.mesh gives the filter its own mesh instance, so a shared mesh
        // asset is not edited.
        meshFilter.mesh.Clear();
        meshFilter.mesh.vertices = vertices;
        meshFilter.mesh.triangles = triangles;
        meshFilter.mesh.colors = colours;
    }

    // Basic diamond
    public static void SetTeardropBulletMesh(ref MeshFilter meshFilter, Color primaryColor, Color secondaryColor, float size = 1, float tailLength = 0, float tailThickness = 0.5f, float hardness = 0.75f, float tailFadeMultiplier = 1.5f)
    {
        // Mesh
        Vector3[] vertices = new Vector3[33];
        // A zero or negative tailLength selects a plain double circle. Any positive value
        // stretches the rear half of both rings along -y.
        if (tailLength <= 0)
        {
            // Forced to 1 here, but the circle branch below never reads it, so a fade multiplier
            // has no effect without a tail.
            tailFadeMultiplier = 1;
            // The inner ring 1–16 has radius hardness*size and the outer ring 17–32 has radius
            // size. Both start at the rear point (y = -1) and go round through +z, the front (y =
            // 1) and -z. Vertex 0 at the centre is where the fan meets.
            vertices = new Vector3[]
            {
            new Vector3(0, 0, 0), // Tip

            new Vector3(0, -1, 0) * hardness * size, // Square corners
            new Vector3(0, -0.923f, 0.383f) * hardness * size,
            new Vector3(0, -0.707f, 0.707f) * hardness * size,
            new Vector3(0, -0.383f, 0.923f) * hardness * size,
            new Vector3(0, 0, 1) * hardness * size,
            new Vector3(0, 0.383f, 0.923f) * hardness * size, // Main diamond
            new Vector3(0, 0.707f, 0.707f) * hardness * size,
            new Vector3(0, 0.923f, 0.383f) * hardness * size,
            new Vector3(0, 1, 0) * hardness * size,
            new Vector3(0, 0.923f, -0.383f) * hardness * size,
            new Vector3(0, 0.707f, -0.707f) * hardness * size,
            new Vector3(0, 0.383f, -0.923f) * hardness * size,
            new Vector3(0, 0, -1) * hardness * size,
            new Vector3(0, -0.383f, -0.923f) * hardness * size,
            new Vector3(0, -0.707f, -0.707f) * hardness * size,
            new Vector3(0, -0.923f, -0.383f) * hardness * size,

            new Vector3(0, -1, 0) * size, // Main diamond

            new Vector3(0, -0.923f, 0.383f) * size,
            new Vector3(0, -0.707f, 0.707f) * size,
            new Vector3(0, -0.383f, 0.923f) * size,
            new Vector3(0, 0, 1) * size,
            new Vector3(0, 0.383f, 0.923f) * size,
            new Vector3(0, 0.707f, 0.707f) * size,
            new Vector3(0, 0.923f, 0.383f) * size,
            new Vector3(0, 1, 0) * size,
            new Vector3(0, 0.923f, -0.383f) * size,
            new Vector3(0, 0.707f, -0.707f) * size,
            new Vector3(0, 0.383f, -0.923f) * size,
            new Vector3(0, 0, -1) * size,
            new Vector3(0, -0.383f, -0.923f) * size,
            new Vector3(0, -0.707f, -0.707f) * size,
            new Vector3(0, -0.923f, -0.383f) * size,

            };
        }
        else
        {
            // Rear points are pushed back by 1 + tailLength times a weight that Mathf.Lerp picks
            // from tailThickness, clamped to 0–1. The straight-back point gets the full extension
            // and side points get less. Example with tailLength 1 and tailThickness 0.5: weights
            // 0.625, 0.4665 and 0.35 give y factors -1.5, about -1.04 and about -0.52 before
            // scaling by hardness*size. The outer ring also multiplies the extension by
            // tailFadeMultiplier, so with the default 1.5 its rear point lands at -(1+1)*1.5 = -3
            // times size.
            vertices = new Vector3[]
            {
            new Vector3(0, 0, 0), // Tip

            new Vector3(0, -1 * (1+tailLength), 0) * hardness * size, // Square corners
            new Vector3(0, -0.923f*(1 + tailLength * Mathf.Lerp(0.5f, 0.75f, tailThickness)), 0.383f) * hardness * size,
            new Vector3(0, -0.707f * (1 + tailLength * Mathf.Lerp(0.333f, 0.6f, tailThickness)), 0.707f) * hardness * size,
            new Vector3(0, -0.383f * (1 + tailLength * Mathf.Lerp(0.25f, 0.45f, tailThickness)), 0.923f) * hardness * size,
            new Vector3(0, 0, 1) * hardness * size,

            new Vector3(0, 0.383f, 0.923f) * hardness * size, // Main diamond
            new Vector3(0, 0.707f, 0.707f) * hardness * size,
            new Vector3(0, 0.923f, 0.383f) * hardness * size,
            new Vector3(0, 1, 0) * hardness * size,
            new Vector3(0, 0.923f, -0.383f) * hardness * size,
            new Vector3(0, 0.707f, -0.707f) * hardness * size,
            new Vector3(0, 0.383f, -0.923f) * hardness * size,
            new Vector3(0, 0, -1) * hardness * size,
            new Vector3(0, -0.383f * (1 + tailLength * Mathf.Lerp(0.25f, 0.45f, tailThickness)), -0.923f) * hardness * size,
            new Vector3(0, -0.707f * (1 + tailLength * Mathf.Lerp(0.333f, 0.6f, tailThickness)), -0.707f) * hardness * size,
            new Vector3(0, -0.923f * (1 + tailLength * Mathf.Lerp(0.5f, 0.75f, tailThickness)), -0.383f) * hardness * size,

            new Vector3(0, -1 * (1 + tailLength) * tailFadeMultiplier, 0) * size, // Main diamond

            new Vector3(0, -0.923f * (1 + tailLength * Mathf.Lerp(0.5f, 0.75f, tailThickness) * tailFadeMultiplier), 0.383f) * size,
            new Vector3(0, -0.707f * (1 + tailLength * Mathf.Lerp(0.333f, 0.6f, tailThickness) * tailFadeMultiplier), 0.707f) * size,
            new Vector3(0, -0.383f * (1 + tailLength * Mathf.Lerp(0.25f, 0.45f, tailThickness) * tailFadeMultiplier), 0.923f) * size,
            new Vector3(0, 0, 1) * size,
            new Vector3(0, 0.383f, 0.923f) * size,
            new Vector3(0, 0.707f, 0.707f) * size,
            new Vector3(0, 0.923f, 0.383f) * size,
            new Vector3(0, 1, 0) * size,
            new Vector3(0, 0.923f, -0.383f) * size,
            new Vector3(0, 0.707f, -0.707f) * size,
            new Vector3(0, 0.383f, -0.923f) * size,
            new Vector3(0, 0, -1) * size,
            new Vector3(0, -0.383f * (1 + tailLength * Mathf.Lerp(0.25f, 0.45f, tailThickness) * tailFadeMultiplier), -0.923f) * size,
            new Vector3(0, -0.707f * (1 + tailLength * Mathf.Lerp(0.333f, 0.6f, tailThickness) * tailFadeMultiplier), -0.707f) * size,
            new Vector3(0, -0.923f * (1 + tailLength * Mathf.Lerp(0.5f, 0.75f, tailThickness) * tailFadeMultiplier), -0.383f) * size,

            };
        }

        // Sixteen fan triangles join the centre 0 to inner ring 1–16, with 16 wrapping back to 1.
        // Then 32 triangles, two per step, join inner vertex k to outer vertex k+16. Because the
        // numbering is the same with or without a tail, one index list serves both vertex sets.
        int[] triangles = new int[]
        {
                0, 1, 2, // Square back
                0, 2, 3,
                0, 3, 4,
                0, 4, 5,
                0, 5, 6,
                0, 6, 7,
                0, 7, 8,
                0, 8, 9,
                0, 9, 10,
                0, 10, 11,
                0, 11, 12,
                0, 12, 13,
                0, 13, 14,
                0, 14, 15,
                0, 15, 16,
                0, 16, 1,

                1, 17, 2, // Square front
                17, 18, 2,
                2, 18, 3,
                18, 19, 3,
                3, 19, 4,
                19, 20, 4,
                4, 20, 5,
                20, 21, 5,
                5, 21, 6,
                21, 22, 6,
                6, 22, 7,
                22, 23, 7,
                7, 23, 8,
                23, 24, 8,
                8, 24, 9,
                24, 25, 9,
                9, 26, 10,
                9, 25, 26,
                10, 27, 11,
                10, 26, 27,
                11, 28, 12,
                11, 27, 28,
                12, 29, 13,
                12, 28, 29,
                13, 30, 14,
                13, 29, 30,
                14, 31, 15,
                14, 30, 31,
                15, 32, 16,
                15, 31, 32,
                16, 17, 1,
                16, 32, 17
        };

        // Colors
        Color[] colours = new Color[]
        {
                primaryColor,
                secondaryColor,
                secondaryColor,
                secondaryColor,
                secondaryColor,
                secondaryColor,
                secondaryColor,
                secondaryColor,
                secondaryColor,
                secondaryColor,
                secondaryColor,
                secondaryColor,
                secondaryColor,
                secondaryColor,
                secondaryColor,
                secondaryColor,
                secondaryColor,
                Color.black,
                Color.black,
                Color.black,
                Color.black,
                Color.black,
                Color.black,
                Color.black,
                Color.black,
                Color.black,
                Color.black,
                Color.black,
                Color.black,
                Color.black,
                Color.black,
                Color.black,
                Color.black
        };

        // Colours follow the ring layout: primary at the centre, secondary on the inner ring and
        // black on the outer ring. The band between the rings therefore grades from secondary to
        // black.
        meshFilter.mesh.Clear();
        meshFilter.mesh.vertices = vertices;
        meshFilter.mesh.triangles = triangles;
        meshFilter.mesh.colors = colours;
    }

    // Basic Comet
    public static void SetCometBulletMesh(ref MeshFilter meshFilter, Color primaryColor, Color secondaryColor, float size = 1, float tailLength = 0, float tailWideness = 1, float hardness = 0.8f)
    {
        // Mesh
        Vector3[] vertices = new Vector3[33]
        {
            new Vector3(0, 0, 0),

            new Vector3(0, -1, 0) * hardness * size, // Square corners
            new Vector3(0, -0.923f, 0.383f) * hardness * size,
            new Vector3(0, -0.707f, 0.707f) * hardness * size,
            new Vector3(0, -0.383f, 0.923f) * hardness * size,
            new Vector3(0, 0, 1) * hardness * size,
            new Vector3(0, 0.383f, 0.923f) * hardness * size, // Main diamond
            new Vector3(0, 0.707f, 0.707f) * hardness * size,
            new Vector3(0, 0.923f, 0.383f) * hardness * size,
            new Vector3(0, 1, 0) * hardness * size,
            new Vector3(0, 0.923f, -0.383f) * hardness * size,
            new Vector3(0, 0.707f, -0.707f) * hardness * size,
            new Vector3(0, 0.383f, -0.923f) * hardness * size,
            new Vector3(0, 0, -1) * hardness * size,
            new Vector3(0, -0.383f, -0.923f) * hardness * size,
            new Vector3(0, -0.707f, -0.707f) * hardness * size,
            new Vector3(0, -0.923f, -0.383f) * hardness * size,

            new Vector3(0, -1 * (1 + tailLength), 0) * size, // Main diamond
            new Vector3(0, -1 * (1 + tailLength), 0.383f * tailWideness) * size,
            new Vector3(0, -1 * (1 + tailLength), 0.707f * tailWideness) * size,
            new Vector3(0, -1 * (1 + tailLength), 0.923f * tailWideness) * size,
            new Vector3(0, 0, 1) * size,
            new Vector3(0, 0.383f, 0.923f) * size,
            new Vector3(0, 0.707f, 0.707f) * size,
            new Vector3(0, 0.923f, 0.383f) * size,
            new Vector3(0, 1, 0) * size,
            new Vector3(0, 0.923f, -0.383f) * size,
            new Vector3(0, 0.707f, -0.707f) * size,
            new Vector3(0, 0.383f, -0.923f) * size,
            new Vector3(0, 0, -1) * size,
            new Vector3(0, -1 * (1 + tailLength), -0.923f * tailWideness) * size,
            new Vector3(0, -1 * (1 + tailLength), -0.707f * tailWideness) * size,
            new Vector3(0, -1 * (1 + tailLength), -0.383f * tailWideness) * size,
        };

        // Uses the same index list and 33-vertex numbering as SetTeardropBulletMesh. Here the
        // inner ring is a plain circle of radius hardness*size, and only the outer ring's seven
        // rear points move. They all lie on y = -(1+tailLength)*size, spread sideways by
        // tailWideness, which gives a flat-ended tail. Example with tailLength 2 and tailWideness
        // 1: vertex 17 sits at (0,-3,0) and vertex 20 at (0,-3,0.923).
        int[] triangles = new int[]
        {
                0, 1, 2, // Square back
                0, 2, 3,
                0, 3, 4,
                0, 4, 5,
                0, 5, 6,
                0, 6, 7,
                0, 7, 8,
                0, 8, 9,
                0, 9, 10,
                0, 10, 11,
                0, 11, 12,
                0, 12, 13,
                0, 13, 14,
                0, 14, 15,
                0, 15, 16,
                0, 16, 1,

                1, 17, 2, // Square front
                17, 18, 2,
                2, 18, 3,
                18, 19, 3,
                3, 19, 4,
                19, 20, 4,
                4, 20, 5,
                20, 21, 5,
                5, 21, 6,
                21, 22, 6,
                6, 22, 7,
                22, 23, 7,
                7, 23, 8,
                23, 24, 8,
                8, 24, 9,
                24, 25, 9,
                9, 26, 10,
                9, 25, 26,
                10, 27, 11,
                10, 26, 27,
                11, 28, 12,
                11, 27, 28,
                12, 29, 13,
                12, 28, 29,
                13, 30, 14,
                13, 29, 30,
                14, 31, 15,
                14, 30, 31,
                15, 32, 16,
                15, 31, 32,
                16, 17, 1,
                16, 32, 17
        };

        // Colors
        Color[] colours = new Color[]
        {
                primaryColor,
                secondaryColor,
                secondaryColor,
                secondaryColor,
                secondaryColor,
                secondaryColor,
                secondaryColor,
                secondaryColor,
                secondaryColor,
                secondaryColor,
                secondaryColor,
                secondaryColor,
                secondaryColor,
                secondaryColor,
                secondaryColor,
                secondaryColor,
                secondaryColor,
                Color.black,
                Color.black,
                Color.black,
                Color.black,
                Color.black,
                Color.black,
                Color.black,
                Color.black,
                Color.black,
                Color.black,
                Color.black,
                Color.black,
                Color.black,
                Color.black,
                Color.black,
                Color.black
        };

        // The colour layout matches the teardrop: primary centre, secondary inner ring and black
        // outer ring.
        meshFilter.mesh.Clear();
        meshFilter.mesh.vertices = vertices;
        meshFilter.mesh.triangles = triangles;
        meshFilter.mesh.colors = colours;
    }

    /// <summary>
    /// Single-ring variant with no fading outer band: sixteen rim points with the rear stretched
    /// like the teardrop tail, plus a centre vertex stored last at index 16 and shared by every
    /// triangle. tailThickness defaults to 1 here, so side points use the upper Lerp weights 0.75,
    /// 0.6 and 0.45.
    /// </summary>
    public static void SetBulletMesh(ref MeshFilter meshFilter, Color primaryColor, Color secondaryColor, float size = 1, float tailLength = 0, float tailThickness = 1)
    {
        // The rim starts at the rear point (0, -(1+tailLength)) and runs through +z, the front and
        // -z. Example with tailLength 0: every rear factor reduces to 1 and the rim becomes a
        // circle of radius size.
        Vector3[] vertices = new Vector3[]
        {
            new Vector3(0, -(1 + tailLength), 0) * size,
            new Vector3(0, -0.923f * (1 + tailLength * Mathf.Lerp(0.5f, 0.75f, tailThickness)), 0.383f) * size,
            new Vector3(0, -0.707f * (1 + tailLength * Mathf.Lerp(0.333f, 0.6f, tailThickness)), 0.707f) * size,
            new Vector3(0, -0.383f * (1 + tailLength * Mathf.Lerp(0.25f, 0.45f, tailThickness)), 0.923f) * size,
            new Vector3(0, 0, 1) * size,
            new Vector3(0, 0.383f, 0.923f) * size,
            new Vector3(0, 0.707f, 0.707f) * size,
            new Vector3(0, 0.923f, 0.383f) * size,
            new Vector3(0, 1, 0) * size,
            new Vector3(0, 0.923f, -0.383f) * size,
            new Vector3(0, 0.707f, -0.707f) * size,
            new Vector3(0, 0.383f, -0.923f) * size,
            new Vector3(0, 0, -1) * size,
            new Vector3(0, -0.383f * (1 + tailLength * Mathf.Lerp(0.25f, 0.45f, tailThickness)), -0.923f) * size,
            new Vector3(0, -0.707f * (1 + tailLength * Mathf.Lerp(0.333f, 0.6f, tailThickness)), -0.707f) * size,
            new Vector3(0, -0.923f * (1 + tailLength * Mathf.Lerp(0.5f, 0.75f, tailThickness)), -0.383f) * size,

            new Vector3(0, 0, 0),
        };

        // A fan of 16 triangles around vertex 16; the last one wraps rim vertex 15 back to 0 to
        // close the outline.
        int[] triangles = new int[]
        {
            0, 1, 16,
            1, 2, 16,
            2, 3, 16,
            3, 4, 16,
            4, 5, 16,
            5, 6, 16,
            6, 7, 16,
            7, 8, 16,
            8, 9, 16,
            9, 10, 16,
            10, 11, 16,
            11, 12, 16,
            12, 13, 16,
            13, 14, 16,
            14, 15, 16,
            15, 0, 16
        };

        // The rim is secondary and the centre primary, so colour interpolates from the centre
        // outward.
        Color[] colours = new Color[]
        {
            secondaryColor,
            secondaryColor,
            secondaryColor,
            secondaryColor,
            secondaryColor,
            secondaryColor,
            secondaryColor,
            secondaryColor,
            secondaryColor,
            secondaryColor,
            secondaryColor,
            secondaryColor,
            secondaryColor,
            secondaryColor,
            secondaryColor,
            secondaryColor,
            primaryColor
        };
            
        meshFilter.mesh.Clear();
        meshFilter.mesh.vertices = vertices;
        meshFilter.mesh.triangles = triangles;
        meshFilter.mesh.colors = colours;
    }

    /// Trail stuff

    // Create a new trail point based on current position
    public static void UpdateTrailPoints(ref List<TrailPoint> trailPoints, Transform transform, int maxTrailLength, float size = 1)
    {
        // A null list is left alone rather than created, so callers that want a trail must supply
        // the list themselves.
        if (trailPoints == null)
        {
            return;
        }

        // Add newest trail point for the current position
        trailPoints.Insert(0, new TrailPoint(transform, size));

        // Remove old trail points from the list
        while (trailPoints.Count > maxTrailLength)
        {
            // The newest point is inserted at index 0, so the list runs newest first and trimming
            // from the end drops the oldest. Example: maxTrailLength 3 with [a,b,c] becomes
            // [d,a,b,c] and then [d,a,b]. A maxTrailLength of 0 or less empties the list again
            // right after the insert.
            trailPoints.RemoveAt(trailPoints.Count - 1);
        }
    }

    /// <summary>
    /// Builds a bullet head plus a ribbon through the given trail points, which are expected newest
    /// first, as UpdateTrailPoints orders them. The head is an arc of the unit circle, scaled by
    /// size, around centre vertex 0. Trail positions come from the TrailPoint getters, which
    /// receive the bullet transform. The vertex count, the use of slots 14–16 and the triangle
    /// layout all depend on the trail count. Zero, one and two points each have their own branch,
    /// and three or more share one.
    /// </summary>
    public static void SetTrailBulletMesh(ref MeshFilter meshFilter, Transform transform, Color primaryColor, Color secondaryColor, TrailPoint[] trailPoints, float size = 1)
    {
        int trailCount = trailPoints.Length;

        // Vertex counts per case: 0 points give 17 (full head ring), 1 gives 18 (ring plus one
        // centre point), and 2 give 21 (ring, a right/centre/left triple and one centre point).
        // Three or more give 15 + 3*(trailCount-1), with ring slots 14–16 handed to the first
        // trail triple. Example: 4 trail points give 14 + 9 + 1 = 24 vertices.
        int vertexCount = 17 + ((trailCount - 1) * 3);
        if (trailCount == 0) { vertexCount = 17; }
        else if (trailCount == 1) { vertexCount = 16 + 2; }
        else if (trailCount == 2) { vertexCount = 17 + ((trailCount - 1) * 3) + 1; }
        else { vertexCount = 14 + ((trailCount - 1) * 3) + 1; }

        Vector3[] vertices = new Vector3[vertexCount];

        // Vertex 0 is the head centre. Vertices 1–13 run round the unit circle from y -0.707, z
        // -0.707 through the rear (y -1), the +z side and the front (y 1) to y 0.707, z -0.707.
        // This leaves open the -z arc that indices 14 onward fill.
        vertices[0] = new Vector3(0, 0, 0);
        vertices[1] = new Vector3(0, -0.707f, -0.707f) * size;
        vertices[2] = new Vector3(0, -0.923f, -0.383f) * size;
        vertices[3] = new Vector3(0, -1, 0) * size;
        vertices[4] = new Vector3(0, -0.923f, 0.383f) * size;
        vertices[5] = new Vector3(0, -0.707f, 0.707f) * size;
        vertices[6] = new Vector3(0, -0.383f, 0.923f) * size;
        vertices[7] = new Vector3(0, 0, 1) * size;
        vertices[8] = new Vector3(0, 0.383f, 0.923f) * size;
        vertices[9] = new Vector3(0, 0.707f, 0.707f) * size;
        vertices[10] = new Vector3(0, 0.923f, 0.383f) * size;
        vertices[11] = new Vector3(0, 1, 0) * size;
        vertices[12] = new Vector3(0, 0.923f, -0.383f) * size;
        vertices[13] = new Vector3(0, 0.707f, -0.707f) * size;

        // The colour array is sized from the vertex array so both stay in step; the centre is
        // primary and ring vertices 1–13 are secondary in every case.
        Color[] colours = new Color[vertices.Length];
        colours[0] = primaryColor;
        for (int i = 1; i <= 13; i++)
        {
            colours[i] = secondaryColor;
        }

        // With no trail, indices 14–16 simply complete the head circle.
        if (trailCount == 0)
        {
            vertices[14] = new Vector3(0, 0.383f, -0.923f) * size;
            vertices[15] = new Vector3(0, 0, -1) * size;
            vertices[16] = new Vector3(0, -0.383f, -0.923f) * size;

            colours[14] = secondaryColor;
            colours[15] = secondaryColor;
            colours[16] = secondaryColor;
        }
        else if (trailCount == 1)
        {
            vertices[14] = new Vector3(0, 0.383f, -0.923f) * size;
            vertices[15] = new Vector3(0, 0, -1) * size;
            vertices[16] = new Vector3(0, -0.383f, -0.923f) * size;

            // A single trail point adds only its centre vertex, coloured secondary. Ring vertex
            // 15, the middle of the closing arc, is coloured primary instead of secondary.
            vertices[17] = trailPoints[0].GetCenterVertex(transform);

            colours[14] = secondaryColor;
            colours[15] = primaryColor;
            colours[16] = secondaryColor;

            colours[17] = secondaryColor;
        }
        else if (trailCount == 2)
        {
            // With two trail points the ring is still closed by 14–16. The first point adds right,
            // centre and left vertices at half the head size (17–19), and the second adds only its
            // centre (20).
            vertices[14] = new Vector3(0, 0.383f, -0.923f) * size;
            vertices[15] = new Vector3(0, 0, -1) * size;
            vertices[16] = new Vector3(0, -0.383f, -0.923f) * size;

            vertices[17] = trailPoints[0].GetRightVertex(transform, 0.5f * size);
            vertices[18] = trailPoints[0].GetCenterVertex(transform);
            vertices[19] = trailPoints[0].GetLeftVertex(transform, 0.5f * size);
            vertices[20] = trailPoints[1].GetCenterVertex(transform);

            colours[14] = secondaryColor;
            colours[15] = primaryColor;
            colours[16] = secondaryColor;

            colours[17] = secondaryColor;
            colours[18] = primaryColor;
            colours[19] = secondaryColor;
            colours[20] = secondaryColor;
        }
        else
        {
            // With three or more points, trail point i takes vertices 14+3i to 16+3i (right,
            // centre, left). The last point takes a single centre vertex at 14+3(trailCount-1),
            // which is the final slot.
            for (int i = 0; i < trailCount; i++)
            {
                if (i == trailCount - 1) // Last one
                {
                    vertices[14 + i * 3] = trailPoints[i].GetCenterVertex(transform);

                    colours[14 + i * 3] = secondaryColor;
                }
                else
                {
                    // Half-width shrinks linearly with age: size*(1 - i/trailCount). Example with
                    // trailCount 4 and size 1: points 0, 1 and 2 get 1, 0.75 and 0.5, and point 3
                    // is a single centre vertex.
                    vertices[14 + i * 3] = trailPoints[i].GetRightVertex(transform,        size * (1 - (float)i / (float)trailCount));
                    vertices[14 + i * 3 + 1] = trailPoints[i].GetCenterVertex(transform);
                    vertices[14 + i * 3 + 2] = trailPoints[i].GetLeftVertex(transform,  size * (1 - (float)i / (float)trailCount));

                    // The centre of each triple is primary and its sides secondary, giving the
                    // ribbon a bright spine.
                    colours[14 + i * 3] = secondaryColor;
                    colours[14 + i * 3 + 1] = primaryColor;
                    colours[14 + i * 3 + 2] = secondaryColor;
                }
            }
        }

        int[] triangles;

        if (trailCount == 0)
        {
            // 48 ints: sixteen triangles fanned around vertex 0 over the ring.
            triangles = new int[48];

            for (int i = 1; i <= 15; i++)
            {
                triangles[(i - 1) * 3] = i;
                triangles[(i - 1) * 3 + 1] = i + 1;
                triangles[(i - 1) * 3 + 2] = 0;
            }

            triangles[15 * 3] = 15;
            triangles[15 * 3 + 1] = 1;
            triangles[15 * 3 + 2] = 0;
        }
        else if (trailCount == 1)
        {
            // The same fan plus two triangles from the single trail vertex 17 to ring vertices 14,
            // 15 and 16.
            triangles = new int[16 * 3 + 6];

            for (int i = 1; i <= 15; i++)
            {
                triangles[(i - 1) * 3] = i;
                triangles[(i - 1) * 3 + 1] = i + 1;
                triangles[(i - 1) * 3 + 2] = 0;
            }

            triangles[15 * 3] = 15;
            triangles[15 * 3 + 1] = 1;
            triangles[15 * 3 + 2] = 0;

            triangles[16 * 3] = 17;
            triangles[16 * 3 + 1] = 15;
            triangles[16 * 3 + 2] = 14;

            triangles[16 * 3 + 3] = 17;
            triangles[16 * 3 + 4] = 16;
            triangles[16 * 3 + 5] = 15;
        }
        else
        {
            // Shared by two points and by three or more: 36 ints for the head, 12 per joined trail
            // step and 6 for the tail cap. Example with trailCount 3: 36 + 24 + 6 = 66 ints.
            triangles = new int[12 * 3 + (trailCount-1) * 12 + 6];

            // A fan of thirteen triangles over ring vertices 1–14. The trail section below starts
            // at offset 36, so its first triangle replaces the thirteenth fan triangle (13, 14,
            // 0). With three or more points it writes (14, 0, 13), the same triangle with its
            // indices rotated.
            for (int i = 1; i <= 13; i++)
            {
                triangles[(i - 1) * 3] = i;
                triangles[(i - 1) * 3 + 1] = i + 1;
                triangles[(i - 1) * 3 + 2] = 0;
            }

            // Steps i = 0 to trailCount-2. The last step is a cap, the first links the head to
            // trail point 0, and the others link trail point i-1 to point i.
            for (int i = 0; i <= trailCount-2; i++)
            {
                if (i == trailCount-2)
                {
                    // colours.Length-1 is the final single centre vertex, and -2, -3 and -4 are
                    // the left, centre and right of the triple before it. The two triangles taper
                    // the ribbon to a point. With two trail points these indices are 20, 19, 18
                    // and 17.
                    triangles[12 * 3 + i * 12] = colours.Length - 1;
                    triangles[12 * 3 + i * 12 + 1] = colours.Length - 3;
                    triangles[12 * 3 + i * 12 + 2] = colours.Length - 2;

                    triangles[12 * 3 + i * 12 + 3] = colours.Length - 1;
                    triangles[12 * 3 + i * 12 + 4] = colours.Length - 4;
                    triangles[12 * 3 + i * 12 + 5] = colours.Length - 3;
                }
                else if (i == 0)
                {
                    // The first joint fans from the head centre 0: triangles run to ring vertex
                    // 13, across trail point 0's right, centre and left (14–16), and back to ring
                    // vertex 1, covering the arc the ring leaves open.
                    int vertexIndex = 14;

                    triangles[12 * 3 + i * 12] = vertexIndex;
                    triangles[12 * 3 + i * 12 + 1] = 0;
                    triangles[12 * 3 + i * 12 + 2] = 13;

                    triangles[12 * 3 + i * 12 + 3] = vertexIndex;
                    triangles[12 * 3 + i * 12 + 4] = vertexIndex + 1;
                    triangles[12 * 3 + i * 12 + 5] = 0;

                    triangles[12 * 3 + i * 12 + 6] = vertexIndex + 1;
                    triangles[12 * 3 + i * 12 + 7] = vertexIndex + 2;
                    triangles[12 * 3 + i * 12 + 8] = 0;

                    triangles[12 * 3 + i * 12 + 9] = vertexIndex + 2;
                    triangles[12 * 3 + i * 12 + 10] = 1;
                    triangles[12 * 3 + i * 12 + 11] = 0;
                }
                else
                {
                    // vertexIndex is the right vertex of trail point i-1, and +3 to +5 are point
                    // i's right, centre and left. The four triangles form a two-quad strip between
                    // consecutive triples. Example with i = 2: vertexIndex is 17, joining 17–19 to
                    // 20–22.
                    int vertexIndex = (i - 1) * 3 + 14;

                    triangles[12 * 3 + i * 12] = vertexIndex + 3;
                    triangles[12 * 3 + i * 12 + 1] = vertexIndex + 1;
                    triangles[12 * 3 + i * 12 + 2] = vertexIndex;

                    triangles[12 * 3 + i * 12 + 3] = vertexIndex + 3;
                    triangles[12 * 3 + i * 12 + 4] = vertexIndex + 4;
                    triangles[12 * 3 + i * 12 + 5] = vertexIndex + 1;

                    triangles[12 * 3 + i * 12 + 6] = vertexIndex + 4;
                    triangles[12 * 3 + i * 12 + 7] = vertexIndex + 5;
                    triangles[12 * 3 + i * 12 + 8] = vertexIndex + 1;

                    triangles[12 * 3 + i * 12 + 9] = vertexIndex + 5;
                    triangles[12 * 3 + i * 12 + 10] = vertexIndex + 2;
                    triangles[12 * 3 + i * 12 + 11] = vertexIndex + 1;
                }
            }
        }

        meshFilter.mesh.Clear();
        meshFilter.mesh.vertices = vertices;
        meshFilter.mesh.triangles = triangles;
        meshFilter.mesh.colors = colours;
    }
    
    /// <summary>
    /// Three rows of five vertices in the y–z plane. Rows sit at y = 0, height*fadeFactor and
    /// height, and columns at z = -width, -width/3, 0, width/3 and width. The bottom row and both
    /// outer columns are transparent, so the beam fades in from its base and toward its edges.
    /// progress also fades the middle row, so at progress 1 only the top row carries colour.
    /// </summary>
    public static void SetRailgunMesh(ref MeshFilter meshFilter, Color primaryColor, Color secondaryColor, float progress = 0, float width = 1, float fadeFactor = 0.05f)
    {
        Vector3[] vertices = new Vector3[15];
        // The beam height is taken from the divider value of CameraManager.CameraBounds on every
        // call, not from an argument.
        float height = CameraManager.CameraBounds.divider;

        vertices[0] = new Vector3(0, 0, -width);
        vertices[1] = new Vector3(0, 0, -width / 3.0f);
        vertices[2] = new Vector3(0, 0, 0);
        vertices[3] = new Vector3(0, 0, width / 3.0f);
        vertices[4] = new Vector3(0, 0, width);
        // Example with height 10 and the default fadeFactor 0.05: this row sits at y = 0.5.
        vertices[5] = new Vector3(0, height * fadeFactor, -width);
        vertices[6] = new Vector3(0, height * fadeFactor, -width / 3.0f);
        vertices[7] = new Vector3(0, height * fadeFactor, 0);
        vertices[8] = new Vector3(0, height * fadeFactor, width / 3.0f);
        vertices[9] = new Vector3(0, height * fadeFactor, width);
        vertices[10] = new Vector3(0, height, -width);
        vertices[11] = new Vector3(0, height, -width / 3.0f);
        vertices[12] = new Vector3(0, height, 0);
        vertices[13] = new Vector3(0, height, width / 3.0f);
        vertices[14] = new Vector3(0, height, width);

        // U runs up the beam in the same fractions as the rows (0, fadeFactor, 1). V is the raw z
        // offset, so it spans -width to width rather than 0 to 1.
        Vector2[] uvs = new Vector2[15];
        uvs[0] = new Vector2(0, -width);
        uvs[1] = new Vector2(0, -width / 3.0f);
        uvs[2] = new Vector2(0, 0);
        uvs[3] = new Vector2(0, width / 3.0f);
        uvs[4] = new Vector2(0, width);
        uvs[5] = new Vector2(fadeFactor, -width);
        uvs[6] = new Vector2(fadeFactor, -width / 3.0f);
        uvs[7] = new Vector2(fadeFactor, 0);
        uvs[8] = new Vector2(fadeFactor, width / 3.0f);
        uvs[9] = new Vector2(fadeFactor, width);
        uvs[10] = new Vector2(1, -width);
        uvs[11] = new Vector2(1, -width / 3.0f);
        uvs[12] = new Vector2(1, 0);
        uvs[13] = new Vector2(1, width / 3.0f);
        uvs[14] = new Vector2(1, width);

        meshFilter.mesh.Clear();
        meshFilter.mesh.vertices = vertices;
        // Sixteen triangles: two per cell, across four column gaps in each of the two row bands.
        meshFilter.mesh.triangles = new int[]
            {
                0, 1, 5,
                1, 6, 5,

                1, 2, 6,
                2, 7, 6,

                2, 8, 7,
                2, 3, 8,

                3, 9, 8,
                3, 4, 9,

                5, 6, 10,
                6, 11, 10,

                6, 7, 11,
                7, 12, 11,

                7, 13, 12,
                7, 8, 13,

                8, 14, 13,
                8, 9, 14
            };
        meshFilter.mesh.uv = uvs;
        // The order matches the vertex indices. The bottom row 0–4 is clear. The middle row 5–9
        // has its inner three lerped from colour toward clear by progress, where 0 keeps full
        // colour and 1 is clear. The top row 10–14 is full colour in its inner three and clear at
        // the edges. Example with progress 0.5: vertex 7 gets every channel of primaryColor
        // halved, alpha included.
        meshFilter.mesh.colors = new Color[]
        {
            Color.clear,
            Color.clear,
            Color.clear,

            Color.clear,
            Color.clear,

            Color.clear,
            Color.Lerp(secondaryColor, Color.clear, progress),
            Color.Lerp(primaryColor, Color.clear, progress),
            Color.Lerp(secondaryColor, Color.clear, progress),
            Color.clear,

            Color.clear,

            secondaryColor,
            primaryColor,
            secondaryColor,

            Color.clear
        };
    }

    /// <summary>
    /// Uses the instance's waveMesh as the template, so a ProjectileManager must exist and have
    /// waveMesh assigned.
    /// </summary>
    public static void SetWaveMesh(ref MeshFilter meshFilter, Color primaryColor, Color secondaryColor, float widthMultiplier = 1f, float heightMultiplier = 1f)
    {
        SetMesh(ref meshFilter, Singleton<ProjectileManager>.Instance.waveMesh, primaryColor, secondaryColor, widthMultiplier, heightMultiplier);
    }

    /// <summary>
    /// Copies a template mesh, scales and recolours it, and writes the result into the target
    /// filter's mesh. Uvs are not copied, so after Clear the result has none.
    /// </summary>
    public static void SetMesh(ref MeshFilter meshFilter, Mesh referenceMesh, Color primaryColor, Color secondaryColor, float widthMultiplier = 1f, float heightMultiplier = 1f)
    {
        // Mesh.vertices returns a copy, so scaling this array leaves the template untouched.
        Vector3[] verts = referenceMesh.vertices;
        for (int i = 0; i < verts.Length; i++)
        {
            // x is kept as it is, y is scaled by widthMultiplier and z by heightMultiplier.
            verts[i] = new Vector3(verts[i].x, verts[i].y * widthMultiplier, verts[i].z * heightMultiplier);
        }

        Color[] colors = referenceMesh.colors;
        for (int j = 0; j < colors.Length; j++)
        {
            // Template colours act as a mask: their grayscale value picks the blend, with 0 giving
            // secondaryColor and 1 giving primaryColor. Example: a mid-grey template vertex
            // (grayscale 0.5) gets the halfway mix of the two.
            colors[j] = Color.Lerp(secondaryColor, primaryColor, colors[j].grayscale);
        }

        meshFilter.mesh.Clear();
        meshFilter.mesh.vertices = verts;
        // Triangles are taken from the template unchanged; only positions and colours differ.
        meshFilter.mesh.triangles = referenceMesh.triangles;
        meshFilter.mesh.colors = colors;
    }

    /// <summary>
    /// Four outline points around centre vertex 4 in the y–z plane: rear, +z side, front and -z
    /// side. The centre is primary and the outline secondary.
    /// </summary>
    public static void SetDiamondMesh(ref MeshFilter meshFilter, Color primaryColor, Color secondaryColor, float size = 1, float tailLength = 1)
    {
        // Mathf.Max keeps the rear point at least one size behind the centre, so a tailLength
        // below 1 still gives a plain diamond. Example with size 2: tailLength 3 puts the rear
        // point at y = -6, while tailLength 0.5 still gives y = -2.
        Vector3[] vertices = new Vector3[5]
        {
            new Vector3(0, -1 * size * Mathf.Max(tailLength, 1), 0),
            new Vector3(0, 0, 1 * size),
            new Vector3(0, 1 * size, 0),
            new Vector3(0, 0, -1 * size),
            new Vector3(0, 0, 0)
        };

        // Four fan triangles around vertex 4; the last one wraps from the -z point back to the
        // rear point.
        int[] triangles = new int[]
        {
            0, 1, 4,
            1, 2, 4,
            2, 3, 4,
            3, 0, 4,
        };

        Color[] colours = new Color[]
        {
            secondaryColor,
            secondaryColor,
            secondaryColor,
            secondaryColor,
            primaryColor,
        };

        meshFilter.mesh.Clear();
        meshFilter.mesh.vertices = vertices;
        meshFilter.mesh.triangles = triangles;
        meshFilter.mesh.colors = colours;
    }

    /// <summary>
    /// Six outline points around centre vertex 6, coloured and rear-stretched the same way as
    /// SetDiamondMesh.
    /// </summary>
    public static void SetHexMesh(ref MeshFilter meshFilter, Color primaryColor, Color secondaryColor, float size = 1, float tailLength = 1)
    {
        Vector3[] vertices = new Vector3[7];
        // cos 30° ≈ 0.866 sets how far the four side points reach sideways, and half of it (≈
        // 0.433) sets their forward and backward offset.
        float base1 = Mathf.Cos(30 * Mathf.Deg2Rad);

        // The rear point uses the same Mathf.Max floor as the diamond. Example with size 1 and
        // tailLength 2: the rear sits at y = -2, the side points at y ±0.433 and z ±0.866, and the
        // front at y = 1.
        vertices[0] = new Vector3(0, -1 * Mathf.Max(tailLength, 1), 0) * size;
        vertices[1] = new Vector3(0, -base1 / 2, base1) * size;
        vertices[2] = new Vector3(0, base1 / 2, base1) * size;
        vertices[3] = new Vector3(0, 1, 0) * size;
        vertices[4] = new Vector3(0, base1 / 2, -base1) * size;
        vertices[5] = new Vector3(0, -base1 / 2, -base1) * size;
        vertices[6] = new Vector3(0, 0, 0);

        int[] triangles = new int[]
        {
            0, 1, 6,
            1, 2, 6,
            2, 3, 6,
            3, 4, 6,
            4, 5, 6,
            5, 0, 6,
        };

        Color[] colours = new Color[]
        {
            secondaryColor,
            secondaryColor,
            secondaryColor,
            secondaryColor,
            secondaryColor,
            secondaryColor,
            primaryColor,
        };

        meshFilter.mesh.Clear();
        meshFilter.mesh.vertices = vertices;
        meshFilter.mesh.triangles = triangles;
        meshFilter.mesh.colors = colours;
    }

    /// <summary>
    /// Copies the template bulletGlowMeshes[meshIndex] and tints it. meshIndex must be valid for
    /// that array and for the colour cache filled in Awake, or the lookups throw
    /// IndexOutOfRangeException.
    /// </summary>
    public static void SetBulletGlowMesh(ref MeshFilter meshFilter, Color colour, int meshIndex = 0, float sizeMultiplier = 1)
    {
        // Unity's vertices, uv and triangles getters return copies, so scaling the vertices below
        // does not change the template.
        Vector3[] vertices = Singleton<ProjectileManager>.Instance.bulletGlowMeshes[meshIndex].vertices;
        Vector2[] uvs = Singleton<ProjectileManager>.Instance.bulletGlowMeshes[meshIndex].uv;

        int[] triangles = Singleton<ProjectileManager>.Instance.bulletGlowMeshes[meshIndex].triangles;

        Color[] colours = new Color[vertices.Length];

        for (int i = 0; i < colours.Length; i++)
        {
            // Scaling runs only when the multiplier differs from 1 by more than the tolerance of
            // Mathf.Approximately.
            if (!Mathf.Approximately(sizeMultiplier, 1))
            {
                vertices[i] = vertices[i] * sizeMultiplier;
            }

            if (i < vertices.Length)
            {
                // The colour is the tint times the cached template colour. For index 0 the cache
                // is white, so the result is exactly the tint; for other indices the template
                // shades it per vertex. Example: tint (1,0.5,0,1) times cached (0.5,0.5,0.5,1)
                // gives (0.5,0.25,0,1).
                colours[i] = colour * Singleton<ProjectileManager>.Instance.bulletGlowColours[meshIndex, i];
            }
            else
            {
                colours[i] = colour;
            }
        }

        meshFilter.mesh.Clear();
        meshFilter.mesh.vertices = vertices;
        meshFilter.mesh.triangles = triangles;
        meshFilter.mesh.uv = uvs;
        meshFilter.mesh.colors = colours;
    }

    /// <summary>
    /// A flat glow disc in the x–y plane, laid out like the teardrop rings. The inner ring has
    /// radius hardness*size and the outer ring radius size, with the same centre-fan and ring-strip
    /// triangles and the same primary, secondary and black colours.
    /// </summary>
    public static void SetProceduralBulletGlowMesh(ref MeshFilter meshFilter, Color primaryColor, Color secondaryColor, float size = 1, float hardness = 0.75f)
    {
        // Size is doubled first. The default size 1 then gives an outer radius of 2 and, with
        // hardness 0.75, an inner radius of 1.5.
        size *= 2;

        // Mesh
        Vector3[] vertices = new Vector3[33]
            {
            Vector3.zero,

            new Vector3(0, -1, 0) * hardness * size, // Main diamond
            new Vector3(0.383f, -0.923f, 0) * hardness * size,
            new Vector3(0.707f, -0.707f, 0) * hardness * size,
            new Vector3(0.923f, -0.383f, 0) * hardness * size,
            new Vector3(1, 0, 0) * hardness * size,
            new Vector3(0.923f, 0.383f, 0) * hardness * size,
            new Vector3(0.707f, 0.707f, 0) * hardness * size,
            new Vector3(0.383f, 0.923f, 0) * hardness * size,
            new Vector3(0, 1, 0) * hardness * size,
            new Vector3(-0.383f, 0.923f, 0) * hardness * size,
            new Vector3(-0.707f, 0.707f, 0) * hardness * size,
            new Vector3(-0.923f, 0.383f, 0) * hardness * size,
            new Vector3(-1, 0, 0) * hardness * size,
            new Vector3(-0.923f, -0.383f, 0) * hardness * size,
            new Vector3(-0.707f, -0.707f, 0) * hardness * size,
            new Vector3(-0.383f, -0.923f, 0) * hardness * size,

            new Vector3(0, -1, 0) * size, // Trim
            new Vector3(0.383f, -0.923f, 0) * size,
            new Vector3(0.707f, -0.707f, 0) * size,
            new Vector3(0.923f, -0.383f, 0) * size,
            new Vector3(1, 0, 0) * size,
            new Vector3(0.923f, 0.383f, 0) * size,
            new Vector3(0.707f, 0.707f, 0) * size,
            new Vector3(0.383f, 0.923f, 0) * size,
            new Vector3(0, 1, 0) * size,
            new Vector3(-0.383f, 0.923f, 0) * size,
            new Vector3(-0.707f, 0.707f, 0) * size,
            new Vector3(-0.923f, 0.383f, 0) * size,
            new Vector3(-1, 0, 0) * size,
            new Vector3(-0.923f, -0.383f, 0) * size,
            new Vector3(-0.707f, -0.707f, 0) * size,
            new Vector3(-0.383f, -0.923f, 0) * size,
            }; // 33 vertices

        // Uvs
        Vector2[] uvs = new Vector2[33];
        // The centre samples (0.5, 0.5) and every ring vertex samples (0.5, 1), so from centre to
        // rim the texture is read along the single line between those two points.
        uvs[0] = new Vector2(0.5f, 0.5f);
        for (int i = 1; i < uvs.Length; i++)
        {
            uvs[i] = new Vector2(0.5f, 1f);
        }

        // The same index list as SetTeardropBulletMesh, which relies on the identical numbering: 0
        // is the centre, 1–16 the inner ring and 17–32 the outer ring.
        int[] triangles = new int[]
            {
                0, 1, 2, // Main diamond
                0, 2, 3,
                0, 3, 4,
                0, 4, 5,
                0, 5, 6,
                0, 6, 7,
                0, 7, 8,
                0, 8, 9,
                0, 9, 10,
                0, 10, 11,
                0, 11, 12,
                0, 12, 13,
                0, 13, 14,
                0, 14, 15,
                0, 15, 16,
                0, 16, 1,

                1, 17, 2, // Trim
                17, 18, 2,
                2, 18, 3,
                18, 19, 3,
                3, 19, 4,
                19, 20, 4,
                4, 20, 5,
                20, 21, 5,
                5, 21, 6,
                21, 22, 6,
                6, 22, 7,
                22, 23, 7,
                7, 23, 8,
                23, 24, 8,
                8, 24, 9,
                24, 25, 9,
                9, 26, 10,
                9, 25, 26,
                10, 27, 11,
                10, 26, 27,
                11, 28, 12,
                11, 27, 28,
                12, 29, 13,
                12, 28, 29,
                13, 30, 14,
                13, 29, 30,
                14, 31, 15,
                14, 30, 31,
                15, 32, 16,
                15, 31, 32,
                16, 17, 1,
                16, 32, 17
            };

        // Colors
        Color[] colours = new Color[]
            {
                primaryColor,
                secondaryColor,
                secondaryColor,
                secondaryColor,
                secondaryColor,
                secondaryColor,
                secondaryColor,
                secondaryColor,
                secondaryColor,
                secondaryColor,
                secondaryColor,
                secondaryColor,
                secondaryColor,
                secondaryColor,
                secondaryColor,
                secondaryColor,
                secondaryColor,

                Color.black,
                Color.black,
                Color.black,
                Color.black,
                Color.black,
                Color.black,
                Color.black,
                Color.black,
                Color.black,
                Color.black,
                Color.black,
                Color.black,
                Color.black,
                Color.black,
                Color.black,
                Color.black,
            };

        meshFilter.mesh.Clear();
        meshFilter.mesh.vertices = vertices;
        meshFilter.mesh.uv = uvs;
        meshFilter.mesh.triangles = triangles;
        meshFilter.mesh.colors = colours;
    }

    /// <summary>
    /// A unit quad centred on the origin in the x–y plane, with full 0–1 uvs and one flat vertex
    /// colour.
    /// </summary>
    public static void SetQuadMesh(ref MeshFilter meshFilter, Color colour)
    {
        Vector3[] vertices = new Vector3[4];
        // Corners run bottom-left, top-left, top-right, bottom-right, and the uvs below follow the
        // same order.
        vertices[0] = new Vector3(-0.5f, -0.5f, 0);
        vertices[1] = new Vector3(-0.5f, 0.5f, 0);
        vertices[2] = new Vector3(0.5f, 0.5f, 0);
        vertices[3] = new Vector3(0.5f, -0.5f, 0);

        Vector2[] uvs = new Vector2[4];
        uvs[0] = new Vector2(0, 0);
        uvs[1] = new Vector2(0, 1);
        uvs[2] = new Vector2(1, 1);
        uvs[3] = new Vector2(1, 0);

        meshFilter.mesh.Clear();
        meshFilter.mesh.vertices = vertices;
        // Two triangles sharing the diagonal from vertex 0 to vertex 2.
        meshFilter.mesh.triangles = new int[]
        {
            0, 1, 2,
            0, 2, 3
        };
        meshFilter.mesh.uv = uvs;
        meshFilter.mesh.colors = new Color[] { colour, colour, colour, colour };
    }

    /// <summary>
    /// Overload that uses white as the vertex colour.
    /// </summary>
    public static void SetQuadMesh(ref MeshFilter meshFilter)
    {
        SetQuadMesh(ref meshFilter, Color.white);
    }

    /// <summary>
    /// A flat strip in the y–z plane from y = 0 to y = length, three vertices wide: edges at z =
    /// ±width/2 and a centre line. Colour runs from secondary at the edges to primary along the
    /// centre.
    /// </summary>
    public static void SetBeamMesh(ref MeshFilter meshFilter, Color primaryColor, Color secondaryColor, float length, float width = 1)
    {
        Vector3[] vertices = new Vector3[6]
            {
                new Vector3(0, 0, -width/2),
                new Vector3(0, 0, 0),
                new Vector3(0, 0, width/2),

                new Vector3(0, length, -width/2),
                new Vector3(0, length, 0),
                new Vector3(0, length, width/2)
            };

        // Two quads, one on each side of the centre line.
        int[] triangles = new int[]
            {
                0, 1, 4,
                0, 4, 3,
                1, 2, 5,
                1, 5, 4
            };

        Color[] colours = new Color[]
            {
                secondaryColor, primaryColor, secondaryColor,
                secondaryColor, primaryColor, secondaryColor
            };

        // U is fixed at 0.5 and V runs 1, 0.5, 0 across the width, so the texture is read along
        // one vertical line that matches the edge–centre–edge layout.
        Vector2[] uvs = new Vector2[6];
        uvs[0] = new Vector2(0.5f, 1);
        uvs[1] = new Vector2(0.5f, 0.5f);
        uvs[2] = new Vector2(0.5f, 0);
        uvs[3] = new Vector2(0.5f, 1);
        uvs[4] = new Vector2(0.5f, 0.5f);
        uvs[5] = new Vector2(0.5f, 0);

        meshFilter.mesh.Clear();
        meshFilter.mesh.vertices = vertices;
        meshFilter.mesh.triangles = triangles;
        meshFilter.mesh.uv = uvs;
        meshFilter.mesh.colors = colours;
    }

    /// <summary>
    /// The same three-column strip, laid in the x–y plane. Vertices 6 and 7 sit at y = -width/2
    /// below the base and add three triangles that close the start of the beam.
    /// </summary>
    public static void SetBeamGlowMesh(ref MeshFilter meshFilter, Color primaryColor, Color secondaryColor, float length, float width = 1)
    {
        Vector3[] vertices = new Vector3[8]
            {
                new Vector3(-width/2, 0, 0),
                new Vector3(0, 0, 0),
                new Vector3(width/2, 0, 0),
                new Vector3(-width/2, length, 0),
                new Vector3(0, length, 0),
                new Vector3(width/2, length, 0),
                new Vector3(-width/2, -width/2, 0),
                new Vector3(width/2, -width/2, 0)
            };

        // The first four triangles are the two side quads; the last three fan from the two lower
        // corners to base vertices 0, 1 and 2.
        int[] triangles = new int[]
            {
                0, 1, 4,
                0, 4, 3,
                1, 2, 5,
                1, 5, 4,
                6, 1, 0,
                6, 7, 1,
                7, 2, 1
            };

        Color[] colours = new Color[]
            {
                secondaryColor, primaryColor, secondaryColor,
                secondaryColor, primaryColor, secondaryColor,
                secondaryColor, secondaryColor
            };

        // The extra corners take U = 0 while the strip keeps U = 0.5, so the closing piece reads a
        // different texture column from the strip.
        Vector2[] uvs = new Vector2[8];
        uvs[0] = new Vector2(0.5f, 1);
        uvs[1] = new Vector2(0.5f, 0.5f);
        uvs[2] = new Vector2(0.5f, 0);
        uvs[3] = new Vector2(0.5f, 1);
        uvs[4] = new Vector2(0.5f, 0.5f);
        uvs[5] = new Vector2(0.5f, 0);
        uvs[6] = new Vector2(0, 1);
        uvs[7] = new Vector2(0, 0);

        meshFilter.mesh.Clear();
        meshFilter.mesh.vertices = vertices;
        meshFilter.mesh.triangles = triangles;
        meshFilter.mesh.uv = uvs;
        meshFilter.mesh.colors = colours;
    }

    /// <summary>
    /// Builds a ribbon of segmentCount+1 rows of five vertices along +y. Each row is shifted
    /// sideways in z by a cosine wave and narrowed at the wave's peaks and troughs, and time moves
    /// the wave along the beam.
    /// </summary>
    public static void SetSineBeamMesh(ref MeshFilter meshFilter, Color primaryColor, Color secondaryColor, float length, float amplitude, float frequency, float time, float width = 1, int segmentCount = 16)
    {
        // Negative counts become 0. With 0, progress below is 0/0, which is NaN in float
        // arithmetic, and the triangle array is empty, so no triangle is drawn.
        segmentCount = Mathf.Max(segmentCount, 0);

        // Five vertices per row: outer edge, inner edge, centre, inner edge, outer edge.
        Vector3[] vertices = new Vector3[(segmentCount + 1) * 5];
        int trisPerSegment = 6 * 4;

        // Example: the default 16 segments give 85 vertices and 384 ints, which is 128 triangles.
        int[] triangles = new int[segmentCount * trisPerSegment];// 4 verts per segment, 6 verts per quad, 2 tris per quad
        Vector2[] uvs = new Vector2[vertices.Length];
        Color[] colours = new Color[vertices.Length];

        // Fill arrays
        int index = 0;
        float progress = 0;
        float sine = 0;
        float localHeight = 1;
        // theta is the phase within the current cycle, measured in cycles: time modulo the period
        // 1/frequency, times frequency. Example with frequency 2 and time 1.3: the period is 0.5,
        // 1.3 % 0.5 = 0.3, so theta = 0.6.
        float theta = (time % (1 / frequency)) * frequency;
        float widthMult = 1;
        int tris = 0;
        for (int i = 0; i <= segmentCount; i++)
        {
            index = i * 5;
            // Progress along the beam, from 0 at the base row to 1 at the tip row.
            progress = (float)i / (float)segmentCount;

            // Adding π/2 turns the sine into a cosine, so with theta 0 the base row sits on a
            // crest (sine 1). progress*frequency adds that many cycles over the full length.
            sine = Mathf.Sin((theta + progress * frequency) * 2 * Mathf.PI + Mathf.PI / 2);
            localHeight = sine * amplitude;
            // Mathf.Lerp clamps its t and |sine| is at most 1, so widthMult runs from 1 where the
            // wave crosses zero down to 0.5 at a crest or trough. Example: sine 0.6 gives
            // widthMult 0.7.
            widthMult = Mathf.Lerp(1f, 0.5f, Mathf.Abs(sine));
            // The row centre is offset by width*sine*amplitude, and the five vertices sit at -1,
            // -1/3, 0, 1/3 and 1 times width*widthMult around it. Example with width 1, amplitude
            // 0.5 and sine 1: the centre is at z = 0.5 and widthMult is 0.5, so the row spans z =
            // 0 to 1.
            vertices[index]     = new Vector3(0, length * progress, width * localHeight - width * widthMult);
            vertices[index + 1] = new Vector3(0, length * progress, width * localHeight - (width / 3) * widthMult);
            vertices[index + 2] = new Vector3(0, length * progress, width * localHeight - 0 * widthMult);
            vertices[index + 3] = new Vector3(0, length * progress, width * localHeight + (width / 3) * widthMult);
            vertices[index + 4] = new Vector3(0, length * progress, width * localHeight + width * widthMult);

            colours[index]      = Color.clear;
            // Narrower rows fade. The inner edges lerp from clear toward secondary by widthMult,
            // and the centre lerps from secondary toward primary. Since widthMult never drops
            // below 0.5, the inner edges keep at least half of secondary and the centre is at
            // least halfway to primary.
            colours[index + 1]  = Color.Lerp(Color.clear, secondaryColor, widthMult);
            colours[index + 2]  = Color.Lerp(secondaryColor, primaryColor, widthMult);
            colours[index + 3]  = Color.Lerp(Color.clear, secondaryColor, widthMult);
            colours[index + 4]  = Color.clear;

            // progress is reused here as the fixed U coordinate 0.5. It is recomputed at the top
            // of the next iteration, so the geometry is not affected.
            progress = 0.5f;
            // V values 0, 1/3, 1/2, 2/3 and 1 match the relative positions of the five vertices
            // across the row's width.
            uvs[index] =       new Vector2(progress, 0);
            uvs[index + 1] =   new Vector2(progress, 0.3333333f);
            uvs[index + 2] =   new Vector2(progress, 0.5f);
            uvs[index + 3] =   new Vector2(progress, 0.6666667f);
            uvs[index + 4] =   new Vector2(progress, 1);

            // Add 4 tris
            if (i < segmentCount)
            {
                // Each segment joins row i (index to index+4) to row i+1 (index+5 to index+9) with
                // two triangles per column gap. Utility.SetMeshTriangle receives the three indices
                // plus the triangle array and the running tris position by ref.
                Utility.SetMeshTriangle(index + 0, index + 1, index + 5, ref triangles, ref tris);
                Utility.SetMeshTriangle(index + 1, index + 6, index + 5, ref triangles, ref tris);

                Utility.SetMeshTriangle(index + 1, index + 2, index + 6, ref triangles, ref tris);
                Utility.SetMeshTriangle(index + 2, index + 7, index + 6, ref triangles, ref tris);

                Utility.SetMeshTriangle(index + 2, index + 8, index + 7, ref triangles, ref tris);
                Utility.SetMeshTriangle(index + 2, index + 3, index + 8, ref triangles, ref tris);

                Utility.SetMeshTriangle(index + 3, index + 9, index + 8, ref triangles, ref tris);
                Utility.SetMeshTriangle(index + 3, index + 4, index + 9, ref triangles, ref tris);
            }
        }

        // Assign arrays
        meshFilter.mesh.Clear();
        meshFilter.mesh.vertices = vertices;
        meshFilter.mesh.triangles = triangles;
        meshFilter.mesh.uv = uvs;
        meshFilter.mesh.colors = colours;
    }

    /// <summary>
    /// The same five-wide ribbon as SetSineBeamMesh, but the sideways offset comes from an
    /// AnimationCurve sampled over one cycle. With flip set, alternate rows mirror that offset.
    /// </summary>
    public static void SetCurveBeamMesh(ref MeshFilter meshFilter, Color primaryColor, Color secondaryColor, float length, float amplitude, float frequency, float time, AnimationCurve curve, float width = 1, int segmentCount = 16, bool flip = true)
    {
        segmentCount = Mathf.Max(segmentCount, 0);

        Vector3[] vertices  = new Vector3[(segmentCount + 1) * 5];
        int trisPerSegment = 6 * 4;

        int[] triangles =   new int[segmentCount * trisPerSegment];// 4 verts per segment, 6 verts per quad, 2 tris per quad
        Vector2[] uvs =     new Vector2[vertices.Length];
        Color[] colours =   new Color[vertices.Length];

        // Fill arrays
        int index = 0;
        float progress = 0;
        float sine = 0;
        float localHeight = 1;
        float theta = (time % (1 / frequency)) * frequency;
        float widthMult = 1;
        float flipMult = 1;

        int tris = 0;

        for (int i = 0; i <= segmentCount; i++)
        {
            index = i * 5;
            progress = (float)i / (float)segmentCount;

            // The sample point is the phase modulo 1, so for non-negative time the curve is read
            // over its 0–1 range. Curve values beyond ±1 still widen the offset, but widthMult
            // bottoms out at 0.5 because Lerp clamps.
            sine = curve.Evaluate((theta + progress * frequency) % 1);
            localHeight = sine * amplitude;
            widthMult = Mathf.Lerp(1f, 0.5f, Mathf.Abs(sine));

            // i % 2 is converted to float for Mathf.Approximately, and odd rows get flipMult -1.
            // Example with flip, amplitude 1 and width 1: a row whose curve value is 0.4 is
            // centred at z = 0.4 if even and z = -0.4 if odd.
            if (flip && !Mathf.Approximately(i % 2, 0))
            {
                flipMult = -1;
            }
            else
            {
                flipMult = 1;
            }

            vertices[index] = new Vector3(0, length * progress, width * localHeight * flipMult - width * widthMult);
            vertices[index + 1] = new Vector3(0, length * progress, width * localHeight * flipMult - (width / 3) * widthMult);
            vertices[index + 2] = new Vector3(0, length * progress, width * localHeight * flipMult - 0 * widthMult);
            vertices[index + 3] = new Vector3(0, length * progress, width * localHeight * flipMult + (width / 3) * widthMult);
            vertices[index + 4] = new Vector3(0, length * progress, width * localHeight * flipMult + width * widthMult);

            colours[index] = Color.clear;
            colours[index + 1] = Color.Lerp(Color.clear, secondaryColor, widthMult);
            colours[index + 2] = Color.Lerp(secondaryColor, primaryColor, widthMult);
            colours[index + 3] = Color.Lerp(Color.clear, secondaryColor, widthMult);
            colours[index + 4] = Color.clear;

            progress = 0.5f;
            uvs[index] = new Vector2(progress, 0);
            uvs[index + 1] = new Vector2(progress, 0.3333333f);
            uvs[index + 2] = new Vector2(progress, 0.5f);
            uvs[index + 3] = new Vector2(progress, 0.6666667f);
            uvs[index + 4] = new Vector2(progress, 1);

            // Add 4 tris
            if (i < segmentCount)
            {
                Utility.SetMeshTriangle(index + 0, index + 1, index + 5, ref triangles, ref tris);
                Utility.SetMeshTriangle(index + 1, index + 6, index + 5, ref triangles, ref tris);

                Utility.SetMeshTriangle(index + 1, index + 2, index + 6, ref triangles, ref tris);
                Utility.SetMeshTriangle(index + 2, index + 7, index + 6, ref triangles, ref tris);

                Utility.SetMeshTriangle(index + 2, index + 8, index + 7, ref triangles, ref tris);
                Utility.SetMeshTriangle(index + 2, index + 3, index + 8, ref triangles, ref tris);

                Utility.SetMeshTriangle(index + 3, index + 9, index + 8, ref triangles, ref tris);
                Utility.SetMeshTriangle(index + 3, index + 4, index + 9, ref triangles, ref tris);
            }
        }

        meshFilter.mesh.Clear();
        meshFilter.mesh.vertices = vertices;
        meshFilter.mesh.triangles = triangles;
        meshFilter.mesh.uv = uvs;
        meshFilter.mesh.colors = colours;
    }

    /// <summary>
    /// The curve ribbon of SetCurveBeamMesh, plus two eight-vertex fans that close its ends. One is
    /// centred just behind the base row and one just beyond the tip row, each with a half-circle
    /// arc of radius width*widthMult.
    /// </summary>
    public static void SetBadlyCappedCurveBeamMesh(ref MeshFilter meshFilter, Color primaryColor, Color secondaryColor, float length, float amplitude, float frequency, float time, AnimationCurve curve, float width = 1, int segmentCount = 16, bool flip = true)
    {
        segmentCount = Mathf.Max(segmentCount, 0);

        // 16 extra vertices: 8 for the start fan (centre plus seven arc points) and 8 for the end
        // fan. Example with 16 segments: ribbon 0–84, start fan 85–92, end fan 93–100.
        Vector3[] vertices = new Vector3[(segmentCount + 1) * 5 + 16];
        int trisPerSegment = 6 * 4;

        int[] triangles = new int[segmentCount * trisPerSegment + 216];// 4 verts per segment, 6 verts per quad, 2 tris per quad
        Vector2[] uvs = new Vector2[vertices.Length];
        Color[] colours = new Color[vertices.Length];

        // Fill arrays
        int index = 0;
        float progress = 0;
        float sine = 0;
        float localHeight = 1;
        float theta = (time % (1 / frequency)) * frequency;
        float widthMult = 1;
        float flipMult = 1;
        float extraVert = 0;
        float localWidth = 1;
        int tris = 0;
        for (int i = 0; i <= segmentCount; i++)
        {
            index = i * 5;
            progress = (float)i / (float)segmentCount;

            sine = curve.Evaluate((theta + progress * frequency) % 1);
            localHeight = sine * amplitude;
            widthMult = Mathf.Lerp(1f, 0.5f, Mathf.Abs(sine));

            if (flip && !Mathf.Approximately(i % 2, 0)) { flipMult = -1; }
            else { flipMult = 1; }
            localWidth = width * localHeight * flipMult;

            vertices[index] = new Vector3(0, length * progress, localWidth - width * widthMult);
            vertices[index + 1] = new Vector3(0, length * progress, localWidth - (width / 3) * widthMult);
            vertices[index + 2] = new Vector3(0, length * progress, localWidth - 0 * widthMult);
            vertices[index + 3] = new Vector3(0, length * progress, localWidth + (width / 3) * widthMult);
            vertices[index + 4] = new Vector3(0, length * progress, localWidth + width * widthMult);

            colours[index] = Color.clear;
            colours[index + 1] = Color.Lerp(Color.clear, secondaryColor, widthMult);
            colours[index + 2] = Color.Lerp(secondaryColor, primaryColor, widthMult);
            colours[index + 3] = Color.Lerp(Color.clear, secondaryColor, widthMult);
            colours[index + 4] = Color.clear;

            progress = 0.5f;
            uvs[index] = new Vector2(progress, 0);
            uvs[index + 1] = new Vector2(progress, 0.3333333f);
            uvs[index + 2] = new Vector2(progress, 0.5f);
            uvs[index + 3] = new Vector2(progress, 0.6666667f);
            uvs[index + 4] = new Vector2(progress, 1);

            // Add 4 tris
            if (i < segmentCount)
            {
                Utility.SetMeshTriangle(index + 0, index + 1, index + 5, ref triangles, ref tris);
                Utility.SetMeshTriangle(index + 1, index + 6, index + 5, ref triangles, ref tris);

                Utility.SetMeshTriangle(index + 1, index + 2, index + 6, ref triangles, ref tris);
                Utility.SetMeshTriangle(index + 2, index + 7, index + 6, ref triangles, ref tris);

                Utility.SetMeshTriangle(index + 2, index + 8, index + 7, ref triangles, ref tris);
                Utility.SetMeshTriangle(index + 2, index + 3, index + 8, ref triangles, ref tris);

                Utility.SetMeshTriangle(index + 3, index + 9, index + 8, ref triangles, ref tris);
                Utility.SetMeshTriangle(index + 3, index + 4, index + 9, ref triangles, ref tris);
            }
        }

        // The start fan samples the curve at the base phase theta, the same sample as row 0.
        sine = curve.Evaluate(theta % 1);
        localHeight = sine * amplitude;
        widthMult = Mathf.Lerp(1f, 0.5f, Mathf.Abs(sine));
        extraVert = width * widthMult;
        // With flip set, the start fan takes flipMult -1 regardless of row parity; without flip it
        // uses +1.
        if (flip) { flipMult = -1; }
        else { flipMult = 1; }
        localWidth = width * localHeight * flipMult;
        index = (segmentCount + 1) * 5;

        // The fan centre sits width/3*widthMult behind the base. The seven arc points lie on a
        // half circle of radius extraVert behind y = 0, running from the -z side through y =
        // -extraVert to the +z side, centred on the row's z offset.
        vertices[index] = new Vector3(0, -(width / 3 * widthMult), localWidth);
        vertices[index + 1] = new Vector3(0, -extraVert * 0.383f, localWidth - extraVert * 0.923f);
        vertices[index + 2] = new Vector3(0, -extraVert * 0.707f, localWidth - extraVert * 0.707f);
        vertices[index + 3] = new Vector3(0, -extraVert * 0.923f, localWidth - extraVert * 0.383f);
        vertices[index + 4] = new Vector3(0, -extraVert, localWidth);
        vertices[index + 5] = new Vector3(0, -extraVert * 0.923f, localWidth + extraVert * 0.383f);
        vertices[index + 6] = new Vector3(0, -extraVert * 0.707f, localWidth + extraVert * 0.707f);
        vertices[index + 7] = new Vector3(0, -extraVert * 0.383f, localWidth + extraVert * 0.923f);

        // The end fan samples the curve at theta + frequency, the phase of the tip row at progress
        // 1, and keeps the flipMult set above. extraVert is not recomputed, so the end arc uses
        // the start fan's radius.
        sine = curve.Evaluate((theta + frequency) % 1);
        localHeight = sine * amplitude;
        widthMult = Mathf.Lerp(1f, 0.5f, Mathf.Abs(sine));
        localWidth = width * localHeight * flipMult;

        // Mirror of the start fan, placed beyond y = length.
        vertices[index + 8] = new Vector3(0, length + width / 3 * widthMult, localWidth);
        vertices[index + 9] = new Vector3(0, length + extraVert * 0.383f, localWidth - extraVert * 0.923f);
        vertices[index + 10] = new Vector3(0, length + extraVert * 0.707f, localWidth - extraVert * 0.707f);
        vertices[index + 11] = new Vector3(0, length + extraVert * 0.923f, localWidth - extraVert * 0.383f);
        vertices[index + 12] = new Vector3(0, length + extraVert, localWidth);
        vertices[index + 13] = new Vector3(0, length + extraVert * 0.923f, localWidth + extraVert * 0.383f);
        vertices[index + 14] = new Vector3(0, length + extraVert * 0.707f, localWidth + extraVert * 0.707f);
        vertices[index + 15] = new Vector3(0, length + extraVert * 0.383f, localWidth + extraVert * 0.923f);

        // Start fan uvs lie in the left third of the texture and end fan uvs in the right third.
        // The centres are at U 0.333 and 0.667 with V 0.5, and the arc points lie on a circle of
        // radius 0.5 around (0.5, 0.5).
        uvs[index] = new Vector2(0.333f, 0.5f);
        uvs[index + 1] = new Vector2(0.309f, 0.038f);
        uvs[index + 2] = new Vector2(0.146f, 0.146f);
        uvs[index + 3] = new Vector2(0.038f, 0.309f);
        uvs[index + 4] = new Vector2(0, 0.5f);
        uvs[index + 5] = new Vector2(0.038f, 0.691f);
        uvs[index + 6] = new Vector2(0.146f, 0.854f);
        uvs[index + 7] = new Vector2(0.309f, 0.962f);

        uvs[index + 8] = new Vector2(0.667f, 0.5f);
        uvs[index + 9] = new Vector2(0.691f, 0.038f);
        uvs[index + 10] = new Vector2(0.854f, 0.146f);
        uvs[index + 11] = new Vector2(0.962f, 0.309f);
        uvs[index + 12] = new Vector2(1f, 0.5f);
        uvs[index + 13] = new Vector2(0.962f, 0.691f);
        uvs[index + 14] = new Vector2(0.854f, 0.854f);
        uvs[index + 15] = new Vector2(0.691f, 0.962f);

        // Fan centres take the lerped secondary colour while their arcs are clear, so each end
        // fades toward its rim. widthMult at this point is the tip sample's value, used for both
        // centres.
        colours[index] = Color.Lerp(Color.clear, secondaryColor, widthMult);
        colours[index + 1] = Color.clear;
        colours[index + 2] = Color.clear;
        colours[index + 3] = Color.clear;
        colours[index + 4] = Color.clear;
        colours[index + 5] = Color.clear;
        colours[index + 6] = Color.clear;
        colours[index + 7] = Color.clear;

        colours[index + 8] = Color.Lerp(Color.clear, secondaryColor, widthMult);
        colours[index + 9] = Color.clear;
        colours[index + 10] = Color.clear;
        colours[index + 11] = Color.clear;
        colours[index + 12] = Color.clear;
        colours[index + 13] = Color.clear;
        colours[index + 14] = Color.clear;
        colours[index + 15] = Color.clear;

        // Left end
        Utility.SetMeshTriangle(2, 1, index, ref triangles, ref tris);
        // The left end joins row 0's columns 1–3 to the start fan centre, then fans the arc points
        // against columns 0, 1, 3 and 4 so the ribbon edge meets the half circle.
        Utility.SetMeshTriangle(2, index, 3, ref triangles, ref tris);

        Utility.SetMeshTriangle(0, index + 1, 1, ref triangles, ref tris);
        Utility.SetMeshTriangle(index + 2, 1, index + 1, ref triangles, ref tris);
        Utility.SetMeshTriangle(index + 2, index, 1, ref triangles, ref tris);
        Utility.SetMeshTriangle(index + 3, index, index + 2, ref triangles, ref tris);
        Utility.SetMeshTriangle(index + 4, index, index + 3, ref triangles, ref tris);
        Utility.SetMeshTriangle(index + 4, index + 5, index, ref triangles, ref tris);
        Utility.SetMeshTriangle(index + 5, index + 6, index, ref triangles, ref tris);
        Utility.SetMeshTriangle(index + 6, 3, index, ref triangles, ref tris);
        Utility.SetMeshTriangle(index + 6, index + 7, 3, ref triangles, ref tris);
        Utility.SetMeshTriangle(index + 7, 4, 3, ref triangles, ref tris);

        // index now points at the end fan centre, and subtracting 13 down to 9 reaches columns 0–4
        // of the last ribbon row. Example with 16 segments: index is 93, and 93 - 13 = 80 is row
        // 16, column 0.
        index += 8;

        // Right end
        Utility.SetMeshTriangle(index - 11, index - 12, index, ref triangles, ref tris);
        // The same pattern as the left end, with the last row's columns in place of row 0's.
        Utility.SetMeshTriangle(index - 11, index, index - 10, ref triangles, ref tris);

        Utility.SetMeshTriangle(index - 13, index + 1, index - 12, ref triangles, ref tris);
        Utility.SetMeshTriangle(index + 2, index - 12, index + 1, ref triangles, ref tris);
        Utility.SetMeshTriangle(index + 2, index, index - 12, ref triangles, ref tris);
        Utility.SetMeshTriangle(index + 3, index, index + 2, ref triangles, ref tris);
        Utility.SetMeshTriangle(index + 4, index, index + 3, ref triangles, ref tris);
        Utility.SetMeshTriangle(index + 4, index + 5, index, ref triangles, ref tris);
        Utility.SetMeshTriangle(index + 5, index + 6, index, ref triangles, ref tris);
        Utility.SetMeshTriangle(index + 6, index - 10, index, ref triangles, ref tris);
        Utility.SetMeshTriangle(index + 6, index + 7, index - 10, ref triangles, ref tris);
        Utility.SetMeshTriangle(index + 7, index - 9, index - 10, ref triangles, ref tris);

        meshFilter.mesh.Clear();
        meshFilter.mesh.vertices = vertices;
        meshFilter.mesh.triangles = triangles;
        meshFilter.mesh.uv = uvs;
        meshFilter.mesh.colors = colours;
    }

    /// <summary>
    /// A curve ribbon with round end caps. Each end gets an inner half circle of radius
    /// width/3*widthMult, fanned around the ribbon's centre vertex, and an outer half circle of
    /// radius width*widthMult joined to it as a band.
    /// </summary>
    public static void SetCircleCappedCurveBeamMesh(ref MeshFilter meshFilter, Color primaryColor, Color secondaryColor, float length, float amplitude, float frequency, float time, AnimationCurve curve, float width = 1, int layers = 16, bool doBillboarding = true)
    {
        // layers supplies the segment count, with negatives becoming 0, and doBillboarding
        // supplies the flip flag; the ribbon code that follows matches
        // SetBadlyCappedCurveBeamMesh.
        int segmentCount = Mathf.Max(layers, 0); bool flip = doBillboarding;

        // 28 extra vertices: seven inner and seven outer arc points per end. Example with 16
        // layers: ribbon 0–84, start arcs 85–98, end arcs 99–112.
        Vector3[] vertices = new Vector3[(segmentCount + 1) * 5 + 16 + 12];
        int trisPerSegment = 6 * 4;

        // 144 extra ints hold the 48 cap triangles written below, 24 per end. With the default 16
        // layers the array holds 384 + 144 = 528 ints.
        int[] triangles = new int[segmentCount * trisPerSegment + 12 * 12];// 4 verts per segment, 6 verts per quad, 2 tris per quad
        Vector2[] uvs = new Vector2[vertices.Length];
        Color[] colours = new Color[vertices.Length];

        // Fill arrays
        int index = 0;
        float progress = 0;
        float sine = 0;
        float localHeight = 1;
        float theta = (time % (1 / frequency)) * frequency;
        float widthMult = 1;
        float flipMult = 1;
        float extraVert = 0;
        float localWidth = 1;
        int tris = 0;
        for (int i = 0; i <= segmentCount; i++)
        {
            index = i * 5;
            progress = (float)i / (float)segmentCount;

            sine = curve.Evaluate((theta + progress * frequency) % 1);
            localHeight = sine * amplitude;
            widthMult = Mathf.Lerp(1f, 0.5f, Mathf.Abs(sine));

            if (flip && !Mathf.Approximately(i % 2, 0)) { flipMult = -1; }
            else { flipMult = 1; }
            localWidth = width * localHeight * flipMult;

            vertices[index] = new Vector3(0, length * progress, localWidth - width * widthMult);
            vertices[index + 1] = new Vector3(0, length * progress, localWidth - (width / 3) * widthMult);
            vertices[index + 2] = new Vector3(0, length * progress, localWidth - 0 * widthMult);
            vertices[index + 3] = new Vector3(0, length * progress, localWidth + (width / 3) * widthMult);
            vertices[index + 4] = new Vector3(0, length * progress, localWidth + width * widthMult);

            colours[index] = Color.clear;
            colours[index + 1] = Color.Lerp(Color.clear, secondaryColor, widthMult);
            colours[index + 2] = Color.Lerp(secondaryColor, primaryColor, widthMult);
            colours[index + 3] = Color.Lerp(Color.clear, secondaryColor, widthMult);
            colours[index + 4] = Color.clear;

            progress = 0.5f;
            uvs[index] = new Vector2(progress, 0);
            uvs[index + 1] = new Vector2(progress, 0.3333333f);
            uvs[index + 2] = new Vector2(progress, 0.5f);
            uvs[index + 3] = new Vector2(progress, 0.6666667f);
            uvs[index + 4] = new Vector2(progress, 1);

            // Add 4 tris
            if (i < segmentCount)
            {
                Utility.SetMeshTriangle(index + 0, index + 1, index + 5, ref triangles, ref tris);
                Utility.SetMeshTriangle(index + 1, index + 6, index + 5, ref triangles, ref tris);

                Utility.SetMeshTriangle(index + 1, index + 2, index + 6, ref triangles, ref tris);
                Utility.SetMeshTriangle(index + 2, index + 7, index + 6, ref triangles, ref tris);

                Utility.SetMeshTriangle(index + 2, index + 8, index + 7, ref triangles, ref tris);
                Utility.SetMeshTriangle(index + 2, index + 3, index + 8, ref triangles, ref tris);

                Utility.SetMeshTriangle(index + 3, index + 9, index + 8, ref triangles, ref tris);
                Utility.SetMeshTriangle(index + 3, index + 4, index + 9, ref triangles, ref tris);
            }
        }


        // The start cap samples the base phase, and flipMult is -1 whenever flip is set.
        sine = curve.Evaluate(theta % 1);
        localHeight = sine * amplitude;
        widthMult = Mathf.Lerp(1f, 0.5f, Mathf.Abs(sine));
        if (flip) { flipMult = -1; }
        else { flipMult = 1; }
        localWidth = width * localHeight * flipMult;
        index = (segmentCount + 1) * 5;

        // The inner arc radius equals the distance of columns 1 and 3 from the centre column.
        extraVert = width / 3 * widthMult;
        vertices[index] = new Vector3(0, -extraVert * 0.383f, localWidth - extraVert * 0.923f);
        vertices[index + 1] = new Vector3(0, -extraVert * 0.707f, localWidth - extraVert * 0.707f);
        vertices[index + 2] = new Vector3(0, -extraVert * 0.923f, localWidth - extraVert * 0.383f);
        vertices[index + 3] = new Vector3(0, -extraVert, localWidth);
        vertices[index + 4] = new Vector3(0, -extraVert * 0.923f, localWidth + extraVert * 0.383f);
        vertices[index + 5] = new Vector3(0, -extraVert * 0.707f, localWidth + extraVert * 0.707f);
        vertices[index + 6] = new Vector3(0, -extraVert * 0.383f, localWidth + extraVert * 0.923f);

        // The outer arc radius equals the distance of columns 0 and 4 from the centre column.
        extraVert = width * widthMult;

        vertices[index + 7] = new Vector3(0, -extraVert * 0.383f, localWidth - extraVert * 0.923f);
        vertices[index + 8] = new Vector3(0, -extraVert * 0.707f, localWidth - extraVert * 0.707f);
        vertices[index + 9] = new Vector3(0, -extraVert * 0.923f, localWidth - extraVert * 0.383f);
        vertices[index + 10] = new Vector3(0, -extraVert, localWidth);
        vertices[index + 11] = new Vector3(0, -extraVert * 0.923f, localWidth + extraVert * 0.383f);
        vertices[index + 12] = new Vector3(0, -extraVert * 0.707f, localWidth + extraVert * 0.707f);
        vertices[index + 13] = new Vector3(0, -extraVert * 0.383f, localWidth + extraVert * 0.923f);

        // The end cap samples the tip phase and reuses flipMult from the start cap.
        sine = curve.Evaluate((theta + frequency) % 1);
        localHeight = sine * amplitude;
        widthMult = Mathf.Lerp(1f, 0.5f, Mathf.Abs(sine));
        localWidth = width * localHeight * flipMult;

        extraVert = width / 3 * widthMult;

        vertices[index + 14] = new Vector3(0, length + extraVert * 0.383f, localWidth - extraVert * 0.923f);
        vertices[index + 15] = new Vector3(0, length + extraVert * 0.707f, localWidth - extraVert * 0.707f);
        vertices[index + 16] = new Vector3(0, length + extraVert * 0.923f, localWidth - extraVert * 0.383f);
        vertices[index + 17] = new Vector3(0, length + extraVert, localWidth);
        vertices[index + 18] = new Vector3(0, length + extraVert * 0.923f, localWidth + extraVert * 0.383f);
        vertices[index + 19] = new Vector3(0, length + extraVert * 0.707f, localWidth + extraVert * 0.707f);
        vertices[index + 20] = new Vector3(0, length + extraVert * 0.383f, localWidth + extraVert * 0.923f);
        
        extraVert = width * widthMult;
        
        vertices[index + 21] = new Vector3(0, length + extraVert * 0.383f, localWidth - extraVert * 0.923f);
        vertices[index + 22] = new Vector3(0, length + extraVert * 0.707f, localWidth - extraVert * 0.707f);
        vertices[index + 23] = new Vector3(0, length + extraVert * 0.923f, localWidth - extraVert * 0.383f);
        vertices[index + 24] = new Vector3(0, length + extraVert, localWidth);
        vertices[index + 25] = new Vector3(0, length + extraVert * 0.923f, localWidth + extraVert * 0.383f);
        vertices[index + 26] = new Vector3(0, length + extraVert * 0.707f, localWidth + extraVert * 0.707f);
        vertices[index + 27] = new Vector3(0, length + extraVert * 0.383f, localWidth + extraVert * 0.923f);

        // UVs copy the cap shape onto the texture. Inner arcs lie on a circle of radius about 1/6
        // and outer arcs on radius 1/2 around (0.5, 0.5), with the start cap in the left half and
        // the end cap in the right. This keeps the geometry's 1:3 inner-to-outer ratio.
        uvs[index] = new Vector2(0.436f, 0.346f);
        uvs[index + 1] = new Vector2(0.382f, 0.382f);
        uvs[index + 2] = new Vector2(0.346f, 0.436f);
        uvs[index + 3] = new Vector2(0.333f, 0.5f);
        uvs[index + 4] = new Vector2(0.346f, 0.564f);
        uvs[index + 5] = new Vector2(0.382f, 0.618f);
        uvs[index + 6] = new Vector2(0.436f, 0.654f);
        uvs[index + 7] = new Vector2(0.309f, 0.038f);
        uvs[index + 8] = new Vector2(0.146f, 0.146f);
        uvs[index + 9] = new Vector2(0.038f, 0.309f);
        uvs[index + 10] = new Vector2(0, 0.5f);
        uvs[index + 11] = new Vector2(0.038f, 0.691f);
        uvs[index + 12] = new Vector2(0.146f, 0.854f);
        uvs[index + 13] = new Vector2(0.309f, 0.962f);
            
        uvs[index + 14] = new Vector2(0.564f, 0.346f);
        uvs[index + 15] = new Vector2(0.618f, 0.382f);
        uvs[index + 16] = new Vector2(0.654f, 0.436f);
        uvs[index + 17] = new Vector2(0.666f, 0.5f);
        uvs[index + 18] = new Vector2(0.654f, 0.564f);
        uvs[index + 19] = new Vector2(0.618f, 0.618f);
        uvs[index + 20] = new Vector2(0.564f, 0.654f);
        uvs[index + 21] = new Vector2(0.691f, 0.038f);
        uvs[index + 22] = new Vector2(0.854f, 0.146f);
        uvs[index + 23] = new Vector2(0.962f, 0.309f);
        uvs[index + 24] = new Vector2(1, 0.5f);
        uvs[index + 25] = new Vector2(0.962f, 0.691f);
        uvs[index + 26] = new Vector2(0.854f, 0.854f);
        uvs[index + 27] = new Vector2(0.691f, 0.962f);

        // bg uses the widthMult from the end-cap sample for both caps' inner arcs. The outer arcs
        // stay clear, so each cap fades from its inner arc out to its rim.
        Color bg = Color.Lerp(Color.clear, secondaryColor, widthMult);
        colours[index] = bg;
        colours[index + 1] = bg;
        colours[index + 2] = bg;
        colours[index + 3] = bg;
        colours[index + 4] = bg;
        colours[index + 5] = bg;
        colours[index + 6] = bg;
        colours[index + 7] = Color.clear;
        colours[index + 8] = Color.clear;
        colours[index + 9] = Color.clear;
        colours[index + 10] = Color.clear;
        colours[index + 11] = Color.clear;
        colours[index + 12] = Color.clear;
        colours[index + 13] = Color.clear;

        colours[index + 14] = bg;
        colours[index + 15] = bg;
        colours[index + 16] = bg;
        colours[index + 17] = bg;
        colours[index + 18] = bg;
        colours[index + 19] = bg;
        colours[index + 20] = bg;
        colours[index + 21] = Color.clear;
        colours[index + 22] = Color.clear;
        colours[index + 23] = Color.clear;
        colours[index + 24] = Color.clear;
        colours[index + 25] = Color.clear;
        colours[index + 26] = Color.clear;
        colours[index + 27] = Color.clear;

        // Clockwise
        Utility.SetMeshTriangle(1, index, 2, ref triangles, ref tris);
        // Inner fan around row 0's centre vertex 2, running from column 1 across the inner arc to
        // column 3.
        Utility.SetMeshTriangle(index, index + 1, 2, ref triangles, ref tris);
        Utility.SetMeshTriangle(index + 1, index + 2, 2, ref triangles, ref tris);
        Utility.SetMeshTriangle(index + 2, index + 3, 2, ref triangles, ref tris);
        Utility.SetMeshTriangle(index + 3, index + 4, 2, ref triangles, ref tris);
        Utility.SetMeshTriangle(index + 4, index + 5, 2, ref triangles, ref tris);
        Utility.SetMeshTriangle(index + 5, index + 6, 2, ref triangles, ref tris);
        Utility.SetMeshTriangle(index + 6, 3, 2, ref triangles, ref tris);

        // Band between the inner and outer arcs, starting at column 0 and ending at column 4, so
        // the cap also joins the ribbon's outer edges.
        Utility.SetMeshTriangle(0, index, 1, ref triangles, ref tris);
        Utility.SetMeshTriangle(0, index + 7, index, ref triangles, ref tris);
        Utility.SetMeshTriangle(index + 7, index + 1, index, ref triangles, ref tris);
        Utility.SetMeshTriangle(index + 7, index + 8, index + 1, ref triangles, ref tris);
        Utility.SetMeshTriangle(index + 8, index + 2, index + 1, ref triangles, ref tris);
        Utility.SetMeshTriangle(index + 8, index + 9, index + 2, ref triangles, ref tris);
        Utility.SetMeshTriangle(index + 9, index + 3, index + 2, ref triangles, ref tris);
        Utility.SetMeshTriangle(index + 9, index + 10, index + 3, ref triangles, ref tris);
        Utility.SetMeshTriangle(index + 10, index + 11, index + 3, ref triangles, ref tris);
        Utility.SetMeshTriangle(index + 11, index + 4, index + 3, ref triangles, ref tris);
        Utility.SetMeshTriangle(index + 11, index + 12, index + 4, ref triangles, ref tris);
        Utility.SetMeshTriangle(index + 12, index + 5, index + 4, ref triangles, ref tris);
        Utility.SetMeshTriangle(index + 12, index + 13, index + 5, ref triangles, ref tris);
        Utility.SetMeshTriangle(index + 13, index + 6, index + 5, ref triangles, ref tris);
        Utility.SetMeshTriangle(index + 13, 4, index + 6, ref triangles, ref tris);
        Utility.SetMeshTriangle(4, 3, index + 6, ref triangles, ref tris);

        // After this step, index-19 to index-15 are the last row's columns 0–4. Example with 16
        // layers: index is 99, and 99 - 17 = 82 is the last row's centre.
        index += 14;
        // Counter-clock wise
        Utility.SetMeshTriangle(index - 18, index, index - 17, ref triangles, ref tris);
        Utility.SetMeshTriangle(index, index + 1, index - 17, ref triangles, ref tris);
        Utility.SetMeshTriangle(index + 1, index + 2, index - 17, ref triangles, ref tris);
        Utility.SetMeshTriangle(index + 2, index + 3, index - 17, ref triangles, ref tris);
        Utility.SetMeshTriangle(index + 3, index + 4, index - 17, ref triangles, ref tris);
        Utility.SetMeshTriangle(index + 4, index + 5, index - 17, ref triangles, ref tris);
        Utility.SetMeshTriangle(index + 5, index + 6, index - 17, ref triangles, ref tris);
        Utility.SetMeshTriangle(index + 6, index - 16, index - 17, ref triangles, ref tris);

        // Outer band at the tip, mirroring the start cap with the last row's columns.
        Utility.SetMeshTriangle(index - 19, index, index - 18, ref triangles, ref tris);
        Utility.SetMeshTriangle(index - 19, index + 7, index, ref triangles, ref tris);
        Utility.SetMeshTriangle(index + 7, index + 1, index, ref triangles, ref tris);
        Utility.SetMeshTriangle(index + 7, index + 8, index + 1, ref triangles, ref tris);
        Utility.SetMeshTriangle(index + 8, index + 2, index + 1, ref triangles, ref tris);
        Utility.SetMeshTriangle(index + 8, index + 9, index + 2, ref triangles, ref tris);
        Utility.SetMeshTriangle(index + 9, index + 3, index + 2, ref triangles, ref tris);
        Utility.SetMeshTriangle(index + 9, index + 10, index + 3, ref triangles, ref tris);
        Utility.SetMeshTriangle(index + 10, index + 11, index + 3, ref triangles, ref tris);
        Utility.SetMeshTriangle(index + 11, index + 4, index + 3, ref triangles, ref tris);
        Utility.SetMeshTriangle(index + 11, index + 12, index + 4, ref triangles, ref tris);
        Utility.SetMeshTriangle(index + 12, index + 5, index + 4, ref triangles, ref tris);
        Utility.SetMeshTriangle(index + 12, index + 13, index + 5, ref triangles, ref tris);
        Utility.SetMeshTriangle(index + 13, index + 6, index + 5, ref triangles, ref tris);
        Utility.SetMeshTriangle(index + 13, index - 15, index + 6, ref triangles, ref tris);
        Utility.SetMeshTriangle(index - 15, index - 16, index + 6, ref triangles, ref tris);

        meshFilter.mesh.Clear();
        meshFilter.mesh.vertices = vertices;
        meshFilter.mesh.triangles = triangles;
        meshFilter.mesh.uv = uvs;
        meshFilter.mesh.colors = colours;
    }

    /// <summary>
    /// Produces the same vertices, triangles, colours and uvs as SetBeamGlowMesh for the same
    /// arguments.
    /// </summary>
    public static void SetLineMesh(ref MeshFilter meshFilter, Color primaryColor, Color secondaryColor, float length, float width = 1)
    {
        Vector3[] vertices = new Vector3[8]
            {
                new Vector3(-width / 2, 0, 0),
                new Vector3(0, 0, 0),
                new Vector3(width / 2, 0, 0),
                new Vector3(-width / 2, length, 0),
                new Vector3(0, length, 0),
                new Vector3(width / 2, length, 0),
                new Vector3(-width / 2, -width / 2, 0),
                new Vector3(width / 2, -width / 2, 0)
            };

        int[] triangles = new int[]
            {
                0, 1, 4,
                0, 4, 3,
                1, 2, 5,
                1, 5, 4,
                6, 1, 0,
                6, 7, 1,
                7, 2, 1
            };

        Color[] colours = new Color[]
            {
                secondaryColor, primaryColor, secondaryColor,
                secondaryColor, primaryColor, secondaryColor,
                secondaryColor, secondaryColor
            };

        Vector2[] uvs = new Vector2[8];
        uvs[0] = new Vector2(0.5f, 1);
        uvs[1] = new Vector2(0.5f, 0.5f);
        uvs[2] = new Vector2(0.5f, 0);
        uvs[3] = new Vector2(0.5f, 1);
        uvs[4] = new Vector2(0.5f, 0.5f);
        uvs[5] = new Vector2(0.5f, 0);
        uvs[6] = new Vector2(0, 1);
        uvs[7] = new Vector2(0, 0);

        meshFilter.mesh.Clear();
        meshFilter.mesh.vertices = vertices;
        meshFilter.mesh.triangles = triangles;
        meshFilter.mesh.uv = uvs;
        meshFilter.mesh.colors = colours;
    }

    /// <summary>
    /// A pulse in the y–z plane, made of a moving tail shape and a fixed far row at y = length.
    /// timeFactor moves the tail's front out to the far end quickly and its back more slowly.
    /// lengthFactor scales the length and also the far row's opacity.
    /// </summary>
    public static void SetPulseMesh(ref MeshFilter meshFilter, Color primaryColor, Color secondaryColor, float length, float width = 1, float timeFactor = 0, float lengthFactor = 1)
    {
        // Length is scaled first, so every position below uses the scaled value.
        length = length * lengthFactor;

        // Two travelling marks drive the shape: the back at length*max(t-0.2,0)*1.25 and the front
        // at length*min(2t+0.1,1). Example with length 10 and t 0.5: the back is 3.75 and the
        // front 10. Vertex 0 then sits at y 2.75, vertex 3 at 3.75, vertices 1 and 5 at 10, and
        // vertices 2 and 4 at Lerp(10, -0.25, 0.8) = 1.8.
        Vector3[] vertices = new Vector3[11]
            {
                new Vector3(0, -1 + length * (Mathf.Max(timeFactor - 0.2f, 0) * 1.25f), 0),
                new Vector3(0, length * Mathf.Min((timeFactor * 2) + 0.1f, 1), -width / 2),
                new Vector3(0, Mathf.Lerp(length * Mathf.Min((timeFactor * 2) + 0.1f, 1), -4 + length * (Mathf.Max(timeFactor - 0.2f, 0) * 1.25f), 0.8f), -width / 5),
                new Vector3(0, length * (Mathf.Max(timeFactor - 0.2f, 0) * 1.25f), 0),
                new Vector3(0, Mathf.Lerp(length * Mathf.Min((timeFactor * 2) + 0.1f, 1), -4 + length * (Mathf.Max(timeFactor - 0.2f, 0) * 1.25f), 0.8f), width / 5),
                new Vector3(0, length * Mathf.Min((timeFactor * 2) + 0.1f, 1), width / 2),

                new Vector3(0, length, -width / 2),
                new Vector3(0, length, -width / 5),
                new Vector3(0, length, 0),
                new Vector3(0, length, width / 5),
                new Vector3(0, length, width / 2)
            };

        // The triangles fan the tail around vertex 0, then join the tail's front edge 1–5 to the
        // far row 6–10.
        int[] triangles = new int[]
            {
                0, 2, 1, // Linetip

                0, 3, 2, // Tail
                0, 4, 3,
                0, 5, 4,

                1, 7, 6,
                1, 2, 7,

                2, 8, 7,
                2, 3, 8,
                3, 4, 8,
                4, 9, 8,
                4, 5, 9,
                5, 10, 9
            };

        // A clamped copy used for colours only; the positions above use the raw timeFactor.
        float clampedTime = Mathf.Clamp(timeFactor, 0, 1);
        // Tail colours fade to clear as t goes from 0 to 1. The far row runs secondary, primary,
        // white, primary, secondary across z and fades with lengthFactor, which Color.Lerp clamps
        // to 0–1.
        Color[] colours = new Color[]
            {
                Color.clear, Color.clear, Color.Lerp(secondaryColor, Color.clear, clampedTime), // Tip of Line
                Color.Lerp(primaryColor, Color.clear, clampedTime), Color.Lerp(secondaryColor, Color.clear, clampedTime), Color.clear, // Tail
                Color.Lerp(Color.clear, secondaryColor, lengthFactor),
                Color.Lerp(Color.clear, primaryColor, lengthFactor),
                Color.Lerp(Color.clear, Color.white, lengthFactor),
                Color.Lerp(Color.clear, primaryColor, lengthFactor),
                Color.Lerp(Color.clear, secondaryColor, lengthFactor)
            };

        meshFilter.mesh.Clear();
        meshFilter.mesh.vertices = vertices;
        meshFilter.mesh.triangles = triangles;
        meshFilter.mesh.colors = colours;
    }

    /// <summary>
    /// A glow for the pulse in the x–y plane: two stacked three-column strips running from the
    /// travelling back mark to the far end, plus a square of side 2*width centred on (0, length).
    /// </summary>
    public static void SetPulseGlowMesh(ref MeshFilter meshFilter, Color primaryColor, Color secondaryColor, float length, float width = 1, float timeFactor = 0, float lengthFactor = 1)
    {
        // Clamped first, so both positions and colours stay within 0–1 timing.
        timeFactor = Mathf.Clamp(timeFactor, 0, 1);
        length = length * lengthFactor;
        // The assignment inside the initializer runs while the array is being built. Vertices 0–2
        // therefore use the clamped t, and vertices 3 onward use 0.5 + t/2. Example with t 0.4:
        // the rows sit at 0.4*length and 0.7*length; at t 1 both rows reach length.
        Vector3[] vertices = new Vector3[13]
            {
                new Vector3(-width / 2, length * timeFactor, 0),
                new Vector3(0, length * timeFactor, 0),
                new Vector3(width / 2, length * timeFactor, 0),
                new Vector3(-width / 2, length * (timeFactor = 0.5f + timeFactor / 2), 0),
                new Vector3(0, length * timeFactor, 0),
                new Vector3(width / 2, length * timeFactor, 0),
                new Vector3(-width / 2, length, 0),
                new Vector3(0, length, 0),
                new Vector3(width / 2, length, 0),

                new Vector3(-width, length - width, 0),
                new Vector3(-width, length + width, 0),
                new Vector3(width, length - width, 0),
                new Vector3(width, length + width, 0)
            };

        // Four triangles per strip band, then two for the square.
        int[] triangles = new int[]
            {
                0, 4, 3,
                0, 1, 4,
                1, 2, 4,
                2, 5, 4,
                3, 7, 6,
                3, 4, 7,
                4, 5, 7,
                5, 8, 7,
                9, 12, 11,
                9, 10, 12
            };

        // The back row is clear, so the glow fades in from the travelling back. The middle and far
        // rows fade with lengthFactor, and the square is solid primary.
        Color[] colours = new Color[]
            {
                Color.clear, Color.clear, Color.clear,
                Color.Lerp(Color.clear, secondaryColor, lengthFactor),
                Color.Lerp(Color.clear, primaryColor, lengthFactor),
                Color.Lerp(Color.clear, secondaryColor, lengthFactor),
                Color.Lerp(Color.clear, secondaryColor, lengthFactor),
                Color.Lerp(Color.clear, primaryColor, lengthFactor),
                Color.Lerp(Color.clear, secondaryColor, lengthFactor),
                primaryColor, primaryColor, primaryColor, primaryColor
            };

        Vector2[] uvs = new Vector2[13];
        uvs[0] = new Vector2(0.5f, 1);
        uvs[1] = new Vector2(0.5f, 0.5f);
        uvs[2] = new Vector2(0.5f, 0);
        uvs[3] = new Vector2(0.5f, 1);
        uvs[4] = new Vector2(0.5f, 0.5f);
        uvs[5] = new Vector2(0.5f, 0);
        uvs[6] = new Vector2(0.5f, 1);
        uvs[7] = new Vector2(0.5f, 0.5f);
        uvs[8] = new Vector2(0.5f, 0);
        uvs[9] = new Vector2(0, 0);
        uvs[10] = new Vector2(0, 1);
        uvs[11] = new Vector2(1, 0);
        uvs[12] = new Vector2(1, 1);

        meshFilter.mesh.Clear();
        meshFilter.mesh.vertices = vertices;
        meshFilter.mesh.triangles = triangles;
        meshFilter.mesh.uv = uvs;
        meshFilter.mesh.colors = colours;
    }

    /// <summary>
    /// A square plate plus one quad per OffsetPulse, all in the x–y plane. The plate's size and
    /// opacity follow sizeMultiplier, and each pulse quad takes its position, size and opacity from
    /// its Offset, Size and Power.
    /// </summary>
    public static void SetWeaponMountChargeMesh(ref MeshFilter meshFilter, Color colour, OffsetPulse[] offsetPulses, float sizeMultiplier, float size = 1f)
    {
        // Four vertices per quad; with no pulses the mesh is just the plate.
        Vector3[] vertices = new Vector3[4 + (offsetPulses.Length * 4)];
        Vector2[] uvs = new Vector2[vertices.Length];
        // vertices/2*3 gives six ints per quad. Example with 3 pulses: 16 vertices and 24 ints.
        int[] triangles = new int[vertices.Length / 2 * 3];
        Color[] colours = new Color[vertices.Length];

        // Main plate
        vertices[0] = new Vector3(-0.5f, -0.5f, 0) * sizeMultiplier * size;
        vertices[1] = new Vector3(-0.5f, 0.5f, 0) * sizeMultiplier * size;
        vertices[2] = new Vector3(0.5f, -0.5f, 0) * sizeMultiplier * size;
        vertices[3] = new Vector3(0.5f, 0.5f, 0) * sizeMultiplier * size;

        uvs[0] = new Vector2(0, 0);
        uvs[1] = new Vector2(0, 1);
        uvs[2] = new Vector2(1, 0);
        uvs[3] = new Vector2(1, 1);

        // Plate opacity comes from sizeMultiplier, clamped to 0–1, lerping from clear to colour.
        // At multiplier 0.5 every channel of colour is halved and the plate is also half size.
        Color temp = Color.Lerp(Color.clear, colour, Mathf.Clamp(sizeMultiplier, 0, 1));
        colours[0] = temp;
        colours[1] = temp;
        colours[2] = temp;
        colours[3] = temp;

        // The vertex order is bottom-left, top-left, bottom-right, top-right, so the two triangles
        // share the diagonal from 0 to 3.
        int tris = 0;
        Utility.SetMeshTriangle(0, 2, 3, ref triangles, ref tris);
        Utility.SetMeshTriangle(0, 1, 3, ref triangles, ref tris);

        // Offsets
        for (int i = 0; i < offsetPulses.Length; i++)
        {
            // Pulse i owns vertices 4(i+1) to 4(i+1)+3, directly after the plate.
            int index = 4 * (i + 1);

            // Offset is added after scaling, so size changes each pulse quad's extent but not how
            // far it sits from the centre.
            vertices[index]     = offsetPulses[i].Offset + new Vector3(-0.5f, -0.5f, 0) * offsetPulses[i].Size * size;
            vertices[index + 1] = offsetPulses[i].Offset + new Vector3(-0.5f, 0.5f, 0) * offsetPulses[i].Size * size;
            vertices[index + 2] = offsetPulses[i].Offset + new Vector3(0.5f, -0.5f, 0) * offsetPulses[i].Size * size;
            vertices[index + 3] = offsetPulses[i].Offset + new Vector3(0.5f, 0.5f, 0) * offsetPulses[i].Size * size;

            uvs[index] =        new Vector2(0, 0);
            uvs[index + 1] =    new Vector2(0, 1);
            uvs[index + 2] =    new Vector2(1, 0);
            uvs[index + 3] =    new Vector2(1, 1);

            // Power sets the pulse opacity through Color.Lerp, which clamps it to 0–1.
            temp = Color.Lerp(Color.clear, colour, offsetPulses[i].Power);
            colours[index] = temp;
            colours[index + 1] = temp;
            colours[index + 2] = temp;
            colours[index + 3] = temp;

            Utility.SetMeshTriangle(index, index + 2, index + 3, ref triangles, ref tris);
            Utility.SetMeshTriangle(index, index + 1, index + 3, ref triangles, ref tris);
        }

        meshFilter.mesh.Clear();
        meshFilter.mesh.vertices = vertices;
        meshFilter.mesh.triangles = triangles;
        meshFilter.mesh.uv = uvs;
        meshFilter.mesh.colors = colours;
    }

    /// <summary>
    /// Rebuilds a muzzle flash from the template at meshIndex, using the positions and colours
    /// cached in Awake, stretched by width and length and tinted by colour.
    /// </summary>
    public static void SetMuzzleFlashMesh(ref MeshFilter meshFilter, int meshIndex, Color colour, float width, float length, float sizeMultiplier = 1f)
    {
        // Fixed at 22 to match the cache rows. Uvs and triangles come straight from the template,
        // so the template is expected to have 22 vertices.
        Vector3[] vertices = new Vector3[22];
        Vector2[] uvs = Singleton<ProjectileManager>.Instance.muzzleFlashMeshes[meshIndex].uv;
        int[] triangles = Singleton<ProjectileManager>.Instance.muzzleFlashMeshes[meshIndex].triangles;
        Color[] colours = new Color[22];

        // Every vertex is pushed forward along z by a tenth of length. Example with length 2 and
        // sizeMultiplier 1: a template point at z 0.5 ends at 0.5*2 + 0.2 = 1.2.
        float modLength = length / 10;
        for (int i = 0; i < vertices.Length; i++)
        {
            // x is kept, y scales with width and z with length, and both are also multiplied by
            // sizeMultiplier.
            vertices[i] = new Vector3(Singleton<ProjectileManager>.Instance.muzzleFlashVerts[meshIndex, i].x, Singleton<ProjectileManager>.Instance.muzzleFlashVerts[meshIndex, i].y * width * sizeMultiplier, Singleton<ProjectileManager>.Instance.muzzleFlashVerts[meshIndex, i].z * length * sizeMultiplier + modLength);
            // The colour is the cached template colour times the tint times width, so width also
            // scales brightness and alpha; a width above 1 pushes channels above 1.
            colours[i] = Singleton<ProjectileManager>.Instance.muzzleFlashColours[meshIndex, i] * colour * width;
        }

        meshFilter.mesh.Clear();
        meshFilter.mesh.vertices = vertices;
        meshFilter.mesh.triangles = triangles;
        meshFilter.mesh.uv = uvs;
        meshFilter.mesh.colors = colours;
    }
}
