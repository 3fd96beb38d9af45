/*
 * Shows the first won prize with its delivery address, and lets the player enter, confirm and save
 * one address for all won prizes at once. StartRun reads the prize list from GlobalOptions and
 * asks the server for the first prize's send info. If that has no zip code, it falls back to the
 * address held in the user settings. Two reactive properties, the registered flag and the current
 * address, are combined so that each change redraws the address labels and switches the buttons
 * between the editing, confirming and registered layouts. The input dialog writes back into the
 * address property, and a successful save sets the registered flag and may also copy the address
 * into the user settings.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;
using UniRx;
using UnityClassExtentions;

public class GetPrizeInputDistinationUI : GeneralUI.ContentBody
{
    // 景品情報
    MCranePrize prize;
    
    /// <summary>
    /// IDs of every prize in "getPrizes". The save request sends all of them with one address,
    /// while the send info is read only for the first prize.
    /// </summary>
    private long[] userPrizeIDList;

    /// <summary>
    /// Becomes true when the server already holds an address for the prize or when a save succeeds.
    /// Together with inputAddress it decides the button layout.
    /// </summary>
    private ReactiveProperty<bool> destinationRegistered = new ReactiveProperty<bool>();
    /// <summary>
    /// Address shown and edited on screen. A ReactiveProperty replays its current value to new
    /// subscribers, so the combined subscription in StartRun runs once at once with false and null,
    /// which shows the unregistered labels and the editing buttons.
    /// </summary>
    private ReactiveProperty <TUserAddress> inputAddress = new ReactiveProperty<TUserAddress>();

    // ボタンの状態で 登録済み 未登録 を判断
    enum State
    {
        Editable,
        Confirm,
        Registered
    }

    public override void StartRun()
    {
        base.StartRun();

        // Only the first prize is displayed and used for the send-info lookup.
        prize = GlobalOptions.GetOption<MCranePrize[]>("getPrizes")
            .FirstOrDefault();               

        userPrizeIDList = GlobalOptions.GetOption<MCranePrize[]>("getPrizes")
            .Select(p => p.UserPrizeId)
            .ToArray();

            
        // SetCranePrize ignores a null prize, so an empty prize list leaves the thumbnail and name
        // untouched.
        if (userPrizeIDList != null)
        {
            SetCranePrize(prize);
        }

        // BGMを流す
        SingletonMonoBehaviour<Sound.SoundManager>.instance.PlayBGM(9);
        SingletonMonoBehaviour<Sound.SoundManager>.instance.BGMSource.volume = 0.54f;
 
        // Stateにより ボタンを操作 景品アドレス登録情報に何も登録されていない場合は アドレスを入力させる
        GetSendInfo()
            .SelectMany(t_user_prize =>
            {
                // An empty zip code on the prize's send info means no address is registered for
                // this prize. The settings address is then offered as a starting point in editing
                // state; otherwise the saved address is shown as registered.
                if (string.IsNullOrEmpty(t_user_prize.zipcode))
                {
                    return GetSettingAddress()
                        .Select(t_user_address => new { state = State.Editable, address = t_user_address });
                }
                else
                {
                    return Observable.Return(new { state = State.Registered, address = t_user_prize.ToTUserAddress() });
                }
            })
            .Subscribe(anon =>
            {
                // Each of these two assignments triggers the combined subscription below, so the
                // screen may redraw twice.
                destinationRegistered.Value = anon.state == State.Registered;
                inputAddress.Value = anon.address;
            }, e =>
            {
                // A failed lookup is only logged, and the screen keeps its initial unregistered
                // layout.
                Debug.LogError(e);
            });

        // 配送先情報が変更されたら呼ばれる
        destinationRegistered.CombineLatest(inputAddress, (registered, address)=> new { registered, address })
            .Subscribe(anon =>
            {
                // Labels are redrawn first, then the button layout is chosen from the same pair of
                // values.
                SetUserDistination(anon.address);

                // Registered wins over fill state. Otherwise a fully filled address offers
                // confirmation; for example, an address lacking only tel stays Editable.
                if (anon.registered)
                {
                    SetButtonState(State.Registered);
                }
                else
                {
                    if (IsFilled(anon.address))
                    {
                        SetButtonState(State.Confirm);
                    }
                    else
                    {
                        SetButtonState(State.Editable);
                    }
                }
            });
    }

    /// <summary>
    /// ユーザー景品情報の取得
    /// </summary>
    /// <returns></returns>
    IObservable<TUserPrize> GetSendInfo()
    {
        // The request is built and sent on each subscription, and disposing the subscription
        // cancels it.
        return Observable.Create<TUserPrize>(observer => {
            ApiGetSendInfo api = new ApiGetSendInfo();
            api.SetData(prize.UserPrizeId);
            api.SendRequest();

            api.SetOnSuccess(r =>
            {
                observer.OnNext(r.t_user_prize);
                observer.OnCompleted();
            });

            api.SetOnFailed(r =>{
                // The server error code becomes the exception message; the null-conditional keeps
                // a null response from throwing here.
                observer.OnError(new Exception(r?.err_cd));
            });

            return Disposable.Create(() =>{
                api.Cancel();
            });
        });
    }
    /// <summary>
    /// ユーザー設定 配送先情報の取得
    /// </summary>
    /// <returns></returns>
    IObservable<TUserAddress> GetSettingAddress()
    {
        return Observable.Create<TUserAddress>(observer =>{
            ApiGetUserAddress api = new ApiGetUserAddress();

            api.SetOnSuccess(r =>
            {
                // The response r is not read; the address emitted is whatever UserDataManager
                // holds when the call succeeds.
                observer.OnNext(ClassExtentions.SingletonClass<UserDataManager>.instance.userAddress);
                observer.OnCompleted();
            });
            api.SetOnFailed(r =>{
                observer.OnError(new Exception(r?.err_cd));
            });

            api.SendRequest();

            // Disposing the subscription cancels a request that is still pending.
            return Disposable.Create(() =>{
                api.Cancel();
            });
        });
    }

    /// <summary>
    /// ユーザー配送先情報が変更されたら呼ばれる関数 ボタンのState
    /// </summary>
    /// <param name="state"></param>
    void SetButtonState(State state)
    {
        // Each case sets the visibility, label and click handler of the edit, submit and cancel
        // buttons. The cancel button sits at x = -115 beside the submit button, and moves to x = 0
        // only in Registered, where it is the only button left.
        switch (state)
        {
            case State.Editable:
            {
                    _UIBtnDic["btn_edit"].gameObject.SetActive(true);
                    _UIBtnDic["btn_edit"].SetOnClick(() =>
                    {                        
                        // The dialog starts from the current address. Its result goes back into
                        // inputAddress, which reruns the combined subscription and can move the
                        // screen to Confirm.
                        OpenInputDistinationDialog(inputAddress.Value, address =>
                        {
                            inputAddress.Value = address;
                        });
                    });

                    // While editing, the submit button opens the same input dialog as the edit
                    // button.
                    _TextDic["lbl_submit_destination"].text = "宛先を入力する";
                    _UIBtnDic["btn_submit_destination"].gameObject.SetActive(true);
                    _UIBtnDic["btn_submit_destination"].SetOnClick(() =>
                    {
                        OpenInputDistinationDialog(inputAddress.Value, address =>
                        {
                            inputAddress.Value = address;
                        });
                    });

                    _TextDic["lbl_cancel_destination"].text = "戻る";
                    _UIBtnDic["btn_cancel_destination"].transform.localPosition = new Vector3(-115f, -229.4f, -10252.2f);
                    _UIBtnDic["btn_cancel_destination"].SetOnClick(() =>
                    {
                        CustomContents.OpenBackPage();
                    });

                    break;
            }
            case State.Confirm:
            {
                    _UIBtnDic["btn_edit"].gameObject.SetActive(true);
                    _UIBtnDic["btn_edit"].SetOnClick(() =>
                    {
                        OpenInputDistinationDialog(inputAddress.Value, address =>
                        {
                            inputAddress.Value = address;
                        });
                    });

                    _TextDic["lbl_submit_destination"].text = "お届け先登録";
                    _UIBtnDic["btn_submit_destination"].gameObject.SetActive(true);
                    _UIBtnDic["btn_submit_destination"].SetOnClick(() =>
                    {
                        // Accepting the confirmation saves the address for all prize IDs. The last
                        // argument is true when the settings address is null or incomplete, so a
                        // first address is also stored in the user settings.
                        OpenConfirmDistinationDialog(inputAddress.Value, () =>
                        {
                                // 設定でアドレスが未登録の場合 設定にもアドレスを登録する
                                SaveSendInfo(userPrizeIDList, inputAddress.Value,
                                    ClassExtentions.SingletonClass<UserDataManager>.instance.user.email,
                                    (ClassExtentions.SingletonClass<UserDataManager>.instance.userAddress == null || !IsFilled(ClassExtentions.SingletonClass<UserDataManager>.instance.userAddress)));
                            });
                    });

                        _TextDic["lbl_cancel_destination"].text = "戻る";
                    _UIBtnDic["btn_cancel_destination"].transform.localPosition = new Vector3(-115f, -229.4f, -10252.2f);
                    _UIBtnDic["btn_cancel_destination"].SetOnClick(() =>
                    {
                        CustomContents.OpenBackPage();
                    });
                    break;
            }
            case State.Registered:
            {
                    _UIBtnDic["btn_edit"].gameObject.SetActive(false);
                    // Handlers are cleared as well as hidden, so a registered address cannot be
                    // edited or sent again from this screen.
                    _UIBtnDic["btn_edit"].SetOnClick(null);

                    _UIBtnDic["btn_submit_destination"].gameObject.SetActive(false);
                    _UIBtnDic["btn_submit_destination"].SetOnClick(null);

                    _TextDic["lbl_cancel_destination"].text = "戻る";
                    _UIBtnDic["btn_cancel_destination"].transform.localPosition = new Vector3(0, -229.4f, -10252.2f);
                    _UIBtnDic["btn_cancel_destination"].SetOnClick(() =>
                    {
                        CustomContents.OpenBackPage();
                    });
                    break;
            }
        }
    }

    /// <summary>
    /// UserDistinationName等を 表示に反映
    /// </summary>
    /// <param name="address"></param>
   void SetUserDistination(TUserAddress address)
   {
        // The caution text turns red when any of the six fields is missing, matching IsFilled.
        if(!IsFilled(address))
        {
            _TextDic["lbl_coution"].text = "<color=red>景品お届け先が未登録です</color>";
        }
        else
        {
            _TextDic["lbl_coution"].text = "獲得景品をこちらの住所にお届けします";
        }

        // Each label falls back to "未登録" on its own, so a partly filled address shows its known
        // fields.
        _TextDic["lbl_name"].text = (address != null && !string.IsNullOrEmpty(address.name)) ? address.Name : "未登録";
        _TextDic["lbl_pon"].text = (address != null && !string.IsNullOrEmpty(address.tel)) ? address.tel : "未登録";
        _TextDic["lbl_zip"].text = (address != null && !string.IsNullOrEmpty(address.zipcode)) ? address.zipcode : "未登録";
        _TextDic["lbl_city"].text = (address != null && !string.IsNullOrEmpty(address.city)) ? address.City : "未登録";
        _TextDic["lbl_town"].text = (address != null && !string.IsNullOrEmpty(address.town)) ? address.Town : "未登録";
        _TextDic["lbl_other"].text = (address != null && !string.IsNullOrEmpty(address.other)) ? address.Other : "未登録";
    }

    /// <summary>
    /// Static so other screens can reuse it. LastInputData is seeded with the base address before
    /// the form is created, and that shared field also carries the result back.
    /// </summary>
    public static void OpenInputDistinationDialog(TUserAddress baseAddress, Action<TUserAddress> onFinish)
    {
        DialogContentInputDestination.LastInputData = baseAddress;
        GameObject inputContent = null;

        // The yes handler captures inputContent, which is only assigned after the dialog opens.
        // The no button leaves inputAddress unchanged.
        DialogBase dialog = SingletonMonoBehaviour<DialogManager>.instance.OpenDialogTwoButton(
            "配送先変更",
            null,
            "はい", () =>
            {
                // The closed dialog is destroyed only at the end of the frame; disabling the form
                // now makes it write LastInputData before it is read.
                inputContent.SetActive(false);
                // onFinish receives whatever LastInputData holds after the form was disabled.
                if( onFinish != null) { onFinish(DialogContentInputDestination.LastInputData); }            
            },
            "いいえ", () =>
            {
                
            },
            true);

        dialog.SetDialogSize(new Vector2(600, 995));
        dialog.SetBlackBg(false);

        // The form is parented to the dialog, raised 50 units, and its whole hierarchy is moved to
        // the TransparentFX layer.
        inputContent = (GameObject)Instantiate(Resources.Load("UI/DialogContent/dialog_content_destination"));

        if (inputContent != null)
        {
            inputContent.transform.SetParent(dialog.gameObject.transform);
            inputContent.transform.localPosition = new Vector3(0, 50, 0);
            inputContent.transform.localScale = Vector3.one;
            inputContent.SetLayerAllChild(LayerMask.NameToLayer("TransparentFX"));
        }
    }

    /// <summary>
    /// Yes runs onFinish; "修正する" only closes, leaving the screen in Confirm so the address can be
    /// edited.
    /// </summary>
    void OpenConfirmDistinationDialog(TUserAddress address, Action onFinish)
    {
        DialogBase dialog = SingletonMonoBehaviour<DialogManager>.instance.OpenDialogTwoButton(
            "配送先情報確認",
            null,
            "はい", () =>
            {
                if (onFinish != null) { onFinish(); }
                

            },
            "修正する", () =>
            {
                
            },
            false);

        dialog.SetDialogSize(new Vector2(600, 700));
        dialog.SetBlackBg(true);

        GameObject confirmContent =
            (GameObject)Instantiate(Resources.Load("UI/DialogContent/dialog_content_destination_confirm"));
        if (confirmContent != null)
        {
            confirmContent.transform.SetParent(dialog.gameObject.transform);
            confirmContent.transform.localPosition = Vector3.zero;
            confirmContent.transform.localScale = Vector3.one;
            confirmContent.SetLayerAllChild(LayerMask.NameToLayer("TransparentFX"));

            // The address to review is handed to the confirm form's component.
            DialogContentConfirmDestination component = confirmContent.GetComponent<DialogContentConfirmDestination>(); 
            component.SetAddress(address);
        }
    }

    /// <summary>
    /// Sends one request that stores the address for every listed prize. Nothing changes locally
    /// until the server answers.
    /// </summary>
    void SaveSendInfo(long[] user_prize_id_list, TUserAddress address, string email, bool withSaveToSettings)
    {
        // 送信処理
        ApiSaveSendInfo api = new ApiSaveSendInfo();
        api.SetData(user_prize_id_list, address, email);

        api.SetOnSuccess(result =>
        {
            //ボタンの状態
            destinationRegistered.Value = true;
                
            // 設定画面の住所を同時に書き込む

            SingletonMonoBehaviour<DialogManager>.instance.OpenDialogOneButton(
                "お届け先登録完了",
                "<size=24>景品のお届け先登録が完了しました。\r\n景品の発送は準備が整い次第順次発送いたします。\r\n\r\n発送までにはお時間を頂く場合がございますので\r\n予めご了承ください。</size>",
                "はい", () =>
                {
                    CustomContents.OpenBackPage();
                });
                
            // The settings update resends the user's current name, age type, email and options
            // with only the address replaced. Its result is not handled.
            if(withSaveToSettings)
            {
                ApiUpdateSetting settingApi = new ApiUpdateSetting();
                TUserStatus user = ClassExtentions.SingletonClass<UserDataManager>.instance.user;

                settingApi.SetData(
                    user.Name,
                    user.age_type,
                    address,
                    user.email,
                    user.OptionMailMaga,
                    user.OptionPushEvent);

                settingApi.SendRequest();
            }
        });

        api.SetOnFailed(result =>
        {
            // On failure the flag stays false and the Confirm layout remains, so the player can
            // submit again.
            SingletonMonoBehaviour<DialogManager>.instance.OpenDialogOneButton(
                "通信エラー",
                "通信に失敗しました\n通信環境をお確かめください",
                "はい", null);
        });

        api.SendRequest();
    }
    
    /// <summary>
    /// 景品のサムネイル等をセットする関数
    /// </summary>
    /// <param name="prize"></param>
    void SetCranePrize(MCranePrize prize)
    {
        // A null prize is ignored. A missing DownloadImage returns before the prize name is set.
        if (prize != null)
        {
            // 景品サムネイル画像設定
            DownloadImage loadImage = _ImageDic["img_prize"].GetComponent<DownloadImage>();
            if (loadImage == null)
            {
                return;
            }

            // For example, thumnail "abc" loads assets/img/prize/thumnail/m/abc.png.
            string filename = $"assets/img/prize/thumnail/m/{prize.thumnail}.png";

            loadImage.SetImagePath(filename);
            loadImage.LoadStart(() =>
            {
                // The loading ring is hidden only when the load reports completion.
                if (loadImage.isLoadComplete)
                {
                    _TransformDic["img_load_ring"].gameObject.SetActive(false);
                }
            });

            // 景品名称設定
            _TextDic["lbl_prize_name"].text = prize.name;
        }
    }
    
    /// <summary>
    /// True only for a non-null address with name, tel, zipcode, city, town and other all
    /// non-empty. It decides both the button layout and whether the address is copied into the
    /// settings.
    /// </summary>
    bool IsFilled(TUserAddress address)
    {
        return !( address == null
            || string.IsNullOrEmpty(address.name)
            || string.IsNullOrEmpty(address.tel)
            || string.IsNullOrEmpty(address.zipcode)
            || string.IsNullOrEmpty(address.city)
            || string.IsNullOrEmpty(address.town)
            || string.IsNullOrEmpty(address.other));
    }

    /// <summary>
    /// Disposing the properties completes them, ending the subscriptions made in StartRun.
    /// </summary>
    void OnDestroy()
    {
        destinationRegistered.Dispose();
        inputAddress.Dispose();
    }
}
