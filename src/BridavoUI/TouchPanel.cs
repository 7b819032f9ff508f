/*
 * Polls Input every frame instead of using EventSystem callbacks. It turns touches, keyed by
 * fingerId, and mouse buttons, as ids 11 to 13 and only while no touch is present, into begin,
 * move and end UnityEvents. Each tracked id owns one TouchEvent in m_touchList: TouchBegan creates
 * it, TouchMove reuses it and TouchEnd removes it. Positions are raw screen coordinates, and move
 * or end events for ids that were never begun are dropped.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace MelmeRa.BridavoUI
{
    public class TouchPanel : MonoBehaviour
    {
        [System.Serializable]
        public class _TouchEvent : UnityEvent<TouchEvent> { }
        public class TouchEvent
        {
            public TouchEvent(int id) 
            { 
                touchID = id; 
            }

            public int      touchID { get; protected set; }
            public Vector2 touchPosition { get; set; }
            public Vector2 touchBeganPosition { get; set; }

            public Vector2 touchWorldPosition               // 이벤트 시점의 스크린 좌표를 월드로 변환
            {
                get
                {
                    // Camera.main is looked up on each read, and the Vector2 widens to z 0 before
                    // conversion.
                    return Camera.main.ScreenToWorldPoint(touchPosition);
                }
            }

            public Vector2 touchBeganWorldPosition          // 이벤트 시점의 스크린 좌표를 월드로 변환
            {
                get
                {
                    return Camera.main.ScreenToWorldPoint(touchBeganPosition);
                }
            }
        }

        [SerializeField]
        private _TouchEvent     m_OnTouchBeganCallback;
        [SerializeField]
        private _TouchEvent     m_OnTouchEndCallback;
        [SerializeField]
        private _TouchEvent     m_OnTouchMoveCallback;
        /// <summary>
        /// When set, a press whose screen point hits any EventSystem raycast result is ignored, so
        /// presses on UI elements do not start a panel touch.
        /// </summary>
        [SerializeField]
        private bool            m_rayCast;
        // 터치 처리 목록
        private Dictionary<int, TouchEvent> m_touchList = new Dictionary<int, TouchEvent>();

        private void Start()
        {

        }

        private void Update()
        {
            int touchCount = 0;
            // 터치 처리
            
            MouseUpdate();
            // MouseUpdate runs first and returns while touches exist, so a frame is handled either
            // as mouse ids or as finger ids.
            touchCount = Input.touchCount;
            for (int i = 0; i < touchCount; ++i)
            {
                Touch t = Input.GetTouch(i);
                // Stationary touches raise no event. A canceled touch is dropped without an end
                // callback, so listeners never see it end.
                switch (t.phase)
                {
                    case TouchPhase.Began:
                        TouchBegan(t.fingerId, t.position);
                        break;
                    case TouchPhase.Moved:
                        TouchMove(t.fingerId, t.position);
                        break;
                    case TouchPhase.Ended:
                        TouchEnd(t.fingerId, t.position);
                        break;
                    case TouchPhase.Canceled:
                        m_touchList.Remove(t.fingerId);
                        break;
                }
            }
        }

        private void MouseUpdate()
        {
            if (Input.touchCount > 0)
                return;
            // Mouse buttons 0, 1 and 2 map to ids 11, 12 and 13; only one button press is handled
            // per frame because of the else chain, while every release is handled.
            if (Input.GetMouseButtonDown(0))
                TouchBegan(11, Input.mousePosition);
            else if (Input.GetMouseButtonDown(1))
                TouchBegan(12, Input.mousePosition);
            else if(Input.GetMouseButtonDown(2))
                TouchBegan(13, Input.mousePosition);

            if (m_touchList.ContainsKey(11))
            {
                // A move fires only on frames where the mouse left its last stored position. All
                // held buttons share the one mouse position.
                if (Input.mousePosition.x != m_touchList[11].touchPosition.x ||
                   Input.mousePosition.y != m_touchList[11].touchPosition.y)
                    TouchMove(11, Input.mousePosition);
            }
            if (m_touchList.ContainsKey(12))
            {
                if (Input.mousePosition.x != m_touchList[12].touchPosition.x ||
                   Input.mousePosition.y != m_touchList[12].touchPosition.y)
                    TouchMove(12, Input.mousePosition);
            }
            
            if (m_touchList.ContainsKey(13))
            {
                if (Input.mousePosition.x != m_touchList[13].touchPosition.x ||
                   Input.mousePosition.y != m_touchList[13].touchPosition.y)
                    TouchMove(13, Input.mousePosition);
            }

            if (Input.GetMouseButtonUp(0))
                TouchEnd(11, Input.mousePosition);
            if (Input.GetMouseButtonUp(1))
                TouchEnd(12, Input.mousePosition);
            if (Input.GetMouseButtonUp(2))
                TouchEnd(13, Input.mousePosition);
        }

        /// <summary>
        /// id 처리할 터치 아이디
        /// position    터치가 시작된 스크린 좌표
        /// </summary>
        private void TouchBegan(int id,Vector2 position)
        {
            if (m_rayCast)
            {
                List<RaycastResult> results = new List<RaycastResult>();
                PointerEventData    ped = new PointerEventData(EventSystem.current);
                ped.position = position;
                EventSystem.current.RaycastAll(ped, results);
                // No entry is added here, so later move and end events for this id are skipped by
                // their ContainsKey checks.
                if (results.Count > 0)
                    return;
            }

            TouchEvent e = new TouchEvent(id);
            e.touchBeganPosition = position;
            e.touchPosition = position;
            // The id must not already be tracked, because Dictionary.Add throws on a duplicate
            // key.
            m_touchList.Add(id, e);

            if (m_OnTouchBeganCallback != null)
                m_OnTouchBeganCallback.Invoke(e);
        }

        private void TouchMove(int id, Vector2 position)
        {
            if (!m_touchList.ContainsKey(id))
                return;
            TouchEvent e = m_touchList[id];
            e.touchPosition = position;

            if (m_OnTouchMoveCallback != null)
                m_OnTouchMoveCallback.Invoke(e);
        }

        private void TouchEnd(int id, Vector2 position)
        {
            if (!m_touchList.ContainsKey(id))
                return;
            TouchEvent e = m_touchList[id];
            e.touchPosition = position;

            // End listeners run while the entry is still in m_touchList; it is removed only
            // afterwards.
            if (m_OnTouchEndCallback != null)
                m_OnTouchEndCallback.Invoke(e);

            m_touchList.Remove(id);
        }
    }
}
