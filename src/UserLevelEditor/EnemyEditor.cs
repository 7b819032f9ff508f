/*
 * Runs the level editor's panel for the enemies and objects placed in the current stage. It builds
 * a list item per stage object, copies the selected ObjectData (editTarget) into input fields,
 * writes field edits back into that same object, and respawns the EditEnemy markers shown in the
 * edit scene. Selection is shared state: pointer picks, list clicks, add and duplicate, and Reload
 * all set editTarget, and Update compares it with oldEditTarget to refresh the detail panel once
 * per change. Under the target sits a chain of selections: editPattern, then the selected weapon,
 * move point, gimmick, weak point and medical entry of that pattern, each rebuilt from an index by
 * its own Reload method. The boss is the one special object: its data comes from LevelEditor's
 * level data, while its position is kept per stage in bossPosition and copied back and forth.
 */
using UnityEngine;
using System.Collections.Generic;
using MelmeRa.BridavoUI;
using MelmeRa.THStrike;
using MelmeRa.UserLevelEditor;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace MelmeRa.UserLevelEditor
{
    public class EnemyEditor : SingletonMonoBehaviour<EnemyEditor>
    {
        /// <summary>
        /// Chooses which stage objects Reload turns into list items. OnValueChange_EnemyFilter
        /// casts the dropdown index straight to this enum, so member order decides what each index
        /// means.
        /// </summary>
        public enum EnemyFilter
        {
            All,
            Enemy,
            Object,
        }

        /// <summary>
        /// Matches the int stored in ObjectData.objectType: Enemy is 0 and Object is 1. The same
        /// int is written into the m_objectType dropdown and read back from it, so the dropdown's
        /// option order has to follow this order.
        /// </summary>
        private enum ObjectType
        {
            Enemy,
            Object,
        }

        /// <summary>
        /// Upper limits checked before anything is added or duplicated. MAX_ENEMYS caps stage
        /// objects and just returns when reached; the per-target and per-pattern limits show
        /// LevelEditor's out-of-range message instead.
        /// </summary>
        public const int MAX_PATTERNS = 6;
        public const int MAX_ENEMYS = 50;
        public const int MAX_WEAPONS = 8;
        public const int MAX_LIFES = 6;
        public const int MAX_GIMMICKS = 4;
        public const int MAX_MOVEPOINTS = 8;
        public const int MAX_WEAKPOINTS = 6;
        /// <summary>
        /// Bounds that OnEndEdit_EnemyScale clamps the typed scale into.
        /// </summary>
        public const float MIN_ENEMY_SCALE = 0.5f;
        public const float MAX_ENEMY_SCALE = 5.0f;
        public const int MAX_MEDICALS = 5;
        /// <summary>
        /// Local scale given to the sprite copy under each scene marker; the boss always uses the
        /// enemy value.
        /// </summary>
        public const float ENEMY_IMG_SCALE = 0.3f;
        public const float OBJECT_IMG_SCALE = 0.5f;

        /// <summary>
        /// True only after a pointer-down hit an EditEnemy while direct edit was on; pointer-up
        /// clears it, and OnDrag does nothing while it is false.
        /// </summary>
        bool m_draging = false;
        /// <summary>
        /// World position of the last pointer sample, replaced on every drag event so each event
        /// moves the target only by the distance since the previous one.
        /// </summary>
        Vector3 m_pointerDownPos;

        /// <summary>
        /// Last filter chosen in the list. Add, duplicate, delete and return all call Reload with
        /// it, so the list keeps its filter across edits.
        /// </summary>
        EnemyFilter m_enemyFilter;
        /// <summary>
        /// The target the detail panel was last filled for. Update compares it to editTarget by
        /// reference.
        /// </summary>
        public LevelFileData.ObjectData oldEditTarget { get; set; }
        /// <summary>
        /// The object being edited: either an entry of the current stage's objects list or the
        /// level's boss. Most field handlers write to it directly, so they expect a target to be
        /// selected.
        /// </summary>
        public LevelFileData.ObjectData editTarget { get; set; }
        /// <summary>
        /// Pattern picked by ReloadPatterns; null when the target has no patterns, which makes
        /// every sub-list reload clear its item view.
        /// </summary>
        public LevelFileData.Pattern editPattern { get; set; }
        /// <summary>
        /// Each of these five holds the selected entry of one list inside editPattern and is set
        /// only by the matching Reload method.
        /// </summary>
        public LevelFileData.MovePoint editMovePoint { get; set; }
        public LevelFileData.WeaponData editWeapon { get; set; }
        public LevelFileData.WeakPoint editWeakPoint { get; set; }
        public LevelFileData.GimmickData editGimmick { get; set; }
        public LevelFileData.MedicalData editMedical { get; set; }


        /// <summary>
        /// The list panel and the property panel are shown one at a time; inside the property
        /// panel, the enemy and object edit panels are swapped to match objectType.
        /// </summary>
        [SerializeField]
        GameObject m_enemyListPanel, m_enemyPropPanel, m_enemyEditPanel, m_objectEditPanel;

        //敵・オブジェクトのパラメータ画面
        [Space]
        [SerializeField]
        Image m_enemyImage;
        [Space]
        [SerializeField]
        InputField m_attributeText;
        [SerializeField]
        InputField m_ability1Text;
        [SerializeField]
        InputField m_ability2Text;
        [SerializeField]
        InputField m_enemyTagText;
        [SerializeField]
        InputField m_enemyIDText;
        [SerializeField]
        InputField m_typeText;
        [SerializeField]
        InputField m_enemyScaleText;
        [SerializeField]
        InputField m_damageScaleText;
        [SerializeField]
        InputField m_angleText;
        [SerializeField]
        InputField m_attackText;
        [SerializeField]
        InputField m_moveLoopStartIdxText;
        [SerializeField]
        Vector2InputField m_enemyPos;
        [SerializeField]
        InputField m_enemyNameText;
        [SerializeField]
        InputField m_escapeTurnText;
        [Space]
        [SerializeField]
        Toggle m_enemyKeyToggle;
        [SerializeField]
        Toggle m_enemyFlipToggle;
        [SerializeField]
        Toggle m_moveLoopToggle;

        [Space]
        [SerializeField]
        Dropdown m_enemyListDropDown;

        [SerializeField]
        Dropdown m_enemyTypeDropdown;
        [SerializeField]
        Dropdown m_enemyPatternsDropdown;
        [SerializeField]
        Dropdown m_enemyMovePointsDropDown;
        [SerializeField]
        Dropdown m_enemyWeaponsDropDown;
        [SerializeField]
        Dropdown m_enemyWeaksDropDown;
        [SerializeField]
        Dropdown m_enemyMedicalDropDown;
        [SerializeField]
        Dropdown m_enemyGimmicksDropDown;

        [SerializeField]
        Dropdown m_objectType;
        [SerializeField]
        Dropdown m_objectList;

        [Space]
        [SerializeField]
        GameObject m_enemyItemPrefab;
        [SerializeField]
        GameObject m_enemyLifeItemPrefab;
        [SerializeField]
        GameObject m_editEnemyPrefab;

        [Space]
        [SerializeField]
        GameObject m_enemyItemParent;
        [SerializeField]
        GameObject m_enemyLifeItemParent;
        [SerializeField]
        GameObject m_editEnemyParent;

        [Space]
        [SerializeField]
        EnemyWeaponItem m_weaponItem;
        [SerializeField]
        EnemyWeakPointItem m_weakPointItem;
        [SerializeField]
        EnemyMedicalItem m_enemyMedicalItem;
        [SerializeField]
        EnemyMovePointItem m_movePointItem;
        [SerializeField]
        EnemyGimmickItem m_gimmickItem;
        [SerializeField]
        EnemyDamageLinkItem m_damageLinkItem;

        [Space]
        [SerializeField]
        EditEnemyStatus m_editEnemyStatus;

        //=============================================================================
        //初期化
        //=============================================================================
        void Start()
        {
            // ドロップダウンメニュー用にデータを取得し、敵をドロップダウンに追加
            List<CharacterTable> characters = MasterDB.Instance.GetCharacters();
            // Options are added in table order, so a dropdown index equals an id:
            // UpdateEnemyParameter and Reload write editTarget.id straight into value, and the
            // value-change handlers store the chosen index back as the id.
            m_enemyListDropDown.ClearOptions();
            for(int i = 0; i < characters.Count; i++)
            {
                m_enemyListDropDown.options.Add(new Dropdown.OptionData { text = characters[i].Name });
            }
            m_enemyListDropDown.RefreshShownValue();

            // ドロップダウンメニュー用にデータを取得し、オブジェクトをドロップダウンに追加
            List<ObjectTable> objects = MasterDB.Instance.GetObjects();
            // Same for the object table, which has its own id space separate from the character
            // table.
            m_objectList.ClearOptions();
            for(int i = 0; i < objects.Count; i++)
            {
                m_objectList.options.Add(new Dropdown.OptionData { text = objects[i].Name });
            }
            m_objectList.RefreshShownValue();
        }

        //=============================================================================
        //OnEnable
        //=============================================================================
        void OnEnable()
        {
            // Without a stage editor both panels are hidden and no reload happens.
            if (StageEditor.Instance == null)
            {
                m_enemyListPanel.SetActive(false);
                m_enemyPropPanel.SetActive(false);
                return;
            }

            // The property panel always starts closed; the list panel opens only when a stage is
            // being edited.
            if (StageEditor.Instance.editStage != null)
            {
                m_enemyListPanel.SetActive(true);
                m_enemyPropPanel.SetActive(false);
            }
            else
            {
                m_enemyListPanel.SetActive(false);
                m_enemyPropPanel.SetActive(false);
            }

            // Rebuilds the list, the scene markers and the selection with the remembered filter.
            Reload(m_enemyFilter);
        }

        //=============================================================================
        //レベルエディタ上で行う操作処理
        //=============================================================================
        public void OnPointerDown(BaseEventData e)
        {
            // Used as an event-trigger handler, so the base event data is cast to pointer data.
            PointerEventData pointer = e as PointerEventData;
            // Picking is skipped while the editor's foldout flag is set.
            if (!LevelEditor.Instance.foldout)
            {
                // A 2D raycast with zero direction only tests which collider lies under the point;
                // only colliders carrying EditEnemy count. Setting editTarget lets Update refresh
                // the panel on the next frame.
                var rh = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(pointer.position), Vector2.zero);
                if (rh)
                {
                    var enemy = rh.collider.gameObject.GetComponent<EditEnemy>();
                    if (enemy)
                    {
                        editTarget = enemy.enemyData;
                        // Outside direct edit mode a click only selects; dragging starts only when
                        // direct edit is on.
                        if (LevelEditor.Instance.directEdit)
                        {
                            m_pointerDownPos = Camera.main.ScreenToWorldPoint(pointer.position);
                            m_draging = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ends any drag, whether or not one had started.
        /// </summary>
        public void OnPointerUp(BaseEventData e)
        {
            m_draging = false;
        }

        public void OnDrag(BaseEventData e)
        {
            PointerEventData pointer = e as PointerEventData;
            // Every line below relies on the editTarget chosen at pointer-down.
            if (m_draging)
            {
                Vector3 worldPos = Camera.main.ScreenToWorldPoint(pointer.position);

                // With grid snap the target jumps to the edit cursor's world position rather than
                // following the pointer, so snapping follows whatever the cursor itself does. The
                // position fields here get default number formatting, not the two-decimal format
                // used elsewhere.
                if (LevelEditor.Instance.gridSnap)
                {
                    editTarget.position = Camera.main.ScreenToWorldPoint(LevelEditor.Instance.editCursor.position);
                    m_enemyPos.inputX.text = editTarget.position.x.ToString();
                    m_enemyPos.inputY.text = editTarget.position.y.ToString();
                    // The boss also writes the stage's bossPosition, because UpdateEditEnemy
                    // copies bossPosition back onto the boss on every respawn.
                    if (editTarget == LevelEditor.Instance.levelData.boss)
                    {
                        StageEditor.Instance.editStage.bossPosition = editTarget.position;
                    }
                }
                else
                {
                    // Free drag adds the pointer's movement since the last sample: from a sample
                    // at (1, 2) to (1.5, 2.25) the target moves by (0.5, 0.25).
                    var tmp = (Vector3)editTarget.position;
                    tmp += worldPos - m_pointerDownPos;
                    editTarget.position = tmp;
                    m_enemyPos.inputX.text = editTarget.position.x.ToString();
                    m_enemyPos.inputY.text = editTarget.position.y.ToString();
                    if (editTarget == LevelEditor.Instance.levelData.boss)
                    {
                        StageEditor.Instance.editStage.bossPosition = tmp;
                    }
                }
                // Storing this sample makes the next event's movement relative to it, not to the
                // first press.
                m_pointerDownPos = worldPos;
            }
        }

        //=============================================================================
        //update処理
        //=============================================================================
        void Update()
        {
            // Without a target nothing is refreshed and oldEditTarget keeps its old value.
            if(editTarget == null)
            {
                return;
            }
            // Whatever path changed editTarget, the detail panel is filled once here; a reference
            // compare means only choosing a different object counts as a change.
            if (editTarget != oldEditTarget)
            {
                UpdateEnemyParameter();
                oldEditTarget = editTarget;
            }
        }

        //=============================================================================
        //敵・オブジェクトの詳細画面更新処理
        //=============================================================================
        public void UpdateEnemyParameter()
        {
            // Does nothing without a target, so callers can use it right after clearing the
            // selection.
            if (editTarget == null)
            {
                return;
            }

            //基本パラメータ
            m_enemyIDText.text = editTarget.id.ToString();
            m_enemyNameText.text = editTarget.name;
            m_enemyTagText.text = editTarget.tag;
            m_enemyScaleText.text = editTarget.scale.ToString("0.00");
            m_enemyTypeDropdown.value = editTarget.enemyType;
            m_escapeTurnText.text = editTarget.escapeTurn.ToString();
            m_enemyKeyToggle.isOn = editTarget.key;
            m_enemyFlipToggle.isOn = editTarget.flip;
            m_objectType.value = editTarget.objectType;
            m_damageScaleText.text = editTarget.damageScale.ToString("0.00");
            //ドロップダウンメニュー
            m_enemyListDropDown.value = editTarget.id;
            m_objectList.value = editTarget.id;
            m_attackText.text = editTarget.attack.ToString();

            // Angles are joined with commas and the trailing comma is dropped: [30, 90] gives
            // "30,90,", then "30,90". An empty list leaves the field empty.
            string angleParam = string.Empty;
            for(int i = 0; i < editTarget.angleList.Count; i++)
            {
                angleParam += editTarget.angleList[i].ToString() + ",";
            }
            if (angleParam.Length > 1) { angleParam = angleParam.Remove(angleParam.Length - 1, 1); }
            m_angleText.text = angleParam;

            // Enemies may flip. For objects, the object's master row decides whether angle and
            // attack can be edited, and flip is locked.
            if (editTarget.objectType == (int)ObjectType.Enemy)
            {
                m_enemyFlipToggle.interactable = true;
            }
            else if (editTarget.objectType == (int)ObjectType.Object)
            {
                ObjectTable targetObj = MasterDB.Instance.GetObjectData(editTarget.id);
                m_angleText.interactable = targetObj.Angle;
                m_attackText.interactable = targetObj.Attack;
                m_enemyFlipToggle.interactable = false;
            }

            // For the boss the shown position is the current stage's bossPosition, not the
            // ObjectData's; its type and key cannot be changed.
            if (editTarget == LevelEditor.Instance.levelData.boss)
            {
                var pos = StageEditor.Instance.editStage.bossPosition;
                m_enemyPos.inputX.text = pos.x.ToString("0.00");
                m_enemyPos.inputY.text = pos.y.ToString("0.00");
                m_objectType.interactable = false;
                m_enemyKeyToggle.interactable = false;
            }
            else
            {
                m_enemyPos.inputX.text = editTarget.position.x.ToString("0.00");
                m_enemyPos.inputY.text = editTarget.position.y.ToString("0.00");
                m_objectType.interactable = true;
                m_enemyKeyToggle.interactable = true;
            }

            // The status view gets the new target before the sub-lists below report their lists to
            // it.
            m_editEnemyStatus.UpdateTarget(editTarget);

            //ドロップダウンメニュー以下にある「体力」「行動パターン」も更新する
            UpdateEnemyID(editTarget);
            ReloadEnemyLifes();
            // Selection inside the target always restarts at pattern 0, which in turn resets all
            // five sub-lists to their first entry.
            ReloadPatterns(0);
            m_damageLinkItem.Reload();

            //ギミックセットポイントの取得
            m_editEnemyStatus.UpdateGimmickSetPoints(editGimmick);

            // Reads the pattern ReloadPatterns just selected, so the target is expected to have at
            // least one pattern here.
            m_moveLoopToggle.isOn = editPattern.moveLoop;
            m_moveLoopStartIdxText.text = editPattern.moveLoopStartIndex.ToString();
        }

        //=============================================================================
        //文字列→数値変換処理
        //=============================================================================
        int StrToInt(string value)
        {
            // An empty field, or text that is not a number (a lone minus sign, an overlong
            // number), reads as 0 instead of throwing.
            if ( value.Length == 0 )
            {
                return 0;
            }
            return int.TryParse(value, out int result) ? result : 0;
        }

        //文字列→数値変換処理
        float StrToSingle(string value)
        {
            // Same rule as StrToInt: empty or unparsable text reads as 0. float.TryParse in this
            // form follows the current culture's number format.
            if ( value.Length == 0 )
            {
                return 0.0f;
            }
            return float.TryParse(value, out float result) ? result : 0f;
        }

        //=============================================================================
        //「値変更」イベントのハンドラ
        //=============================================================================
        public void OnValueChange_EnemyFilter(int value)
        {
            // Reload gets the new filter as an argument, so it sees it even though the field is
            // stored afterwards; later reloads reuse the stored value.
            Reload((EnemyFilter)value);
            m_enemyFilter = (EnemyFilter)value;
        }

        //=============================================================================
        //リロード処理
        //=============================================================================
        public void Reload(EnemyFilter filter = EnemyFilter.All)
        {
            // UpdateEditEnemy also returns at once when there is no stage editor, so nothing
            // changes in that case.
            if(StageEditor.Instance == null)
            {
                UpdateEditEnemy();
                return;
            }

            LevelFileData.Stage tmpStage = StageEditor.Instance.editStage;

            // With no stage open, UpdateEditEnemy destroys every scene marker, and both panels are
            // hidden.
            if (tmpStage == null)
            {
                UpdateEditEnemy();
                m_enemyListPanel.SetActive(false);
                m_enemyPropPanel.SetActive(false);
                return;
            }

            // 子要素が集まらないように旧アイテムを削除
            foreach (Transform child in m_enemyItemParent.transform)
            {
                // Unity destroys these at the end of the frame, but the list is cleared before new
                // items are added so old and new never pile up.
                Destroy(child.gameObject);
            }

            // i indexes the full objects list and is kept on item.index even when the filter hides
            // entries: with objects [Enemy, Object, Enemy] and the Enemy filter, the items get
            // indices 0 and 2.
            for (int i = 0; i < tmpStage.objects.Count; i++)
            {
                // All skips nothing. Enemy hides only type 1 and Object hides only type 0, so any
                // other objectType value shows under both filters.
                switch (filter)
                {
                    case EnemyFilter.Enemy:
                        if (tmpStage.objects[i].objectType == (int)ObjectType.Object)
                        {
                            continue;
                        }
                        break;
                    case EnemyFilter.Object:
                        if (tmpStage.objects[i].objectType == (int)ObjectType.Enemy)
                        {
                            continue;
                        }
                        break;
                }

                //プレファブからインスタンス生成
                GameObject obj = Instantiate(m_enemyItemPrefab, m_enemyItemParent.transform, false);
                EnemyItem item = obj.GetComponent<EnemyItem>();
                item.enemyData = tmpStage.objects[i];
                item.editName.text = tmpStage.objects[i].name;
                item.onClick.AddListener(OnEnemySelect);
                item.onDelete.AddListener(OnDeleteEnemy);
                item.onDuplicate.AddListener(OnDuplicateEnemy);
                item.index = i;

                // The folder is picked by type; any other type leaves the path empty, so the load
                // below uses the bare id.
                string path = string.Empty;
                switch((ObjectType)tmpStage.objects[i].objectType)
                {
                    case ObjectType.Enemy:
                        path = "Prefab/Sprite/CharacterImage/";
                        break;
                    case ObjectType.Object:
                        path = "Prefab/Sprite/Object/";
                        break;
                }

                // Sprites are looked up as folder plus id. If no prefab exists, the item keeps its
                // prefab's default image; otherwise it takes the first SpriteRenderer found in the
                // prefab's children.
                GameObject spriteObjectPrefab = Resources.Load<GameObject>(path + item.enemyData.id);
                if (spriteObjectPrefab)
                {
                    item.characterImage.sprite = spriteObjectPrefab.GetComponentInChildren<SpriteRenderer>().sprite;
                }
            }

            // Unless the boss is selected, every Reload moves the selection to the first stage
            // object, or to none when the stage is empty. This is why add and duplicate set
            // editTarget again after calling Reload.
            if (editTarget != LevelEditor.Instance.levelData.boss)
            {
                if (tmpStage.objects.Count > 0)
                {
                    editTarget = tmpStage.objects[0];
                }
                else
                {
                    editTarget = null;
                }
            }

            //敵・オブジェクトのIDを普通に設定した場合はそのまま読み込んでも問題ないが
            //バトルエディタで下のドロップダウンメニューから設定した場合はエラーが起きるので
            //それを防ぐために一度ドロップダウンメニューの選択し直し
            if (editTarget != null)
            {
                m_enemyListDropDown.value = editTarget.id;
                m_objectList.value = editTarget.id;
                // Shows the edit panel matching the target's type; other type values leave both
                // panels as they were.
                switch((ObjectType)editTarget.objectType)
                {
                    case ObjectType.Enemy:
                        {
                            m_enemyEditPanel.SetActive(true);
                            m_objectEditPanel.SetActive(false);
                            break;
                        }
                    case ObjectType.Object:
                        {
                            m_enemyEditPanel.SetActive(false);
                            m_objectEditPanel.SetActive(true);
                            break;
                        }
                }
            }
            else
            {
                // With no target both id dropdowns go back to the first entry.
                m_enemyListDropDown.value = 0;
                m_objectList.value = 0;
            }
            // Only the enemy dropdown's caption is redrawn here.
            m_enemyListDropDown.RefreshShownValue();


            // Lifes, patterns and sub-lists, scene markers, damage links, status target and
            // finally the detail fields are refreshed in that order. Reload never sets
            // oldEditTarget, so when the target changed, Update fills the panel once more on the
            // next frame.
            ReloadEnemyLifes();
            ReloadPatterns(0);
            //Editシーンに配置されたオブジェクトのリロードを行なう
            UpdateEditEnemy();
            m_damageLinkItem.Reload();

            // 編集対象の更新
            m_editEnemyStatus.UpdateTarget(editTarget);

            UpdateEnemyParameter();
        }

        //=============================================================================
        //Editシーンに配置されたオブジェクトのリロードを行なう
        //=============================================================================
        public void UpdateEditEnemy()
        {
            // Needs the stage editor for both the stage and the stage index.
            if (StageEditor.Instance == null)
            {
                return;
            }

            LevelFileData.Stage tmpStage = StageEditor.Instance.editStage;

            // No stage means no markers at all.
            if (tmpStage == null)
            {
                //配置されている敵・オブジェクトを全て削除
                foreach (Transform child in m_editEnemyParent.transform)
                {
                    Destroy(child.gameObject);
                }
                return;
            }

            //配置されている敵・オブジェクトを全て削除
            foreach (Transform child in m_editEnemyParent.transform)
            {
                Destroy(child.gameObject);
            }

            //再度配置
            for (int i = 0; i < tmpStage.objects.Count; i++)
            {
                GameObject objectPrefab = null;
                float imgScale = 0.0f;
                string path = string.Empty;
                //レベルエディタ用の戦闘シーンにあわせて、敵orオブジェクトのprefabと敵orオブジェクト画像を読み込み
                switch((ObjectType)tmpStage.objects[i].objectType)
                {
                    case ObjectType.Enemy:
                        {
                            objectPrefab = Instantiate(m_editEnemyPrefab, m_editEnemyParent.transform, false);
                            path = "Prefab/Sprite/CharacterImage/";
                            imgScale = ENEMY_IMG_SCALE;
                            break;
                        }
                    case ObjectType.Object:
                        {
                            objectPrefab = Instantiate(m_editEnemyPrefab, m_editEnemyParent.transform, false);
                            path = "Prefab/Sprite/Object/";
                            imgScale = OBJECT_IMG_SCALE;
                            break;
                        }
                    default:
                        {
                            objectPrefab = Instantiate(m_editEnemyPrefab, m_editEnemyParent.transform, false);
                            path = "Prefab/Sprite/CharacterImage/";
                            imgScale = ENEMY_IMG_SCALE;
                            break;
                        }
                }

                EditEnemy editEnemy = objectPrefab.GetComponent<EditEnemy>();
                // The marker holds the stage's own ObjectData, which OnPointerDown hands to
                // editTarget, so dragging a marker edits the stage data.
                editEnemy.enemyData = tmpStage.objects[i];

                // The sprite prefab is copied under the marker and scaled; if no prefab matches
                // the id, the marker has no sprite.
                GameObject spriteObjectPrefab = Resources.Load<GameObject>(path + editEnemy.enemyData.id);
                if (spriteObjectPrefab)
                {
                    editEnemy.spriteObject = Instantiate<GameObject>(spriteObjectPrefab, objectPrefab.transform, false);
                    editEnemy.spriteObject.transform.localScale = new Vector3(imgScale, imgScale, 1);
                }
            }

            // ボス出現ステージならボスオブジェクトを生成する
            if (StageEditor.Instance.stageIndex >= LevelEditor.Instance.levelData.bossStageIdx)
            {
                GameObject tmpPrefab = Instantiate(m_editEnemyPrefab, m_editEnemyParent.transform, false);
                EditEnemy tmpBoss = tmpPrefab.GetComponent<EditEnemy>();
                tmpBoss.enemyData = LevelEditor.Instance.levelData.boss;
                // The level has one boss object, so each respawn writes this stage's bossPosition
                // into it to place it where this stage wants it.
                tmpBoss.enemyData.position = StageEditor.Instance.editStage.bossPosition;
                // The boss always takes its sprite from the character folder and the enemy scale.
                GameObject spriteObjectPrefab = Resources.Load<GameObject>("Prefab/Sprite/CharacterImage/" + tmpBoss.enemyData.id);
                if (spriteObjectPrefab)
                {
                    tmpBoss.spriteObject = Instantiate<GameObject>(spriteObjectPrefab, tmpPrefab.transform, false);
                    tmpBoss.spriteObject.transform.localScale = new Vector3(ENEMY_IMG_SCALE, ENEMY_IMG_SCALE, 1);
                }
            }
        }

        //=============================================================================
        //ボスを選択
        //=============================================================================
        public void OnEditBoss()
        {
            // Selects the level's boss; when the level has no boss the selection becomes null and
            // the panels stay as they are.
            editTarget = LevelEditor.Instance.levelData.boss;
            if (editTarget != null)
            {
                // The shared boss data takes this stage's position before the fields show it.
                editTarget.position = StageEditor.Instance.editStage.bossPosition;
                m_enemyPos.inputX.text = editTarget.position.x.ToString("0.00");
                m_enemyPos.inputY.text = editTarget.position.y.ToString("0.00");

                //敵一覧の表示を閉じて詳細画面を開く
                m_enemyListPanel.SetActive(false);
                m_enemyPropPanel.SetActive(true);
            }
        }

        //=============================================================================
        //敵・オブジェクトを選択
        //=============================================================================
        public void OnEnemySelect(EnemyItem item)
        {
            // The list item's data is the stage's own object, so edits made in the panel go
            // straight into the stage.
            editTarget = item.enemyData;
            // If the chosen entry is the boss object, its position is first refreshed from the
            // stage's bossPosition.
            if (editTarget == LevelEditor.Instance.levelData.boss)
            {
                editTarget.position = StageEditor.Instance.editStage.bossPosition;
                m_enemyPos.inputX.text = editTarget.position.x.ToString("0.00");
                m_enemyPos.inputY.text = editTarget.position.y.ToString("0.00");
            }

            if (editTarget != null)
            {
                //敵一覧の表示を閉じて詳細画面を開く
                m_enemyListPanel.SetActive(false);
                m_enemyPropPanel.SetActive(true);
            }
        }

        //=============================================================================
        //敵・オブジェクトを追加
        //=============================================================================
        public void OnAddEnemy()
        {
            if (StageEditor.Instance == null)
            {
                return;
            }

            // The stage being edited is expected to exist here.
            LevelFileData.Stage tmpStage = StageEditor.Instance.editStage;

            // At MAX_ENEMYS (50) objects the add is ignored without a message.
            if (tmpStage.objects.Count >= MAX_ENEMYS)
            {
                return;
            }

            //カーソルを表示する座標に敵・オブジェクトを配置
            Vector3 worldPos = Camera.main.ScreenToWorldPoint(LevelEditor.Instance.editCursor.position);

            // New objects are named by the count before adding: with 3 objects the new one is
            // "Object3". After a delete the same name can come up again, since only the count is
            // used.
            tmpStage.objects.Add(new LevelFileData.ObjectData { name = "Object" + tmpStage.objects.Count, position = worldPos });
            // Reload moves the selection to object 0, so the new object, always last in the list,
            // is selected afterwards.
            Reload(m_enemyFilter);
            editTarget = tmpStage.objects[tmpStage.objects.Count - 1];
        }

        //=============================================================================
        //敵・オブジェクトを複製
        //=============================================================================
        public void OnDuplicateEnemy(EnemyItem item)
        {
            if (StageEditor.Instance == null)
            {
                return;
            }

            LevelFileData.Stage tmpStage = StageEditor.Instance.editStage;

            if (tmpStage.objects.Count >= MAX_ENEMYS)
            {
                return;
            }

            //カーソルを表示する座標に敵・オブジェクトを配置
            Vector3 worldPos = Camera.main.ScreenToWorldPoint(LevelEditor.Instance.editCursor.position);
            // The copy is placed at the cursor and given a fresh GUID as uniqueID, so it differs
            // from its source in position and uniqueID.
            var tmp = item.enemyData.Clone();
            tmp.position = worldPos;
            tmp.uniqueID = System.Guid.NewGuid().ToString();
            tmpStage.objects.Add(tmp);
            // Reload reselects object 0, so the copy is selected again afterwards.
            Reload(m_enemyFilter);
            editTarget = tmp;
        }

        //=============================================================================
        //敵・オブジェクトを複製
        //インスペクタ機能で複製
        //=============================================================================
        public void OnDuplicateEnemy()
        {
            // Copies whatever is being edited in the panel instead of a list item.
            if (StageEditor.Instance == null || editTarget == null)
            {
                return;
            }

            LevelFileData.Stage tmpStage = StageEditor.Instance.editStage;

            //追加上限チェック
            if (tmpStage.objects.Count >= MAX_ENEMYS)
            {
                return;
            }

            //カーソルを表示する座標に敵・オブジェクトを配置
            Vector3 worldPos = Camera.main.ScreenToWorldPoint(LevelEditor.Instance.editCursor.position);
            // Same cloning rule as the list version: cursor position plus a fresh uniqueID.
            var tmp = editTarget.Clone();
            tmp.position = worldPos;
            tmp.uniqueID = System.Guid.NewGuid().ToString();
            tmpStage.objects.Add(tmp);
            Reload(m_enemyFilter);
            editTarget = tmp;
        }

        //=============================================================================
        //敵・オブジェクトを削除
        //=============================================================================
        public void OnDeleteEnemy(EnemyItem item)
        {
            // Deletes through a list item's delete button.
            if (StageEditor.Instance == null)
            {
                return;
            }

            //削除しようとする敵が編集中ならターゲットを解除する
            if (item.enemyData == editTarget)
            {
                editTarget = null;
            }

            LevelFileData.Stage tmpStage = StageEditor.Instance.editStage;
            // Removes by reference; Reload then selects object 0 or nothing.
            tmpStage.objects.Remove(item.enemyData);
            Reload(m_enemyFilter);
        }

        //=============================================================================
        //敵・オブジェクトを削除
        //インスペクタから削除
        //=============================================================================
        public void OnDeleteEnemy()
        {
            // Deletes the object open in the property panel, then goes back to the list.
            if (StageEditor.Instance == null||editTarget == null)
            {
                return;
            }

            LevelFileData.Stage tmpStage = StageEditor.Instance.editStage;

            tmpStage.objects.Remove(editTarget);
            editTarget = null;
            Reload(m_enemyFilter);

            //一覧に戻る
            m_enemyListPanel.SetActive(true);
            m_enemyPropPanel.SetActive(false);
        }

        //=============================================================================
        //座標操作ボタンを押した時の処理
        //=============================================================================
        public void OnButtonClick_SetCursorPosition()
        {
            // Moves the target to the edit cursor instead of dragging it.
            if (editTarget == null)
            {
                return;
            }

            Vector3 worldPos = Camera.main.ScreenToWorldPoint(LevelEditor.Instance.editCursor.position);
            //ボスの座標を変える場合
            if (editTarget == LevelEditor.Instance.levelData.boss)
            {
                StageEditor.Instance.editStage.bossPosition = worldPos;
                editTarget.position = worldPos;
                m_enemyPos.inputX.text = editTarget.position.x.ToString("0.00");
                m_enemyPos.inputY.text = editTarget.position.y.ToString("0.00");
            }
            else
            {
                editTarget.position = worldPos;
                m_enemyPos.inputX.text = editTarget.position.x.ToString("0.00");
                m_enemyPos.inputY.text = editTarget.position.y.ToString("0.00");
            }
        }

        //=============================================================================
        //リターンボタンを押した時の処理
        //=============================================================================
        public void OnReturnButton()
        {
            // Going back to the list also reloads it, which moves the selection to object 0 unless
            // the boss was selected.
            m_enemyListPanel.SetActive(true);
            m_enemyPropPanel.SetActive(false);
            Reload(m_enemyFilter);
        }

        //=============================================================================
        //オブジェクトのTypeの値を変更した時の処理
        //=============================================================================
        public void OnValueChange_ObjectType(int value)
        {
            // Changing type needs a target to apply to.
            if(editTarget == null)
            {
                return;
            }

            int listCount = 0;
            switch ((ObjectType)value)
            {
                case ObjectType.Enemy:
                    {
                        listCount = MasterDB.Instance.GetCharacters().Count;
                        m_enemyEditPanel.SetActive(true);
                        m_objectEditPanel.SetActive(false);
                        // The id is clamped to the new table's last index: id 12 with a character
                        // table of 10 rows becomes 9. Only the object branch also moves the object
                        // dropdown.
                        if (editTarget.id >= listCount)
                        {
                            editTarget.id = listCount - 1;
                        }
                        break;
                    }
                case ObjectType.Object:
                    {
                        listCount = MasterDB.Instance.GetObjects().Count;
                        m_enemyEditPanel.SetActive(false);
                        m_objectEditPanel.SetActive(true);
                        if (editTarget.id >= listCount)
                        {
                            editTarget.id = listCount - 1;
                            m_objectList.value = editTarget.id;
                        }
                        break;
                    }
            }

            // UpdateEnemyID switches on editTarget.objectType, so the new type has to be stored
            // before it runs.
            editTarget.objectType = value;
            UpdateEnemyID(editTarget);
            UpdateEnemyParameter();
        }

        //=============================================================================
        // オブジェクトリストの値を変更した時の処理
        //=============================================================================
        public void OnValueChange_ObjectID(int id)
        {
            // Only objects take their id from the object list; enemies ignore it.
            if (editTarget == null || editTarget.objectType == (int)ObjectType.Enemy)
            {
                return;
            }

            // Ids past the end of the object table fall back to its last row.
            int listCount = MasterDB.Instance.GetObjects().Count;
            if (id >= listCount)
            {
                id = listCount - 1;
            }

            editTarget.id = id;
            UpdateEnemyID(editTarget);
            UpdateEnemyParameter();
        }

        //=============================================================================
        // 敵・オブジェクトIDを変更した時の処理
        //=============================================================================
        public void OnEndEdit_EnemyID(string newID)
        {
            // The id is always checked against the character table. Empty or invalid text gives 0,
            // and a sign is dropped: "-3" becomes 3. With 20 characters, "25" becomes 19, and the
            // field is rewritten with the id actually stored.
            int listCount = MasterDB.Instance.GetCharacters().Count;
            int id = 0;
            if (newID.Length > 0)
            {
                id = Mathf.Abs(StrToInt(newID));
            }

            if (id >= listCount)
            {
                id = listCount - 1;
            }

            editTarget.id = id;
            m_enemyIDText.text = id.ToString();
            UpdateEnemyID(editTarget);
            m_enemyListDropDown.value = id; //敵名同期
            m_enemyListDropDown.RefreshShownValue();
        }


        //=============================================================================
        // アクターIDを変更した時の処理
        // Typeがオブジェクトの場合は何もしない
        //=============================================================================
        public void OnValueChange_EnemyID(int id)
        {
            // Only enemies take their id from the character list; objects ignore it.
            if (editTarget == null || editTarget.objectType == (int)ObjectType.Object)
            {
                return;
            }

            // Ids past the end of the character table fall back to its last row.
            int listCount = MasterDB.Instance.GetCharacters().Count;
            if (id >= listCount)
            {
                id = listCount - 1;
            }
            editTarget.id = id;
            m_enemyIDText.text = id.ToString();
            UpdateEnemyID(editTarget);
        }

        //=============================================================================
        // 名前変更を変更した時の処理
        //=============================================================================
        public void OnEndEdit_EnemyName(string newName)
        {
            // The status view is told again so it shows the new name.
            editTarget.name = newName;
            m_editEnemyStatus.UpdateTarget(editTarget);
        }

        //=============================================================================
        // タグ変更を変更した時の処理
        //=============================================================================
        public void OnEndEdit_EnemyTag(string newName)
        {
            // The tag is stored as typed, with no checks.
            editTarget.tag = newName;
        }

        //=============================================================================
        // 倍率を変更した時の処理
        //=============================================================================
        public void OnEndEdit_EnemyScale(string newScale)
        {
            // Out-of-range text is clamped and written back into the field: "0.2" becomes 0.5, "7"
            // becomes 5, and empty text reads as 0 and so becomes 0.5.
            float newValue = StrToSingle(newScale);
            if (newValue < MIN_ENEMY_SCALE)
            {
                m_enemyScaleText.text = MIN_ENEMY_SCALE.ToString();
                newValue = MIN_ENEMY_SCALE;
            }
            else if (newValue > MAX_ENEMY_SCALE)
            {
                m_enemyScaleText.text = MAX_ENEMY_SCALE.ToString();
                newValue = MAX_ENEMY_SCALE;
            }
            editTarget.scale = newValue;
        }

        //=============================================================================
        // ▲ボタンを押した処理　※IDの値を増やすボタン
        //=============================================================================
        public void OnEnemyID_Up()
        {
            // Steps through the character table and wraps: with 20 characters, id 19 goes to 0.
            if (editTarget != null)
            {
                List<CharacterTable> characters = MasterDB.Instance.GetCharacters();
                int size = characters.Count;
                int id = (editTarget.id + 1) % size;
                editTarget.id = id;
                m_enemyIDText.text = editTarget.id.ToString();
                UpdateEnemyID(editTarget); //アバターテクスチャ変更
                m_enemyListDropDown.value = id; //敵名同期
                m_enemyListDropDown.RefreshShownValue();
            }
        }

        //=============================================================================
        // ▼ボタンを押した処理　※IDの値を減らすボタン
        //=============================================================================
        public void OnEnemyID_Down()
        {
            if(editTarget != null)
            {
                List<CharacterTable> characters = MasterDB.Instance.GetCharacters();
                int size = characters.Count;
                // C#'s % keeps the sign of the left operand, so adding size first keeps the result
                // in range: with 20 characters, id 0 becomes (0 + 19) % 20 = 19.
                int id = (editTarget.id + size - 1) % size; // (size-1)を負にするとダメ
                editTarget.id = id;
                m_enemyIDText.text = editTarget.id.ToString();
                UpdateEnemyID(editTarget); //敵テクスチャ変更
                m_enemyListDropDown.value = id; //敵名同期
                m_enemyListDropDown.RefreshShownValue();
            }
        }

        //=============================================================================
        // 敵・オブジェクトIDに応じた表示の更新
        //=============================================================================
        void UpdateEnemyID(LevelFileData.ObjectData enemyData)
        {
            //テクスチャを変更
            string path = string.Empty;
            //敵orオブジェクトに応じて処理を分ける
            switch ((ObjectType)editTarget.objectType)
            {
                // For enemies the info fields come from the character's master row: attribute,
                // type and both abilities.
                case ObjectType.Enemy:
                    {
                        path = "Prefab/Sprite/CharacterImage/";
                        //敵属性等
                        CharacterTable data = MasterDB.Instance.GetCharacter(enemyData.id);

                        //属性
                        m_attributeText.text = MasterDB.Instance.GetAttribute((Attribute)data.Attribute1).Name;
                        //タイプ
                        m_typeText.text = MasterDB.Instance.GetCharacterType(data.Type).Name;
                        //特性１
                        m_ability1Text.text = MasterDB.Instance.GetAbility(data.Ability1).Name;
                        //特性２
                        m_ability2Text.text = MasterDB.Instance.GetAbility(data.Ability2).Name;
                    }
                    break;
                // Objects only change the sprite folder; the enemy info fields keep their previous
                // text.
                case ObjectType.Object:
                    {
                        path = "Prefab/Sprite/Object/";
                    }
                    break;
            }

            // The preview sprite is looked up by folder plus ID, the same way as in the list and
            // the scene. If no prefab exists, the preview keeps its image.
            GameObject tmpObj = Resources.Load<GameObject>(path + enemyData.id);
            if (tmpObj) m_enemyImage.sprite = tmpObj.GetComponentInChildren<SpriteRenderer>().sprite;
            //Editシーンに配置されたオブジェクトのリロードを行なう
            UpdateEditEnemy();
        }

        //=============================================================================
        // 座標X/Y処理
        //=============================================================================
        public void OnEndEdit_Position(string x, string y)
        {
            // Each coordinate that is empty or not a number reads as 0.
            Vector2 newValue = new Vector2(StrToSingle(x), StrToSingle(y));
            editTarget.position = newValue;
            // The boss also updates the stage's bossPosition, which the next respawn copies back
            // onto it.
            if (editTarget == LevelEditor.Instance.levelData.boss) StageEditor.Instance.editStage.bossPosition = newValue;
        }

        //=============================================================================
        // 敵・オブジェクトの種別処理
        //=============================================================================
        public void OnValueChange_EnemyType(int value)
        {
            // The dropdown index is stored as the enemy type.
            editTarget.enemyType = value;
        }

        //=============================================================================
        // 鍵を持っているかどうか
        //=============================================================================
        public void OnValueChange_Key(bool value)
        {
            editTarget.key = value;
        }

        //=============================================================================
        // 左右反転
        //=============================================================================
        public void OnValueChange_Flip(bool value)
        {
            editTarget.flip = value;
        }

        //=============================================================================
        // 敵・オブジェクトの逃走ターン数
        //=============================================================================
        public void OnEndEdit_EscapeTurn(string value)
        {
            // Invalid text stores 0; negative numbers are kept.
            editTarget.escapeTurn = StrToInt(value);
        }

        //=============================================================================
        // 倍率の処理
        //=============================================================================
        public void OnEndEdit_DamageScale(string value)
        {
            // Unlike the scale, the damage scale is stored without clamping; invalid text stores
            // 0.
            editTarget.damageScale = StrToSingle(value);
        }

        //=============================================================================
        // 攻撃力の処理
        //=============================================================================
        public void OnEndEdit_Attack(string value)
        {
            // Invalid text stores 0.
            editTarget.attack = StrToInt(value);
        }

        //=============================================================================
        // 攻撃角度の処理
        //=============================================================================
        public void OnEndEdit_Angle(string value)
        {
            // Each comma-separated token becomes one angle, and a token that fails to parse
            // becomes 0. For "30,a,90": 30 parses, "a" throws, the catch records 0, and the loop
            // resumes at 90, giving [30, 0, 90]. Empty text splits into one empty token and so
            // gives [0].
            List<int> tmpList = new List<int>();
            string[] tmpArray = value.Split(',');
            int i = 0;
            while (true)
            {
                try
                {
                    for (; i < tmpArray.Length; i++)
                    {
                        int angle = int.Parse(tmpArray[i]);
                        tmpList.Add(angle);
                    }
                    break;
                }
                catch (System.Exception)
                {
                    // Replacing the bad token and moving i past it lets the for loop resume on the
                    // next token instead of failing again on the same one.
                    tmpArray[i++] = "0";
                    tmpList.Add(0);
                }
            }
            // The field is rebuilt from the corrected tokens so it shows the angles actually
            // stored: "30,a,90" is shown as "30,0,90".
            value = string.Empty;
            foreach (var v in tmpArray)
            {
                value += (v + ",");
            }
            if (value.Length > 0) { value = value.Remove(value.Length - 1, 1); }

            m_angleText.text = value;
            editTarget.angleList = tmpList;
        }

        /// <summary>
        /// 体力を追加する
        /// </summary>
        public void OnAddLife()
        {
            // Life entries belong to the target, not to a pattern.
            if (editTarget == null)
            {
                return;
            }

            // 体力が追加可能かチェック
            if (editTarget.lifes.Count >= EnemyEditor.MAX_LIFES)
            {
                // 追加できない場合はメッセージを表示
                LevelEditor.Instance.CountOutOfRangeMessage();
                return;
            }
            // Adds a default life entry; ReloadEnemyLifes then rebuilds every row.
            editTarget.lifes.Add(new LevelFileData.Life());
            ReloadEnemyLifes();
        }

        /// <summary>
        /// 体力を削除する
        /// </summary>
        public void OnDeleteLife(EnemyLifeItem item)
        {
            // Removes by reference the life entry the row was built for.
            if (editTarget == null || editTarget.lifes.Count == 0)
            {
                return;
            }

            editTarget.lifes.Remove(item.life);
            ReloadEnemyLifes();
        }

        /// <summary>
        /// 体力をリロードする
        /// </summary>
        void ReloadEnemyLifes()
        {
            // Rows are rebuilt from scratch each time.
            if (editTarget == null)
            {
                return;
            }

            // 子要素が集まらないように旧アイテムを削除
            foreach (Transform child in m_enemyLifeItemParent.transform)
            {
                Destroy(child.gameObject);
            }

            for (int i = 0; i < editTarget.lifes.Count; i++)
            {
                GameObject obj = Instantiate(m_enemyLifeItemPrefab, m_enemyLifeItemParent.transform, false);
                EnemyLifeItem item = obj.GetComponent<EnemyLifeItem>();
                item.life = editTarget.lifes[i];
                item.valueText.text = editTarget.lifes[i].life.ToString();
                item.onDelete.AddListener(OnDeleteLife);
                // Labels use the list position, so after a delete the rows below it are
                // renumbered.
                item.label.text = "体力[" + i + "]";
            }
        }

        /// <summary>
        /// 行動パターンを追加する
        /// </summary>
        public void OnAddPattern()
        {
            if (editTarget == null)
            {
                return;
            }

            // 行動パターンが追加可能かチェック
            if (editTarget.patterns.Count >= EnemyEditor.MAX_PATTERNS)
            {
                // 追加できない場合はメッセージを表示
                LevelEditor.Instance.CountOutOfRangeMessage();
                return;
            }

            // The new pattern is selected by reloading with the last index.
            editTarget.patterns.Add(new LevelFileData.Pattern());
            ReloadPatterns(editTarget.patterns.Count - 1);
        }

        /// <summary>
        /// 行動パターンを削除する
        /// </summary>
        public void OnDeletePattern()
        {
            // The last remaining pattern cannot be deleted; after a delete the first pattern is
            // selected.
            if (editTarget.patterns.Count <= 1)
            {
                return;
            }
            editTarget.patterns.Remove(editPattern);
            ReloadPatterns(0);
        }

        /// <summary>
        /// 行動パターンを複製する
        /// </summary>
        public void OnDuplicatePattern()
        {
            if (editTarget == null || editPattern == null)
            {
                return;
            }

            // 行動パターンが追加可能かチェック
            if (editTarget.patterns.Count >= EnemyEditor.MAX_PATTERNS)
            {
                // 追加できない場合はメッセージを表示
                LevelEditor.Instance.CountOutOfRangeMessage();
                return;
            }

            // The selected pattern is cloned, appended and selected.
            editTarget.patterns.Add(editPattern.Clone());
            ReloadPatterns(editTarget.patterns.Count - 1);
        }

        /// <summary>
        /// 行動パターンを変更する
        /// </summary>
        public void OnValueChange_Pattern(int index)
        {
            if (editTarget == null)
            {
                return;
            }
            // The dropdown index picks the pattern and resets its sub-lists.
            ReloadPatterns(index);
        }

        /// <summary>
        /// 行動パターンをリロードする
        /// </summary>
        public void ReloadPatterns(int index)
        {
            // Callers pass an index within range: 0, the last index, or the dropdown's own value.
            if (editTarget == null)
            {
                return;
            }

            // 行動パターンのドロップダウンを更新
            m_enemyPatternsDropdown.ClearOptions();
            for (int i = 0; i < editTarget.patterns.Count; i++)
            {
                m_enemyPatternsDropdown.options.Add(new Dropdown.OptionData { text = "行動パターン[" + i + "]" });
            }
            m_enemyPatternsDropdown.RefreshShownValue();
            // The options are rebuilt before the value is set, so the index is checked against the
            // new list.
            m_enemyPatternsDropdown.value = index;

            if (editTarget.patterns.Count > 0)
            {
                // With no patterns the selection is null, and every sub-list reload below clears
                // its item and status view.
                editPattern = editTarget.patterns[index];
            }
            else
            {
                editPattern = null;
            }

            //各項目のリロード
            ReloadEnemyWeaks(0);
            ReloadEnemyWeapons(0);
            ReloadEnemyMovePoints(0);
            ReloadEnemyGimmicks(0);
            ReloadEnemyMedical(0);
        }

        //=============================================================================
        // 武装追加をする
        //=============================================================================
        public void OnAddEnemyWeapon()
        {
            if (editPattern == null)
            {
                return;
            }

            // 武装が追加可能かチェック
            if (editPattern.weapons.Count >= EnemyEditor.MAX_WEAPONS)
            {
                // 追加できない場合はメッセージを表示
                LevelEditor.Instance.CountOutOfRangeMessage();
                return;
            }

            // New entries are stored relative to the target: a cursor at (3, 1) with the target at
            // (2, 2) gives (1, -1). Assigning to a Vector2 drops z.
            Vector2 worldPos = Camera.main.ScreenToWorldPoint(LevelEditor.Instance.editCursor.position);
            worldPos -= editTarget.position;

            editPattern.weapons.Add(new LevelFileData.WeaponData { position = worldPos });
            ReloadEnemyWeapons(editPattern.weapons.Count - 1);
        }

        //=============================================================================
        // 武装複製をする
        //=============================================================================
        public void OnDuplicateEnemyWeapon()
        {
            if (editPattern == null || editWeapon == null)
            {
                return;
            }

            // 武装が追加可能かチェック
            if (editPattern.weapons.Count >= EnemyEditor.MAX_WEAPONS)
            {
                // 追加できない場合はメッセージを表示
                LevelEditor.Instance.CountOutOfRangeMessage();
                return;
            }

            // Copies the selected weapon and selects the copy.
            editPattern.weapons.Add(editWeapon.Clone());
            ReloadEnemyWeapons(editPattern.weapons.Count - 1);
        }

        //=============================================================================
        // 武装削除をする
        //=============================================================================
        public void OnDeleteEnemyWeapon()
        {
            if (editPattern == null || editWeapon == null)
            {
                return;
            }

            // Removes the selected weapon by reference and selects the first one left.
            editPattern.weapons.Remove(editWeapon);
            ReloadEnemyWeapons(0);
        }

        //=============================================================================
        // 武装値変更をする
        //=============================================================================
        public void OnValueChange_Weapon(int index)
        {
            if(editPattern == null)
            {
                return;
            }
            ReloadEnemyWeapons(index);
        }

        //=============================================================================
        // 武装値リロード
        //=============================================================================
        public void ReloadEnemyWeapons(int index)
        {
            // With no pattern the selection, the item panel and the status view's weapons are all
            // cleared.
            if (editPattern == null)
            {
                editWeapon = null;
                m_weaponItem.weaponData = null;
                m_weaponItem.Reload();
                m_editEnemyStatus.UpdateWeapon(null);
                return;
            }

            m_enemyWeaponsDropDown.ClearOptions();
            for (int i = 0; i < editPattern.weapons.Count; i++)
            {
                m_enemyWeaponsDropDown.options.Add(new Dropdown.OptionData() { text = "武装[" + i + "]" });
            }

            m_enemyWeaponsDropDown.RefreshShownValue();
            // The options are rebuilt first, so the index is checked against the new list.
            m_enemyWeaponsDropDown.value = index;

            if (editPattern.weapons.Count > 0)
            {
                editWeapon = editPattern.weapons[index];
            }
            else
            {
                editWeapon = null;
            }

            m_weaponItem.weaponData = editWeapon;
            m_weaponItem.Reload();
            // The item panel gets only the selected weapon; the status view gets the whole list.
            m_editEnemyStatus.UpdateWeapon(editPattern.weapons);
        }

        //=============================================================================
        //　座標リスト項目の情報
        //=============================================================================
        public void OnValueChange_ChangeMovePoint(int index)
        {
            if(editPattern == null)
            {
                return;
            }
            // The dropdown index picks the move point.
            ReloadEnemyMovePoints(index);
        }

        public void OnEndEdit_MoveLoopStartIndex(string value)
        {
            if (editPattern == null)
            {
                return;
            }

            // Invalid text stores 0; the value is not checked against the number of move points.
            editPattern.moveLoopStartIndex = StrToInt(value);
        }

        public void OnValueChange_MoveLoop(bool value)
        {
            if (editPattern == null)
            {
                return;
            }

            // Stored on the pattern, like the loop start index.
            editPattern.moveLoop = value;
        }

        //=============================================================================
        // 座標値追加をする
        //=============================================================================
        public void OnAddEnemyMovePoint()
        {
            if (editPattern == null)
            {
                return;
            }

            // 座標が追加可能かチェック
            if (editPattern.movePoints.Count >= EnemyEditor.MAX_MOVEPOINTS)
            {
                // 追加できない場合はメッセージを表示
                LevelEditor.Instance.CountOutOfRangeMessage();
                return;
            }

            // Same offset from the target as weapons.
            Vector2 worldPos = Camera.main.ScreenToWorldPoint(LevelEditor.Instance.editCursor.position);
            worldPos -= editTarget.position;

            editPattern.movePoints.Add(new LevelFileData.MovePoint { position = worldPos });
            ReloadEnemyMovePoints(editPattern.movePoints.Count - 1);
        }

        //=============================================================================
        // 座標値複製をする
        //=============================================================================
        public void OnDuplicateEnemyMovePoint()
        {
            if (editPattern == null || editMovePoint == null)
            {
                return;
            }

            // 座標が追加可能かチェック
            if (editPattern.movePoints.Count >= EnemyEditor.MAX_MOVEPOINTS)
            {
                // 追加できない場合はメッセージを表示
                LevelEditor.Instance.CountOutOfRangeMessage();
                return;
            }

            // Copies the selected move point and selects the copy.
            editPattern.movePoints.Add(editMovePoint.Clone());
            ReloadEnemyMovePoints(editPattern.movePoints.Count - 1);
        }

        //=============================================================================
        // 座標値削除をする
        //=============================================================================
        public void OnDeleteEnemyMovePoint()
        {
            if (editPattern == null || editMovePoint == null)
            {
                return;
            }

            // Removes by reference and selects the first point left.
            editPattern.movePoints.Remove(editMovePoint);
            ReloadEnemyMovePoints(0);
        }

        //=============================================================================
        // 座標値リロード
        //=============================================================================
        public void ReloadEnemyMovePoints( int index )
        {

            // With no pattern the selection, the item panel and the status view's move points are
            // cleared.
            if (editPattern == null)
            {
                editMovePoint = null;
                m_movePointItem.movePoint = null;
                m_movePointItem.Reload();
                m_editEnemyStatus.UpdateMovePoint(null);
                return;
            }

            m_enemyMovePointsDropDown.ClearOptions();
            for (int i = 0; i < editPattern.movePoints.Count; i++)
            {
                m_enemyMovePointsDropDown.options.Add(new Dropdown.OptionData() { text = "座標[" + i + "]" });
            }

            m_enemyMovePointsDropDown.RefreshShownValue();
            m_enemyMovePointsDropDown.value = index;

            if (editPattern.movePoints.Count > 0)
            {
                editMovePoint = editPattern.movePoints[index];
            }
            else
            {
                editMovePoint = null;
            }

            m_movePointItem.movePoint = editMovePoint;
            m_movePointItem.Reload();
            // The status view gets every move point of the pattern.
            m_editEnemyStatus.UpdateMovePoint(editPattern.movePoints);
        }

        //=============================================================================
        // ギミック追加をする
        //=============================================================================
        public void OnAddEnemyGimmick()
        {
            if (editPattern == null)
            {
                return;
            }

            // ギミックが追加可能かチェック
            if (editPattern.gimmicks.Count >= EnemyEditor.MAX_GIMMICKS)
            {
                // 追加できない場合はメッセージを表示
                LevelEditor.Instance.CountOutOfRangeMessage();
                return;
            }

            // Same offset from the target as weapons.
            Vector2 worldPos = Camera.main.ScreenToWorldPoint(LevelEditor.Instance.editCursor.position);
            worldPos -= editTarget.position;

            editPattern.gimmicks.Add(new LevelFileData.GimmickData { position = worldPos });
            ReloadEnemyGimmicks(editPattern.gimmicks.Count - 1);
        }

        //=============================================================================
        // ギミック値複製をする
        //=============================================================================
        public void OnDuplicateEnemyGimmick()
        {
            if (editPattern == null || editGimmick == null)
            {
                return;
            }

            // ギミックが追加可能かチェック
            if (editPattern.gimmicks.Count >= EnemyEditor.MAX_GIMMICKS)
            {
                // 追加できない場合はメッセージを表示
                LevelEditor.Instance.CountOutOfRangeMessage();
                return;
            }

            // Copies the selected gimmick and selects the copy.
            editPattern.gimmicks.Add(editGimmick.Clone());
            ReloadEnemyGimmicks(editPattern.gimmicks.Count - 1);
        }

        //=============================================================================
        // ギミック削除をする
        //=============================================================================
        public void OnDeleteEnemyGimmick()
        {
            if (editPattern == null || editGimmick == null)
            {
                return;
            }

            // Removes by reference and selects the first gimmick left.
            editPattern.gimmicks.Remove(editGimmick);
            ReloadEnemyGimmicks(0);
        }

        //=============================================================================
        // ギミック値変更をする
        //=============================================================================
        public void OnValueChange_Gimmick(int index)
        {
            if (editPattern == null)
            {
                return;
            }
            ReloadEnemyGimmicks(index);
        }

        //=============================================================================
        // ギミック値リロード
        //=============================================================================
        public void ReloadEnemyGimmicks(int index)
        {
            // Also clears the gimmick set points shown by the status view.
            if (editPattern == null)
            {
                editGimmick = null;
                m_gimmickItem.gimmickData = editGimmick;
                m_gimmickItem.Reload();
                m_editEnemyStatus.UpdateGimmick(null);
                m_editEnemyStatus.UpdateGimmickSetPoints(null);
                return;
            }

            m_enemyGimmicksDropDown.ClearOptions();
            for (int i = 0; i < editPattern.gimmicks.Count; i++)
            {
                m_enemyGimmicksDropDown.options.Add(new Dropdown.OptionData() { text = "ギミック[" + i + "]" });
            }

            m_enemyGimmicksDropDown.RefreshShownValue();
            m_enemyGimmicksDropDown.value = index;

            if (editPattern.gimmicks.Count > 0)
            {
                editGimmick = editPattern.gimmicks[index];
            }
            else
            {
                editGimmick = null;
            }

            m_gimmickItem.gimmickData = editGimmick;
            m_gimmickItem.Reload();
            m_editEnemyStatus.UpdateGimmick(editPattern.gimmicks);

            // ギミックセットポイントの取得
            m_editEnemyStatus.UpdateGimmickSetPoints(editGimmick);
        }

        //=============================================================================
        // 弱点追加をする
        //=============================================================================
        public void OnAddEnemyWeak()
        {
            if (editPattern == null)
            {
                return;
            }

            // 弱点が追加可能かチェック
            if (editPattern.weakPoints.Count >= EnemyEditor.MAX_WEAKPOINTS)
            {
                // 追加できない場合はメッセージを表示
                LevelEditor.Instance.CountOutOfRangeMessage();
                return;
            }

            // Only x and y are made relative to the target; z stays as ScreenToWorldPoint returned
            // it.
            Vector3 worldPos = Camera.main.ScreenToWorldPoint(LevelEditor.Instance.editCursor.position);
            worldPos.x = worldPos.x - editTarget.position.x;
            worldPos.y = worldPos.y - editTarget.position.y;

            editPattern.weakPoints.Add(new LevelFileData.WeakPoint { position = worldPos });
            ReloadEnemyWeaks(editPattern.weakPoints.Count - 1);
        }

        //=============================================================================
        // 弱点複製をする
        //=============================================================================
        public void OnDuplicateEnemyWeak()
        {
            if (editPattern == null || editWeakPoint == null)
            {
                return;
            }

            // 弱点が追加可能かチェック
            if (editPattern.weakPoints.Count >= EnemyEditor.MAX_WEAKPOINTS)
            {
                // 追加できない場合はメッセージを表示
                LevelEditor.Instance.CountOutOfRangeMessage();
                return;
            }

            // Copies the selected weak point and selects the copy.
            editPattern.weakPoints.Add(editWeakPoint.Clone());
            ReloadEnemyWeaks(editPattern.weakPoints.Count - 1);
        }

        //=============================================================================
        // 弱点削除をする
        //=============================================================================
        public void OnDeleteEnemyWeakPoint()
        {
            if (editPattern == null || editWeakPoint == null)
            {
                return;
            }

            // Removes by reference and selects the first weak point left.
            editPattern.weakPoints.Remove(editWeakPoint);
            ReloadEnemyWeaks(0);
        }

        //=============================================================================
        // 弱点値変更をする
        //=============================================================================
        public void OnValueChange_WeakPoint(int index)
        {
            if(editPattern == null)
            {
                return;
            }
            ReloadEnemyWeaks(index);
        }

        //=============================================================================
        // 弱点値リロード
        //=============================================================================
        public void ReloadEnemyWeaks(int index)
        {
            // With no pattern the selection, the item panel and the status view's weak points are
            // cleared.
            if (editPattern == null)
            {
                editWeakPoint = null;
                m_weakPointItem.weakPoint = editWeakPoint;
                m_weakPointItem.Reload();
                m_editEnemyStatus.UpdateWeakPoint(null);
                return;
            }

            m_enemyWeaksDropDown.ClearOptions();
            for (int i = 0; i < editPattern.weakPoints.Count; i++)
            {
                m_enemyWeaksDropDown.options.Add(new Dropdown.OptionData() { text = "弱点[" + i + "]" });
            }

            m_enemyWeaksDropDown.RefreshShownValue();
            m_enemyWeaksDropDown.value = index;

            if (editPattern.weakPoints.Count > 0)
            {
                editWeakPoint = editPattern.weakPoints[index];
            }
            else
            {
                editWeakPoint = null;
            }

            m_weakPointItem.weakPoint = editWeakPoint;
            m_weakPointItem.Reload();
            // The status view gets every weak point of the pattern.
            m_editEnemyStatus.UpdateWeakPoint(editPattern.weakPoints);

        }

        //=============================================================================
        // 治癒、バフ追加をする
        //=============================================================================
        public void OnAddEnemyMedical()
        {
            if (editPattern == null)
            {
                return;
            }

            // 追加可能かチェック
            if (editPattern.medicalDatas.Count >= EnemyEditor.MAX_MEDICALS)
            {
                // 追加できない場合はメッセージを表示
                LevelEditor.Instance.CountOutOfRangeMessage();
                return;
            }

            // Same x and y offset from the target as weak points.
            Vector3 worldPos = Camera.main.ScreenToWorldPoint(LevelEditor.Instance.editCursor.position);
            worldPos.x = worldPos.x - editTarget.position.x;
            worldPos.y = worldPos.y - editTarget.position.y;

            editPattern.medicalDatas.Add(new LevelFileData.MedicalData { position = worldPos });
            ReloadEnemyMedical(editPattern.medicalDatas.Count - 1);
        }

        //=============================================================================
        // 治癒・バフ複製をする
        //=============================================================================
        public void OnDuplicateEnemyMedical()
        {
            if (editPattern == null || editMedical == null)
            {
                return;
            }

            // 治癒・バフが追加可能かチェック
            if (editPattern.medicalDatas.Count >= EnemyEditor.MAX_MEDICALS)
            {
                // 追加できない場合はメッセージを表示
                LevelEditor.Instance.CountOutOfRangeMessage();
                return;
            }

            // Copies the selected entry and selects the copy.
            editPattern.medicalDatas.Add(editMedical.Clone());
            ReloadEnemyMedical(editPattern.medicalDatas.Count - 1);
        }

        //=============================================================================
        // 治癒・バフ削除をする
        //=============================================================================
        public void OnDeleteEnemyMedical()
        {
            if (editPattern == null || editMedical == null)
            {
                return;
            }

            // Removes by reference and selects the first entry left.
            editPattern.medicalDatas.Remove(editMedical);
            ReloadEnemyMedical(0);
        }

        //=============================================================================
        // 治癒・バフ値変更をする
        //=============================================================================
        public void OnValueChangeMedical(int index)
        {
            if (editPattern == null)
            {
                return;
            }
            ReloadEnemyMedical(index);
        }

        //=============================================================================
        // 治癒・バフ値リロード
        //=============================================================================
        public void ReloadEnemyMedical(int index)
        {
            // With no pattern the selection, the item panel and the status view's entries are
            // cleared.
            if (editPattern == null)
            {
                editMedical = null;
                m_enemyMedicalItem.medicalData = editMedical;
                m_enemyMedicalItem.Reload();
                m_editEnemyStatus.UpdateMedical(null);
                return;
            }

            m_enemyMedicalDropDown.ClearOptions();
            for (int i = 0; i < editPattern.medicalDatas.Count; i++)
            {
                m_enemyMedicalDropDown.options.Add(new Dropdown.OptionData() { text = "治療orバフ[" + i + "]" });
            }

            // Here the value is set before the caption is redrawn, the reverse of the other lists.
            m_enemyMedicalDropDown.value = index;
            m_enemyMedicalDropDown.RefreshShownValue();
            if (editPattern.medicalDatas.Count > 0)
            {
                editMedical = editPattern.medicalDatas[index];
            }
            else
            {
                editMedical = null;
            }

            m_enemyMedicalItem.medicalData = editMedical;
            m_enemyMedicalItem.Reload();
            // The status view gets every entry of the pattern.
            m_editEnemyStatus.UpdateMedical(editPattern.medicalDatas);

        }

        // 対象の座標位置を返す
        public Vector2 GetTargetPosition()
        {
            // Returns the origin when nothing is selected. For the boss it returns the
            // ObjectData's position, which the selection and drag paths keep equal to the stage's
            // bossPosition.
            Vector2 tmpV = new Vector2(0, 0);

            if (editTarget != null)
            {
                tmpV = editTarget.position;
            }

            return tmpV;
        }
    }
}
