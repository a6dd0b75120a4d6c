/*
 * Holds the game's credits as serialized sections and turns each section into plain or rich text.
 * A plain section writes one name per line, skipping null entries. If its Randomize flag is set,
 * it works on a shuffled copy, so the asset's stored order is kept. A company section writes its
 * bold company name first. The assets section always shuffles, and it wraps each name and its
 * optional link in TextMeshPro size, line-height and alpha tags. GetAllCredits joins nineteen
 * sections in a fixed order, with no headers.
 */
using System.Collections.Generic;
using UnityEngine;
using LanreTec;
using System.Text;

[CreateAssetMenu(fileName = "NewCreditsData", menuName = "TrainConnector/New Credits Data", order = 3)]
public class CreditsData : ScriptableObject
{
    /******************* Developers Section ********************/
    public CreditsSection Developers;
    public CreditsSection OfficeIntern;
    /******************* Art Section ********************/
    public CompanyCreditsSection ArtDirection;
    public CreditsSection AddArt;
    public CreditsSection AddProgramming;
    /******************* Audio Section ********************/
    public CreditsSection Music;
    public CreditsSection Sound;
    /******************* Marketing Section ********************/
    public CreditsSection PromoArt;
    public CreditsSection Trailer;
    public CompanyCreditsSection Branding;
    /******************* Localization Section ********************/
    public CreditsSection Localization;
    /******************* Assets Section ********************/
    public AssetsCreditsSection Assets;
    /******************* Prototype Section ********************/
    public CreditsSection Prototype;
    public CreditsSection PrototypeMentoring;
    public CreditsSection PrototypeIPTransfer;
    /******************* Special Thanks ********************/
    public CreditsSection Testers;
    public CreditsSection Special;
    /******************* Final Section ********************/
    public CreditsSection Babies;
    public CreditsSection Pets;
    public CreditsEntry AndYou;

    /// <summary>
    /// Each section's text already ends in a line break, so the sections run on with no blank line
    /// between them. SectionKey is not read here. A null section field throws when its GetCredits
    /// is called.
    /// </summary>
    public string GetAllCredits()
    {
        StringBuilder s = new StringBuilder();
        s.Append(Developers.GetCredits());
        s.Append(OfficeIntern.GetCredits());
        s.Append(ArtDirection.GetCredits());
        s.Append(AddArt.GetCredits());
        s.Append(AddProgramming.GetCredits());
        s.Append(Music.GetCredits());
        s.Append(Sound.GetCredits());
        s.Append(PromoArt.GetCredits());
        s.Append(Trailer.GetCredits());
        s.Append(Branding.GetCredits());
        s.Append(Localization.GetCredits());
        s.Append(Assets.GetCredits());
        s.Append(Prototype.GetCredits());
        s.Append(PrototypeMentoring.GetCredits());
        s.Append(PrototypeIPTransfer.GetCredits());
        s.Append(Testers.GetCredits());
        s.Append(Special.GetCredits());
        s.Append(Babies.GetCredits());
        s.Append(Pets.GetCredits());

        return s.ToString();
    }
}

[System.Serializable]
public abstract class ACreditsSection
{
    /// <summary>
    /// UICreditsPanel passes this key to a localized header; an empty key gives no header there.
    /// </summary>
    public string SectionKey;
    public abstract string GetCredits();
}

[System.Serializable]
public class CreditsSection : ACreditsSection
{
    public List<CreditsEntry> Credits;
    /// <summary>
    /// On by default, so the names come out in a new order on every call unless this is cleared in
    /// the inspector.
    /// </summary>
    public bool Randomize = true;

    public override string GetCredits()
    {
        return GetCreditsFromList(Credits);
    }

    public string GetCreditsFromList(List<CreditsEntry> entries)
    {
        // The shuffle works on this copy and never touches the serialized list. A null Credits
        // list makes the List constructor throw ArgumentNullException.
        List<CreditsEntry> entriesCopy = new List<CreditsEntry>(entries);
        if (Randomize)
        {
            entriesCopy.Shuffle();
        }

        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < entriesCopy.Count; i++)
        {
            CreditsEntry entry = entriesCopy[i];
            // Null slots are skipped, not printed as blank lines. For example, with Randomize off,
            // ["A", null, "B"] gives "A" and "B", each followed by a line break.
            if (entry != null)
            {
                sb.AppendLine(entry.Name);
            }
        }

        return sb.ToString();
    }
}

[System.Serializable]
public class CompanyCreditsSection : CreditsSection
{
    public CreditsEntry CompanyName;

    /// <summary>
    /// The bold company line comes first. base.GetCredits already ends in a line break, so
    /// AppendLine adds a blank line after the list. For example, company "X" with entry "A" gives
    /// "&lt;b&gt;X&lt;/b&gt;", "A", then an empty line.
    /// </summary>
    public override string GetCredits()
    {
        StringBuilder sb = new StringBuilder();
        sb.AppendLine($"<b>{CompanyName.Name}</b>");
        sb.AppendLine(base.GetCredits());

        return sb.ToString();
    }
}

[System.Serializable]
public class AssetsCreditsSection : ACreditsSection
{
    public List<AssetCreditsEntry> Credits;
    /// <summary>
    /// These are TextMeshPro rich-text tags. Despite the ITALICS names, the last pair dims text to
    /// alpha AA and then restores full opacity with FF.
    /// </summary>
    private const string LINE_HEIGHT_START = "<line-height=60%>";
    private const string LINE_HEIGHT_END = "</line-height>";
    private const string SIZE_START = "<size=60%>";
    private const string SIZE_END = "</size>";
    private const string ITALICS_START = "<alpha=#AA>";
    private const string ITALICS_END = "<alpha=#FF>";

    public override string GetCredits()
    {
        List<AssetCreditsEntry> entriesCopy = new List<AssetCreditsEntry>(Credits);
        // There is no Randomize flag here, so asset entries are shuffled on every call.
        entriesCopy.Shuffle();

        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < entriesCopy.Count; i++)
        {
            AssetCreditsEntry entry = entriesCopy[i];
            if (entry != null)
            {
                sb.Append(LINE_HEIGHT_START);
                sb.Append(entry.Name);

                if (!string.IsNullOrEmpty(entry.AssetLink))
                {
                    // An entry named "Pack" with link "L" becomes "<line-height=60%>Pack", a new
                    // line "<size=60%>(<alpha=#AA>L<alpha=#FF> )</size>", then "</line-height>".
                    // Without a link, only the name sits inside the line-height tags.
                    sb.AppendFormat("\n{0}({1}{2}{3} ){4}\n", SIZE_START, ITALICS_START, entry.AssetLink, ITALICS_END, SIZE_END);
                }

                sb.AppendLine(LINE_HEIGHT_END);
            }
        }

        return sb.ToString();
    }
}

[System.Serializable]
public class CreditsEntry
{
    public string Name;
}

[System.Serializable]
public class AssetCreditsEntry : CreditsEntry
{
    public string AssetLink;
    public bool IsPlaceholder;
}
