/*
 * Lays out a grid of prefab tiles under this object and can remove them. CreateTile places countX
 * by countY copies spaced by width and height; DestroyAll deletes every child carrying a Tile.
 */
using UnityEngine;

namespace MelmeRa.GameStage
{
	public class TileMap : MonoBehaviour
	{
		// 横に配置する数
		[SerializeField]
		private int m_countX = 1;

		// 縦に配置する数
		[SerializeField]
		private int m_countY = 1;

		// 横幅
		[SerializeField]
		private float m_width = 1f;

		// 縦幅
		[SerializeField]
		private float m_height = 1f;

		[SerializeField]
		private GameObject m_tilePrefab;

		private void Start()
		{
		}

		public void DestroyAll()
		{
			Tile[] tiles = transform.GetComponentsInChildren<Tile>();
			foreach( Tile tile in tiles )
			{
				DestroyImmediate( tile.gameObject );
			}
		}

		public void CreateTile()
		{
			for( int y = 0; y < m_countY; y++ )
			{
				for( int x = 0; x < m_countX; x++ )
				{
					GameObject tile = Instantiate( m_tilePrefab, new Vector2( x * m_width, y * m_height ), Quaternion.identity );
					// SetParent with false keeps the given coordinates as local ones, so the grid
					// moves with this object.
					tile.transform.SetParent( this.transform, false );
				}
			}
		}
	}
}
