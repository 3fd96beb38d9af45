/*
 * Category selection screen and static helpers for entering a category. StartRun makes sure crane
 * data is loaded, first dealing with a game still in progress or with prizes lacking a delivery
 * address. It then fills three banner lists with the child categories of four fixed parent ids,
 * skipping any outside their display window. Tapping a banner goes through CheckOpenCategory,
 * which may require a code for password-protected categories, and then opens either the
 * sub-category screen or prize information. SendCategoryOpenWord submits an entered code and turns
 * server error codes into dialog messages.
 */
using UnityEngine;
using UIExtention;
using System;
using UnityEngine.SceneManagement;
using UnityClassExtentions;
using Sound;

public class SelectCategoryUI : GeneralUI.ContentBody
{
    public GameObject _free_play_title;
    public GameObject _event_title;
    public GameObject _other_title;

    public UIList _free_play_list;
    public UIList _event_list;
    public UIList _other_list;

    public GameObject _categoryBannerPrefab;
    public GameObject _backButtonPrefab;
    public GameObject _otherCategoryBannerPrefab;

    public override bool isReplaseChange()
    {
        return true;
    }

    public override void StartRun()
    {
        base.StartRun();
        // The lists fill only when CheckCraneIndex calls back. With a game in progress, that
        // happens only after the player retires it and the end request succeeds. With an
        // unassigned delivery address, it never happens from this call.
        CheckCraneIndex(() =>
        {
            SetCategoryList();
        });
        CustomContents.SetSubHeaderName("カテゴリから選ぶ");
        CustomContents.SetSubHeaderPrev(true);
        Sound.SoundManager.instance.PlayBGM(8);
        Sound.SoundManager.instance.BGMSource.volume = 0.6f;
        
    }

    public void SetCategoryList()
    {
        MCranePrize[] cranePrizes = ApiResponseDB.instance.GetPrizeCraneDatas(false);
        // All four parent ids go in one call, so categories from every group come back in a single
        // array and are placed by type, not by parent.
        long[] parrentIds = new long[4] { 8000000, 9000000, 7000000, 0 };
        MCraneCategory[] categorys = ApiResponseDB.instance.GetChildCraneCategory(parrentIds);
        bool isFreePlayExist = false;

        for (int i = 0; i < categorys.Length; i++)
        {
            MCraneCategory category = categorys[i];
            // DateTime.Parse throws on an unparsable date, which ends the loop for the remaining
            // categories. Both bounds are inclusive, so a category shows at exactly its start or
            // end time.
            DateTime startTime = DateTime.Parse(category.disp_start_date);
            DateTime endTime = DateTime.Parse(category.disp_end_date);
            if (TimeEx.NowDateTime() < startTime || TimeEx.NowDateTime() > endTime)
            {
                continue;
            }

            // CategoryType 2 goes to the free-play list and 1 to the event list. Any other value
            // goes to the other list, which uses the Other banner style.
            if (category.CategoryType == 2)
            {
                // Each handler reads the category back from the clicked row instead of capturing
                // the loop variable.
                AddFreePlayCategoryItem(category, (BannerListChild item) =>
                {
                    OnSelectCategory(item.craneCategory);
                });
                isFreePlayExist = true;
            }
            else if (category.CategoryType == 1)
            {
                AddEventCategoryItem(category, (BannerListChild item) =>
                {
                    OnSelectCategory(item.craneCategory);
                });
            }
            else
            {
                AddOtherCategoryItem(category, (BannerListChild item) =>
                {
                    OnSelectCategory(item.craneCategory);
                });
            }

        }


    }

    /// <summary>
    /// Decides where a tapped category leads once CheckOpenCategory lets it through. A category
    /// with children in the local data opens the sub-category screen. A leaf category first
    /// requests its prize list from the server.
    /// </summary>
    public static void OnSelectCategory(MCraneCategory category)
    {
        CheckOpenCategory(category, () =>
        {
            MCraneCategory[] childCategories = ClassExtentions.SingletonClass<ApiResponseDB>.instance.GetChildCraneCategory(new long[] { category.CraneCategoryId });
            // A null result and an empty result both mean no children, so the category is treated
            // as a leaf.
            if (childCategories == null || childCategories.Length < 1)
            {
                Debug.Log("id:" + category.CraneCategoryId);
                Debug.Log("optiontitle:" + category.option_title1);
                ApiListByCategory api = new ApiListByCategory();
                api.SetData(category.CraneCategoryId, false);
                // A non-empty option_title1 leads through prize information to option selection.
                // Otherwise the locally held prizes for the category, read after the request
                // succeeds, decide between an error dialog and prize information leading to room
                // selection.
                api.SetOnSuccess((ApiListByCategoryResponce result) =>
                {
                    if (!string.IsNullOrEmpty(category.option_title1))
                    {
                        CustomContents.OpenPrizeInfomation(category.CraneCategoryId, "オプション選択へ", new System.Action(() =>
                        {
                            CustomContents.OpenSelectOption(category);
                        }));
                    }
                    else
                    {
                        MCranePrize[] cranePrizes = ClassExtentions.SingletonClass<ApiResponseDB>.instance.GetPrizeCraneDatasAtCategory(category.CraneCategoryId, false);
                        if (cranePrizes == null || cranePrizes.Length < 1)
                        {
                            UnityClassExtentions.SingletonMonoBehaviour<DialogManager>.instance.OpenDialogOneButton("入力エラー", "景品情報の取得に失敗しました\n時間置いてもう一度お試しいただいて\n改善しない場合はサポートへお問い合わせください", "はい", null);
                            return;
                        }
                        else
                        {
                            CustomContents.OpenPrizeInfomation(category.CraneCategoryId, "台選択へ", new System.Action(() =>
                            {
                                CustomContents.OpenSelectRoom(category.CraneCategoryId);
                            }));
                        }
                    }
                });
                api.SetOnFailed((TBaseResponse result) =>
                {
                    UnityClassExtentions.SingletonMonoBehaviour<DialogManager>.instance.OpenDialogOneButton("入力エラー", "景品情報の取得に失敗しました\n時間置いてもう一度お試しいただいて\n改善しない場合はサポートへお問い合わせください", "はい", null);
                });
                api.SendRequest();
            }
            else
            {
                CustomContents.OpenSelectSubCategory(category.CraneCategoryId, false);
            }
        }, () =>
        {

        });
    }

    /// <summary>
    /// Runs action once crane data is available. With enableCache true and a non-empty local crane
    /// list, it calls action at once without a request. Otherwise it fetches the crane index; when
    /// checkPlaying is true, a game in progress or an unassigned delivery address each shows a
    /// dialog and returns without calling action directly.
    /// </summary>
    public static void CheckCraneIndex(System.Action action, bool enableCache = true, bool checkPlaying = true)
    {
        MCrane[] allCranes = ClassExtentions.SingletonClass<ApiResponseDB>.instance.GetAllCrane();
        if (enableCache == true && allCranes != null && allCranes.Length > 0)
        {
            if (action != null) action();
            return;
        }

        ApiCraneIndex craneIndex = new ApiCraneIndex();
        // Only a success handler is registered, so if the index request fails, action is not
        // called.
        craneIndex.SetOnSuccess((ApiCraneIndexResponce result) =>
        {
            if (checkPlaying == true && result.play_crane_data != null)
            {
                // The first button resumes the unfinished game by fetching its details and loading
                // the game scene; the second retires it.
                UnityClassExtentions.SingletonMonoBehaviour<DialogManager>.instance.OpenDialogTwoButton("注意", "プレイ中の台があります\n他の台でプレイする時はやめるボタンを押して\n終了させてください", "再開する", () =>
                {
                    ApiCraneDetail api = new ApiCraneDetail();
                    // long.Parse throws if crane_id is not an integer string; the retire branch
                    // uses the numeric CraneID instead.
                    api.SetData(long.Parse(result.play_crane_data.crane_id));
                    api.SetOnSuccess((ApiCraneDetailResponce r) =>
                    {
                        UnityClassExtentions.SingletonMonoBehaviour<FadeManager>.instance.SetTipsEnable(true); //Tips表示をONにする
                        FadeManager.TransitionFade(true, () =>
                        {
                            UnityClassExtentions.SingletonMonoBehaviour<ContentBackGround>.instance.SetBackEnable(false);
                            // These are the same GlobalOptions keys that OnStartGameButton in
                            // SelectRoomInfoUI sets before loading the same scene.
                            GlobalOptions.AddOption("activeCrane", r.m_crane);
                            GlobalOptions.AddOption("simulate", 0);
                            SceneManager.LoadScene("NetworkGameScene_rebuild");
                        });

                    });
                    api.SetOnFailed((res) =>
                    {
                        UnityClassExtentions.SingletonMonoBehaviour<DialogManager>.instance.OpenDialogOneButton("通信エラー", "通信に失敗しました\n通信環境をお確かめの上\nリトライを押してください", "はい");
                    });
                    api.SendRequest();
                }, "やめる", () =>
                {
                    // Retiring ends the play with Status.Retire. Only after that succeeds does
                    // action run, and a push request for the crane is then sent without callbacks.
                    long craneID = result.play_crane_data.CraneID;
                    ApiPlayEnd api = new ApiPlayEnd();
                    api.SetEndData(craneID, ApiPlayEnd.Status.Retire);
                    api.SetOnSuccess((res) =>
                    {
                        if (action != null) action();
                        ApiSendPush pushApi = new ApiSendPush();
                        pushApi.SetData(craneID);
                        pushApi.SendRequest();
                    });
                    api.SetOnFailed((res) =>
                    {
                        UnityClassExtentions.SingletonMonoBehaviour<DialogManager>.instance.OpenDialogOneButton("通信エラー", "通信に失敗しました\n通信環境をお確かめの上\nリトライを押してください", "はい");
                    });
                    api.SendRequest();
                }, false);
                return;
            }
            // The address check is reached only when no game is in progress, because that branch
            // returns first.
            if (checkPlaying == true && result.empty_address_flag == true)
            {
                UnityClassExtentions.SingletonMonoBehaviour<DialogManager>.instance.OpenDialogOneButton("注意", "配送先未決定の景品があります", "はい", () =>
                {
                    CustomContents.OpenSelectCollection();
                });
                return;
            }
            if (action != null) action();
        });
        craneIndex.SendRequest();
    }

    /// <summary>
    /// A category without a password goes straight to onSuccess with no request. Otherwise the
    /// server reports whether the category is already open for this user: open calls onSuccess, not
    /// open shows the code dialog with both callbacks, and a failed request calls onFailed.
    /// </summary>
    public static void CheckOpenCategory(MCraneCategory category, System.Action onSuccess, System.Action onFailed)
    {
        if (category.isPasswordEnable == false)
        {
            if (onSuccess != null)
            {
                onSuccess();
            }
            return;
        }

        ApiCheckCategoryOpen api = new ApiCheckCategoryOpen();
        api.SetData(category.crane_category_id);
        api.SetOnSuccess((ApiCheckCategoryOpenResponce result) =>
        {
            if (result.is_category_open == false)
            {
                DialogOpenCategory(category, onSuccess, onFailed);
            }
            else
            {
                if (onSuccess != null)
                {
                    onSuccess();
                }
            }
        });
        api.SetOnFailed((TBaseResponse result) =>
        {
            if (onFailed != null)
            {
                onFailed();
            }
        });
        api.SendRequest();
    }

    public static void DialogOpenCategory(MCraneCategory category, System.Action onSuccess, System.Action onFailed)
    {

        // This method returns right after creating the dialog and handing it the category and both
        // callbacks.
        DialogContentCategoryPassword dialogContent = DialogContentCategoryPassword.CreateDialog<DialogContentCategoryPassword>("コード入力");
        dialogContent.SetCategory(category);
        dialogContent.SetReaction(onSuccess, onFailed);


    }

    /// <summary>
    /// Forwards the category's crane_category_id string to the string overload.
    /// </summary>
    public static void SendCategoryOpenWord(MCraneCategory category, string code, System.Action<ApiSaveCategoryOpenResponce> onSuccess, System.Action<TBaseResponse> onFailed)
    {
        SendCategoryOpenWord(category.crane_category_id, code, onSuccess, onFailed);
    }

    /// <summary>
    /// Submits a code for a category. On success a confirmation dialog appears, and onSuccess runs
    /// only when its button is pressed. On failure an error dialog shows a message chosen by
    /// err_cd, and onFailed runs from its button.
    /// </summary>
    public static void SendCategoryOpenWord(string category_id, string code, System.Action<ApiSaveCategoryOpenResponce> onSuccess, System.Action<TBaseResponse> onFailed)
    {
        ApiSaveCategoryOpen api = new ApiSaveCategoryOpen();
        api.SetData(category_id, code);
        api.SetOnSuccess((ApiSaveCategoryOpenResponce result) =>
        {
            UnityClassExtentions.SingletonMonoBehaviour<DialogManager>.instance.OpenDialogOneButton("コード入力成功", "開放しました", "はい", () =>
            {
                if (onSuccess != null)
                {
                    onSuccess(result);
                }
            });

        });
        api.SetOnFailed((TBaseResponse result) =>
        {
            // This default message stays for any failure whose res_status is not 1, and for any
            // err_cd that neither switch lists.
            string errorMsg = "『0とo』『1とl』など\n入力間違いをチェックし、\n再度入力してください";
            if (result.res_status == 1)
            {
                Debug.Log("err_cd:" + result.err_cd);
                switch (result.err_cd)
                {
                    case "31":
                        errorMsg = "連続で5回以上間違った\nコードを入力したため、\n一定時間ロックされています。\n1時間後にリトライしてください。";
                        break;
                    case "32":
                    case "0":
                        errorMsg = "『0とo』『1とl』など\n入力間違いをチェックし、\n再度入力してください";
                        break;
                    case "33":
                        errorMsg = "そのコードはすでに使用済みです";
                        break;

                }
                // This second switch runs after the first and sets errorMsg again for every code
                // it lists, so its choice is what the dialog shows. For example, "34" gets the
                // same message as "33" only here.
                switch (result.err_cd)
                {
                    case "31":
                        errorMsg = "連続で5回以上間違った\nコードを入力したため、\n一定時間ロックされています。\n1時間後にリトライしてください。";
                        break;
                    case "32":
                        errorMsg = "『0とo』『1とl』など\n入力間違いをチェックし、\n再度入力してください";
                        break;
                    case "33":
                    case "34":
                        errorMsg = "そのコードはすでに使用済みです";
                        break;
                    case "0":
                        errorMsg = "『0とo』『1とl』など\n入力間違いをチェックし、\n再度入力してください";
                        break;
                }
            }

            UnityClassExtentions.SingletonMonoBehaviour<DialogManager>.instance.OpenDialogOneButton("入力エラー", errorMsg, "はい", () =>
            {
                if (onFailed != null)
                {
                    onFailed(result);
                }
            });
        });
        api.SendRequest();
    }

    /// <summary>
    /// Each Add method builds a BannerListChild from the shared template, with the category as row
    /// data plus the click handler. Free-play and event rows use the Normal banner type; other rows
    /// use Other.
    /// </summary>
    public BannerListChild AddFreePlayCategoryItem(MCraneCategory data, Action<BannerListChild> onClick){
        BannerListChild item = _free_play_list.AddItem<BannerListChild>(BannerListChild.Template, data, onClick);
        item.SetBannerType(BannerListChild.BannerType.Normal);
        return item;
    }

	public BannerListChild AddEventCategoryItem(MCraneCategory data, Action<BannerListChild> onClick){
		BannerListChild item = _event_list.AddItem<BannerListChild> (BannerListChild.Template, data, onClick);
		item.SetBannerType(BannerListChild.BannerType.Normal);
		return item;
	}

	public BannerListChild AddOtherCategoryItem(MCraneCategory category, Action<BannerListChild> onClick){
		BannerListChild item = _other_list.AddItem<BannerListChild> (BannerListChild.Template, category, onClick);
		item.SetBannerType(BannerListChild.BannerType.Other);
		return item;
	}
}
