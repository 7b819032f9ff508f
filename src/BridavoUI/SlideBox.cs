/*
 * Runs a swipeable carousel over the child RectTransforms. OnPointerDown records the start point
 * and pointer id. Update moves the current page and one neighbour with the pointer while it is
 * held, and after release eases the visible pages toward their rest positions. OnPointerUp
 * compares the horizontal travel with m_sensitivity to step m_index and fire
 * onValueChangeCallback. Rest positions are x 0 for the current page, -width for the previous page
 * and +width for the next, and indexes wrap around the child count. The required Mask, drawing
 * through the Image, clips pages that lie outside the box.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace MelmeRa.BridavoUI
{
    [RequireComponent(typeof(UnityEngine.UI.Mask))]
	[RequireComponent(typeof(UnityEngine.UI.Image))]
    public class SlideBox : MonoBehaviour,
        IPointerDownHandler,IPointerUpHandler
    {
        public delegate void OnValueChangeCallback();
        /// <summary>
        /// Invoked with no arguments from OnPointerUp only after m_index has changed, so listeners
        /// read index to learn the new page.
        /// </summary>
        public OnValueChangeCallback   onValueChangeCallback { get; set; }
        private bool        m_draging;
        /// <summary>
        /// -1 means no pointer is held. OnPointerDown accepts a new pointer only in that state, and
        /// OnPointerUp reacts only to the stored pointer.
        /// </summary>
        private int         m_pointerID = -1;
        /// <summary>
        /// Screen position where the press began. The drag offsets in Update and the swipe distance
        /// in OnPointerUp are both measured from its x.
        /// </summary>
        private Vector2     m_beganPos;

        [SerializeField]
        private int         m_index;
        [SerializeField]
        private float       m_inertia   = 10;
        [SerializeField]
        private float       m_sensitivity   = 100;

        public int index { get { return m_index; } }

        /// <summary>
        /// Parks every page one width to the left and hidden, then wraps m_index to the child count
        /// and shows only that page, so a serialized index past the end still wraps.
        /// </summary>
        private void Start()
        {
            for (int i = 0; i < transform.childCount; ++i)
            {
                var child = transform.GetChild(i) as RectTransform;
                Vector3 pos = child.localPosition; pos.x = -child.sizeDelta.x;
                child.localPosition = pos;
                child.gameObject.SetActive(false);
            }
            m_index = m_index % transform.childCount;
            var m_child = transform.GetChild(m_index) as RectTransform;
            m_child.gameObject.SetActive(true);
        }

        /// <summary>
        /// Jumps to a page without animation and without invoking onValueChangeCallback. It parks
        /// every page on the left and hides it, then shows the page at index modulo the child
        /// count; for example, 5 with 3 pages shows page 2.
        /// </summary>
        public void SetIndex(int index)
        {
            m_index = index;
            for (int i = 0; i < transform.childCount; ++i)
            {
                var child = transform.GetChild(i) as RectTransform;
                Vector3 pos = child.localPosition; pos.x = -child.sizeDelta.x;
                child.localPosition = pos;
                child.gameObject.SetActive(false);
            }
            var m_child = transform.GetChild(m_index % transform.childCount) as RectTransform;
            m_child.gameObject.SetActive(true);
        }

        private void Update()
        {
            int count = transform.childCount;
            if (m_draging)
            {
                Vector2 piv = Vector2.zero;
                if (Input.touchCount > 0)
                {
                    piv = Input.GetTouch(m_pointerID).position;
                }
                else
                    piv = Input.mousePosition;

                // A rightward drag moves the current page with the finger and pulls the previous
                // page in from one width to the left; the next page is hidden so it never shows on
                // the wrong side, unless with two pages it is the previous page itself.
                if (piv.x - m_beganPos.x > 0 )
                {
                    if ( count > 0)
                    {
                        var _child = transform.GetChild(m_index) as RectTransform;
                        // The current page's x equals the raw drag offset. With page width 400 and
                        // a drag of +100, it sits at 100 and the previous page at -400 + 100 =
                        // -300, so the two stay edge to edge.
                        Vector3 _pos = _child.localPosition; _pos.x = piv.x - m_beganPos.x;
                        _child.localPosition = _pos;

                        _child = transform.GetChild((m_index + count -1) % count) as RectTransform;
                        if (_child)
                        {
                            _pos = _child.localPosition; _pos.x = -_child.sizeDelta.x + (piv.x - m_beganPos.x);
                            _child.localPosition = _pos;
                            _child.gameObject.SetActive(true);
                        }

                        _child = transform.GetChild((m_index + 1) % count) as RectTransform;
                        if (_child && count > 2)
                        {
                            _pos = _child.localPosition; _pos.x = -_child.sizeDelta.x;
                            _child.localPosition = _pos;
                            _child.gameObject.SetActive(false);
                        }
                    }
                }
                else if (piv.x - m_beganPos.x < 0)
                {
                    if (count > 0)
                    {
                        var _child = transform.GetChild(m_index) as RectTransform;
                        Vector3 _pos = _child.localPosition; _pos.x = piv.x - m_beganPos.x;
                        _child.localPosition = _pos;

                        // Mirror of the rightward case: the next page is laid at +width plus the
                        // negative offset, so a drag of -100 with width 400 puts it at 300.
                        _child = transform.GetChild((m_index + 1) % count) as RectTransform;
                        if (_child)
                        {
                            _pos = _child.localPosition; _pos.x = _child.sizeDelta.x + (piv.x - m_beganPos.x);
                            _child.gameObject.SetActive(true);
                            _child.localPosition = _pos;
                        }

                        _child = transform.GetChild((m_index + count - 1) % count) as RectTransform;
                        // With two pages this child is the one just pulled in as the next page,
                        // which is why it is left visible.
                        if (_child && count > 2)
                        {
                            _pos = _child.localPosition; _pos.x = _child.sizeDelta.x;
                            _child.localPosition = _pos;
                            _child.gameObject.SetActive(false);
                        }
                    }
                }
            }
            else
            {
                // After release each visible page eases toward its rest position at a fraction
                // m_inertia * deltaTime per frame; with inertia 10 at 60 fps about a sixth of the
                // remaining gap closes each frame. With two pages the previous and the next are the
                // same page, which eases to the side it is on.
                if (count > 0)
                {
                    var _child = transform.GetChild(m_index) as RectTransform;
                    Vector3 _pos = _child.localPosition; _pos.x += -_pos.x * m_inertia * Time.deltaTime;
                    _child.localPosition = _pos;

                    _child = transform.GetChild((m_index + count - 1) % count) as RectTransform;
                    if (_child && (count > 2 || _child.localPosition.x <= 0))
                    {
                        _pos = _child.localPosition; _pos.x += (-_child.sizeDelta.x - _pos.x) * m_inertia * Time.deltaTime;
                        _child.localPosition = _pos;
                    }

                    _child = transform.GetChild((m_index + 1) % count) as RectTransform;
                    if (_child && (count > 2 || _child.localPosition.x > 0))
                    {
                        _pos = _child.localPosition; _pos.x += (_child.sizeDelta.x - _pos.x) * m_inertia * Time.deltaTime;
                        _child.localPosition = _pos;
                    }
                }
            }
        }

		public void OnPointerDown(PointerEventData e)
        {
            // A second pointer is ignored while one is dragging, so multi-touch does not restart
            // or redirect the drag.
            if (m_pointerID >= 0)
                return;
            m_beganPos = e.position; m_pointerID = e.pointerId;
            m_draging = true;
        }

        public void OnPointerUp(PointerEventData e)
        {
            if (m_pointerID != e.pointerId)
                return;
            m_pointerID = -1;
            m_draging = false;

            Vector2 pos = e.position;
            int count = transform.childCount;
            // A right swipe past m_sensitivity selects the previous page with wraparound; index 0
            // with 3 pages becomes 2. The old page stays at its dragged x, and Update eases it out
            // to +width as the new next page.
            if (pos.x - m_beganPos.x > m_sensitivity)
            {
                m_index = (m_index + count - 1)%count;
                // Resetting m_beganPos to the release point gives the left-swipe test below zero
                // travel, so one release changes the page at most once.
                m_beganPos = pos;
                if (onValueChangeCallback != null)
                    onValueChangeCallback();
            }
            else if (pos.x - m_beganPos.x > 0)
            {
                // On a short right drag, the previous page jumps straight back to -width, while
                // Update eases the current page back to 0.
                var _child = transform.GetChild((m_index + count - 1) % count) as RectTransform;
                if (_child)
                {
                    Vector3 _pos = _child.localPosition; _pos.x = -_child.sizeDelta.x;
                    _child.localPosition = _pos;
                }
            }

            if (pos.x - m_beganPos.x < -m_sensitivity)
            {
                m_index = (m_index + 1) % count;
                m_beganPos = pos;
                if (onValueChangeCallback != null)
                    onValueChangeCallback();
            }
            else if (pos.x - m_beganPos.x < 0)
            {
                // Mirror for a short left drag: the next page returns to +width at once.
                var _child = transform.GetChild((m_index + 1) % count) as RectTransform;
                if (_child)
                {
                    Vector3 _pos = _child.localPosition; _pos.x = _child.sizeDelta.x;
                    _child.localPosition = _pos;
                }
            }
        }
    }
}
