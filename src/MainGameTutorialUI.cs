/*
 * Guides a first-time player through one crane round as a state machine that UpdateRun advances
 * each frame. Each step sets the talk text, the pointing hand and which controls are raised above
 * the dimming overlay, then waits for the MainGameMachine to reach a given step before moving on,
 * while button callbacks drive the start, end-scroll, retry and next transitions. Retry loops back
 * to the side-move step, and next ends at FINISH and loads the contents scene. The static
 * isTutorial flag is set while this UI lives and cleared when it is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using GeneralUI;
public class MainGameTutorialUI :ContentBody {

    /// <summary>
    /// OPENING, PUSH_START and RESULT have no per-frame work; they are left only through button
    /// callbacks.
    /// </summary>
    public enum Step
    {
        INIT,
        OPENING,
        PUSH_START,
        PUSH_SIDE,
        CAMERA_MOVE,
        PUSH_FORWERD,
        PUSH_DOWN,
        RESULT_WAIT,
        RESULT,
        FINISH
    }

    protected Step _step = Step.INIT;
    protected MainGameMachine _machine;
    protected MainGameControllerUI _controller;
    protected SwipeCameraController _cameraController;
    /// <summary>
    /// Divided by 100 before use, so the arm gets a gravity of 22.
    /// </summary>
    private const float difficultyParam2ArmGravity = 2200;
    /// <summary>
    /// Overlay tint saved in INIT so it can be restored after camera practice sets it to clear.
    /// </summary>
    protected Color _overlayColor;
    /// <summary>
    /// Set by the prize hole callback hooked in PUSH_DOWN; read for the result screen and by the
    /// next StartTutorialGame.
    /// </summary>
    public bool _isPrizeGet = false;
    public static bool isTutorial = false;

    public override void StartRun()
    {
        base.StartRun();
        // Stores the user's display id under the "user_id" key.
        UnityEngine.PlayerPrefs.SetString("user_id", ClassExtentions.SingletonClass<UserDataManager>.instance.user.display_user_id);
        Debug.Log(string.Format("Saving User ID: {0}", ClassExtentions.SingletonClass<UserDataManager>.instance.user.user_id));
        isTutorial = true;
    }

    public enum GuideType
    {
        None,
        Button_Tap,
        Button_Hover,
        Swipe_Camera
    }
    /// <summary>
    /// Clears the flag, which UpdateRun otherwise sets again every frame.
    /// </summary>
    public void OnDestroy()
    {
        isTutorial = false;
    }
    public override void UpdateRun()
    {
        base.UpdateRun();
        isTutorial = true;
        switch (_step)
        {
            case Step.INIT:
                {
                    // Setup runs once, since this case ends by moving to OPENING.
                    _machine = UnityClassExtentions.SingletonMonoBehaviour<MainGameManager>.instance.mainGameMachine;
                    // 2200 / 100 passes 22 to the arm, while the log line shows the undivided
                    // 2200.
                    _machine._armManager.SetArmGravity(difficultyParam2ArmGravity / 100);
                    Debug.Log(string.Format("***Difficulty parameter 2 (arm gravity) set to {0}***", difficultyParam2ArmGravity));
                    _controller = ContentsManager.GetContent<MainGameControllerUI>();
                    _cameraController = FindObjectOfType<SwipeCameraController>();

                    _overlayColor = _ImageDic["btn_overlay"].color;
                    VisibleResult(false);
                    _UIBtnDic["btn_retry"].SetOnClick(OnRetry);
                    _UIBtnDic["btn_next"].SetOnClick(FinishTutorialGame);
                    // The end-scroll button only raises a flag; CAMERA_MOVE picks it up on its
                    // next frame.
                    _UIBtnDic["btn_endScroll"].SetOnClick(() => { flgEndScroll = true; });
                    _UIBtnDic["btn_endScroll"].gameObject.SetActive(false);
                    _machine.PowerOnAndReset(true);
                    _machine._prizeManager.ResetPrizePosition();
                    _machine.SetIsKinematic(false);
                    // The start button stays hidden until the first tap on the overlay.
                    _controller._UIBtnDic["btn_start"].gameObject.SetActive(false);
                    SetGuideImage(GuideType.None);
                    SetMessageIcon(null);
                    SetTutorialNaviTalk(string.Format("{0}さん、ようこそ！\n神の手の遊び方を説明するよ", ClassExtentions.SingletonClass<UserDataManager>.instance.user.Name));
                    _UIBtnDic["btn_overlay"].gameObject.SetActive(true);
                    // The first overlay tap clears its own handler so it fires once, then shows
                    // and raises the start button and moves to PUSH_START.
                    _UIBtnDic["btn_overlay"].SetOnClick(() =>
                    {
                        _UIBtnDic["btn_overlay"].SetOnClick(null);
                        _controller._UIBtnDic["btn_start"].gameObject.SetActive(true);
                        SetUIOverlay(_controller._UIBtnDic["btn_start"].gameObject, true);
                        SetTutorialNaviTalk("『スタートボタン』をタップで\nプレイスタート！");
                        SetUIOverlay(_cameraController.gameObject, true);
                        _step = Step.PUSH_START;
                        SetGuideImage(GuideType.Button_Tap, _controller._UIBtnDic["btn_start"].transform.position);
                        _controller._UIBtnDic["btn_start"].SetOnClick(() =>
                        {
                            StartTutorialGame();
                        });
                    });
                    // Nothing in this class lowers the sound button again, so it stays above the
                    // overlay for the whole tutorial.
                    SetUIOverlay(_controller.SoundBtn.gameObject, true);
                    _step = Step.OPENING;
                }
                break;
            case Step.OPENING:
                break;
            case Step.PUSH_START:
                break;
            case Step.PUSH_SIDE:
                {
                    // Hides the overlay once the machine leaves SideMove; the activeSelf check
                    // keeps this to a single call.
                    if (_machine._step != MainGameMachine.Step.SideMove && _UIBtnDic["btn_overlay"].gameObject.activeSelf)
                    {
                        _UIBtnDic["btn_overlay"].gameObject.SetActive(false);
                    }
                    // Reaching FowardMove switches to camera practice: the overlay is tinted clear
                    // yet kept active, and the camera controller stays raised above it so swipes
                    // still reach it.
                    if (_machine._step == MainGameMachine.Step.FowardMove)
                    {
                        SetUIOverlay(_controller.SideBtn.gameObject, false);

                        _controller.ToggleBtn(_controller.ForwardBtn);
                        SetUIOverlay(_cameraController.gameObject, true);
                        _ImageDic["btn_overlay"].color = Color.clear;
                        _UIBtnDic["btn_overlay"].gameObject.SetActive(true);
                        SetGuideImage(GuideType.Swipe_Camera);
                        SetMessageIcon(null);
                        SetTutorialNaviTalk("景品の見やすい角度を探してみよう！\n");
                        _ImageDic["bg_talk"].overrideSprite = Resources.Load<Sprite>("nav/box_tutorial");
                        _TextDic["lbl_talk"].color = Color.white;
                        _TextDic["lbl_talk2"].text = "   画面をスクロールして狙いを定めてね";
                        _TransformDic["lbl_talk2"].anchoredPosition = new Vector2(0, _TransformDic["lbl_talk2"].anchoredPosition.y);
                        // Cleared so the end-scroll button waits for a fresh camera move to
                        // finish.
                        _cameraController._cameraMoveEnded = false;
                        _step = Step.CAMERA_MOVE;
                    }
                }
                break;
            case Step.CAMERA_MOVE:
                // The end-scroll button appears only after the camera controller reports a
                // finished move and before the button has been tapped.
                if(_cameraController._cameraMoveEnded && !flgEndScroll)
                {
                    _UIBtnDic["btn_endScroll"].gameObject.SetActive(true);
                }

                if (flgEndScroll)
                {
                    _UIBtnDic["btn_endScroll"].gameObject.SetActive(false);
                    _controller.ToggleBtn(_controller.ForwardBtn);
                    _ImageDic["btn_overlay"].color = _overlayColor;
                    _UIBtnDic["btn_overlay"].gameObject.SetActive(true);
                    SetGuideImage(GuideType.Button_Hover, _controller.ForwardBtn.transform.position);
                    SetMessageIcon(_controller.ForwardBtn.GetComponent<Image>().sprite);
                    SetTutorialNaviTalk("クレーンを奥に移動してみよう！\n");
                    _ImageDic["bg_talk"].overrideSprite = Resources.Load<Sprite>("nav/box_tutorial");
                    _TextDic["lbl_talk"].color = Color.white;
                    _TextDic["lbl_talk2"].text = "    を押し続けて操作してね";
                    _TransformDic["lbl_talk2"].anchoredPosition = new Vector2(120, _TransformDic["lbl_talk2"].anchoredPosition.y);
                    // Puts the machine in FowardMove again for the forward step; PUSH_FORWERD then
                    // waits for it to reach CatchMove.
                    _machine._step = MainGameMachine.Step.FowardMove;
                    SetUIOverlay(_controller.ForwardBtn.gameObject, true);
                    _step = Step.PUSH_FORWERD;
                }
                break;
            case Step.PUSH_FORWERD:
                {
                    // The overlay and hand are hidden once the machine leaves FowardMove.
                    if (_machine._step != MainGameMachine.Step.FowardMove && _UIBtnDic["btn_overlay"].gameObject.activeSelf)
                    {
                        _UIBtnDic["btn_overlay"].gameObject.SetActive(false);
                        SetGuideImage(GuideType.None);
                    }
                    // On CatchMove the forward button is lowered, the catch button raised, and the
                    // overlay shown again until the catch begins.
                    if (_machine._step == MainGameMachine.Step.CatchMove)
                    {
                        _UIBtnDic["btn_overlay"].gameObject.SetActive(true);
                        SetUIOverlay(_controller.ForwardBtn.gameObject, false);
                        SetUIOverlay(_controller.CatchBtn.gameObject, true);
                        _machine._step = MainGameMachine.Step.CatchMove;
                        SetGuideImage(GuideType.Button_Hover, _controller.CatchBtn.transform.position);
                        SetMessageIcon(_controller.CatchBtn.GetComponent<Image>().sprite);
                        SetTutorialNaviTalk(" 狙った景品を掴みとろう！\n");
                        _ImageDic["bg_talk"].overrideSprite = Resources.Load<Sprite>("nav/box_tutorial");
                        _TextDic["lbl_talk"].color = Color.white;
                        _TextDic["lbl_talk2"].text = "    を押し続けて操作してね";
                        _step = Step.PUSH_DOWN;
                    }
                }
                break;
            case Step.PUSH_DOWN:
                {
                    if (_machine._step != MainGameMachine.Step.CatchMove && _UIBtnDic["btn_overlay"].gameObject.activeSelf)
                    {
                        _UIBtnDic["btn_overlay"].gameObject.SetActive(false);
                    }
                    if (_machine._step == MainGameMachine.Step.CatchClose)
                    {
                        SetGuideImage(GuideType.None);
                        // Hooked only at CatchClose, so a prize falling earlier in the round is
                        // not counted; StartTutorialGame clears the flag again.
                        _machine._prizeHole.SetOnPrizeGet((prize) =>
                        {
                            _isPrizeGet = true;
                        });
                        SetUIOverlay(_controller.CatchBtn.gameObject, false);
                        _step = Step.RESULT_WAIT;
                    }
                }
                break;
            case Step.RESULT_WAIT:
                // Lowers the camera controller and shows the result panel as success or failure
                // from _isPrizeGet.
                if (_machine._step == MainGameMachine.Step.Result)
                {
                    SetUIOverlay(_cameraController.gameObject, false);
                    SetGuideImage(GuideType.None);
                    VisibleResult(true, _isPrizeGet);
                    _step = Step.RESULT;
                }
                break;
            case Step.RESULT:
                break;
            case Step.FINISH:
                // Runs each frame once FinishTutorialGame has set FINISH.
                AudioListener.pause = false;
                break;
        }
    }

    /// <summary>
    /// Turning bg_talk off and on runs its components' OnDisable and OnEnable again for every
    /// message.
    /// </summary>
    public void SetTutorialNaviTalk(string message)
    {
        _TextDic["lbl_talk"].text = message;
        _TransformDic["bg_talk"].gameObject.SetActive(false);
        _TransformDic["bg_talk"].gameObject.SetActive(true);
    }

    /// <summary>
    /// Records the tutorial as the last page action, fades out, loads ContentsScene inside the fade
    /// callback, then fades back in.
    /// </summary>
    public void FinishTutorialGame()
    {
        _step = Step.FINISH;
        CustomContents.SetLastPageActionHistory(CustomContents.OpenTutorialPassword);
        FadeManager.TransitionFade(true, () =>
        {
            Application.LoadLevel("ContentsScene");
            FadeManager.TransitionFade(false);
        });
    }

    /// <summary>
    /// A null sprite hides the icon; any other sprite shows it.
    /// </summary>
    public void SetMessageIcon(Sprite sprite)
    {
        if (sprite == null)
        {
            _ImageDic["img_icon"].gameObject.SetActive(false);
        }
        else
        {
            _ImageDic["img_icon"].gameObject.SetActive(true);
            _ImageDic["img_icon"].sprite = sprite;
        }

    }

    /// <summary>
    /// With no point given the hand goes to the world origin, as for Swipe_Camera in PUSH_SIDE.
    /// </summary>
    public void SetGuideImage(GuideType type)
    {
        SetGuideImage(type, Vector3.zero);
    }
    /// <summary>
    /// None only hides the hand and leaves its child images as they were; each other type shows the
    /// hand at point with exactly one of the three images.
    /// </summary>
    public void SetGuideImage(GuideType type, Vector3 point)
    {
        switch (type)
        {
            case GuideType.None:
                _TransformDic["_guide_hand"].gameObject.SetActive(false);
                break;
            case GuideType.Button_Tap:
                _TransformDic["_guide_hand"].gameObject.SetActive(true);
                _TransformDic["img_guide_tap"].gameObject.SetActive(true);
                _TransformDic["img_guide_hover"].gameObject.SetActive(false);
                _TransformDic["_guide_swipe"].gameObject.SetActive(false);
                _TransformDic["_guide_hand"].position = point;
                break;
            case GuideType.Button_Hover:
                _TransformDic["_guide_hand"].gameObject.SetActive(true);
                _TransformDic["img_guide_tap"].gameObject.SetActive(false);
                _TransformDic["img_guide_hover"].gameObject.SetActive(true);
                _TransformDic["_guide_swipe"].gameObject.SetActive(false);
                _TransformDic["_guide_hand"].position = point;
                break;
            case GuideType.Swipe_Camera:
                _TransformDic["_guide_hand"].gameObject.SetActive(true);
                _TransformDic["img_guide_tap"].gameObject.SetActive(false);
                _TransformDic["img_guide_hover"].gameObject.SetActive(false);
                _TransformDic["_guide_swipe"].gameObject.SetActive(true);
                _TransformDic["_guide_hand"].position = point;
                break;
        }

    }
    /// <summary>
    /// Raising adds or reuses a Canvas with override sorting at order 30000, so the object draws
    /// above canvases with a lower order, plus a GraphicRaycaster with no blocking so it still
    /// takes clicks. Lowering turns override sorting off but keeps the Canvas, and destroys the
    /// raycaster, so a later raise adds a new one.
    /// </summary>
    public void SetUIOverlay(GameObject obj, bool isOver)
    {
        if (isOver)
        {
            Canvas canvas = obj.GetComponent<Canvas>();
            if (canvas == null)
            {
                canvas = obj.AddComponent<Canvas>();
            }
            GraphicRaycaster raycast = obj.GetComponent<GraphicRaycaster>();
            if (raycast == null)
            {
                raycast = obj.AddComponent<GraphicRaycaster>();
            }
            canvas.overrideSorting = true;
            canvas.sortingOrder = 30000;
            raycast.blockingObjects = GraphicRaycaster.BlockingObjects.None;
        }
        else
        {
            Canvas canvas = obj.GetComponent<Canvas>();
            GraphicRaycaster raycast = obj.GetComponent<GraphicRaycaster>();
            if (canvas != null)
            {
                canvas.overrideSorting = false;
            }
            if (raycast != null)
            {
                Destroy(raycast);
            }
        }
    }
    /// <summary>
    /// Begins a round at the side-move step; called from the start button and from OnRetry.
    /// </summary>
    public void StartTutorialGame()
    {
        // A prize taken in the last round is put back first, then the flag is cleared for the new
        // round.
        if (_isPrizeGet)
        {
            _machine._prizeManager.ResetPrizePosition();
        }
        _isPrizeGet = false;
        _UIBtnDic["btn_overlay"].gameObject.SetActive(true);
        SetUIOverlay(_controller._UIBtnDic["btn_start"].gameObject, false);
        SetUIOverlay(_controller.SideBtn.gameObject, true);
        _controller.SetGameUI();
        _controller.SideBtn.interactable = true;
        // Sets the machine to SideMove directly; PUSH_SIDE then waits for it to reach FowardMove.
        _machine._step = MainGameMachine.Step.SideMove;
        SetGuideImage(GuideType.Button_Hover, _controller.SideBtn.transform.position);
        SetMessageIcon(_controller.SideBtn.GetComponent<Image>().sprite);
        SetTutorialNaviTalk("まずはクレーンを横に移動してみよう！\n");
        _ImageDic["bg_talk"].overrideSprite = Resources.Load<Sprite>("nav/box_tutorial");
        _TextDic["lbl_talk"].color = Color.white;
        _TextDic["lbl_talk2"].text = "    を押し続けて操作してね";
        _step = Step.PUSH_SIDE;
    }
    /// <summary>
    /// Hiding ignores isClear; showing picks the success or failure text and styling from it.
    /// </summary>
    public void VisibleResult(bool visible, bool isClear = false)
    {
        if (visible)
        {
            _UIBtnDic["btn_overlay"].gameObject.SetActive(true);
            _TransformDic["_result_confirm"].gameObject.SetActive(true);
            if (isClear)
            {
                SetMessageIcon(null);
                SetTutorialNaviTalk("やった！おめでとう！\n");
                _ImageDic["bg_talk"].overrideSprite = Resources.Load<Sprite>("nav/box_text");
                _TextDic["lbl_talk"].color = Color.black;
                _TextDic["lbl_talk2"].text = "もう一度練習していく？";
                _TransformDic["lbl_talk2"].anchoredPosition = new Vector2(110, _TransformDic["lbl_talk2"].anchoredPosition.y);
            }
            else
            {
                SetMessageIcon(null);
                SetTutorialNaviTalk("残念！\n");
                _ImageDic["bg_talk"].overrideSprite = Resources.Load<Sprite>("nav/box_text");
                _TextDic["lbl_talk"].color = Color.black;
                _TextDic["lbl_talk2"].text = "チュートリアル中は何度でも挑戦できるよ";
                _TransformDic["lbl_talk2"].anchoredPosition = new Vector2(0, _TransformDic["lbl_talk2"].anchoredPosition.y);
                Sound.SoundManager.instance.PlayVoice(3);
            }
        }
        else
        {
            _UIBtnDic["btn_overlay"].gameObject.SetActive(false);
            _TransformDic["_result_confirm"].gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Set by the end-scroll button and cleared by OnRetry, so every retry repeats the camera
    /// practice.
    /// </summary>
    private bool flgEndScroll = false;
    public void OnRetry()
    {

        VisibleResult(false);
        flgEndScroll = false;
        // RESULT_WAIT lowered the camera controller, so it is raised again before the new round.
        SetUIOverlay(_cameraController.gameObject, true);
        StartTutorialGame();
        // Set after StartTutorialGame, which changes the text but not this position left by the
        // result screen.
        _TransformDic["lbl_talk2"].anchoredPosition = new Vector2(120, _TransformDic["lbl_talk2"].anchoredPosition.y);
    }
}
