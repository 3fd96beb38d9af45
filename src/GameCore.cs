/*
 * Keeps the resident game core object alive across scene loads once started in play mode.
 */
using UnityEngine;

using UnityClassExtentions;

/// <summary>
/// 
/// ゲームの常駐クラス、ゲームの状態管理を行う
/// 
/// </summary>

public class GameCore : SingletonMonoBehaviour<GameCore> {

    public override void StartRun()
    {
        base.StartRun();

        DontDestroyOnLoad(gameObject);
    }

}
