namespace ClassExtentions
{
	/// <summary>
	/// Unity に依存しない通常クラス用のシングルトン
	/// 最初に instance を参照した時に生成する
	/// </summary>
	public class SingletonClass<T> where T : class, new()
	{
		protected static T _instance;

		public static T instance {
			get {
				if (_instance == null) {
					_instance = new T ();
				}

				return _instance;
			}
		}
	}
}
