using UnityEngine;
using System;
using UnityEngine.UI;
using UIExtention;

namespace GeneralUI
{
	/// <summary>
	/// Footer with back and next buttons and a page label; owners set the actions, and both buttons
	/// start hidden.
	/// </summary>
	public class FooterPagerUI : ContentBody
	{
		protected System.Action _onNext;
		protected System.Action _onBack;
		protected UIBtn _nextBtn;
		protected UIBtn _backBtn;
		protected Text _page_text;

		public UIBtn nextBtn{
			get{
				return _nextBtn;
			}
		}

		public UIBtn backBtn{
			get{
				return _backBtn;
			}
		}

		public Text page_text{
			get{
				return _page_text;
			}
		}

		/// <summary>
		/// Button and label references are resolved in Awake so callers can use them before
		/// StartRun runs.
		/// </summary>
		public override void AwakeRun ()
		{
			base.AwakeRun ();
			_nextBtn = _UIBtnDic ["btn_next"];
			_backBtn = _UIBtnDic ["btn_back"];
			_page_text = _TextDic ["lbl_page"];

			// Both buttons stay hidden until the owner enables the directions that make sense for
			// the current page; hidden here, so an owner's setting made before StartRun stands.
			SetBackBtnEnable (false);
			SetNextBtnEnable (false);
		}

		public override void StartRun ()
		{
			base.StartRun ();

			nextBtn.SetOnClick(OnNext);

			backBtn.SetOnClick(OnBack);
		}

		public void SetNextBtnEnable(bool  enable){
			nextBtn.gameObject.SetActive (enable);
		}

		public void SetBackBtnEnable(bool enable){
			backBtn.gameObject.SetActive (enable);
		}

		public void SetOnNext(System.Action onNext){
			_onNext = onNext;
		}

		public void SetOnBack(System.Action onBack){
			_onBack = onBack;
		}

		public void SetPageLabel(string text){
			_page_text.text = text;
		}

		/// <summary>
		/// CLick Next
		/// </summary>
		public void OnNext(){
			if (_onNext != null) {
				_onNext ();
			}
		}

		/// <summary>
		/// Click Back
		/// </summary>
		public void OnBack(){
			if (_onBack != null) {
				_onBack ();
			}
		}

		#region swipe actions

		/// <summary>
		/// Swipes only check whether the matching button is visible; subclasses override these to
		/// act on them.
		/// </summary>
		public virtual void OnSwipeRight(){
			if (backBtn.gameObject.activeSelf) {
			}
		}

		public virtual void OnSwipeLeft(){

			if (nextBtn.gameObject.activeSelf) {
			}
		}

		#endregion
	}
}
