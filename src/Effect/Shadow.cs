/*
 * Builds a separate shadow GameObject that copies this object's sprite, tints it, flattens it and
 * keeps it at a fixed offset from a target transform. Start fills a missing target with this
 * transform and calls Apply, which computes the offset and scale once; Update then only moves the
 * shadow to the target position plus that offset each frame. Changes made through the properties
 * therefore show only after Apply runs again. The shadow is not parented to this object, so
 * OnDestroy removes it explicitly.
 */
using UnityEngine;

namespace MelmeRa.Effect
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class Shadow : MonoBehaviour
    {
        // 影対象.
        [SerializeField, Space]
        private Transform m_target;
        public Transform target
        {
            get { return m_target; }
            set { m_target = value; }
        }

        // 影のスケール.
        [SerializeField]
        private Vector2 m_scale = new Vector2(1.0f, 0.5f);
        public Vector2 scale
        {
            get { return m_scale; }
            set { m_scale = value; }
        }

		// 影のを色を調整.
		[SerializeField]
		private Color m_color = new Color(0f, 0f, 0f, 0.4f);
        public Color color
        {
            get { return m_color; }
            set { m_color = value; }
        }

        // 影の位置を調整(度数法の角度).
        [SerializeField]
        private float m_angle = -90.0f;
        public float angle
        {
            get { return m_angle; }
            set { m_angle = value; }
        }

        //　影の距離.
        [SerializeField]
        private float m_distance = 0.6f;
        public float distance
        {
            get { return m_distance; }
            set { m_distance = value; }
        }

		// ソートレイヤー.
		[SerializeField]
		private string m_sortingLayer = "Shadow";	
		public string sortingLayer
		{
			get { return m_sortingLayer; }
			set { m_sortingLayer = value; }
		}

		// 影（ｇameObject）

		private GameObject m_shadowObject;

		private Vector3    m_shadowPos;


		private void Start()
		{ 
			if( m_target == null ) 
			{
				m_target = this.transform;
			}

			this.Apply();
		}

		private void OnDestroy()
		{
			if( m_shadowObject )
			{
				Destroy( m_shadowObject );
			}
		}

		private void Update()
		{ 
			// 影の位置を決定(影の座標はキャラクターの座表から求める）.
			m_shadowObject.transform.position = m_target.position + m_shadowPos;
		}

		// 影のゲームオブジェクトを作る処理
		public void Apply()
		{
			if( m_shadowObject ) 
			{
				// Removing the old shadow first keeps repeated Apply calls from leaving extra
				// copies behind.
				Destroy( m_shadowObject );
			}

			SpriteRenderer spriteRenderer = this.GetComponent<SpriteRenderer>();

			m_shadowObject = new GameObject("Shadow");
			SpriteRenderer renderer = m_shadowObject.AddComponent<SpriteRenderer>();

			// スプライトをコピー.
			renderer.sprite = spriteRenderer.sprite;

			// 影の色を決定.
			renderer.color = m_color;
			renderer.sortingLayerID = SortingLayer.NameToID( m_sortingLayer);

			// This is a polar offset scaled by this object's world scale: with the defaults of -90
			// degrees and 0.6 at scale 1, cos gives about 0 and sin gives -1, so the shadow sits
			// about 0.6 below the target.
			m_shadowPos.x = Mathf.Cos( Mathf.Deg2Rad * m_angle ) * m_distance * this.transform.lossyScale.x;
			m_shadowPos.y = Mathf.Sin( Mathf.Deg2Rad * m_angle ) * m_distance * this.transform.lossyScale.y;

			// スケール調整.
			Vector3 scale = m_scale;
			// The default scale of (1, 0.5) halves the height, so the shadow is the sprite
			// flattened vertically.
			scale.x *= this.transform.lossyScale.x;
			scale.y *= this.transform.lossyScale.y;

			m_shadowObject.transform.localScale = scale;

			// 影をキャラクターにセットする
			MelmeRa.Actor.CharacterBase character = m_target.GetComponent<MelmeRa.Actor.CharacterBase>();
			if( character )
			{
				character.shadowObject = m_shadowObject;
			}
		}
	}
}
