/*
 * Empty component; TileMap.DestroyAll finds the children to delete by it.
 */
using UnityEngine;

namespace MelmeRa.GameStage
{
    public class Tile : MonoBehaviour
    {
		public Tile()
		{
		}
		
		private void Start()
        {
		}
    }
}
