using UnityEngine;
using UnityEngine.EventSystems;

namespace UIExtention
{
	/// <summary>
	/// UI 上の左右スワイプを受け取る
	/// 派生クラスで OnSwipeLeft / OnSwipeRight を上書きする
	/// </summary>
	public class UISwipeEventListener : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
	{
		/// <summary>
		/// スワイプとみなす横方向の移動量（ピクセル）
		/// </summary>
		public float _swipeDistance = 50f;

		protected Vector2 _touchStartPoint;

		/// <summary>
		/// 指が左へ動いた
		/// </summary>
		public virtual void OnSwipeLeft ()
		{
		}

		/// <summary>
		/// 指が右へ動いた
		/// </summary>
		public virtual void OnSwipeRight ()
		{
		}

		public void OnPointerDown (PointerEventData eventData)
		{
			_touchStartPoint = eventData.position;
		}

		public void OnPointerUp (PointerEventData eventData)
		{
			Vector2 diff = eventData.position - _touchStartPoint;

			// Only a mostly sideways move far enough counts; a tap or a vertical scroll does not.
			if (Mathf.Abs (diff.x) < _swipeDistance || Mathf.Abs (diff.x) < Mathf.Abs (diff.y)) {
				return;
			}

			if (diff.x < 0) {
				OnSwipeLeft ();
			} else {
				OnSwipeRight ();
			}
		}
	}
}
