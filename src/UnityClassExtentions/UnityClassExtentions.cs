using UnityEngine;
using ClassExtentions;

namespace UnityClassExtentions
{
	//基底クラス
	[ExecuteInEditMode]
    public class ExtendMonoBehaviour : MonoBehaviour
    {
		/// <summary>
		/// Awake is called when the script instance is being loaded.
		/// </summary>
		public virtual void Awake ()
		{
			// isPlaying wins, so in editor play mode only the Run variants plus Both are called.
			if (Application.isPlaying) {
				AwakeRun ();
			}else if (Application.isEditor) {
				AwakeEdit ();
			}

			AwakeBoth ();
		}

		/// <summary>
		/// ゲーム上でのみ実行される Awake
		/// </summary>
		public virtual void AwakeRun ()
		{
		}

		/// <summary>
		/// エディタ上でのみ実行される Awake
		/// </summary>
		public virtual void AwakeEdit ()
		{
		}

		/// <summary>
		/// ゲーム上でもエディタ上でも実行される Awake
		/// </summary>
		public virtual void AwakeBoth ()
		{
		}

		/// <summary>
		/// Start is called on the frame when a script is enabled just before any of the Update methods is called the first time.
		/// </summary>
		public virtual void Start ()
		{
			if (Application.isPlaying) {
				StartRun ();
			}else if (Application.isEditor) {
				StartEdit ();
			}

			StartBoth ();
		}

		/// <summary>
		/// ゲーム上でのみ実行される Start
		/// </summary>
		public virtual void StartRun ()
		{
		}

		/// <summary>
		/// エディタ上でのみ実行される Start
		/// </summary>
		public virtual void StartEdit ()
		{
		}

		/// <summary>
		/// ゲーム上でもエディタ上でも実行される Start
		/// </summary>
		public virtual void StartBoth ()
		{
		}

		/// <summary>
		/// Update is called every frame, if the MonoBehaviour is enabled.
		/// </summary>
		public virtual void Update ()
		{
			if (Application.isPlaying) {
				UpdateRun ();
			}else if (Application.isEditor) {
				UpdateEdit ();
			}

			UpdateBoth ();
		}

		/// <summary>
		/// ゲーム上でのみ実行される Update
		/// </summary>
		public virtual void UpdateRun ()
		{
		}

		/// <summary>
		/// エディタ上でのみ実行される Update
		/// </summary>
		public virtual void UpdateEdit ()
		{
		}

		/// <summary>
		/// ゲーム上でもエディタ上でも実行される Update
		/// </summary>
		public virtual void UpdateBoth ()
		{
		}

		/// <summary>
		/// オブジェクトと子オブジェクトの Layer を指定する
		/// </summary>
		public static void SetLayerAllChild (GameObject obj, int layer)
		{
			obj.layer = layer;
			//子も再帰処理する
			foreach (Transform childTransform in obj.transform) {
				SetLayerAllChild (childTransform.gameObject, layer);
			}
		}
    }

    /// <summary>
    /// Scene singleton; the first access looks the object up when Awake has not yet run.
    /// </summary>
    public class SingletonMonoBehaviour<T> : ExtendMonoBehaviour where T : ExtendMonoBehaviour
    {

        protected static T _instance;

        public static T instance {
            get {
                if (_instance == null) {
                    _instance = (T)FindObjectOfType (typeof(T));
                }

                return _instance;
            }
        }

        public override void AwakeRun()
        {
            base.AwakeRun();

            // This is set only in play mode, and a second instance in the scene replaces the
            // first.
            _instance = GetComponent<T>();
            
        }

        /// <summary>
        /// Clears the reference even when a duplicate is destroyed, so the getter searches again.
        /// </summary>
        protected virtual void OnDestroy()
        {
            _instance = null;
        }

    }

}
