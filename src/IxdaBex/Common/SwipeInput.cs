/*
 * Turns horizontal pointer drags into swipe events: the press records the mouse position, and
 * whenever a drag moves more than minSwipeDistance pixels left or right of it, the matching event
 * fires and the start point resets, so one long drag can fire several swipes.
 */
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine;

namespace IxdaBex.Common
{
	public class SwipeInput : MonoBehaviour, IPointerDownHandler, IDragHandler
	{
		private Vector3 _startPos;
		public float minSwipeDistance = 100f;

		public UnityEvent onSwipeLeft;
		public UnityEvent onSwipeRight;

		public void OnPointerDown(PointerEventData eventData)
		{
			_startPos = Input.mousePosition;
		}

		public void OnDrag(PointerEventData eventData)
		{
			Vector3 mousePosition = Input.mousePosition;

			if(mousePosition.x < _startPos.x - minSwipeDistance)
			{
				if( null != onSwipeLeft )
				{
					_startPos = Input.mousePosition;
					onSwipeLeft.Invoke();
				}
			}
			else if(mousePosition.x > _startPos.x + minSwipeDistance)
			{
				if( null != onSwipeRight )
				{
					_startPos = Input.mousePosition;
					onSwipeRight.Invoke();
				}
			}
		}
	}
}
