/*
 * Draws a sprite marker over the selected tile. SetPosition moves it onto a tile, or hides it when
 * given none. SetMode swaps the inner sprite and tints both renderers for the build mode, and
 * Update pulses the outer renderer's size every frame. The resting size is m_TargetSize, which
 * HandleDeviceChanged switches between a default and a larger touch size. Initialize binds the
 * device event and sets the colors, Uninitialize releases that binding, and GetColorsFromPalette
 * can later replace the three mode colors.
 */
using LanreTec;
using UnityEngine;

public class SelectionMarker : CachedMonoBehaviour
{
    [SerializeField] private Transform m_Pivot = null;
    [SerializeField] private SpriteRenderer m_OuterRenderer = null;
    [SerializeField] private SpriteRenderer m_InnerRenderer = null;
    [SerializeField] private Sprite m_SpritePlace = null;
    [SerializeField] private Sprite m_SpriteDestroy = null;
    
    private InputManager m_InputMgr;
    /// <summary>
    /// Resting edge length of the outer sprite before the pulse offset is added; it stays
    /// SIZE_DEFAULT until a device change arrives.
    /// </summary>
    private float m_TargetSize = SIZE_DEFAULT;
    private readonly AEventBinder m_Binder = new();
    /// <summary>
    /// Accumulated seconds of updates that drive the sine pulse; only ever incremented.
    /// </summary>
    private float m_Timer = 0;
    
    // Marker parameters
    private const float SIZE_DEFAULT = 1.1f;
    private const float SIZE_TOUCH = 1.5f;
    
    /// <summary>
    /// The pulse peaks after SIZE_ANIM_DURATION seconds and repeats every 0.8 s, adding at most
    /// SIZE_ANIM_OFFSET to the size.
    /// </summary>
    private const float SIZE_ANIM_DURATION = 0.4f;
    private const float SIZE_ANIM_OFFSET = 0.1f;
    
    /// <summary>
    /// Fallback tints that hold until Initialize parses the hex values.
    /// </summary>
    private Color m_ColorDefault = Color.yellow;
    private Color m_ColorPlace = Color.green;
    private Color m_ColorDestroy = Color.red;

    public void Initialize()
    {
        m_InputMgr = AppManager.Instance.Input;
        
        m_Binder.Bind<EInputDevice>(m_InputMgr.OnDeviceChanged, HandleDeviceChanged);
        
        this.SetVisible(false);
        
        // The parse results are ignored, so these literals overwrite the Color.* field
        // initializers.
        ColorUtility.TryParseHtmlString("#F2DC68", out this.m_ColorDefault);
        ColorUtility.TryParseHtmlString("#7FC69A", out this.m_ColorPlace);
        ColorUtility.TryParseHtmlString("#D97262", out this.m_ColorDestroy);
    }

    public void Uninitialize()
    {
        m_Binder.Unbind();
    }

    public void Update()
    {
        this.UpdateSize();
    }

    private void HandleDeviceChanged(EInputDevice device)
    {
        // Every device other than touch falls back to SIZE_DEFAULT.
        if (device == EInputDevice.Touch)
        {
            this.SetTargetSize(SIZE_TOUCH);
        }
        else
        {
            this.SetTargetSize(SIZE_DEFAULT);
        }
    }

    private void SetTargetSize(float size)
    {
        // Without an outer renderer the target size is left unchanged.
        if (!m_OuterRenderer)
        {
            return;
        }

        this.m_TargetSize = size;
    }
    
    private void UpdateSize()
    {
        this.m_Timer += Time.deltaTime;
        // At m_Timer = 0.4 the sine argument is PI/2, giving the full 0.1 offset, so a default
        // marker reaches 1.2; at 0.8 it is back to 1.1. SpriteRenderer.size only shows on sliced
        // or tiled draw modes.
        var animSize = Mathf.Abs(Mathf.Sin(this.m_Timer / SIZE_ANIM_DURATION * Mathf.PI / 2)) * SIZE_ANIM_OFFSET;
        var finalSize = this.m_TargetSize + animSize;
        this.m_OuterRenderer.size = new Vector2(finalSize, finalSize);
    }

    public void SetVisible(bool set)
    {
        // Only the pivot's GameObject is toggled; if the pivot is a child, this component's Update
        // keeps running while the marker is hidden.
        this.m_Pivot.gameObject.SetActive(set);
    }
    
    public void SetMode(EBuildMode mode)
    {
        // Select and Unplaceable clear the inner sprite, and Unplaceable reuses the destroy tint.
        // Other mode values leave the renderers as they were.
        switch (mode)
        {
            case EBuildMode.Select:
                this.SetRendererMode(null, m_ColorDefault);
                break;
            
            case EBuildMode.Place:
                this.SetRendererMode(m_SpritePlace, m_ColorPlace);
                break;
            
            case EBuildMode.Destroy:
                this.SetRendererMode(m_SpriteDestroy, m_ColorDestroy);
                break;
            
            case EBuildMode.Unplaceable:
                this.SetRendererMode(null, m_ColorDestroy);
                break;
        }
    }
    
    /// <summary>
    /// The inner renderer takes both sprite and tint, the outer one only the tint; a missing
    /// renderer is skipped.
    /// </summary>
    private void SetRendererMode(Sprite inner, Color col)
    {
        if (m_InnerRenderer != null)
        {
            this.m_InnerRenderer.color = col;
            this.m_InnerRenderer.sprite = inner;
        }

        if (m_OuterRenderer != null)
        {
            this.m_OuterRenderer.color = col;
        }
    }

    public void SetPosition(ATile tile)
    {
        if (tile == null)
        {
            this.SetVisible(false);
            return;
        }

        this.SetVisible(true);

        // Snaps straight to the tile's world position, with no interpolation.
        this.Transform.position = tile.Transform.position;
    }
    
    public void GetColorsFromPalette(WorldPalette palette)
    {
        // A null palette restores the same hex defaults that Initialize parses.
        if (palette != null)
        {
            this.m_ColorDefault = palette.SelectionMarker.SelectionColor;
            this.m_ColorPlace = palette.SelectionMarker.PlaceColor;
            this.m_ColorDestroy = palette.SelectionMarker.RemoveColor;
        }
        else
        {
            ColorUtility.TryParseHtmlString("#F2DC68", out this.m_ColorDefault);
            ColorUtility.TryParseHtmlString("#7FC69A", out this.m_ColorPlace);
            ColorUtility.TryParseHtmlString("#D97262", out this.m_ColorDestroy);
        }
    }
}
