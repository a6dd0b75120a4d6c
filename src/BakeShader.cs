/*
 * Bakes the perlin material into a render texture once at Start, then switches the floor renderer
 * to the material that displays that texture.
 */
using UnityEngine;

public class BakeShader : MonoBehaviour
{
    public RenderTexture renderTexture;
    public Material perlinMaterial, renderTextureMaterial;
    public MeshRenderer floorRenderer;
    public FillColorArray fillColor;

    private void Start()
    {
        BakeShaderToRenderTexture();
    }

    [ContextMenu("BakeShaderToRenderTexture")]
    public void BakeShaderToRenderTexture()
    {
        floorRenderer.material = perlinMaterial;
        fillColor.SetData();
        // A null source makes the blit write the material's output alone into renderTexture.
        Graphics.Blit(null, renderTexture, perlinMaterial);
        floorRenderer.material = renderTextureMaterial;
    }
}
