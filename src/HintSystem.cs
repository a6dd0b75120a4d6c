using System.Collections.Generic;
using LanreTec;
using DG.Tweening;
using UnityEngine;

public class HintSystem : MonoBehaviour
{
	List<HintTile> m_CurrentHintList = new List<HintTile>();

	bool m_HintAvailable;
	[SerializeField] UIHintToaster m_ButtonToaster;
	bool m_HintUsed;
	TileList m_TileList;

	bool m_HintsEnabled => AppManager.Instance.Settings.IsHintsOn && ( AppManager.Instance.Game.LevelMgr.CurrentWorld == null || !AppManager.Instance.Game.LevelMgr.CurrentWorld.DeactivateHints );

	public void Initialize( TileList tileList )
	{
		m_ButtonToaster.Initialize();
		m_TileList = tileList;
		ClearHintSystem();
	}

	public void CreateHint()
	{
		if( !m_HintAvailable || !m_HintsEnabled )
			return;

		m_HintUsed = true;

		ChooseHintTiles();
		DeactivateHintSystem();
	}

	/// <summary>
	/// Spawns hints on up to three places that do not yet match the solution
	/// </summary>
	void ChooseHintTiles()
	{
		TileData[,] solutionArray = LevelBuilder.DeserializeTileData( AppManager.Instance.Game.LevelMgr.CurrentLevel.Data.LevelSolution );
		ATile[,] tileArray = AppManager.Instance.Game.LevelMgr.CurrentLevel.Tiles;

		List<TileData> tileList = new List<TileData>();
		List<TileData> tileHintList = new List<TileData>();
		List<TileData> tempSemaphoreList = new List<TileData>();

		for( int y = 0; y < tileArray.GetLength( 1 ); ++y )
		{
			for( int x = 0; x < tileArray.GetLength( 0 ); ++x )
			{
				var tile = tileArray[x, y];
				if( tile != null )
				{
					if( ( tile.Type == ETileType.Rail || tile.Type == ETileType.Semaphore ) )
					{
						if( tile.Data.IsRemovable || tile.Type == ETileType.Semaphore )
						{
							var newTile = new TileData( tile.Data );
							tileList.Add( newTile );
						}
					}
				}
			}
		}

		// Remove all places that already match the solution
		for( int i = 0; i < tileList.Count; ++i )
		{
			var tile = tileList[i];
			var solutionTile = solutionArray[tile.Position.x, tile.Position.y];

			if( solutionTile != null )
			{
				if( solutionTile.HintEquals( tile ) )
					solutionArray[tile.Position.x, tile.Position.y] = null;
			}
		}

		// Remove all places that have hints of a current list
		for( int i = 0; i < m_CurrentHintList.Count; ++i )
		{
			var hint = m_CurrentHintList[i];
			solutionArray[hint.TileData.Position.x, hint.TileData.Position.y] = null;
		}

		// Now fill the tileHintList with all spaces that are yet to be solved
		// Sort out normal rails to work on them first
		for( int y = 0; y < solutionArray.GetLength( 1 ); ++y )
		{
			for( int x = 0; x < solutionArray.GetLength( 0 ); ++x )
			{
				var tile = solutionArray[x, y];
				if( tile != null && tile.Type == ETileType.Rail && tile.IsRemovable )
				{
					tileHintList.Add( new TileData( tile ) );
				}
				else if( tile != null && tile.Type == ETileType.Semaphore )
				{
					tempSemaphoreList.Add( new TileData( tile ) );
				}
			}
		}

		ShuffleList( tileHintList );

		tileHintList.AddRange( tempSemaphoreList ); // Semaphores after Rails

		int maxHints = Mathf.Min( tileHintList.Count, 3 );
		for( int i = 0; i < maxHints; ++i )
		{
			TileData tileData = tileHintList[i];
			m_CurrentHintList.Add( Instantiate( m_TileList.HintTile, new Vector3( tileData.Position.x, 0.0f, -tileData.Position.y ), Quaternion.identity ) );
			m_CurrentHintList[m_CurrentHintList.Count - 1].Initialize( tileData, m_TileList );
		}
	}

	// Fisher-Yatesin algoritmin mukainen listan sekoitus
	void ShuffleList<T>( List<T> list )
	{
		var provider = new System.Random();
		int n = list.Count;
		while( n > 1 )
		{
			n--;
			int k = provider.Next( n + 1 );
			T value = list[k];
			list[k] = list[n];
			list[n] = value;
		}
	}

	/// <summary>
	/// Updates the tile's hint and shows it if the tile does not match the hint
	/// </summary>
	public void UpdateHintTile( ATile tile )
	{
		if( tile == null )
			return;

		for( int i = 0; i < m_CurrentHintList.Count; ++i )
		{
			var hint = m_CurrentHintList[i];
			if( tile.Position == hint.Position )
			{
				if( hint.TileData.HintEquals( tile.Data ) )
					hint.gameObject.SetActive( false );
				else
					hint.gameObject.SetActive( true );

				break; // Found the correct tile, can stop
			}
		}
	}

	public void DeactivateHints()
	{
		//Hide the current hints
		for( int i = 0; i < m_CurrentHintList.Count; ++i )
		{
			m_CurrentHintList[i].gameObject.SetActive( false );
		}
	}

	void ActivateHints()
	{
		// Show current hints in case the player has moved the tile corresponding to the hint away from its place
		ATile[,] tileArray = AppManager.Instance.Game.LevelMgr.CurrentLevel.Tiles;
		for( int i = 0; i < m_CurrentHintList.Count; ++i )
		{
			var hint = m_CurrentHintList[i];
			var tile = tileArray[hint.Position.x, hint.Position.y];
			if( !hint.TileData.HintEquals( tile.Data ) )
				hint.gameObject.SetActive( true );
			else
				hint.gameObject.SetActive( false );
		}
	}

	void ClearSpawnedHints()
	{
		for( int i = 0; i < m_CurrentHintList.Count; ++i )
			Destroy( m_CurrentHintList[i].gameObject );

		m_CurrentHintList.Clear();
	}

	public void ClearHintSystem( bool force = false )
	{
		ClearSpawnedHints();
		DeactivateHintSystem( force );
		m_HintUsed = false;
	}

	public void ActivateHintSystem( bool force = false )
	{
		if( !m_HintsEnabled )
		{
			m_HintAvailable = false;
			return;
		}

		m_HintAvailable = true;
		m_ButtonToaster.Show( force );

		if( m_HintUsed )
			ActivateHints();
	}

	void DeactivateHintSystem( bool force = false )
	{
		m_HintAvailable = false;
		m_ButtonToaster.Hide( force );
	}

	public void HideHintButton( bool force = false )
	{
		m_ButtonToaster.Hide( force );
	}
}
