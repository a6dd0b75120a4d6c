/*
 * Holds the serialized art and layout of one story postcard. That covers the postcard and mini
 * postcard sprites, plus a default face sprite and a petted face sprite for each of three
 * characters. For each character it also stores the anchored position and size of its face image,
 * pet button and mobile pet button. Everything is exposed through read-only properties. The only
 * writers are SetIndex, SetPetPosition (which copies the layout from a live UIStoryPanel) and
 * ResetCatPostworkerPosition.
 */
using System;
using LanreTec;
using UnityEngine;

/// <summary>
/// Serializable, so Unity can store instances inline inside serialized fields of other objects.
/// </summary>
[System.Serializable]
public class StoryData
{
    [SerializeField]
    Sprite m_PostcardSprite;
    [SerializeField]
    Sprite m_MiniPostcardSprite;

    /// <summary>
    /// Each character has a Pet face sprite and a Default face sprite, read through the matching
    /// getters.
    /// </summary>
    [SerializeField]
    Sprite m_BigDogPetFaceSprite;
    [SerializeField]
    Sprite m_BigDogDefaultFaceSprite;

    [SerializeField]
    Sprite m_SmallDogPetFaceSprite;
    [SerializeField]
    Sprite m_SmallDogDefaultFaceSprite;

    [Space]
    [SerializeField]
    Sprite m_CatPostworkerPetFaceSprite;
    [SerializeField]
    Sprite m_CatPostworkerDefaultFaceSprite;

    /// <summary>
    /// Each character has three Position/Delta pairs: face image, pet button and mobile pet button.
    /// A Position holds a RectTransform anchoredPosition, widened from Vector2 to Vector3 with z
    /// set to 0. A Delta holds the matching sizeDelta.
    /// </summary>
    [Space]
    [SerializeField]
    Vector3 m_BigDogPetPosition;
    [SerializeField]
    Vector2 m_BigDogPetDelta;
    [SerializeField]
    Vector3 m_BigDogFacePosition;
    [SerializeField]
    Vector2 m_BigDogFaceDelta;

    [SerializeField]
    Vector3 m_BigDogMobilePetPosition;
    [SerializeField]
    Vector2 m_BigDogMobilePetDelta;

    [SerializeField]
    Vector3 m_SmallDogPetPosition;
    [SerializeField]
    Vector2 m_SmallDogPetDelta;
    [SerializeField]
    Vector3 m_SmallDogFacePosition;
    [SerializeField]
    Vector2 m_SmallDogFaceDelta;

    [SerializeField]
    Vector3 m_SmallDogMobilePetPosition;
    [SerializeField]
    Vector2 m_SmallDogMobilePetDelta;

    [Space]

    [SerializeField]
    Vector3 m_CatPostworkerPetPosition;
    [SerializeField]
    Vector2 m_CatPostworkerPetDelta;
    [SerializeField]
    Vector3 m_CatPostworkerFacePosition;
    [SerializeField]
    Vector2 m_CatPostworkerFaceDelta;

    [SerializeField]
    Vector3 m_CatPostworkerMobilePetPosition;
    [SerializeField]
    Vector2 m_CatPostworkerMobilePetDelta;

    /// <summary>
    /// Not marked SerializeField, so Unity does not store it. It holds only what SetIndex wrote at
    /// runtime and is 0 until then.
    /// </summary>
    [Space]
    int m_WorldIndex;

    public Sprite PostcardSprite { get { return m_PostcardSprite; } }

    public Sprite MiniPostcardSprite { get { return m_MiniPostcardSprite; } }

    public Sprite BigDogPetFaceSprite { get { return m_BigDogPetFaceSprite; } }

    public Sprite BigDogDefaultFaceSprite { get { return m_BigDogDefaultFaceSprite; } }

    public Sprite SmallDogPetFaceSprite { get { return m_SmallDogPetFaceSprite; } }

    public Sprite SmallDogDefaultFaceSprite { get { return m_SmallDogDefaultFaceSprite; } }

    public Sprite CatPostworkerPetFaceSprite { get { return m_CatPostworkerPetFaceSprite; } }

    public Sprite CatPostworkerDefaultFaceSprite { get { return m_CatPostworkerDefaultFaceSprite; } }

    public Vector3 BigDogPetPosition { get { return m_BigDogPetPosition; } }

    public Vector2 BigDogPetDelta { get { return m_BigDogPetDelta; } }

    public Vector3 BigDogFacePosition { get { return m_BigDogFacePosition; } }

    public Vector2 BigDogFaceDelta { get { return m_BigDogFaceDelta; } }

    public Vector3 BigDogMobilePetPosition { get { return m_BigDogMobilePetPosition; } }

    public Vector2 BigDogMobilePetDelta { get { return m_BigDogMobilePetDelta; } }

    public Vector3 SmallDogPetPosition { get { return m_SmallDogPetPosition; } }

    public Vector2 SmallDogPetDelta { get { return m_SmallDogPetDelta; } }

    public Vector3 SmallDogFacePosition { get { return m_SmallDogFacePosition; } }

    public Vector2 SmallDogFaceDelta { get { return m_SmallDogFaceDelta; } }

    public Vector3 SmallDogMobilePetPosition { get { return m_SmallDogMobilePetPosition; } }

    public Vector2 SmallDogMobilePetDelta { get { return m_SmallDogMobilePetDelta; } }

    public Vector3 CatPostworkerPetPosition { get { return m_CatPostworkerPetPosition; } }

    public Vector2 CatPostworkerPetDelta { get { return m_CatPostworkerPetDelta; } }

    public Vector3 CatPostworkerFacePosition { get { return m_CatPostworkerFacePosition; } }

    public Vector2 CatPostworkerFaceDelta { get { return m_CatPostworkerFaceDelta; } }

    public Vector3 CatPostworkerMobilePetPosition { get { return m_CatPostworkerMobilePetPosition; } }

    public Vector2 CatPostworkerMobilePetDelta { get { return m_CatPostworkerMobilePetDelta; } }

    public int WorldIndex { get { return m_WorldIndex; } }

    /// <summary>
    /// Overwrites the index with no range check; WorldIndex returns whatever value was last set.
    /// </summary>
    public void SetIndex(int index)
    {
        m_WorldIndex = index;
    }

    /// <summary>
    /// Captures the panel's current layout into this card. A character's six values are copied only
    /// when its face image, pet button and mobile pet button are all non-null. If any one is null,
    /// that character keeps all its earlier values.
    /// </summary>
    public void SetPetPosition(UIStoryPanel panel)
    {
        if (panel.BigDogFaceImage != null && panel.BigDogPetButton != null && panel.BigDogMobilePetButton != null)
        {
            m_BigDogFacePosition = panel.BigDogFaceImage.rectTransform.anchoredPosition;
            m_BigDogFaceDelta = panel.BigDogFaceImage.rectTransform.sizeDelta;

            m_BigDogPetPosition = panel.BigDogPetButton.RectTransform.anchoredPosition;
            m_BigDogPetDelta = panel.BigDogPetButton.RectTransform.sizeDelta;

            m_BigDogMobilePetPosition = panel.BigDogMobilePetButton.RectTransform.anchoredPosition;
            m_BigDogMobilePetDelta = panel.BigDogMobilePetButton.RectTransform.sizeDelta;
        }

        if (panel.SmallDogFaceImage != null && panel.SmallDogPetButton != null && panel.SmallDogMobilePetButton != null)
        {
            m_SmallDogFacePosition = panel.SmallDogFaceImage.rectTransform.anchoredPosition;
            m_SmallDogFaceDelta = panel.SmallDogFaceImage.rectTransform.sizeDelta;

            m_SmallDogPetPosition = panel.SmallDogPetButton.RectTransform.anchoredPosition;
            m_SmallDogPetDelta = panel.SmallDogPetButton.RectTransform.sizeDelta;

            m_SmallDogMobilePetPosition = panel.SmallDogMobilePetButton.RectTransform.anchoredPosition;
            m_SmallDogMobilePetDelta = panel.SmallDogMobilePetButton.RectTransform.sizeDelta;
        }

        if (panel.CatPostworkerFaceImage != null && panel.CatPostworkerPetButton != null && panel.CatPostworkerMobilePetButton != null)
        {
            m_CatPostworkerFacePosition = panel.CatPostworkerFaceImage.rectTransform.anchoredPosition;
            m_CatPostworkerFaceDelta = panel.CatPostworkerFaceImage.rectTransform.sizeDelta;

            m_CatPostworkerPetPosition = panel.CatPostworkerPetButton.RectTransform.anchoredPosition;
            m_CatPostworkerPetDelta = panel.CatPostworkerPetButton.RectTransform.sizeDelta;

            m_CatPostworkerMobilePetPosition = panel.CatPostworkerMobilePetButton.RectTransform.anchoredPosition;
            m_CatPostworkerMobilePetDelta = panel.CatPostworkerMobilePetButton.RectTransform.sizeDelta;

        }
    }

    /// <summary>
    /// Zeroes all six cat layout values; the dog groups have no matching reset.
    /// </summary>
    public void ResetCatPostworkerPosition()
    {
        m_CatPostworkerFacePosition = Vector3.zero;
        m_CatPostworkerFaceDelta = Vector2.zero;

        m_CatPostworkerPetPosition = Vector3.zero;
        m_CatPostworkerPetDelta = Vector2.zero;

        m_CatPostworkerMobilePetPosition = Vector3.zero;
        m_CatPostworkerMobilePetDelta = Vector2.zero;
    }

}
