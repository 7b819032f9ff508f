/*
 * Edits one enemy weapon entry of a level file through a foldable UI row. Start fills the
 * weapon-type dropdown from the master DB, then Reload copies every field of weaponData into the
 * controls and enables only the inputs that the selected weapon's master row marks as used. Each
 * UI callback writes one value back into weaponData, and many numeric callbacks clamp the value
 * and rewrite the field text. Choosing another weapon type reloads the row so the enabled inputs
 * follow it. The two placement buttons take the level editor's cursor position in world space,
 * relative to the enemy being edited.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


namespace MelmeRa.UserLevelEditor
{
    public class EnemyWeaponItem : MonoBehaviour
    {
        /// <summary>
        /// Upper bound for bullet count; OnEndEdit_AilmentProbability also uses it as the upper
        /// clamp for ailment probability.
        /// </summary>
        private const int MAX_BULLET_COUNT = 100;
        /// <summary>
        /// Bullet speeds with a magnitude under this become exactly this value; negative speeds of
        /// at least this magnitude are kept.
        /// </summary>
        private const float MIN_BULLET_SPEED = 1.0f;
        /// <summary>
        /// Inclusive bounds for shot delay, enforced in OnEndEdit_ShotDelay.
        /// </summary>
        private const float MIN_SHOT_DELAY = 0.01f;
        private const float MAX_SHOT_DELAY = 5.0f;

        [SerializeField]
        private GameObject m_mainPanel = null;
        [SerializeField]
        private LayoutElement m_layoutElement = null;
        [SerializeField]
        private BridavoUI.Vector2InputField m_position = null;
        [SerializeField]
        private BridavoUI.Vector2InputField m_counterPosition = null;
        [SerializeField]
        private Text m_closeButtonText = null;

        [Space]
        [SerializeField]
        private Dropdown m_weaponType   = null;
        [SerializeField]
        private Dropdown m_attribute    = null;
        [SerializeField]
        private Dropdown m_aimType      = null;
        [SerializeField]
        private Dropdown m_bulletType   = null;
        [SerializeField]
        private Dropdown m_shotType     = null;
        [SerializeField]
        private Dropdown m_target       = null;
        [SerializeField]
        private Toggle m_oneTime        = null;
        [SerializeField]
        private InputField m_attack     = null;
        [SerializeField]
        private InputField m_shotCount  = null;
        [SerializeField]
        private InputField m_bulletCount = null;
        [SerializeField]
        private InputField m_bulletSpeed = null;
        [SerializeField]
        private InputField m_shotAngle  = null;
        [SerializeField]
        private InputField m_range      = null;
        [SerializeField]
        private InputField m_rad        = null;
        [SerializeField]
        private InputField m_shotDistance = null;
        [SerializeField]
        private InputField m_rotateAngle = null;
        [SerializeField]
        private InputField m_shotDelay  = null;
        [SerializeField]
        private InputField m_shotTurn   = null;
        [SerializeField]
        private InputField m_firstShotTurn   = null;

        [SerializeField]
        private InputField m_ailmentProbability = null;
        [SerializeField]
        private InputField m_ailmentTurn  = null;
        [SerializeField]
        private InputField m_ailmentAttack = null;
        [SerializeField]
        private InputField m_reflectionCount = null;
        
        [SerializeField]
        private InputField m_buffValue = null;
        [SerializeField]
        private InputField m_buffTurn  = null;


        /// <summary>
        /// Preferred heights given to the LayoutElement when the row is expanded or folded, so a
        /// parent layout group resizes the row.
        /// </summary>
        [SerializeField]
        private float m_openHeight = 500.0f;
        [SerializeField]
        private float m_closeHeight = 60.0f;

        public Text caption;

        /// <summary>
        /// The weapon entry being edited. Handlers assign into its fields directly, so it is a
        /// reference type and edits go straight into the object the caller holds. Set it before
        /// Start runs, or call Reload after setting it.
        /// </summary>
        public LevelFileData.WeaponData weaponData
        {
            get;
            set;
        }

        /// <summary>
        /// The option index is used directly as the weapon id: Reload sets the dropdown value to
        /// weaponData.id, and GetEnemyWeapon is looked up with that same number. The order returned
        /// by GetEnemyWeapons must therefore match the ids.
        /// </summary>
        void Start()
        {
            MasterDB masterDB = SingletonMonoBehaviour<MasterDB>.Instance;
            List<EnemyWeaponTable> weapons = masterDB.GetEnemyWeapons();

            // Removes any options authored on the prefab, so index 0 is the first master entry.
            m_weaponType.ClearOptions();
            for(int i = 0;i < weapons.Count;i++)
            {
                m_weaponType.options.Add(
                    new Dropdown.OptionData { text = weapons[i].Name }
                );
            }
            m_weaponType.RefreshShownValue();

            // Runs after the options exist, so the dropdown value set in Reload maps to a real
            // option.
            Reload();    
        }

        public void Reload()
        {
            // A null entry hides the whole row and returns before the table lookup, which would
            // otherwise dereference null.
            if (weaponData == null)
            {
                gameObject.SetActive(false);
                return;
            }
            else
            {
                gameObject.SetActive(true);
            }

            MasterDB masterDB = SingletonMonoBehaviour<MasterDB>.Instance;
            EnemyWeaponTable table = masterDB.GetEnemyWeapon(weaponData.id);

            // Each flag in the master row enables a group of inputs; for example, Ailment gates
            // all three ailment fields and Buffer gates both buff fields. Disabled inputs still
            // show their stored values.
            m_ailmentAttack.interactable        = table.Ailment;
            m_ailmentProbability.interactable   = table.Ailment;
            m_ailmentTurn.interactable          = table.Ailment;
            m_attribute.interactable            = table.Attribute;
            m_bulletSpeed.interactable          = table.Speed;
            m_bulletType.interactable           = table.BulletType;
            m_bulletCount.interactable          = table.BulletCount;
            m_rad.interactable                  = table.Rad;
            m_range.interactable                = table.Range;
            m_reflectionCount.interactable      = table.Reflection;
            m_rotateAngle.interactable          = table.AngleShift;
            m_shotDistance.interactable         = table.Distance;
            m_aimType.interactable              = table.AimType;
            m_buffValue.interactable            = table.Buffer;
            m_buffTurn.interactable             = table.Buffer;


            // When called from OnValueChange_WeaponID, weaponData.id already equals the dropdown
            // value. Unity's Dropdown only notifies on an actual change, so this assignment does
            // not start another change.
            m_weaponType.value  = weaponData.id;
            m_attribute.value   = weaponData.attribute;
            m_aimType.value     = weaponData.aimType;
            m_bulletType.value  = weaponData.bulletType;
            m_oneTime.isOn      = weaponData.oneTime;

            m_attack.text       = weaponData.attack.ToString();
            m_shotCount.text    = weaponData.shotCount.ToString();
            m_bulletCount.text  = weaponData.bulletCount.ToString();
            m_bulletSpeed.text  = weaponData.bulletSpeed.ToString();
            m_shotAngle.text    = weaponData.shotAngle.ToString();

            m_rad.text          = weaponData.rad.ToString();
            m_rotateAngle.text  = weaponData.shotRotation.ToString();

            m_shotDelay.text    = weaponData.shotDelay.ToString();
            m_shotTurn.text     = weaponData.turn.ToString();
            m_firstShotTurn.text= weaponData.firstTurn.ToString();

            // Positions, range and distance are shown with two decimals; the stored float keeps
            // full precision until the user edits the field.
            m_position.inputX.text = weaponData.position.x.ToString("0.00");
            m_position.inputY.text = weaponData.position.y.ToString("0.00");

            m_counterPosition.inputX.text = weaponData.counterPosition.x.ToString("0.00");
            m_counterPosition.inputY.text = weaponData.counterPosition.y.ToString("0.00");

            m_shotType.value    = weaponData.shotType;
            m_range.text        = weaponData.range.ToString("0.00");
            m_shotDistance.text = weaponData.distance.ToString("0.00");
            m_target.value      = weaponData.target;

            m_ailmentProbability.text   = weaponData.ailmentProbability.ToString();
            m_ailmentTurn.text          = weaponData.ailmentTurn.ToString();
            m_ailmentAttack.text        = weaponData.ailmentAttack.ToString();
            m_reflectionCount.text      = weaponData.reflectionCount.ToString();

            m_buffValue.text            = weaponData.buffValue.ToString();
            m_buffTurn.text             = weaponData.buffTurn.ToString();
            

            // The panel is reused for each weapon, so both the folded and the open state are
            // applied here.
            if (!weaponData.foldout)
            {
                m_mainPanel.SetActive(false);
                m_layoutElement.preferredHeight = m_closeHeight;
                m_closeButtonText.text = "開く";
            }
            else
            {
                m_mainPanel.SetActive(true);
                m_layoutElement.preferredHeight = m_openHeight;
                m_closeButtonText.text = "閉じる";
            }

            
        }

        public void OnValueChange_WeaponID(int value)
        {
            // The master row is re-read after the id changes, so the enabled inputs follow the new
            // weapon type; the other stored values are kept as they are.
            weaponData.id = value;
            Reload();
        }

        public void OnValueChange_Attribute(int value)
        {
            weaponData.attribute = value;
        }

        public void OnValueChange_AimType(int value)
        {
            weaponData.aimType = value;
        }

        public void OnValueChange_BulletType(int value)
        {
            weaponData.bulletType = value;
        }

        public void OnValueChange_Target(int value)
        {
            weaponData.target = value;
        }

        public void OnValueChange_ShotType(int value)
        {
            weaponData.shotType = value;
        }

        public void OnValueChange_OneTime(bool value)
        {
            weaponData.oneTime = value;
        }

        public void OnEndEdit_Attack(string value)
        {
            // Negative input is flipped, e.g. "-30" stores 30, and the text is rewritten to the
            // stored value. Non-numeric text becomes 0.
            weaponData.attack = Mathf.Abs(StrToInt(value));
            m_attack.text = weaponData.attack.ToString();
        }

        public void OnEndEdit_ReflectionCount(string value)
        {
            // Clamped to 0..10, e.g. "15" stores 10 and the field then shows 10.
            weaponData.reflectionCount = Mathf.Clamp(StrToInt(value), 0, 10);
            m_reflectionCount.text = weaponData.reflectionCount.ToString();
        }

        public void OnEndEdit_ShotCount(string value)
        {
            // Clamped to 1..200; empty text parses to 0 and so becomes 1.
            weaponData.shotCount = Mathf.Clamp(StrToInt(value), 1, 200);
            m_shotCount.text = weaponData.shotCount.ToString();
        }

        public void OnEndEdit_BulletCount(string value)
        {
            // Above 100 becomes 100, and 0 or negative becomes 1, e.g. "150" -> 100 and "-5" -> 1.
            // The text is rewritten only when a bound applies, so in-range input such as "007"
            // stays as typed.
            weaponData.bulletCount = StrToInt(value);

            if(MAX_BULLET_COUNT < weaponData.bulletCount)
            {
                m_bulletCount.text = MAX_BULLET_COUNT.ToString();
                weaponData.bulletCount = MAX_BULLET_COUNT;
            }
            if (weaponData.bulletCount <= 0)
            {
                m_bulletCount.text = "1";
                weaponData.bulletCount = 1;
            }
        }

        public void OnEndEdit_BulletSpeed(string value)
        {
            weaponData.bulletSpeed = StrToSingle(value);
            // Only the open interval (-1, 1) is replaced: "0.5" and "-0.5" both become 1, while
            // "-2" stays -2. Empty text parses to 0 and so becomes 1.
            if(weaponData.bulletSpeed < MIN_BULLET_SPEED && weaponData.bulletSpeed > -MIN_BULLET_SPEED)
            {
                m_bulletSpeed.text = MIN_BULLET_SPEED.ToString();
                weaponData.bulletSpeed = MIN_BULLET_SPEED;
            }
        }

        public void OnEndEdit_ShotAngle(string value)
        {
            // Shot angle, range, radius, rotation and buff value are stored as parsed, with no
            // bounds, and their field text is not rewritten.
            weaponData.shotAngle = StrToInt(value);
        }

        public void OnEndEdit_Range(string value)
        {
            weaponData.range = StrToSingle(value);
        }

        public void OnEndEdit_Rad(string value)
        {
            weaponData.rad = StrToSingle(value);
        }

        public void OnEndEdit_ShotDistance(string value)
        {
            // Clamped to 0.1..100, e.g. "0" stores 0.1. The text is rewritten with default float
            // formatting, not the "0.00" that Reload uses.
            weaponData.distance = Mathf.Clamp(StrToSingle(value), 0.1f, 100);
            m_shotDistance.text = weaponData.distance.ToString();
        }

        public void OnEndEdit_ShotRotation(string value)
        {
            weaponData.shotRotation = StrToInt(value);
        }

        public void OnEndEdit_ShotDelay(string value)
        {
            weaponData.shotDelay = StrToSingle(value);
            // The maximum is checked first, then the minimum; the bounds don't overlap, so at most
            // one applies. For example, "10" -> 5, and "0" or empty text -> 0.01.
            if(weaponData.shotDelay > MAX_SHOT_DELAY)
            {
                m_shotDelay.text = MAX_SHOT_DELAY.ToString();
                weaponData.shotDelay = MAX_SHOT_DELAY;
            }
            if(weaponData.shotDelay < MIN_SHOT_DELAY)
            {
                m_shotDelay.text = MIN_SHOT_DELAY.ToString();
                weaponData.shotDelay = MIN_SHOT_DELAY;                
            }
        }

        public void OnEndEdit_Turn(string value)
        {
            // Both turn counts clamp to 0..99, while the ailment turn below uses 1..99, so a
            // stored ailment turn is never 0.
            weaponData.turn = Mathf.Clamp(StrToInt(value), 0, 99);
            m_shotTurn.text = weaponData.turn.ToString();
        }

        public void OnEndEdit_FirstTurn(string value)
        {
            weaponData.firstTurn = Mathf.Clamp(StrToInt(value), 0, 99);
            m_firstShotTurn.text = weaponData.firstTurn.ToString();
        }

        public void OnEndEdit_Position(string x, string y)
        {
            // Each component is parsed separately, so a bad x becomes 0 without touching y. The
            // text is not rewritten here.
            weaponData.position.x = StrToSingle(x);
            weaponData.position.y = StrToSingle(y);
        }

        public void OnEndEdit_CounterPosition(string x, string y)
        {
            // A typed value is taken as an offset from the weapon position, which is the same
            // frame OnButtonClick_SetWeaponCounterPosition stores.
            weaponData.counterPosition.x = StrToSingle(x);
            weaponData.counterPosition.y = StrToSingle(y);
        }

        public void OnEndEdit_AilmentProbability(string value)
        {
            // Clamped to 0..100, e.g. "120" stores 100.
            weaponData.ailmentProbability = Mathf.Clamp(StrToInt(value), 0, MAX_BULLET_COUNT);
            m_ailmentProbability.text = weaponData.ailmentProbability.ToString();
        }

        public void OnEndEdit_AilmentTurn(string value)
        {
            weaponData.ailmentTurn = Mathf.Clamp(StrToInt(value), 1, 99);
            m_ailmentTurn.text = weaponData.ailmentTurn.ToString();
        }

        public void OnEndEdit_AilmentAttack(string value)
        {
            weaponData.ailmentAttack = Mathf.Abs(StrToInt(value));
            m_ailmentAttack.text = weaponData.ailmentAttack.ToString();
        }

        public void OnEndEdit_BuffValue(string value)
        {
            weaponData.buffValue = StrToInt(value);
        }

        public void OnEndEdit_BuffTurn(string value)
        {
            // Made non-negative by Abs, with no upper bound.
            weaponData.buffTurn = Mathf.Abs(StrToInt(value));
            m_buffTurn.text = weaponData.buffTurn.ToString();
        }

        public void OnButtonClick_SetWeaponPosition()
        {
            // Does nothing without an entry or an edit target.
            if (weaponData == null || SingletonMonoBehaviour<EnemyEditor>.Instance.editTarget == null) { return; }

            // Converts the edit cursor's screen position to world space through Camera.main, then
            // subtracts the target's position so the weapon position is relative to the enemy. For
            // example, a cursor at world (3, 2) with the target at (1, 1) stores (2, 1).
            Vector2 mousePos = Camera.main.ScreenToWorldPoint(SingletonMonoBehaviour<LevelEditor>.Instance.editCursor.position);
            mousePos -= SingletonMonoBehaviour<EnemyEditor>.Instance.editTarget.position;
            weaponData.position = mousePos;

            m_position.inputX.text = weaponData.position.x.ToString("0.00");
            m_position.inputY.text = weaponData.position.y.ToString("0.00");
        }

        public void OnButtonClick_SetWeaponCounterPosition()
        {
            if (weaponData == null || SingletonMonoBehaviour<EnemyEditor>.Instance.editTarget == null) { return; }

            Vector2 mousePos = Camera.main.ScreenToWorldPoint(SingletonMonoBehaviour<LevelEditor>.Instance.editCursor.position);
            mousePos -= SingletonMonoBehaviour<EnemyEditor>.Instance.editTarget.position;
            // Stored relative to the weapon's own current position, so set that first. Continuing
            // the example: a cursor at world (4, 4), the target at (1, 1) and the weapon at (2, 1)
            // give (3, 3) - (2, 1) = (1, 2).
            weaponData.counterPosition = mousePos - weaponData.position;

            m_counterPosition.inputX.text = weaponData.counterPosition.x.ToString("0.00");
            m_counterPosition.inputY.text = weaponData.counterPosition.y.ToString("0.00");
        }

        /// <summary>
        /// Empty or non-numeric text (a lone minus sign, an overlong number) maps to 0 so that
        /// clamps apply.
        /// </summary>
        private int StrToInt(string value)
        {
            if (value.Length <= 0) { return 0; }
            return int.TryParse(value, out int result) ? result : 0;
        }

        /// <summary>
        /// Empty or non-numeric text maps to 0. The current culture is used, so the decimal
        /// separator depends on the system locale.
        /// </summary>
        private float StrToSingle(string value)
        {
            if (value.Length <= 0) { return 0; }
            return float.TryParse(value, out float result) ? result : 0f;
        }

        public void OnClose()
        {
            // Flips foldout and applies the same panel, height and label states that Reload sets
            // for that value; keep both in sync when changing either.
            weaponData.foldout = !weaponData.foldout;

            if (weaponData.foldout) {
                m_mainPanel.SetActive(true);
                m_layoutElement.preferredHeight = m_openHeight;
                m_closeButtonText.text = "閉じる";
            }
            else
            {
                m_mainPanel.SetActive(false);
                m_layoutElement.preferredHeight = m_closeHeight;
                m_closeButtonText.text = "開く";
            }
        }
    }
}
