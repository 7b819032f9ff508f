/*
 * Draws screen-space markers for the object being edited: labelled points for move, weapon,
 * medical, weak-point and gimmick positions, turn counters for weapons, medical entries and
 * gimmicks, and gimmick placement points with one world-space preview object each. The caller
 * first passes the object to UpdateTarget. Each later Update* method destroys its old markers and
 * builds new ones from the given list, and keeps that list as its data source. Every frame, Update
 * moves the panel and every marker from world to screen coordinates through the main camera,
 * refreshes the counter numbers from firstTurn, and places, scales and rotates the gimmick
 * previews. The show* properties hide or show a whole marker group by toggling its parent.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace MelmeRa.UserLevelEditor
{
    /// <summary>
    /// エディター上での敵ステータス表示クラス
    /// </summary>
    public class EditEnemyStatus : MonoBehaviour
    {
        /// <summary>
        /// The lists last passed to the Update* methods. They are stored as given, so Update reads
        /// the caller's lists each frame, and position changes on existing entries appear without
        /// another rebuild.
        /// </summary>
        private LevelFileData.ObjectData                m_target;
        private List<LevelFileData.WeaponData>          m_weapons;
        private List<LevelFileData.MovePoint>           m_movePoints;
        private List<LevelFileData.WeakPoint>           m_weakPoints;
        private List<LevelFileData.GimmickData>         m_gimmickDatas;
        private List<LevelFileData.MedicalData>         m_medicalDatas;
        /// <summary>
        /// The single gimmick whose placement points and previews are shown, set by
        /// UpdateGimmickSetPoints.
        /// </summary>
        private LevelFileData.GimmickData               m_gimmickData;

        // Locators
        [SerializeField]
        private Text m_name;

        /// <summary>
        /// Each marker group is instantiated under its own parent, which lets the show* properties
        /// hide a group by deactivating only that parent.
        /// </summary>
        [SerializeField]
        [Space]
        private Transform m_movePointParent;
        [SerializeField]
        private Transform m_medicalPointParent;
        [SerializeField]
        private Transform m_weaponPointParent;
        [SerializeField]
        private Transform m_weakPointParent;
        [SerializeField]
        private Transform m_gimmickPointParent;
        [SerializeField]
        private Transform m_gimmickSetPointParent;
        /// <summary>
        /// Parent for the preview objects. Their positions are set in world units, not screen
        /// units.
        /// </summary>
        [SerializeField]
        private Transform m_gimmickPreviewParent;
        /// <summary>
        /// All weapon, medical and gimmick counters share this parent, so none of the show*
        /// properties hides them.
        /// </summary>
        [SerializeField]
        private Transform m_counterParent;

        // Templates
        [SerializeField]
        [Space]
        private GameObject m_counterTemp;
        /// <summary>
        /// Each template is cloned with Instantiate and the clone is activated, so the templates
        /// themselves can stay inactive.
        /// </summary>
        [SerializeField]
        private GameObject m_movePointTemp;
        [SerializeField]
        private GameObject m_medicalPointTemp;
        [SerializeField]
        private GameObject m_weaponPointTemp;
        [SerializeField]
        private GameObject m_weakPointTemp;
        [SerializeField]
        private GameObject m_gimmickPointTemp;
        [SerializeField]
        private GameObject m_gimmickSetPointTemp;
        /// <summary>
        /// Preview templates for each gimmick kind, chosen in CreateGimmickPreview.
        /// </summary>
        [SerializeField]
        private GameObject m_warpTemp;
        [SerializeField]
        private GameObject m_damageWallTemp;
        [SerializeField]
        private GameObject m_mineTemp;
        [SerializeField]
        private GameObject m_gravityAreaTemp;
        [SerializeField]
        private GameObject m_windAreaTemp;
        [SerializeField]
        private GameObject m_laserBarrierTemp;

        /// <summary>
        /// Marker lists are kept index-aligned with their data lists: entry i marks data element i,
        /// and Update relies on that pairing.
        /// </summary>
        private List<GameObject> m_movePointList = new List<GameObject>();
        private List<GameObject> m_weaponPointList = new List<GameObject>();
        private List<GameObject> m_medicalPointList = new List<GameObject>();
        private List<GameObject> m_weakPointList = new List<GameObject>();
        private List<GameObject> m_gimmickPointList = new List<GameObject>();
        private List<GameObject> m_gimmickSetPointList = new List<GameObject>();
        private List<GameObject> m_gimmickPreviewObjList = new List<GameObject>();

        /// <summary>
        /// Counter texts are index-aligned with both the data list and the marker list of the same
        /// kind. Update writes counter i together with marker i.
        /// </summary>
        private List<Text>       m_weaponCounterList = new List<Text>();
        private List<Text>       m_gimmickCounterList = new List<Text>();
        private List<Text>       m_medicalCounterList = new List<Text>();


        /// <summary>
        /// 移動座標の色を変えるオブジェクトを表示非表示で設定
        /// </summary>
        public bool showMovePoints
        {
            get
            {
                // Reports the parent's own active flag, not whether the parent is active in the
                // hierarchy.
                return m_movePointParent.gameObject.activeSelf;
            }
            set
            {
                m_movePointParent.gameObject.SetActive(value);
            }
        }

        /// <summary>
        /// 武器色を変えるオブジェクトを表示非表示で設定
        /// </summary>
        public bool showWeaponPoints
        {
            get
            {
                return m_weaponPointParent.gameObject.activeSelf;
            }
            set
            {
                m_weaponPointParent.gameObject.SetActive(value);
            }
        }

        /// <summary>
        /// 弱点情報を表示非表示で設定
        /// </summary>
        public bool showWeakPoints
        {
            get
            {
                return m_weakPointParent.gameObject.activeSelf;
            }
            set
            {
                m_weakPointParent.gameObject.SetActive(value);
            }
        }

        /// <summary>
        /// ギミック情報を表示非表示で設定
        /// </summary>
        public bool showGimmickPoints
        {
            get
            {
                return m_gimmickPointParent.gameObject.activeSelf;
            }
            set
            {
                m_gimmickPointParent.gameObject.SetActive(value);
            }
        }

        /// <summary>
        /// ギミック設置情報を表示非表示で設定
        /// </summary>
        public bool showGimmickSetPoints
        {
            get
            {
                return m_gimmickSetPointParent.gameObject.activeSelf;
            }
            set
            {
                m_gimmickSetPointParent.gameObject.SetActive(value);
            }
        }

        /// <summary>
        /// 治療情報を表示非表示で設定
        /// </summary>
        public bool showMedicalPoints
        {
            get
            {
                return m_medicalPointParent.gameObject.activeSelf;
            }
            set
            {
                m_medicalPointParent.gameObject.SetActive(value);
            }
        }
        #region Unity event methods

        void Start()
        {
        }
        #endregion

        #region Private methods

        /// <summary>
        /// ターゲットオブジェクト情報を更新
        /// </summary>
        /// <param name="target"></param>
        public void UpdateTarget(LevelFileData.ObjectData target)
        {
            // A null target only hides the panel. m_target keeps its previous object.
            if (target == null)
            {
                this.gameObject.SetActive(false);
                return;
            }
            else
            {
                this.gameObject.SetActive(true);
            }

            // Set the target before calling the other Update* methods. Most of them return without
            // building markers while m_target is null.
            m_target = target;
            m_name.text = target.name;            
        }

        /// <summary>
        /// 弱点情報
        /// </summary>
        /// <param name="weakPoints"></param>
        public void UpdateWeakPoint(List<LevelFileData.WeakPoint> weakPoints)
        {
            // The list is stored before the null checks, so Update sees the latest reference even
            // when nothing is built.
            m_weakPoints = weakPoints;

            //弱点１つづつを生成していく
            DestroyObjects(m_weakPointList);

            // Old markers are already destroyed at this point, so a null list or a missing target
            // leaves the group empty.
            if (m_weakPoints == null || m_target == null)
            {
                return;
            }

            for (int i = 0; i < m_weakPoints.Count; i++)
            {
                // Clones the template under the group parent without keeping its world position,
                // then enables it.
                GameObject point = GameObject.Instantiate<GameObject>(m_weakPointTemp, m_weakPointParent, false);
                point.SetActive(true);

                // テキスト割り振り
                Text text = point.GetComponentInChildren<Text>();
                // Labels count from 0, so the third weak point reads 弱点[2].
                text.text = "弱点[" + i + "]";

                // 座標情報更新
                point.transform.position = Camera.main.WorldToScreenPoint(m_target.position + m_weakPoints[i].position);

                // ゲームオブジェクト作成
                m_weakPointList.Add(point);
            }
           

        }

        /// <summary>
        /// 移動座標を更新
        /// </summary>
        /// <param name="movePoints"></param>
        public void UpdateMovePoint(List<LevelFileData.MovePoint> movePoints)
        {
            // Same rebuild pattern as UpdateWeakPoint, with one marker per move point.
            m_movePoints = movePoints;

            //移動座標１つづつを成成していく
            DestroyObjects(m_movePointList);

            if (m_movePoints == null || m_target == null)
            {
                return;
            }

            for (int i = 0; i < m_movePoints.Count; i++)
            {

                // The marker's screen position is set right away and is then refreshed every frame
                // by Update.
                GameObject point = GameObject.Instantiate<GameObject>(m_movePointTemp, m_movePointParent, false);
                point.SetActive(true);

                // テキスト割り振り
                Text text = point.GetComponentInChildren<Text>();
                text.text = "移動座標[" + i + "]";

                // 座標情報更新
                point.transform.position = Camera.main.WorldToScreenPoint(m_target.position + m_movePoints[i].position);

                // ゲームオブジェクト作成
                m_movePointList.Add(point);
            }
        }

        /// <summary>
        /// 武器情報更新
        /// </summary>
        /// <param name="weapons"></param>
        public void UpdateWeapon(List<LevelFileData.WeaponData> weapons)
        {
            // Weapons get a marker and also a counter showing the first turn.
            m_weapons = weapons;

            // 武器発射オブジェクト１つごとを成成していく
            DestroyObjects(m_weaponPointList);
            // Counters are cleared together with the markers so both lists stay the same length.
            // Update indexes them with the same i.
            DestroyTexts(m_weaponCounterList);

            if (m_weapons == null || m_target == null)
            {
                return;
            }

            for (int i = 0; i < m_weapons.Count; i++)
            {
                // 武装生成ポイント
                GameObject point = GameObject.Instantiate<GameObject>(m_weaponPointTemp, m_weaponPointParent, false);
                point.SetActive(true);

                // テキスト割り振り
                Text text = point.GetComponentInChildren<Text>();
                text.text = "武装発射位置[" + i + "]";
                
                // 座標情報更新
                point.transform.position = Camera.main.WorldToScreenPoint(m_target.position + m_weapons[i].position);

                // ゲームオブジェクト作成
                m_weaponPointList.Add(point);


                // 武装発射位置に表示するカウンター
                GameObject counter = GameObject.Instantiate<GameObject>(m_counterTemp, m_counterParent, false);
                // The counter's text and position are left to Update, which fills in firstTurn and
                // places the counter at the point position plus counterPosition.
                counter.SetActive(true);
                
                // The counter template needs Text on its root object, while the markers only need
                // Text on some child.
                Text counterText = counter.GetComponent<Text>();

                m_weaponCounterList.Add(counterText);
               
            }
        }

        /// <summary>
        /// 治療情報更新
        /// </summary>
        /// <param name="medicalDatas"></param>
        public void UpdateMedical(List<LevelFileData.MedicalData> medicalDatas)
        {
            // Mirrors UpdateWeapon, with one marker and one counter per medical entry.
            m_medicalDatas = medicalDatas;

            // 治療オブジェクト１つごとを生成していく
            DestroyObjects(m_medicalPointList);
            DestroyTexts(m_medicalCounterList);

            if (m_medicalDatas == null || m_target == null)
            {
                return;
            }

            for (int i = 0; i < m_medicalDatas.Count; i++)
            {
                // 治療生成ポイント
                GameObject point = GameObject.Instantiate<GameObject>(m_medicalPointTemp, m_medicalPointParent, false);
                point.SetActive(true);

                // テキスト割り振り
                Text text = point.GetComponentInChildren<Text>();
                text.text = "治療[" + i + "]";

                // 座標情報更新
                point.transform.position = Camera.main.WorldToScreenPoint(m_target.position + m_medicalDatas[i].position);

                // ゲームオブジェクト作成
                m_medicalPointList.Add(point);


                // 治療位置に表示するカウンター
                GameObject counter = GameObject.Instantiate<GameObject>(m_counterTemp, m_counterParent, false);
                counter.SetActive(true);

                Text counterText = counter.GetComponent<Text>();

                m_medicalCounterList.Add(counterText);

            }
        }

        /// <summary>
        /// ギミック情報更新
        /// </summary>
        /// <param name="gimmicks"></param>
        public void UpdateGimmick(List<LevelFileData.GimmickData> gimmicks)
        {
            m_gimmickDatas = gimmicks;

            // ギミック発射オブジェクト１つごとを生成していく
            DestroyObjects(m_gimmickPointList);
            DestroyTexts(m_gimmickCounterList);

            // Unlike the other rebuild methods, this one checks m_target first and handles a null
            // list separately. Either way the group ends up empty.
            if (m_target == null)
            {
                return;
            }

            if (m_gimmickDatas != null)
            {
                for (int i = 0; i < m_gimmickDatas.Count; i++)
                {
                    // ギミック発射生成ポイント
                    GameObject point = GameObject.Instantiate<GameObject>(m_gimmickPointTemp, m_gimmickPointParent, false);
                    point.SetActive(true);


                    // ギミックのテキスト参照
                    Text pointText = point.GetComponentInChildren<Text>();
                    // Labels count from 0, in the same order as the gimmick list.
                    pointText.text = "ギミック発射位置[" + i + "]";

                    // 座標情報更新
                    point.transform.position = Camera.main.WorldToScreenPoint(m_target.position + m_gimmickDatas[i].position);

                    // ゲームオブジェクト作成
                    m_gimmickPointList.Add(point);
                

                    // ギミック発射位置に表示するカウンター
                    GameObject counter = GameObject.Instantiate<GameObject>(m_counterTemp, m_counterParent, false);
                    counter.SetActive(true);

                    Text text = counter.GetComponent<Text>();

                    m_gimmickCounterList.Add(text);
                }
            }

        }

        /// <summary>
        /// ギミック設置位置の情報を作り直す
        /// </summary>
        /// <param name="gimmickData"></param>
        public void UpdateGimmickSetPoints(LevelFileData.GimmickData gimmickData)
        {
            // Does not depend on m_target. Points start at setupPosition alone, and Update adds
            // the target position later for props marked isChild.
            m_gimmickData = gimmickData;

            DestroyObjects(m_gimmickSetPointList);
            // Markers and previews are cleared together so their lists stay aligned.
            DestroyObjects(m_gimmickPreviewObjList);
            
            if (m_gimmickData != null)
            {
                // Builds one set-point marker and one preview per prop, added in the same order so
                // index i pairs them.
                for (int i = 0; i < m_gimmickData.gimmickProps.Count; i++)
                {
                    // ギミック発射生成ポイント
                    GameObject point = GameObject.Instantiate<GameObject>(m_gimmickSetPointTemp, m_gimmickSetPointParent, false);
                    point.SetActive(true);

                    // テキスト割り振り
                    Text text = point.GetComponentInChildren<Text>();
                    text.text = "ギミック配置位置[" + i + "]";

                    // 座標情報更新
                    point.transform.position = Camera.main.WorldToScreenPoint(m_gimmickData.gimmickProps[i].setupPosition);

                    // ゲームオブジェクト作成
                    m_gimmickSetPointList.Add(point);

                    // プレビューオブジェクト作成
                    m_gimmickPreviewObjList.Add(CreateGimmickPreview((THStrike.GimmickType)m_gimmickData.id));
                }
            }
        }

        /// <summary>
        /// プレビューに表示するギミックオブジェクトを生成
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private GameObject CreateGimmickPreview(THStrike.GimmickType type)
        {
            GameObject temp = null;

            // Maps each gimmick type to one template. Both warp kinds share the warp template,
            // both winds share the wind-area template, and both laser barriers share the
            // laser-barrier template.
            switch (type)
            {
                case THStrike.GimmickType.DamageWall:

                    temp = m_damageWallTemp;

                    break;
                case THStrike.GimmickType.Gravity:

                    temp = m_gravityAreaTemp;

                    break;
                case THStrike.GimmickType.Warp:

                    temp = m_warpTemp;

                    break;
                case THStrike.GimmickType.RandomWarp:

                    temp = m_warpTemp;

                    break;
                case THStrike.GimmickType.Mine:

                    temp = m_mineTemp;

                    break;
                case THStrike.GimmickType.Wind1:

                    temp = m_windAreaTemp;

                    break;
                case THStrike.GimmickType.Wind2:

                    temp = m_windAreaTemp;

                    break;
                case THStrike.GimmickType.LaserBarrierAll:

                    temp = m_laserBarrierTemp;

                    break;
                case THStrike.GimmickType.LaserBarrier:

                    temp = m_laserBarrierTemp;

                    break;
            }
            

            // Previews are ordinary world objects under their parent. Update moves them by setting
            // transform.position directly, with no screen conversion.
            GameObject obj = GameObject.Instantiate<GameObject>(temp, m_gimmickPreviewParent, false);
            obj.SetActive(true);

            return obj;
        }

        /// <summary>
        /// 引数のリストにあるオブジェクトを削除する
        /// </summary>
        /// <param name="objects"></param>
        private void DestroyObjects(List<GameObject> objects)
        {
            // Destroy takes effect after the current frame's update. Clearing the list right away
            // lets the caller refill it within the same call.
            foreach (var obj in objects)
            {
                Destroy(obj);
            }

            objects.Clear();
        }

        /// <summary>
        /// テキストを削除する
        /// </summary>
        /// <param name="texts"></param>
        private void DestroyTexts(List<Text> texts)
        {
            foreach (var text in texts)
            {
                // Removes the whole GameObject that holds the Text, not just the component.
                Destroy(text.gameObject);
            }

            texts.Clear();
        }

        private void Update()
        {
            // The panel follows the target on screen. Losing the target hides the panel and stops
            // all marker updates until it is shown again.
            if (m_target != null)
            {
                this.transform.position = Camera.main.WorldToScreenPoint(m_target.position);
            } else
            {
                this.gameObject.SetActive(false);
                return;
            }
            
           
            // 移動座標を各オブジェクトに反映させていく
            if (m_movePoints != null)
            {
                // Loops run over the marker count, not the data count. Entries added to a data
                // list after the last rebuild get no marker until the matching Update* method is
                // called again.
                for (int i=0; i < m_movePointList.Count; i++)
                {
                    m_movePointList[i].transform.position = Camera.main.WorldToScreenPoint(m_target.position + m_movePoints[i].position);
                }
            }

            // 武器発射座標を各オブジェクトに反映させていく
            if (m_weapons != null)
            {
                for (int i=0; i < m_weaponPointList.Count; i++)
                {
                    m_weaponPointList[i].transform.position = Camera.main.WorldToScreenPoint(m_target.position + m_weapons[i].position);
                    // The counter shows firstTurn and sits at target plus point plus
                    // counterPosition. For example, a counterPosition of (0, 1) puts it one world
                    // unit above the launch point.
                    m_weaponCounterList[i].text = m_weapons[i].firstTurn.ToString();
                    m_weaponCounterList[i].transform.position = Camera.main.WorldToScreenPoint(m_target.position + m_weapons[i].position + m_weapons[i].counterPosition);
                }
            }

            // 治療座標を各オブジェクトに反映させていく
            if (m_medicalDatas != null)
            {
                for (int i=0; i < m_medicalPointList.Count; i++)
                {
                    // Same per-frame refresh as the weapons, using the medical entries.
                    m_medicalPointList[i].transform.position = Camera.main.WorldToScreenPoint(m_target.position + m_medicalDatas[i].position);
                    m_medicalCounterList[i].text = m_medicalDatas[i].firstTurn.ToString();
                    m_medicalCounterList[i].transform.position = Camera.main.WorldToScreenPoint(m_target.position + m_medicalDatas[i].position + m_medicalDatas[i].counterPosition);
                }
            }

            // 弱点をあらわすオブジェクトの座標を更新
            if (m_weakPoints != null)
            {
                for(int i = 0; i < m_weakPointList.Count; i++)
                {
                    // Weak points have no counter, so only the marker is moved.
                    m_weakPointList[i].transform.position = Camera.main.WorldToScreenPoint(m_target.position + m_weakPoints[i].position);
                }
            }

            // ギミック座標を各オブジェクトに反映さえていく
            if (m_gimmickDatas != null)
            {
                for (int i=0; i < m_gimmickPointList.Count; i++)
                {
                    // Gimmick launch points refresh the same way as weapons: marker position,
                    // firstTurn text and counter offset.
                    m_gimmickPointList[i].transform.position = Camera.main.WorldToScreenPoint(m_target.position + m_gimmickDatas[i].position);
                    m_gimmickCounterList[i].text = m_gimmickDatas[i].firstTurn.ToString();
                    m_gimmickCounterList[i].transform.position = Camera.main.WorldToScreenPoint(m_target.position + m_gimmickDatas[i].position + m_gimmickDatas[i].counterPosition);
                }
            }

            // ギミックの設置位置を更新
            if (m_gimmickData != null)
            {
                for (int i=0; i < m_gimmickSetPointList.Count; i++)
                {
                    // ターゲットに追従するの場合はターゲットの位置情報を足した上で書き換える
                    if (m_gimmickData.gimmickProps[i].isChild)
                    {
                        // An isChild prop is stored relative to the target. A target at (2, 0)
                        // with setupPosition (1, 1) puts the marker and preview at world (3, 1).
                        m_gimmickSetPointList[i].transform.position = Camera.main.WorldToScreenPoint(m_target.position + m_gimmickData.gimmickProps[i].setupPosition);

                        //プレビュー位置を更新
                        m_gimmickPreviewObjList[i].transform.position = (m_target.position + m_gimmickData.gimmickProps[i].setupPosition);
            
                    } else
                    {
                        // A prop that is not a child uses setupPosition as an absolute world
                        // position.
                        m_gimmickSetPointList[i].transform.position = Camera.main.WorldToScreenPoint(m_gimmickData.gimmickProps[i].setupPosition);

                        //プレビュー位置を更新
                        m_gimmickPreviewObjList[i].transform.position = m_gimmickData.gimmickProps[i].setupPosition;
                    }

                    // The type comes from the gimmick's id, so it is the same for every prop in
                    // this loop.
                    THStrike.GimmickType type = (THStrike.GimmickType)m_gimmickData.id;

                    switch (type)
                    {
                        // Gravity previews stretch only along x by size and rotate by angle
                        // degrees about z. Every other kind scales evenly by size in x and y.
                        case (THStrike.GimmickType.Gravity):
                            m_gimmickPreviewObjList[i].transform.localScale = new Vector3(m_gimmickData.gimmickProps[i].size, 1f, 1f);
                            m_gimmickPreviewObjList[i].transform.rotation = Quaternion.Euler(0f, 0f, m_gimmickData.gimmickProps[i].angle);
                            break;
                        default:
                            m_gimmickPreviewObjList[i].transform.localScale = new Vector3(m_gimmickData.gimmickProps[i].size, m_gimmickData.gimmickProps[i].size, 1f);
                            break;
                    }

                }
            }
        }
        #endregion

    }
}
