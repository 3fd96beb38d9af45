using UnityEngine;
using UnityEngine.EventSystems;

namespace UIExtention
{
	/// <summary>
	/// UI 上のタッチとドラッグを受け取る
	/// 派生クラスで OnTouchDown / OnTouchDrag / OnTouchUp を上書きするか、
	/// _eventTarget のオブジェクトに同名のメッセージで知らせる
	/// </summary>
	public class UITouchEventListener : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
	{
		/// <summary>
		/// イベントを知らせる先（SwipeCameraController など）
		/// </summary>
		public GameObject _eventTarget;

		/// <summary>
		/// タッチ開始位置（スクリーン座標）
		/// </summary>
		protected Vector2 _touchStartPoint;

		/// <summary>
		/// 現在のタッチ位置（スクリーン座標）
		/// </summary>
		public Vector2 _touchCurrentPoint;

		protected bool _isPressed;

		public bool isPressed {
			get { return _isPressed; }
		}

		/// <summary>
		/// タッチ開始位置からの移動量
		/// </summary>
		public Vector2 dragDiff {
			get { return _touchCurrentPoint - _touchStartPoint; }
		}

		public virtual void OnTouchDown ()
		{
		}

		/// <summary>
		/// ドラッグ中。前回からの移動量を受け取る
		/// </summary>
		public virtual void OnTouchDrag (Vector2 diff)
		{
		}

		public virtual void OnTouchUp ()
		{
		}

		public void OnPointerDown (PointerEventData eventData)
		{
			_isPressed = true;
			_touchStartPoint = eventData.position;
			_touchCurrentPoint = eventData.position;

			OnTouchDown ();
			SendToTarget ("OnTouchDown", null);
		}

		public void OnDrag (PointerEventData eventData)
		{
			_touchCurrentPoint = eventData.position;

			OnTouchDrag (eventData.delta);
			SendToTarget ("OnTouchDrag", eventData.delta);
		}

		public void OnPointerUp (PointerEventData eventData)
		{
			_isPressed = false;
			_touchCurrentPoint = eventData.position;

			OnTouchUp ();
			SendToTarget ("OnTouchUp", null);
		}

		protected void SendToTarget (string message, object value)
		{
			// Not sent to this object itself, whose own handlers have already run.
			if (_eventTarget == null || _eventTarget == gameObject) {
				return;
			}

			if (value != null) {
				_eventTarget.SendMessage (message, value, SendMessageOptions.DontRequireReceiver);
			} else {
				_eventTarget.SendMessage (message, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
