/*
 * Downloads and loads the asset bundles the app needs, using a step machine advanced once per
 * UpdateRun. The steps fetch the distribution version, parse the bundle hash list into
 * _packageData, check the cache and free disk space, and fetch the resource path list. They then
 * wait for the start signal, download the required bundles one by one while tracking progress, and
 * finally restore the sleep timeout, fire the finish callback and deactivate.
 * _isDownloadFileFinish makes each step wait for the previous text download. _isContinueDownload
 * pauses every download loop while a dialog is open. The required set comes from registered
 * category names, and its cached list must be reset whenever those names or the hash list change.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MiniJSON;

public class AssetsBundleManager : UnityClassExtentions.SingletonMonoBehaviour<AssetsBundleManager>
{
	// パッケージサーバに登録されているパッケージファイル情報
	private class PackageData
	{
		// ファイルパス
		public string 		name;
		
		// CRC
		public uint 		crc;

		// バージョン情報
		public int 			version;

		// ファイルサイズ
		public long			fileSize;

		// ダウンロード中のサイズ
		public long			downloadedFileSize { get; set; }
		
		/// <summary>
		/// Refreshed from Caching.IsVersionCached each time requiredPackageData rebuilds the list.
		/// </summary>
		public bool 		isVersionCached;

		public PackageData(string _name, string _crc, int _version, long _fileSize)
		{
			name		= _name;
			// uint.Parse throws on a CRC that is not a plain unsigned decimal, and the exception
			// escapes the hash list callback.
			crc			= uint.Parse(_crc);
			version		= _version;
			fileSize	= _fileSize;
			isVersionCached	= false;
		}
		
		//ダウンロード先のアドレスを作る
		public string GetDownloadUrl()
		{
			return NetworkUtill.GetAssetBundleURL(name);
		}
		
		// テンポラリのフォルダパスを取得する
		public string GetTempFolderPath()
		{
			return Application.temporaryCachePath + @"/" + name;
		}
		
		// テンポラリのフォルダURLを取得する
		public string GetTempFolderUrl()
		{
			return @"file://" + GetTempFolderPath();
		}
	}

	private enum DownloadState
	{
		RETRY,
		NEXT,
		BROKEN,
	}

	private enum STEP
	{
		INIT,
		DISTRIBUTION_VERSION,
		DOWNLOAD_DATA_VERSION,			// クライアントサーバからファイルリストをダウンロードする
		CHECK,							// ゲームに必要かファイルが最新かチェックする
		LIMIT_CHECK,					// 空き容量のチェック
		NO_CAPACITY,					// 容量不足
		RESOURCE_PATH_LIST,				// 変換リソースパスリストのダウンロード
		WAIT_DOWNLOAD_START,
		DOWNLOAD_FILE,
		WAIT_DOWNLOADED,
		TUTORIAL_CHECK,
		END,
	}

	/// <summary>
	/// Static and true until the first run reaches STEP.END. It selects which inclusion rule
	/// requiredPackageData uses.
	/// </summary>
	public static bool		isInitDownload = true;

	private STEP 			_step;
	private bool			_isContinueDownload	= true;
	private bool			_isConnecting;

	// ダウンロードの進捗状況
	private float			_wwwProgress;

	// 何個目のファイルをダウンロードしたか
	private int				_checkCount;

	private bool			_isAllFilesCached;

	// 最大ダウンロードファイルサイズ
	private string			_maxCacheSizeStr;
	private long			_maxCacheSize;

	private DownloadState	_downloadStatus;

	private Vector3			_defaultProgressBarRootLPos;

	// クライアントサーバから取得したバージョンファイルリスト
	private static List<PackageData> _packageData = new List<PackageData>();

	// アプリが必要としているファイルリスト
	private static List<PackageData> _requiredPdCache;

	//初期化時
	private static List<string> requiredBundleNames = new List<string> ();

	/// <summary>
	/// The list is built once and reused, so any change to the name lists or the hash list must set
	/// _requiredPdCache to null. On the first download it keeps packages already cached plus those
	/// whose name contains a registered category. Later it keeps matching packages that this
	/// scene's ResourceManager has not loaded. Matching is by substring.
	/// </summary>
	private static List<PackageData> requiredPackageData {
		get { 
			if (_requiredPdCache == null) {
				_requiredPdCache = new List<PackageData>();
				foreach (PackageData pd in _packageData) {
					// Recording the cache state here lets IsLoadedAllFile decide without querying
					// Caching again.
					pd.isVersionCached = Caching.IsVersionCached( pd.GetDownloadUrl(), pd.version );

					if (isInitDownload) {
						if (pd.isVersionCached || requiredBundleNames.Count(s => pd.name.Contains(s)) > 0) {
							_requiredPdCache.Add(pd);
						}
						continue;
					}
						
					if (requiredBundleNames.Count(s => pd.name.Contains(s)) > 0 &&
						!ResourceManager.instance.HasBundleData(Path.GetFileNameWithoutExtension(pd.name))) {
						_requiredPdCache.Add(pd);
					}
				}
			}
			return _requiredPdCache;
		}
	}

	private bool _isFinish;
	private bool _isDownloadFileFinish;
	private bool _isWaitingStartDownload;
	private float _waitTimer;
	private static System.Action OnFinishEvent = null;
	private const float _maxRate = 0.99f;
	/// <summary>
	/// Counts seconds since the last progress change, not since the request began.
	/// </summary>
	private const float _timeOutTime = 60.0f;			// 60秒以内に回答がない場合はタイムアウト

	public static string distributionVersion;

	public void WaitToStartDownload() {
		// While this flag is set, the machine stops at WAIT_DOWNLOAD_START. StartDownloadPhase
		// clears it, but it also restarts from INIT.
		_isWaitingStartDownload = true;
		if (!gameObject.activeSelf) {
			gameObject.SetActive (true);
		}
	}
	public void StartDownloadPhase(System.Action OnFinish = null) {
		Debug.Log ("StartDownloadPhase");
		// Static, so a later call replaces the callback of any earlier one.
		OnFinishEvent = OnFinish;

		_isWaitingStartDownload = false;
		_step = STEP.INIT;
		if (!gameObject.activeSelf) {
			gameObject.SetActive (true);
		}
	}

	public static bool IsActive
	{
		get { return AssetsBundleManager.instance.gameObject.activeSelf; }
	}

	public static bool IsWaitingDownloadStart
	{
		get { return AssetsBundleManager.instance._step == STEP.WAIT_DOWNLOAD_START; }
	}

	public override void AwakeRun()
	{
		base.AwakeRun();
		
		// The screen is kept awake while downloading. END, OnDestroy and OnApplicationQuit restore
		// the system setting.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		_isContinueDownload = true;
		
		_step = STEP.INIT;
		gameObject.SetActive( false );
	}
	
	public override void UpdateRun()
	{
		base.UpdateRun();
		
		switch( _step )
		{
		case STEP.INIT:
			_waitTimer = 0.0f;
			// Marked finished so that DISTRIBUTION_VERSION can start its download at once.
			_isDownloadFileFinish = true;	
			_step = STEP.DISTRIBUTION_VERSION;
			break;
		case STEP.DISTRIBUTION_VERSION:
			StartDownloadFile( NetworkUtill.GetAssetBundleURL("version.txt"), CbDownloadDistributionVersion);
			_step = STEP.DOWNLOAD_DATA_VERSION;
			break;
		case STEP.DOWNLOAD_DATA_VERSION:
			if (!_isDownloadFileFinish) return;
			StartDownloadFile( NetworkUtill.GetAssetBundleURL("asset_bundle_hash_list.txt"), CbDownloadBundleHashList);
			// Cleared now because the hash list is about to be replaced. The list is next read at
			// CHECK, after that download finishes.
			_requiredPdCache = null;
			_checkCount	= 0;
			_step = STEP.CHECK;
			break;
		case STEP.CHECK:
			if (!_isDownloadFileFinish) return;
			// Unity's cache must be ready before cached versions can be queried.
			if( !Caching.ready ) return;
			
			// すでにファイルがキャッシュされているかチェック		
			_isAllFilesCached = IsLoadedAllFile();
			// When every required package is already cached, the disk space check is skipped.
			if( _isAllFilesCached == true )
			{
				_step = STEP.RESOURCE_PATH_LIST;
			}
			else
			{
				_step = STEP.LIMIT_CHECK;
			}
			
			break;
			
		case STEP.LIMIT_CHECK:
			if (!_isDownloadFileFinish) return;
			
			//本来クライアントから取得すべきではない値・・・
			try {
				_maxCacheSize = long.Parse(_maxCacheSizeStr);
				Caching.maximumAvailableDiskSpace = _maxCacheSize;
			} catch (System.Exception e) {
				// If the size text is missing or not a number, this fallback is used and
				// Caching.maximumAvailableDiskSpace is left unchanged.
				_maxCacheSize = 1073741;
				Debug.LogError("_totalDounwloadSize could not be parsed.");
			}
				
			// This is the room the cache may still grow into. For example, a maximum of 1000 with
			// 300 occupied requires 700 bytes free on the device.
			long cacheSize = _maxCacheSize - UnityEngine.Caching.spaceOccupied;
			// A true result means too little space. The dialog's only button quits the app, and
			// NO_CAPACITY has no case, so the machine stays there.
			if (CheckFreeDiskSpace (cacheSize)) {
				//エラーダイアログを起動
				NoCapacityDialog();
				_step = STEP.NO_CAPACITY;
			} else {
				_step = STEP.RESOURCE_PATH_LIST;
			}

			break;

		case STEP.RESOURCE_PATH_LIST:
			if (!_isDownloadFileFinish) return;
			StartDownloadFile( NetworkUtill.GetAssetBundleURL("resource_path_list.txt"), CbDownloadResourcePathList);
			// Moves on without waiting. DOWNLOAD_FILE waits for the path list download to finish.
			_step = STEP.WAIT_DOWNLOAD_START;
			break;

		case STEP.WAIT_DOWNLOAD_START:
			if (!_isWaitingStartDownload) {
				_step = STEP.DOWNLOAD_FILE;
			}
			break;
			
		case STEP.DOWNLOAD_FILE:
			if (!_isDownloadFileFinish) return;
			_waitTimer = 0.0f;
			StartCoroutine( DownloadBundleFile() );

			if (_step != STEP.END) {
				_step = STEP.WAIT_DOWNLOADED;
			}
			
			break;
			
		case STEP.WAIT_DOWNLOADED:
			
			_waitTimer += Time.deltaTime;
			
			if( _packageData != null )
			{
				// Progress and completion are detected here each frame. The download coroutine
				// itself only advances _checkCount.
				Downloading();
			}
			
			break;
			
		case STEP.TUTORIAL_CHECK:
			_step = STEP.END;
			break;
			
		case STEP.END:
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
			isInitDownload = false;
			// The callback runs before the object deactivates.
			if (OnFinishEvent != null) OnFinishEvent();
			gameObject.SetActive( false );
			break;
		}
	}

	private float GetDownloadedFileRate()
	{
		long maxSize = 0;
		long downloadedSize = 0;
		foreach( PackageData pd in requiredPackageData )
		{
			maxSize += pd.fileSize;
			downloadedSize += pd.downloadedFileSize;
		}
		
		// An empty required list counts as complete.
		if( maxSize == 0 ) return 1.0f;
		
		// For example, packages of 100 and 300 bytes with 100 and 150 downloaded give 250/400 =
		// 0.625.
		return (float)downloadedSize / (float)maxSize;
	}
	
	private void ClearDownloadedFileRate()
	{
		foreach (PackageData pd in _packageData) {
			// Resets every package, not only the required ones.
			pd.downloadedFileSize = 0;
		}
	}

	// リトライダイアログを表示
	private void RetryDialog(string error_mes) {
		Debug.LogError("error_mes : " + error_mes);
		// Pressing retry sets _isContinueDownload back to true, which resumes whichever loop is
		// waiting on it.
		DialogManager.instance.OpenDialogOneButton("通信エラー", "通信に失敗しました\n通信環境をお確かめの上\nリトライを押してください", "リトライ", () => _isContinueDownload = true);
		_isContinueDownload = false;
	}

	// 空き容量不足ダイアログを表示
	private void NoCapacityDialog() {
		DialogManager.instance.OpenDialogOneButton ("通信エラー", 
		                                           "端末の空き容量が足りません\n" + 
		                                           "端末の空き容量を確認の上\n" +
		                                           "再度お試しください", 
		                                           "はい", 
		                                           () => Application.Quit());
		_isContinueDownload = false;
	}

	private void StartDownloadFile( string url, System.Func<WWW, bool> cb_download)
	{
		// Cleared before the coroutine starts, so steps that wait on this flag hold until the
		// download succeeds.
		_isDownloadFileFinish = false;
		StartCoroutine( DownloadFile( url, cb_download ) );
	}
	
	private IEnumerator DownloadFile( string url, System.Func<WWW, bool> cb_download )
	{
		_isContinueDownload = true;
		// Repeats the same URL until the callback accepts the response. A failing callback opens
		// the retry dialog, so each new attempt waits for the button.
		while (true) {
			while (!_isContinueDownload) {
				yield return null;
			}
			Debug.Log (url);
			using( WWW www = new WWW( url ) )
			{
				// No timeout callback is passed, so a stalled request ends here unfinished, and
				// the callback's isDone check treats it as a failure.
				yield return StartCoroutine( ResponceCheckForTimeOutWWW( www, _timeOutTime ) );
				
				if( cb_download != null && cb_download(www) )
				{
					break;
				}
			}
		}
		_isDownloadFileFinish = true;
	}
	
	private bool CbDownloadDistributionVersion( WWW www ) 
	{
		if(www.isDone && www.error == null ) {
			string versionStr = www.text;
			// Both CRLF and LF line breaks are removed, leaving the version as a single line.
			distributionVersion = versionStr.Replace ("\r\n", string.Empty).Replace ("\n", string.Empty);
			return true;
		}
		RetryDialog (www.error);
		return false;
	}

	//起動中のダウンロードのみ行うようになったので
	//cancell_sizeとは思えないほどの値が入ってくる
	private bool CbDownloadLimitSize( WWW www ) 
	{
		if( www.isDone && www.error == null )
		{
			string txt = www.text;
			// Only CRLF pairs are removed, so a lone LF stays in the text.
			_maxCacheSizeStr = txt.Replace( "\r\n", string.Empty );
			return true;
		}
		RetryDialog (www.error);
		return false;
	}

	private bool CbDownloadResourcePathList( WWW www ) {
		if( www.isDone && www.error == null ){
			string txt = www.text;									//jsonファイルのテキスト
			// The as cast gives null when the JSON root is not an object.
			ResourceManager.instance.resourcePathList = Json.Deserialize (txt) as Dictionary<string, object>;
			return true;
		}
		RetryDialog (www.error);
		return false;
	}
	
	private bool CbDownloadBundleHashList( WWW www )
	{
		if( www.isDone && www.error == null )
		{
			// Cleared only on success, so a failed attempt leaves the previous list intact.
			_packageData.Clear();
			//asset_bundle_hash_list.txtのダウンロード
			string[] lines = www.text.Replace( "\r", string.Empty ).Split('\n');	//改行コードを切って配列に投げる
			foreach (string line in lines) {
				if (string.IsNullOrEmpty(line))		//空行はスキップ（改行コードで配列化するため）
					continue;
				// Each line must be name,crc,version,size. Fewer than four fields throws
				// IndexOutOfRangeException, and a non-numeric version or size throws
				// FormatException.
				string[] items = line.Split(',');	//カンマで区切った
				string   name  = items[0];
				string   crc   = items[1];
				int      ver   = int.Parse(items[2]);
				long     size  = long.Parse(items[3]);
				PackageData pd = new PackageData(name, crc, ver, size);
				_packageData.Add(pd);						//配列につめる
			}

			return true;
		}
		
		RetryDialog (www.error);
		return false;
	}
	
	public static bool IsLoadedAllFile()
	{
		// Starts as true, so an empty required list counts as fully loaded.
		bool	isAllLoaded	= true;
		
		foreach( PackageData pd in requiredPackageData )
		{
			if( !pd.isVersionCached )
			{
				isAllLoaded	= false;
				break;
			}
		}
		return isAllLoaded;
	}
	
	// バンドルデータをダウンロードする
	private IEnumerator DownloadBundleFile()
	{
		while( !Caching.ready ) yield return null;
		
		// The index advances only on NEXT. RETRY repeats the same package, and BROKEN starts over
		// from the first.
		for( int i = 0; i < requiredPackageData.Count; )
		{
			PackageData pd = requiredPackageData[i];

			while( !_isContinueDownload )
			{
				yield return null;
			}

			// A package that is not a .unity3d bundle is not fetched and counts as done.
			_downloadStatus = DownloadState.NEXT;
			// .unity3d以外の読み込みはここに処理を追加していく
			if( pd.name.EndsWith(".unity3d") )
			{
				yield return StartCoroutine( DownloadAssetBundleFile( pd ));
			}
			switch( _downloadStatus )
			{
				// 失敗したのでもう一回ダウンロードしに行くので何もしない
			case DownloadState.RETRY:
				break;
				
				// ダウンロード方法を間違っているので最初からダウンロードする	どうやってもダメな時だけ
			case DownloadState.BROKEN:
				// ダウンロードしたもの全部消す！
				Caching.CleanCache();
				// The whole Unity cache and all progress counters are wiped before starting over.
				ClearDownloadedFileRate();

				// 最初からチェックし直す
				i				= 0;
				_checkCount	= 0;
				break;
			case DownloadState.NEXT:
			default:
				// _checkCount tracks the index, so Downloading knows which package is in progress
				// and when all are done.
				_checkCount++;
				i++;
				break;
			}
		}
	}
	
	private IEnumerator DownloadAssetBundleFile( PackageData pd )
	{
		bool isRetryData = false;
		// The status starts as NEXT, so a package that is already loaded counts as done without a
		// request.
		_downloadStatus = DownloadState.NEXT;
		
		string url = pd.GetDownloadUrl ();
		// The category is the file name without its folder or extension. For example,
		// "a/sound.unity3d" gives "sound".
		string category = Path.GetFileNameWithoutExtension( pd.name );
		
		if( !ResourceManager.instance.HasBundleData( category ) )
		{
			// 制限サイズ以上ダウンロードしようとしたらダウンロードしないようにする
			{
				long requireSize	= pd.fileSize;		// 残りサイズ
				// When free space is below this file's size, the method returns RETRY without a
				// request or dialog, so the caller tries the same package again.
				if (CheckFreeDiskSpace(requireSize)) {
					
					isRetryData = false;
					_downloadStatus = DownloadState.RETRY;
					yield break;
				}
			}
			
			yield return null;
			
			float time = _timeOutTime;
			while( true )
			{
				bool isTimeout = false;
				// Version and CRC come from the hash list; a cached version loads without a request,
				// and Unity reports a CRC mismatch as an error.
				using( WWW www = WWW.LoadFromCacheOrDownload( url, pd.version, pd.crc ) )
				{
					// The callback only sets isTimeout. It is read right after the wait ends.
					yield return StartCoroutine( ResponceCheckForTimeOutWWW( www, time, () => isTimeout = true	));	//ダウンロードタイムアウト時の処理
					
					if( isTimeout )
					{
						isRetryData = false;
						Debug.LogError( "www timeout." );
						_downloadStatus = DownloadState.RETRY;
						break;
					}
					
					if( www == null )
					{
						isRetryData = false;
						Debug.LogError( "www is null." );
						_downloadStatus = DownloadState.RETRY;
						break;
					}
					
					if( isRetryData == true )
					{
						// ループ
						_downloadStatus = DownloadState.RETRY;
						break;
					}
					
					if( www.error != null )
					{
						isRetryData = false;
						
						// After the dialog, the caller's loop waits for the retry button before
						// requesting this package again.
						RetryDialog(www.url + www.error);
						_downloadStatus = DownloadState.RETRY;
						
						yield break;
					}
					else
					{
						if( www.error == null )
						{
							AssetBundle wwwAssetBundle = www.assetBundle;
							// Once ResourceManager holds the bundle, HasBundleData is true for
							// this category, so later passes skip the request.
							ResourceManager.instance.SetLoadBundleData (category, wwwAssetBundle);
							
							_downloadStatus = DownloadState.NEXT;
						}
						
					}
					break;
				}
			}
		}
	}

	private long GetFileSize(string file_path)
	{
		// A missing file reports a size of zero.
		if (File.Exists(file_path) == false)
			return 0;
		long fileSize = 0;
		
		using (FileStream fi = File.OpenRead(file_path))
		{
			fileSize = fi.Length;
			if (fi != null)
				fi.Close();
		}
		return fileSize;
	}
	
	
	#region MovieLoad
	/// <summary>
	/// ムービーフォルダの取得
	/// </summary>
	/// <returns>ムービーフォルダのパス</returns>
	public static string GetMovieFolderPath()
	{
		return Application.streamingAssetsPath;
	}
	
	/// <summary>
	/// ムービーファイルのサイズの取得
	/// </summary>
	/// <returns>ムービーファイルのサイズ</returns>
	/// <param name="movieName">ファイルのファイル名を含めた名前</param>
	private long GetMovieFileSize(string movieName)
	{
		string filePath = GetMovieFolderPath() + "/" + movieName;
		
		return GetFileSize(filePath);
	}

	private void CreateFile(string movieName, byte[] data) {
		string filePath = GetMovieFolderPath() + "/" + movieName;
		
		using (FileStream fi = File.Create(filePath)) {
			fi.Write(data, 0, data.Length);
			if (fi != null) fi.Close();
		}
	}

	#endregion
	
	public bool IsFinish()
	{
		return _isFinish; 
	}

	private void Downloading()
	{
		float rate = GetDownloadedFileRate();
		// Progress rates are clamped to _maxRate, so they never exceed 0.99 while packages remain.
		if (rate >= _maxRate) rate = _maxRate;
		
		if( _checkCount < requiredPackageData.Count )
		{
			var pd = requiredPackageData[_checkCount];
			
			if (_isConnecting) {
				long fileSize = pd.fileSize;
				// For example, a 2000-byte file at progress 0.25 records 500 bytes.
				pd.downloadedFileSize = (long)(fileSize * _wwwProgress);
				rate = GetDownloadedFileRate();
				if (rate >= _maxRate) rate = _maxRate;
			}
		
		}
		else
		{
			_isFinish = true;
			// Going through TUTORIAL_CHECK means END runs one frame later.
			_step = STEP.TUTORIAL_CHECK;
		}
	}
	// WWWの通信のタイムアウト
	private IEnumerator ResponceCheckForTimeOutWWW( WWW www, float timeout, System.Action callbackWhenTimeout = null ) {
		float requestTime = Time.time;
		float progress = www.progress;
		_wwwProgress = progress;
		_isConnecting = true;
		while (!www.isDone) {
			if (progress != www.progress) {
				progress = www.progress;
				_wwwProgress = progress;
				// The timer restarts whenever progress moves. With a 60-second timeout, a request
				// stuck at 0.4 for 60 seconds ends the wait.
				requestTime = Time.time;
			} 

			if ( Time.time - requestTime < timeout) {
				yield return null;
			} else {
				if( callbackWhenTimeout != null )
				{
					callbackWhenTimeout();
				}
				break;
			}
		}
		if (www.isDone) {
			// A finished request reports full progress even if its last update was lower.
			_wwwProgress = 1.0f;
		}
		yield return null;
		// Cleared one frame after the request ends, so Downloading still applies the final
		// progress during that frame.
		_isConnecting = false;
	}

	public static void BookInitBundleDownload() {
		// These names are added without a duplicate check. Repeat calls add copies, which do not
		// change the substring match.
		requiredBundleNames.Add ("sound");
		requiredBundleNames.Add ("crane_default");
		_requiredPdCache = null;
	}

	public static void RegisterBundleDownload(string bundleCategory) {
		if (!requiredBundleNames.Contains (bundleCategory)) {
			// The cached list is reset only when a new name is actually added.
			requiredBundleNames.Add(bundleCategory);
			_requiredPdCache = null;
		}
	}

	private void OnDestroy()
	{
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
	}
	private void OnApplicationQuit()
	{
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
	}
	// 端末の空き容量をチェック
	private bool CheckFreeDiskSpace (long cmpSize) {
		long driveSpace = 0;
		driveSpace = (long)CheckDriveSpace.getAvailableSpaceInBytes(Application.persistentDataPath);
		
		// Returns true when there is not enough space. For example, 500 bytes free against 800
		// needed gives true.
		if (driveSpace < cmpSize) {
			Debug.LogError("CacheClear because of FreeSpaceCheck. : driveSpace : " + driveSpace + " : cmpSize : " + cmpSize );
			return true;
		}
		return false;
	}
	//ダウンロードが中途半端に終了したとき用に
	private void ClearDownloadState() {
		Caching.CleanCache();
		// Removes cached bundle files, the bundles ResourceManager holds and all progress, so the
		// next run downloads from scratch.
		ResourceManager.instance.clearBundle(int.MaxValue);
		ClearDownloadedFileRate();
	}
}
