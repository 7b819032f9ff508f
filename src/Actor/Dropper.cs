/*
 * Spawns item and gold-coin pickups around the dropper's position, with odds set by the current
 * stage score, and registers them with the GameMaster. Init must be called by whoever creates the
 * dropper, because Start destroys the dropper's own object. Each spawned pickup goes through
 * AddDropItem. AddDropItem merges the pickup into the GameMaster's dropItems list by item ID and
 * type.
 */
using System;
using UnityEngine;
using MelmeRa.THStrike;

namespace MelmeRa.Actor {
	/// <summary>
	/// Class for dropping items.
	/// </summary>
	public class Dropper : MonoBehaviour {

		[SerializeField]
		private GameObject m_dropItemPrefab = null;				// ドロップアイテムプレハブ

		[SerializeField]
		private float m_range = 0.5f;							// 出現範囲

		#region Unity event functions

		/// <summary>
		/// Because of this, everything the dropper does has to happen in Init, before Unity calls
		/// Start.
		/// </summary>
		private void Start () {
			// 念のため消しておく
			GameObject.Destroy(gameObject);
		}

		#endregion

		/// <summary>
		/// Init the specified attribute.
		/// </summary>
		/// <param name="attribute">Attribute.</param>
		public void Init (int attribute) {
			// The ten probability thresholds and the ten item IDs are paired by index, so
			// dropProb[j] decides whether dropTable[j] is chosen.
			DropItemTable dropItemTable = SingletonMonoBehaviour<MasterDB>.Instance.GetDropItemTable(attribute);
			int[] dropProb = new int [] {
											dropItemTable.Drop1_Prob, dropItemTable.Drop2_Prob, dropItemTable.Drop3_Prob, dropItemTable.Drop4_Prob,dropItemTable.Drop5_Prob, 
											dropItemTable.Drop6_Prob, dropItemTable.Drop7_Prob, dropItemTable.Drop8_Prob, dropItemTable.Drop9_Prob, dropItemTable.Drop10_Prob
										};

			int[] dropTable = new int [] {
											dropItemTable.Drop1, dropItemTable.Drop2, dropItemTable.Drop3, dropItemTable.Drop4, dropItemTable.Drop5,
											dropItemTable.Drop6, dropItemTable.Drop7, dropItemTable.Drop8, dropItemTable.Drop9, dropItemTable.Drop10
			};

			int itemProb = 0;
			int cashProb = 0;

			// Only the first matching tier applies. For example, a score of 950 fails the 1000
			// check and passes the 800 check, giving itemProb 30 and cashProb 5.
			int stageScore = SingletonMonoBehaviour<GameMaster>.Instance.stageScore;
			if (stageScore >= 10000) {
				itemProb = 80;
				cashProb = 30;

			} else if (stageScore >= 5000) {
				itemProb = 60;
				cashProb = 20;

			} else if (stageScore >= 1000) {
				itemProb = 40;
				cashProb = 10;

			} else if (stageScore >= 800) {
				itemProb = 30;
				cashProb = 5;

			} else if (stageScore >= 400) {
				itemProb = 20;
				cashProb = 3;

			} else if (stageScore >= 100) {
				itemProb = 15;
				cashProb = 1;

			} else {
				itemProb = 10;
				cashProb = 0;
			}

			// アイテムを獲得するか判定
			if (GameMath.CalcProbability(itemProb, 100)) {
				// アイテムの数列から乱数を取り出す
				int randomNum = UnityEngine.Random.Range(0, 100);
				// The scan runs from index 9 down to 0, and the first threshold above the roll
				// wins. For example, with dropProb[9]=5 and dropProb[8]=20, a roll of 12 skips
				// index 9 and picks index 8.
				for (int j = 9; j >= 0; j--) {
					if (randomNum < dropProb [j]) {
						// The pickup lands on a circle of radius m_range around the dropper, at a
						// random angle.
						Vector2 dropItemPos = transform.position;
						float radian = 0;
						// 向き決定
						radian = UnityEngine.Random.Range(-360f, 360f) * Mathf.Deg2Rad;
						// 座標の演算
						dropItemPos.x += Mathf.Cos(radian) * m_range;
						dropItemPos.y += Mathf.Sin(radian) * m_range;

						// アイテム生成
						GameObject dropItem = Instantiate(m_dropItemPrefab, new Vector3(dropItemPos.x, dropItemPos.y), Quaternion.identity);
						DropItem dropScript = dropItem.GetComponent<DropItem>();

						// ドロップアイテム画像生成
						GameObject item = Resources.Load("Prefab/Sprite/Item/" + dropTable [j]) as GameObject;

						// The ID and type are set only when the sprite prefab for that ID exists.
						if (item != null) {
							dropScript.itemID = dropTable [j];
							dropScript.itemType = ItemType.Item;

							Instantiate (item, dropItem.transform, false);
						}

						// リストに追加する
						AddDropItem(dropScript);

						break;
					}
				}
			}

			// ゴールド獲得
			if (GameMath.CalcProbability(cashProb, 100)) {
				// アイテム生成
				Vector2 dropItemPos = transform.position;
				float radian = 0;
				// 向き決定
				radian = UnityEngine.Random.Range(-360f, 360f) * Mathf.Deg2Rad;
				// 座標の演算
				dropItemPos.x += Mathf.Cos(radian) * m_range;
				dropItemPos.y += Mathf.Sin(radian) * m_range;

				// Gold always uses item ID 0 with type GoldCoin, so every coin merges into one
				// list entry.
				GameObject dropItem = Instantiate(m_dropItemPrefab, new Vector3(dropItemPos.x, dropItemPos.y), Quaternion.identity);
				DropItem dropScript = dropItem.GetComponent<DropItem>();

				// ドロップアイテム画像生成
				GameObject item = Resources.Load("Prefab/Sprite/Coins/GoldCoin") as GameObject;

				// ドロップアイテム情報生成
				dropScript.itemID = 0;
				dropScript.itemType = ItemType.GoldCoin;

				Instantiate(item, dropItem.transform, false);

				// リストに追加する
				AddDropItem(dropScript);
			}
		}

		/// <summary>
		/// ゲームマスターにドロップアイテムを登録する
		/// </summary>
		/// <param name="drop"></param>
		private void AddDropItem(DropItem drop) {
			// A pickup matching both ID and type raises the existing entry's dropCount; otherwise
			// the new script is added.
			DropItem dropItem = SingletonMonoBehaviour<GameMaster>.Instance.dropItems.Find(item => (item.itemID == drop.itemID) && (item.itemType == drop.itemType));
			if (dropItem != null) {
				dropItem.dropCount++;
			} else {
				SingletonMonoBehaviour<GameMaster>.Instance.dropItems.Add(drop);
			}
		}
	}
}
