/*
 * Base class for synced objects. Photon's serialize callback goes to SerializeData when writing
 * and to DeserializeData when reading. Subclasses override both and read fields in the order they
 * were written.
 */
using UnityEngine;

/// <summary>
/// 同期を行うオブジェクトは全てこれを継承する
/// </summary>
[RequireComponent(typeof(PhotonView))]
public class PhotonObject : Photon.MonoBehaviour {

	public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
		if (stream.isWriting)
        {
			SerializeData(stream);
        }
        else
        {
            DeserializeData(stream);
		}
	}

	public virtual void SerializeData(PhotonStream stream){}
    public virtual void DeserializeData(PhotonStream stream){}

}
