/*
 * Represents one placed enemy or object in the level editor and mirrors its enemyData onto this
 * transform. Start loads the matching prefab from Resources by objectType and id. When that
 * prefab's Collider2D is a CircleCollider2D, Start adds a child mesh scaled to the collider
 * radius; other collider shapes get no mesh. Update then copies scale, horizontal flip and
 * position from enemyData every frame, so edits to the data show at once.
 */
using UnityEngine;
using MelmeRa.Manager;

namespace MelmeRa.UserLevelEditor
{
    /// <summary>
    /// エディタで使用する敵情報クラス
    /// </summary>
    public class EditEnemy : MonoBehaviour
    {
        public LevelFileData.ObjectData enemyData;
        public GameObject spriteObject;
        [SerializeField]
        private GameObject m_circleMeshPrefab;
        [SerializeField]
        private GameObject m_rectMeshPrefab;


        void Start()
        {
            // objectType 0 loads from Prefab/Enemys; any other value loads from Prefab/Objects.
            GameObject prefab = null;
            GameObject spriteMesh = null;

            // 敵、オブジェクトそれぞれのプレファブ参照方法が異なる。
            if (enemyData.objectType ==0)
            {
                // 敵の場合
                prefab = Resources.Load<GameObject>("Prefab/Enemys/" + enemyData.id);
            }
            else
            {
                // オブジェクトの場合
                prefab = Resources.Load<GameObject>("Prefab/Objects/" + enemyData.id);
            }

            // Spriteメッシュを生成
            Collider2D collider = prefab.GetComponent<Collider2D>();

            // 円コライダーの場合
            if (collider as CircleCollider2D)
            {
                CircleCollider2D cir = collider as CircleCollider2D;
                spriteMesh = Instantiate<GameObject>(m_circleMeshPrefab, this.transform, false);
                // The radius becomes the x and y scale. A radius of 0.5 gives a 0.5 by 0.5 mesh,
                // and this object's own scale from enemyData also applies because the mesh is a
                // child.
                spriteMesh.transform.localScale = new Vector3(cir.radius, cir.radius, 1.0f);
                MeshFilter meshFilter = spriteMesh.GetComponent<MeshFilter>();
                // Uses the shared circle mesh held by LevelEditor.Instance instead of one from the
                // prefab.
                meshFilter.sharedMesh = LevelEditor.Instance.circleMesh;
            }

            // Applies the data to the transform right away instead of waiting for the first frame.
            this.Update();
        }

        public void Reload(int patternIdx)
        {
            
        }

        private void Update()
        {
            // With no data the transform is left untouched. Otherwise the x scale is negated when
            // flip is set, so scale 2 with flip gives (-2, 2, 1).
            if (enemyData == null)
            {
                return;
            }

            // スケールと座標更新
            this.transform.localScale = new Vector3(enemyData.scale * ((enemyData.flip) ? -1.0f : 1.0f), enemyData.scale, 1);
            this.transform.position = enemyData.position;
        }
    }

}
