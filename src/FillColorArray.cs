using UnityEngine;

public class FillColorArray : MonoBehaviour
{
    public Material material;
    public Color[] colors = new Color[5];
    public float[] offsets = new float[5];

    public void SetData()
    {
        material.SetColorArray("Colors", colors);
        material.SetFloatArray("Offsets", offsets);
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
