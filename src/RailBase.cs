/*
 * Holds the four rail meshes of one tile and controls which one is shown, whether it looks wood or
 * indestructible, its materials, and its spawn, type-change and destroy animations. Initialize
 * must run first: it builds the property block, sets the indestructible state and stores the
 * TileList that SetMaterials reads. UpdateMesh and SetRemovable both end by pushing
 * m_IsIndestructible to all four meshes. One shared coroutine, guarded by m_IsBeingAnimated, runs
 * whichever animation starts first.
 */
using System.Collections;
using LanreTec;
using UnityEngine;

/// <summary>
/// BaseRail - Only the base for the rail variants.
/// This class holds the materials each rail variant uses and can change from metal to wood depending on the set state
/// </summary>
[SelectionBase]
public class RailBase: CachedMonoBehaviour
{
    [SerializeField]
    private Transform m_RailParent;

    [Space]
    [SerializeField]
    private RailMesh m_MeshStraight;
    [SerializeField]
    private RailMesh m_MeshCorner;
    [SerializeField]
    private RailMesh m_MeshTripleRightTurn;
    [SerializeField]
    private RailMesh m_MeshTripleLeftTurn;

    [SerializeField]
    private Material m_RailBaseMaterial;

    [Space]
    [SerializeField]
    private GameObject m_RightTripleArrow;
    [SerializeField]
    private GameObject m_LeftTripleArrow;

    [SerializeField]
    private ParticleSystem m_RotateParticles;

    [SerializeField]
    private RailAnimationData m_RailAnimationData;

    [SerializeField]
    private GameObject m_RailBaseDestroyAnimObject;
    /// <summary>
    /// Created in Initialize and reused for the water and triple renderers, so those methods need
    /// Initialize to have run.
    /// </summary>
    private MaterialPropertyBlock m_MaterialPropertyBlock;
    [SerializeField]
    private Renderer[] m_WaterRenderers;

    [SerializeField]
    private Renderer m_RightTripleRenderer;
    [SerializeField]
    private Renderer m_LeftTripleRenderer;

    [Space]
    [SerializeField]
    private GameObject m_SemaphoreGizmo;

    private bool m_IsInitialized;
    private bool m_IsBeingAnimated;

    private bool m_IsIndestructible;

    [SerializeField]
    private bool m_IsLocomotiveRail;

    private const string SEMAPHORE_SCROLL_KEYWORD = "_ScrollSpeed";

    private TileList m_TileList;

    public void Initialize(TileList tileList)
    {
        // Runs once; later calls change nothing, even with another TileList.
        if (!m_IsInitialized)
        {
            if (m_IsLocomotiveRail)
            {
                // Locomotive rails start indestructible, but SetRemovable can still change this
                // later.
                m_IsIndestructible = true;
            }

            m_MaterialPropertyBlock = new MaterialPropertyBlock();
            m_MeshStraight.Initialize(m_IsIndestructible);
            m_MeshCorner.Initialize(m_IsIndestructible);
            m_MeshTripleRightTurn.Initialize(m_IsIndestructible);
            m_MeshTripleLeftTurn.Initialize(m_IsIndestructible);

            m_TileList = tileList;

            // This sets a world rotation, so the gizmo lies flat whatever the tile's rotation is
            // at this point.
            m_SemaphoreGizmo.transform.rotation = Quaternion.Euler(90, 0, 0);
            m_IsInitialized = true;
        }
    }

    public void SetMaterials(WorldPalette pal)
    {

        // Without a TileList from Initialize, the mesh materials are left as they are.
        if (m_TileList != null)
        {
            m_MeshStraight.SetMaterials(m_TileList.MatMetalCopy, m_TileList.MatWoodCopy, m_TileList.MatIndestructibleCopy);
            m_MeshCorner.SetMaterials(m_TileList.MatMetalCopy, m_TileList.MatWoodCopy, m_TileList.MatIndestructibleCopy);
            m_MeshTripleRightTurn.SetMaterials(m_TileList.MatMetalCopy, m_TileList.MatWoodCopy, m_TileList.MatIndestructibleCopy);
            m_MeshTripleLeftTurn.SetMaterials(m_TileList.MatMetalCopy, m_TileList.MatWoodCopy, m_TileList.MatIndestructibleCopy);
        }

        if (m_IsLocomotiveRail)
        {
            UseWaterTint(pal);
        }


    }
    /// <summary>
    /// Sets the underwater shader flag on the water renderers
    /// </summary>
    /// <param name="pal"></param>
    private void UseWaterTint(WorldPalette pal)
    {
        for (int i = 0; i < m_WaterRenderers.Length; i++)
        {
            // Reading the block first keeps any other property overrides already set on the
            // renderer.
            m_WaterRenderers[i].GetPropertyBlock(m_MaterialPropertyBlock);
            // Every water renderer but the last is marked underwater: with three renderers the
            // flags are 1, 1, 0.
            if (i < m_WaterRenderers.Length - 1)
            {
                m_MaterialPropertyBlock.SetFloat("_IsUnderWater", 1);
            }
            else
            {
                m_MaterialPropertyBlock.SetFloat("_IsUnderWater", 0);
            }
            m_WaterRenderers[i].SetPropertyBlock(m_MaterialPropertyBlock);
        }
    }
    public void UpdateTripleMaterial(Palette_ColorChannels c)
    {
        // Both switch renderers take the group color through the shared property block.
        c.SetMaterialData(m_RightTripleRenderer,m_MaterialPropertyBlock);
        c.SetMaterialData(m_LeftTripleRenderer, m_MaterialPropertyBlock);
    }

    public Material GetTripleConnectionMaterial()
    {
        return null;
    }

    public void UpdateMesh(ERailVariant variant, bool tripleLeftTurn)
    {
        // Straight and Corner each show one mesh, and Triple shows the left or the right turn; any
        // other variant hides all four.
        m_MeshStraight.gameObject.SetActive(variant == ERailVariant.Straight);
        m_MeshCorner.gameObject.SetActive(variant == ERailVariant.Corner);
        m_MeshTripleRightTurn.gameObject.SetActive(variant == ERailVariant.Triple && !tripleLeftTurn);
        m_MeshTripleLeftTurn.gameObject.SetActive(variant == ERailVariant.Triple && tripleLeftTurn);

        // Keeps all four meshes, including the one just shown, on the current wood or
        // indestructible look.
        UpdateIndestructible();
    }


    public void SetRemovable(bool set)
    {
        // Removable is the inverse of indestructible: true shows the wood parts, false shows the
        // indestructible parts.
        m_IsIndestructible = !set;
        UpdateIndestructible();

    }

    private void UpdateIndestructible()
    {
        m_MeshStraight.SetIndestructible(m_IsIndestructible);
        m_MeshCorner.SetIndestructible(m_IsIndestructible);
        m_MeshTripleRightTurn.SetIndestructible(m_IsIndestructible);
        m_MeshTripleLeftTurn.SetIndestructible(m_IsIndestructible);
    }

    public void SetTripleFlip(bool set,ERailVariant railVariant)
    {
        // Ignored for non-Triple variants, so a flip cannot show a triple mesh on a straight or
        // corner tile.
        if (railVariant == ERailVariant.Triple)
        {
            m_MeshTripleLeftTurn.gameObject.SetActive(set);
            m_MeshTripleRightTurn.gameObject.SetActive(!set);
        }
    }

    public void SetTripleArrowActive(bool set)
    {
        m_RightTripleArrow.SetActive(set);
        m_LeftTripleArrow.SetActive(set);
    }

    public void SetSemaphoreGizmoActive(bool set)
    {
        m_SemaphoreGizmo.SetActive(set);        
    }

    public void SpawnAnimation()
    {

        // A call made while any animation is running is dropped, not queued.
        if (m_IsBeingAnimated) { return; }
        m_IsBeingAnimated = true;
        StartCoroutine(AnimationCoroutine(m_RailParent,
            m_RailAnimationData.SpawnAnimScaleCurve,
            m_RailAnimationData.SpawnAnimTranslateCurve,
            m_RailAnimationData.SpawnAnimLength,
            Vector3.one));
    }
    public void TypeChangeAnimation(Vector3 scaleAxes)
    {
        if (m_IsBeingAnimated) { return; }
        m_IsBeingAnimated = true;
        // There is no translate curve, and only the axes with nonzero entries in scaleAxes are
        // scaled.
        StartCoroutine(AnimationCoroutine(m_RailParent,
            m_RailAnimationData.TypeChangeAnimScaleCurve,
            null,
            m_RailAnimationData.TypeChangeAnimLength,
            scaleAxes));
    }

    public void SpawnRotateParticles()
    {
        if (m_RotateParticles != null)
        {
            m_RotateParticles.Emit(1);
        }
    }


    public void DestroyAnimation()
    {
        // The destroy effect is a separate object placed at this rail's world position and
        // rotation, and it is given this rail and the animation data.
        GameObject destroyAnimObject = Instantiate(m_RailBaseDestroyAnimObject, Transform.position, Transform.rotation);

        destroyAnimObject.GetComponent<RailDestroyAnimation>().Initialize(this,m_RailAnimationData);
    }

    private IEnumerator AnimationCoroutine(Transform transform,AnimationCurve scaleAnimCurve,AnimationCurve translateAnimCurve, float animLength, Vector3 scaleAxes)
    {
        float timer = 0;
        float length = animLength;


        Vector3 startScale = transform.localScale;
        Vector3 startPos = transform.localPosition;
        while (timer < length)
        {
            if (scaleAnimCurve != null)
            {
                // Axes with 0 in scaleAxes keep their start scale; the others use start scale
                // times the curve value times the axis factor. Example: start (1,1,1), scaleAxes
                // (1,0,1) and a curve value of 0.5 give (0.5, 1, 0.5).
                Vector3 scaleAnimScale = startScale * scaleAnimCurve.Evaluate(timer / length);
                transform.localScale = new Vector3(scaleAxes.x == 0 ? startScale.x : scaleAxes.x * scaleAnimScale.x,
                    scaleAxes.y == 0 ? startScale.y : scaleAxes.y * scaleAnimScale.y,
                    scaleAxes.z == 0 ? startScale.z : scaleAxes.z * scaleAnimScale.z);
            }
            if (translateAnimCurve != null)
            {
               
                // Only the height moves, as an offset from the start height; x and z stay as they
                // are.
                transform.localPosition = new Vector3(transform.localPosition.x, startPos.y + translateAnimCurve.Evaluate(timer / length), transform.localPosition.z);
            }
            // Advances by one fixed timestep per physics step, matching WaitForFixedUpdate.
            timer += Time.fixedDeltaTime;
            yield return new WaitForFixedUpdate();
        }
        
        // The start position and scale are restored exactly, whatever the last curve value was,
        // before the flag is cleared.
        transform.localPosition = startPos;
        transform.localScale = startScale;
        m_IsBeingAnimated = false;

    }
}
