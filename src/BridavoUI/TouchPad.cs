/*
 * Turns EventSystem pointer callbacks on this UI Image into begin, move and end UnityEvents. Each
 * pointerId owns one TouchEvent in m_touchList from OnPointerDown until OnPointerUp, so listeners
 * can compare touchBeganPosition with the latest touchPosition. Positions are the screen point
 * minus this transform's localPosition, multiplied by m_touchScale.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using System.Collections.Generic;

namespace MelmeRa.BridavoUI
{
    [RequireComponent(typeof(UnityEngine.UI.Image))]
    public class TouchPad : MonoBehaviour, IPointerUpHandler, IPointerDownHandler,IDragHandler
    {
        [System.Serializable]
        public class _TouchEvent : UnityEvent<TouchEvent> { }
        public class TouchEvent
        {
            public TouchEvent(PointerEventData e)
            {
                eventData = e;
            }

            public PointerEventData eventData { get; private set; }
            public Vector2 touchBeganPosition { get; set; }
            public Vector2 touchPosition { get; set; }
        }

        [SerializeField]
        private _TouchEvent m_OnTouchBegan;
        [SerializeField]
        private _TouchEvent m_OnTouchMove;
        [SerializeField]
        private _TouchEvent m_OnTouchEnd;

        private Dictionary<int,TouchEvent> m_touchList = new Dictionary<int,TouchEvent>();

        [SerializeField]
        private float   m_touchScale = 1f;

        protected virtual void Start()
        {

        }


        public virtual void OnPointerDown(PointerEventData eventData)
        {
            TouchEvent e = new TouchEvent(eventData);
            m_touchList.Add(eventData.pointerId, e);
            // Example: a pointer at (500, 300), with localPosition (100, 50) and scale 2, gives
            // (800, 500).
            float x = (eventData.position.x - transform.localPosition.x) * m_touchScale;
            float y = (eventData.position.y - transform.localPosition.y) * m_touchScale;
            e.touchBeganPosition = new Vector2(x, y);
            e.touchPosition = new Vector2(x, y);
            if (m_OnTouchBegan != null)
                m_OnTouchBegan.Invoke(e);
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            // OnPointerUp and OnDrag need a prior OnPointerDown for the same pointerId, because
            // the dictionary indexer throws for an unknown key.
            TouchEvent e = m_touchList[eventData.pointerId];
            float x = (eventData.position.x - transform.localPosition.x) * m_touchScale;
            float y = (eventData.position.y - transform.localPosition.y) * m_touchScale;
            e.touchPosition = new Vector2(x, y);
            
            // The entry is removed before OnTouchEnd runs, so touchCount read by end listeners no
            // longer counts this pointer.
            m_touchList.Remove(eventData.pointerId);
            
            if (m_OnTouchEnd != null)
                m_OnTouchEnd.Invoke(e);
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            TouchEvent e = m_touchList[eventData.pointerId];
            float x = (eventData.position.x - transform.localPosition.x) * m_touchScale;
            float y = (eventData.position.y - transform.localPosition.y) * m_touchScale;
            e.touchPosition = new Vector2(x, y);

            if (m_OnTouchMove != null)
                m_OnTouchMove.Invoke(e);
        }

        public int touchCount { get { return m_touchList.Count; } }
        public float touchScale { get { return m_touchScale; } set{ m_touchScale = value; } }
        
    }
}
