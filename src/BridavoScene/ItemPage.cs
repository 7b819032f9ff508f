/*
 * Lists the items the player holds. Start launches a coroutine that shows a wait dialog and walks
 * MasterDB's items in ID order. It creates a cell only for items with a count above zero, then
 * closes the dialog at the end.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using MelmeRa.BridavoUI;
using MelmeRa.Manager;
using MelmeRa.THStrike;

namespace MelmeRa.BridavoScene
{
    public class ItemPage : PageBase
    {

        [SerializeField]
        GameObject      m_itemPrefab;
        [SerializeField]
        Transform       m_itemParent;
        [SerializeField]
        GameObject      m_waitDlgPrefab;

        protected override void Start()
        {
            base.Start();

            StartCoroutine(UpdateList());
        }

        IEnumerator UpdateList()
        {
            TextManager textMgr = TextManager.Instance;

            // 少し時間がかかるので待機ダイアログを表示
            var waitDlg = DialogBase.Create<WaitDialogBox>(m_waitDlgPrefab);
            waitDlg.caption = textMgr.GetText("PleaseWait");
            waitDlg.message = textMgr.GetText("DlgMessage35");

            // ID順に並び変える
            var itemList = from data in SingletonMonoBehaviour<MasterDB>.Instance.GetItems() orderby data.ID select data;
            foreach (var item in itemList)
            {
                // もし1個以上なら
                if (item.Count > 0)
                {
                    var obj = Instantiate(m_itemPrefab, m_itemParent, false);
                    var itemCell = obj.GetComponent<ItemListItam>();
                    itemCell.Init(item.ID, item.Count);
                }

                // Yielding after every item, held or not, spreads the work over one item per
                // frame. For example, 40 items take 40 frames before the dialog closes.
                yield return null;
            }

            waitDlg.Close();
        }
    }
}
