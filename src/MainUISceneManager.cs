/*
 * Waits, checking every frame, until the "main" content parent exists, then sets the normal
 * background and reopens the last page, or the title screen when OpenLastPage returns false.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityClassExtentions;
using GeneralUI;

public class MainUISceneManager : ExtendMonoBehaviour
{

    public override void StartRun()
    {
        base.StartRun();
        StartCoroutine(initial());
    }

    protected IEnumerator initial()
    {
        while (ContentsManager.GetContentParent("main") == null)
        {
            yield return true;
        }
        SingletonMonoBehaviour<ContentBackGround>.instance.SetNormalBG();
        if (!CustomContents.OpenLastPage())
        {
            CustomContents.OpenTitleScreen();
        }
    }
}
