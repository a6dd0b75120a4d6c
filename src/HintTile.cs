/*
 * Shows a placement hint for one tile. Initialize keeps its own TileData instance, switches on the
 * child objects that match its rail variant, type and removability, turns the object to the tile's
 * rotation, and gives every renderer the shared hint material. Non-removable tiles get the same
 * hint color at alpha 0.85. The read-only properties read from the stored data, so they are valid
 * only after Initialize.
 */
using System.Collections.Generic;
using LanreTec;
using DG.Tweening;
using UnityEngine;

public class HintTile : CachedMonoBehaviour
{
	[SerializeField] List<Renderer> m_HintRenderers;
	[SerializeField] GameObject m_StraightHintParent;
	[SerializeField] GameObject m_CornerHintParent;
	[SerializeField] GameObject m_TripleHint;
	[SerializeField] Transform m_TripleCornerRail;
	[SerializeField] GameObject m_StraightRailtHint;
	[SerializeField] GameObject m_CornerRailHint;
	[SerializeField] GameObject m_StraightSemaphoreHint;
	[SerializeField] GameObject m_CornerSemaphoreHint;

	TileData m_TileData;

	public Vector2Int Position => m_TileData.Position;
	public ETileType Type => m_TileData.Type;
	public bool TripleLeftTurn => m_TileData.TripleLeftTurn; // Both semaphores and normal rails have this information
	public int Rotation => m_TileData.Rotation; // 0 = topright, 1 = bottomright, 2 = bottomleft, 3 = topleft
	public ERailVariant Variant => m_TileData.RailVariant;
	public TileData TileData => m_TileData;

	public void Initialize( TileData tileData, TileList tileList )
	{
		m_TileData = new TileData( tileData );
		EnableRailHintType();

		Color cachedHintColor = tileList.MatHintTileCopy.GetColor( "_HintColor" );
		Color secondaryHintColor = new Color( cachedHintColor.r, cachedHintColor.g, cachedHintColor.b, 0.85f );

		// Each rotation step turns the hint -90 degrees about Y, so Rotation 3 gives -270.
		Transform.rotation = Quaternion.Euler( Vector3.up * -90 * Rotation );

		for( int i = 0; i < m_HintRenderers.Count; ++i )
		{
			m_HintRenderers[i].material = tileList.MatHintTileCopy;
			if( !tileData.IsRemovable )
				m_HintRenderers[i].material.SetColor( "_HintColor", secondaryHintColor ); // Semaphore is a bridge, slightly more transparent hint
		}
	}

	void EnableRailHintType()
	{
		// A Triple variant enables only the triple object, and neither the semaphore nor the rail
		// overlay below.
		m_StraightHintParent.gameObject.SetActive( m_TileData.RailVariant == ERailVariant.Straight );
		m_CornerHintParent.gameObject.SetActive( m_TileData.RailVariant == ERailVariant.Corner );
		m_TripleHint.gameObject.SetActive( m_TileData.RailVariant == ERailVariant.Triple );

		// Semaphore overlays depend on Type and rail overlays depend on IsRemovable, so a tile
		// that is both a semaphore and removable shows both overlays.
		m_StraightSemaphoreHint.SetActive( m_TileData.Type == ETileType.Semaphore && m_TileData.RailVariant == ERailVariant.Straight );
		m_CornerSemaphoreHint.SetActive( m_TileData.Type == ETileType.Semaphore && m_TileData.RailVariant == ERailVariant.Corner );

		m_StraightRailtHint.SetActive( m_TileData.RailVariant == ERailVariant.Straight && m_TileData.IsRemovable );
		m_CornerRailHint.SetActive( m_TileData.RailVariant == ERailVariant.Corner && m_TileData.IsRemovable );
		if( m_TileData.RailVariant == ERailVariant.Triple )
		{
			// A scale of (-1, 1, 1) mirrors the corner rail for left turns. Otherwise it is set
			// back to normal.
			if( TripleLeftTurn )
				m_TripleCornerRail.localScale = new Vector3( -1, 1, 1 );
			else
				m_TripleCornerRail.localScale = new Vector3( 1, 1, 1 );
		}
	}
}
