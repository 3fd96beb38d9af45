/*
 * Spawns prize objects from a prefab table, keeps them in _prizeObjects, and converts their state
 * to and from comma-separated text. AddPrizeID is the spawn path for both random and saved prizes.
 * It gives each prize a unique_key from a running counter unless a key is passed. ToSaveData and
 * FromSaveData round-trip the whole set, rebuilding prizes by prefab index. ToOutData and InToData
 * carry only poses, which are applied as replay targets to existing prizes matched by unique_key.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;
using Sound;


public class RandomPrizeUI : UnityClassExtentions.SingletonMonoBehaviour<RandomPrizeUI> {
	public GameObject[] _prizePrefabs;
	/// <summary>
	/// Next key handed out when AddPrizeID is given no key.
	/// </summary>
	public int _currentUniqueId;
	public List<PrizeObject> _prizeObjects = new List<PrizeObject>();
	
	/// <summary>
	/// Half-width of the square spawn area on x and z.
	/// </summary>
	protected float _randomRange = 3.0f;
	
	
	public void AddPrize() {
		AddPrizeID(-1);
	}
	
	public PrizeObject AddPrizeID(int prizeId = -1, int uniqueKey = -1) {

		SoundManager.instance.PlaySE((int)SoundManager.SeIndex.CommonGetItem);

		int prizeIndex = prizeId;
		// -1 picks a random prefab; integer Random.Range excludes the upper bound, so the index
		// stays within the table.
		if (prizeIndex == -1) {
			prizeIndex = Random.Range(0, _prizePrefabs.Length);
		}

		var prizeObj = GameObject.Instantiate(_prizePrefabs[prizeIndex]) as GameObject;
		
		float x = Random.Range(-1.0f, 1.0f);
		float z = Random.Range(-1.0f, 1.0f);

		// Spawn point is 2 units up, with x and z each within ±3: random values 0.5 and -1 give
		// (1.5, 2, -3).
		var pos = new Vector3(_randomRange * x, 2f, _randomRange * z);
		prizeObj.transform.position = pos;
		
		var info = prizeObj.GetComponent<PrizeObject>();
		if (uniqueKey == -1) {
			info.unique_key = _currentUniqueId;
			_currentUniqueId++;
		} else {
			info.unique_key = uniqueKey;
		}
		// prize_id is the prefab index, which ToSaveData writes so FromSaveData can spawn the same
		// prefab.
		info.prize_id = prizeIndex;
		_prizeObjects.Add(info);
		return info;
	}
	
	/// <summary>
	/// Spawns at the origin without setting unique_key or prize_id, and plays its sound through a
	/// different index enum than AddPrizeID.
	/// </summary>
	public void AddPrizeAtCenter(int index = 1) {
		SoundManager.instance.PlaySE((int)CommonSeSettingInfo.Index.CommonGetItem);

		var prizeObj = GameObject.Instantiate(_prizePrefabs[index]) as GameObject;
		prizeObj.transform.position = new Vector3(0.0f, 0.0f, 0.0f);
		_prizeObjects.Add(prizeObj.GetComponent<PrizeObject>());
	}
	
	public void RemoveAllPrize() {
		foreach(var eachObj in _prizeObjects) {
			Destroy(eachObj.gameObject);
		}
		_prizeObjects.Clear();
	}
	
	
	/// <summary>
	/// Writes seven fields per prize, each followed by a comma: key, position x y z, and Euler
	/// angles x y z. One closing ; follows the last prize. Invariant culture keeps the decimal
	/// separator from becoming a comma that would split a number.
	/// </summary>
	public string ToOutData() {
		string returnText = string.Empty;
		foreach (var eachObj in _prizeObjects) {
			returnText += eachObj.unique_key.ToString() + ",";
			returnText += eachObj.transform.position.x.ToString(CultureInfo.InvariantCulture) + "," + eachObj.transform.position.y.ToString(CultureInfo.InvariantCulture) + "," + eachObj.transform.position.z.ToString(CultureInfo.InvariantCulture) + ",";
			var euler = eachObj.transform.eulerAngles;
			returnText += euler.x.ToString(CultureInfo.InvariantCulture) + "," + euler.y.ToString(CultureInfo.InvariantCulture) + "," + euler.z.ToString(CultureInfo.InvariantCulture) + ",";
		}
		return returnText + ";";
	}
	
	/// <summary>
	/// Reads fields in groups of seven. The trailing ; becomes a last element, so two prizes give
	/// 15 elements; groups start at 0 and 7, and at 14 too few remain, which ends the loop.
	/// </summary>
	public void InToData(string data) {
		var datas = data.Split(new char[]{','});
		int current_index = 0;
		
		while(current_index < datas.Length) {
			if((current_index+7) > datas.Length) { break; }
			var pos = new Vector3();
			var angle = new Vector3();
			int uniqueKey = -1;
			// A field that fails to parse leaves 0, because TryParse writes the default value on
			// failure.
			int.TryParse(datas[current_index], out uniqueKey);
			float.TryParse(datas[current_index+1], NumberStyles.Float, CultureInfo.InvariantCulture, out pos.x);
			float.TryParse(datas[current_index+2], NumberStyles.Float, CultureInfo.InvariantCulture, out pos.y);
			float.TryParse(datas[current_index+3], NumberStyles.Float, CultureInfo.InvariantCulture, out pos.z);
			float.TryParse(datas[current_index+4], NumberStyles.Float, CultureInfo.InvariantCulture, out angle.x);
			float.TryParse(datas[current_index+5], NumberStyles.Float, CultureInfo.InvariantCulture, out angle.y);
			float.TryParse(datas[current_index+6], NumberStyles.Float, CultureInfo.InvariantCulture, out angle.z);
			current_index += 7;
			
			// Only the first prize with a matching key is updated, and keys with no match are
			// skipped. The pose becomes the replay target, and both velocities are zeroed.
			foreach(var _prize in _prizeObjects) {
				if (_prize.unique_key == uniqueKey) {
					_prize._ReplayRotation = Quaternion.Euler(angle);
					_prize._ReplayPosition = pos;
					_prize.rigidbody.velocity = Vector3.zero;
					_prize.rigidbody.angularVelocity = Vector3.zero;
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Same layout as ToOutData with prize_id after the key, giving eight fields per prize.
	/// </summary>
	public string ToSaveData() {
		string returnText = string.Empty;
		foreach (var eachObj in _prizeObjects) {
			returnText += eachObj.unique_key.ToString() + ",";
			returnText += eachObj.prize_id.ToString() + ",";
			returnText += eachObj.transform.position.x.ToString(CultureInfo.InvariantCulture) + "," + eachObj.transform.position.y.ToString(CultureInfo.InvariantCulture) + "," + eachObj.transform.position.z.ToString(CultureInfo.InvariantCulture) + ",";
			var euler = eachObj.transform.eulerAngles;
			returnText += euler.x.ToString(CultureInfo.InvariantCulture) + "," + euler.y.ToString(CultureInfo.InvariantCulture) + "," + euler.z.ToString(CultureInfo.InvariantCulture) + ",";
		}
		return returnText + ";";
	}
	
	public void FromSaveData(string data) {
		// Clears all prizes first, so the loaded text replaces the current set.
		RemoveAllPrize();
		
		var datas = data.Split(new char[]{','});
		int current_index = 0;
		
		while(current_index < datas.Length) {
			if((current_index+8) > datas.Length) { break; }
			var pos = new Vector3();
			var angle = new Vector3();
			int uniqueKey = -1;
			int.TryParse(datas[current_index], out uniqueKey);
			int prizeId = -1;
			int.TryParse(datas[current_index+1], out prizeId);
			
			float.TryParse(datas[current_index+2], NumberStyles.Float, CultureInfo.InvariantCulture, out pos.x);
			float.TryParse(datas[current_index+3], NumberStyles.Float, CultureInfo.InvariantCulture, out pos.y);
			float.TryParse(datas[current_index+4], NumberStyles.Float, CultureInfo.InvariantCulture, out pos.z);
			float.TryParse(datas[current_index+5], NumberStyles.Float, CultureInfo.InvariantCulture, out angle.x);
			float.TryParse(datas[current_index+6], NumberStyles.Float, CultureInfo.InvariantCulture, out angle.y);
			float.TryParse(datas[current_index+7], NumberStyles.Float, CultureInfo.InvariantCulture, out angle.z);
			current_index += 8;
			
			
			// Each spawn advances _currentUniqueId and plays the pickup sound, and the saved key
			// then overwrites the assigned one. A prize_id past the prefab table throws.
			var info = AddPrizeID(prizeId);
			info.unique_key = uniqueKey;
			info.transform.rotation = Quaternion.Euler(angle);
			// Rotation is set on the transform, while the position goes through the Rigidbody.
			info.rigidbody.MovePosition(pos);
			info.rigidbody.velocity = Vector3.zero;
			info.rigidbody.angularVelocity = Vector3.zero;
		}
	}
	
	/// <summary>
	/// Passes the replay flag to every tracked prize.
	/// </summary>
	public void SetAllPrizeRelpayMode(bool value) {
		foreach (var eachObj in _prizeObjects) {
			eachObj.SetReplayMode(value);
		}
	}
}
