/*
 * Creates the GameCore prefab when no GameCore is found, then destroys its own object either way.
 */
using UnityEngine;

using UnityClassExtentions;

/// <summary>
/// 
/// シーンにGameCoreが存在しない場合に起動するクラス
/// 
/// </summary>

public class GameCoreInstantiate : MonoBehaviour {

    public GameObject gameCorePrefab;

    void Awake()
    {
        if(SingletonMonoBehaviour<GameCore>.instance == null)
        {
            Instantiate(gameCorePrefab);
        }

        Destroy(this.gameObject);
    }

}
