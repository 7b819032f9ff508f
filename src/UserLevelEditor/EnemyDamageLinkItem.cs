/*
 * Edits the damage-link list of the enemy open in EnemyEditor. Each link is a uniqueID string that
 * names either the boss or another stage object. Two dropdowns work together: m_damageLinkList
 * picks which link slot is being edited, and m_targetList shows and sets what that slot points to.
 * Reload rebuilds both dropdowns from StageEditor's stage and EnemyEditor's target. The add and
 * delete buttons change the list and then call Reload. The value-change handlers either write the
 * chosen target's uniqueID into the selected slot or move the target dropdown to match the slot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace MelmeRa.UserLevelEditor
{
    /// <summary>
    /// ダメージ連動に指定するアイテムを管理するクラス
    /// </summary>
    public class EnemyDamageLinkItem : MonoBehaviour
    {
        /// <summary>
        /// The add button stops at four links per enemy.
        /// </summary>
        private const int MAX_LINK = 4;

        [SerializeField]
        private Dropdown    m_damageLinkList;
        [SerializeField]
        private Dropdown    m_targetList;
        [SerializeField]
        [Space]
        private GameObject  m_itemPanel;
        

        #region Unity event methods
        // Use this for initialization
        void Start()
        {
            Reload();
        }
        #endregion

        #region Public methods

        public void Reload()
        {
            // Requires a stage. Without one, neither dropdown is rebuilt.
            LevelFileData.Stage stage = StageEditor.Instance.editStage;

            // ステージデータがなければ実行不可
            if (stage == null)
            {
                return;
            }

            // 敵データを持ってくる
            List<LevelFileData.ObjectData> enemyDatas = stage.objects;

            // ターゲットリストを更新
            m_targetList.ClearOptions();

            Dropdown.OptionData data;

            // 一つはオブジェクトとは別でボス情報を設定しておく
            // Option 0 is always the boss, so enemy i appears at option i + 1 in the target list.
            data = new Dropdown.OptionData();
            data.text = "ボスと";
            m_targetList.options.Add(data);

            for (int i = 0; i < enemyDatas.Count; i++)
            {
                data = new Dropdown.OptionData();
                data.text = enemyDatas[i].name;
                m_targetList.options.Add(data);
            }

            m_targetList.RefreshShownValue();

            // 現在のターゲットを取得
            LevelFileData.ObjectData editTarget = EnemyEditor.Instance.editTarget;

            // リンクリスト更新
            m_damageLinkList.ClearOptions();

            // Link slots are listed as リンク[0], リンク[1] and so on, one per damageLink entry, and the
            // selection resets to the first slot.
            if (editTarget != null)
            {
                for (int i = 0; i < editTarget.damageLink.Count; i++)
                {
                    data = new Dropdown.OptionData();
                    data.text = "リンク[" + i + "]";
                    m_damageLinkList.options.Add(data);
                }

                //リストの現在受けている状態全てを表示する
                m_damageLinkList.value = 0;

                // The target dropdown is synced only when a first link exists to show.
                if (editTarget.damageLink.Count > 0)
                {
                    TargetListUpdate(editTarget.damageLink[0], enemyDatas);
                }
              

                // ドロップダウンリストがデータゼロ個だったら表示しないように
                m_itemPanel.SetActive((editTarget.damageLink.Count == 0) ? false : true);

            }
            else
            {
                // With no edit target, the item panel is hidden and the slot dropdown stays empty.
                m_itemPanel.SetActive(false);
            }

            m_damageLinkList.RefreshShownValue();
        }

        /// <summary>
        /// リンク追加ボタンを押したときの処理
        /// </summary>
        public void OnClick_AddDamageLink()
        {
            LevelFileData.ObjectData editTarget = EnemyEditor.Instance.editTarget;

            if (editTarget == null)
            {
                return;
            }

            if (editTarget.damageLink.Count >= MAX_LINK)
            {
                return;
            }
 
            // The new slot holds string.Empty until a target is chosen in the target dropdown.
            editTarget.damageLink.Add(string.Empty);

            // Reload rebuilds both dropdowns so the new slot appears in the list.
            Reload();
        }

        /// <summary>
        /// リンク削除ボタンを押したときの処理
        /// </summary>
        public void OnClick_DeleteDamageLink()
        {
            LevelFileData.ObjectData editTarget = EnemyEditor.Instance.editTarget;

            if (editTarget == null)
            {
                return;
            }

            // Guards RemoveAt against an empty list.
            if (editTarget.damageLink.Count <= 0)
            {
                return;
            }

            // 現在選択を消す
            editTarget.damageLink.RemoveAt(m_damageLinkList.value);

            // The selection goes back to the first slot because the indices after the removed slot
            // have shifted down.
            m_damageLinkList.value = 0;
            m_damageLinkList.RefreshShownValue();

            Reload();
        }

        /// <summary>
        /// value is the target dropdown index. Option 0 writes the boss's uniqueID from
        /// LevelEditor's level data, and option i writes stage object i - 1, so option 3 gives
        /// objects[2]. The write goes to the slot currently selected in m_damageLinkList.
        /// </summary>
        public void OnValueChange_DamageLinkTarget(int value)
        {
            LevelFileData.Stage stage = StageEditor.Instance.editStage;
            LevelFileData.ObjectData editTarget = EnemyEditor.Instance.editTarget;
            List<LevelFileData.ObjectData> linkTargets = stage.objects;

            if (editTarget == null || linkTargets == null || editTarget.damageLink.Count == 0)
            {
                return;
            }

            // ボスだったら別でステージエディタ画面のデータを参照にしないとだめ
            if (value == 0)
            {
                editTarget.damageLink[m_damageLinkList.value] = LevelEditor.Instance.levelData.boss.uniqueID;
            }
            else
            {
                editTarget.damageLink[m_damageLinkList.value] = linkTargets[value - 1].uniqueID;
            }
            
        }

        // リストの値が変更された時
        public void OnValueChange_DamageLinkList(int value)
        {

            // Shows the chosen slot's stored target by moving the target dropdown to it.
            LevelFileData.Stage stage = StageEditor.Instance.editStage;
            LevelFileData.ObjectData editTarget = EnemyEditor.Instance.editTarget;
            List<LevelFileData.ObjectData> linkTargets = stage.objects;

            if (editTarget == null || linkTargets == null || editTarget.damageLink.Count == 0)
            {
                return;
            }

            // リストに応じたターゲットGUIDに合わせて、呼び出しているドロップダウンメニューも変更
            string targetGuid = editTarget.damageLink[value];

            TargetListUpdate(targetGuid, linkTargets);
        }


        /// <summary>
        /// Searches objects in order for guid. A match at idx selects option idx + 1, and anything
        /// else, including the boss's uniqueID, selects option 0. For example, a guid matching
        /// objects[1] selects option 2.
        /// </summary>
        private void TargetListUpdate(string guid , List<LevelFileData.ObjectData> objects)
        {
            // ターゲットGUIDがどのリストにあるか探す
            // 一つはオブジェクトとは別でボス情報を設定しておく
            int idx;
            bool find = false;
            // idx is declared outside the loop so it still holds the match position after the
            // break.
            for (idx = 0; idx < objects.Count; idx++)
            {
                if (objects[idx].uniqueID == guid)
                {
                    find = true;
                    break;
                }
            }

            if (find)
            {
                m_targetList.value = idx + 1;
                m_targetList.RefreshShownValue();
            }
            else
            {
                m_targetList.value = 0;
                m_targetList.RefreshShownValue();
            }   
        }
        #endregion

        #region Private methods

        /// <summary>
        /// 文字列をint型へ変換
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private int StrToInt(string value)
        {
            // An empty string, or text that is not a number, gives 0.
            if (value.Length == 0)
            {
                return 0;
            }

            return int.TryParse(value, out int result) ? result : 0;
        }

        private float StrToSingle(string value)
        {
            // Same rule as StrToInt: empty or non-numeric text gives 0. float.TryParse uses the
            // current culture here, so the decimal separator follows system settings.
            if (value.Length == 0)
            {
                return 0;
            }

            return float.TryParse(value, out float result) ? result : 0f;
        }
        #endregion
    }

}
