/*
 * Maps tile types to textures and holds one car texture. Assigning TextureDictionary copies the
 * entries into the serialized dictionary through CopyFrom and keeps the same instance.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "TextureList", menuName = "TrainConnector/Texture List", order = 100)]
public class TypeTextureList : ScriptableObject
{
    [SerializeField] private TextureTypeDictionary m_TextureDictionary;
    public IDictionary<ETileType,Texture2D> TextureDictionary {
        get => m_TextureDictionary;
        set => m_TextureDictionary.CopyFrom(value);
    }

    public Texture2D CarTexture;
}
