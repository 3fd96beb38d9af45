/*
 * Builds the point shop screen from a billing list fetched from the server and runs the purchase
 * flow for each entry. StartRun requests the list, adds one grid child per entry that calls
 * BuyPoint when tapped, and then wires the footer buttons to text dialogs and the history screen.
 * BuyPoint first asks for the user's age once, stores it in PlayerPrefs and sends it to the
 * server. Later taps confirm the price and start the Android flow. Each store flow has three
 * steps: a server confirm that returns a receipt id, the native store purchase, and a server
 * purchase call that credits the points, can be retried on failure and then clears the store
 * transaction.
 */
using UnityEngine;
using System;
using UnityClassExtentions;
using ClassExtentions;
using UIExtention;
using LitJson;

public class PointShopUI : GeneralUI.ContentBody
{
    /// <summary>
    /// Grid that gets one child per billing entry and, once the list arrives, the spacer and the
    /// footer buttons. It is looked up in StartRun, so AddShopItem depends on StartRun having run
    /// first.
    /// </summary>
    protected UIList _shopItemGrid;
    /// <summary>
    /// Prefab passed to the grid for every shop entry. Nothing here assigns it, so it must be set
    /// before any items are added.
    /// </summary>
    public GameObject _shopItemPrefab;

    public override void StartRun()
    {
        base.StartRun();

        _shopItemGrid = _TransformDic["grd_shop_item"].GetComponent<UIList>();

        ApiBillingIndex api = new ApiBillingIndex();
        // The list is always requested with the Adult age type, whatever age the user entered in
        // BuyPoint.
        api.SetData(ApiBillingIndex.AgeType.Adult);

        api.SetOnSuccess(delegate (ApiBillingIndexResponce result)
        {
            // Each billing entry becomes one grid child, in the order the server returns them. A
            // tap passes that child's own billing record to BuyPoint.
            foreach (MBilling data in result.m_billing)
            {
                AddShopItem(data, delegate (PointShopItemChild child)
                {
                    // 購入処理
                    BuyPoint(child._billing);
                });
            }

            // Reparenting appends each object after the shop entries, so the spacer and the four
            // footer buttons end up below the list in this order. This happens only when the list
            // request succeeds.
            _TransformDic["spacer"].transform.parent = _shopItemGrid.transform;
            _UIBtnDic["btn_agreement"].transform.parent = _shopItemGrid.transform;
            _UIBtnDic["btn_history"].transform.parent = _shopItemGrid.transform;
            _UIBtnDic["btn_exchange"].transform.parent = _shopItemGrid.transform;
            _UIBtnDic["btn_transfer"].transform.parent = _shopItemGrid.transform;
        });

        api.SetOnFailed(delegate (TBaseResponse result)
        {
            // 失敗時の処理
        });

        // The request is sent before the button handlers below are set, and those handlers do not
        // depend on the list arriving.
        api.SendRequest();

        this._UIBtnDic["btn_agreement"].SetOnClick(delegate ()
        {
            // Opens the purchase terms text in the shared term viewer. The exchange and transfer
            // buttons below reuse the same viewer for the two legal notices.
            CustomContents.OpenPointShopTerm("Pt購入規約", 
            @"第1条  本規約の適用範囲
1. 本規約は、株式会社ミナトソフト(以下「当社」といいます)が企画開発し、運営する「神の手」にて提供する本サービスをご利用いただく上で、当社とユーザー間におけるＰＴの購入や使用について取り決めるものです。本サービスを利用する全てのユーザーは本規約の取決めを遵守する事とします。
2. 有料によるサービスの提供・利用について、当社が別途設ける個別のルール及び随時発行される各種の取り決め並びに通知等(実際の名称の如何を問いません。以下「個別規約」といいます)は、本規約と一体をなすものであり、個別規約の内容と本規約の内容とが異なる場合には、個別規約の内容が本規約の内容に優先して適用されます。

第2条  本規約の変更
1. 当社は、事前にユーザーへの通知を行うことなく、随時、必要に応じて本規約の内容を変更・改訂できるものとします。
2. 本規約は随時、「神の手」のウェブサイト画面 http://game.exampleもしくはダウンロードされたアプリケーション画面 (以下「本サイト」といいます)上に最新版の掲載を行い、ユーザーが常時参照できるようにするものとします。
3. ユーザーは「本サイト」を定期的に訪れ、本規約の変更事項を確認するものとします。ユーザーが本規約の変更を確認しないことにより発生した損害について、当社は責任を負わないものとします。

第3条  用語の定義
1. 本規約において「ユーザー」とは、本サービスを利用するに当たり、登録した全てのユーザーをいいます。
2. 本規約において「アカウント」とは、認証情報等、ユーザーを特定することが可能な情報をいいます。
3. 本規約において「ユーザーID」とは、当社がユーザーに付与した本サービス用のIDをいいます。
4. 本規約において「パスワード」とは、当社がユーザーに付与し、本サービス用に設定した文字と数字の組み合わせによるパスワードをいいます。
5. 本規約において「本サービス」とは、本サイトにおいて有料・無料を問わず提供するサービスのことをいいます。
6. 本規約において「ＰＴ」とは、本サイト内で使う事が出来るゲーム仮想通貨をいいます。
7. 本規約において「景品」とは、本サイト内のゲームで獲得できる景品をいいます。

第4条　 本サービスについて
1. ユーザーは、ＰＴを購入することにより、本サイトにおいて以下の権利を得ることができます。ＰＴの購入、並びに以下の権利の行使は、本規約が定める条件に従うものとします。
1）	ＰＴを利用する本サイトにてゲームに参加する権利
2）	本サイトによって獲得した景品の配送を受ける権利
2. 前項における「購入」とは、本規約が定める条件に従い、ユーザーが有料で入手したＰＴを、本サイトの中で自由に使用できる権利を得ることをいいます。
3. ユーザーは購入したＰＴの永続的あるいは物理的な所有権を所有するものではなく、「神の手」の本サイトでの記載に関わらず、別段に定める事由により本サービスが終了する場合でも、何らの償還・返金を要求することができないものとします。
4.ＰＴについて
1）	ＰＴの有効期限
ユーザーが所有するＰＴは、ユーザーがＰＴを購入した日から有効とします。またＰＴはユーザーが本サービスの利用資格を得ている期間のみ有効とし、ユーザーが利用停止や、別段に当社が定める事由により本サービスの利用資格を剥奪された場合は、所有しているＰＴは失効するものとします。また、当該失効の措置に対し、ユーザーは一切の苦情を申し立てできないものとします。
2）	ＰＴの使用
本サービスを利用する際、ユーザーは当該本サービスに対して当社が設定した必要なＰＴを、自身が所有するＰＴより消費することを承諾するものとし、その結果、本サービスを利用して消費したＰＴが当該ユーザーの保有するＰＴ残高より減少するものとします。
3）	ＰＴの償還・返金
ユーザーは利用停止時(当社からのユーザー資格解除を含む)、自身が所有しているＰＴ残高に対して、当社は一切の償還・返金を行なわないものとします。
5. 本サービスの利用料の額、利用料の支払方法、発生基準、算定方法等は、別途当社が規定する料金表等によるものとします。
6. 景品の配送について
ユーザーは、本サービスを利用して獲得した景品の配送を受けることが出来ます。
ユーザーは、獲得した景品を、獲得した日から30日目の24時まで保有することが出来ます。保有期間を過ぎた場合、ユーザーはそれらの配送を受ける権利を含めた一切の権利を失うものとします。
7. 配送料は原則かかりません。但しなんらかの事情で景品が届かない場合でも、保有期間中であれば有料にて再配達サービスを受ける事が出来ます。この場合、再配送料は300PTかかるものとします。
8. 当社は本サービスの利用料金や請求方法を何時でも変更することができるものとし、その変更通知は、当社本サイト上で公開されてから2日経過した時点で効力を持つものとします。利用料金・請求方法に関する全ての変更は当社本サイト上で公開されるものとし、ユーザーは、このような変更の有無、内容の通知を滞りなく知るために、定期的に当社本サイト上にある支払方法の内容を確認することに合意します。
9. 当社はユーザーによる本サービスの利用について、当社の判断により、別途利用額の制限をする場合があります。
10. ユーザーが支払う本サービス利用料金は、全て前払いにより支払われたＰＴの購入によるものとし、1度支払われた本サービス利用料金は一切返金しないものとします。ユーザーは、本サービスの利用のために発生した全ての料金(紛争などにより未確定のものも含みます)を当社に支払うものとします。
11．ＰＴは、本サイト内で購入する有料のもののほか、ＰＴの対象となる登録、招待、キャンペーンその他本サイトが指定する方法によって付与される無料のものがあります。

第5条 決済
1. ユーザーは、本サービス利用料(その他本サービスを通じてユーザーに債務が生じた場合はそれも含める)を、当社が別途定める支払い方法と条件に従い、支払うものとします。
2. ユーザーの本サービス利用時における各課金決済手段について、ユーザーとそれらの決済会社及び決済代行会社間で、料金その他の金銭債務を巡って紛争が生じた場合、ユーザーと当該当事者間で解決するものとし、当社はそれらに一切関与せず、一切の責任を負わないものとします。
3. クレジットカード及びクレジットカードの有効期限等の入力情報については、当社の委託先の決済代行会社へと受け渡され、当社では保管いたしません。
4. ユーザーは、本サイト上でApple及び当社が定める方法によりＰＴを購入することができます。
5．ユーザーが未成年者の場合は、法定代理人の同意を得てＰＴの購入を行っているものとみなします。またユーザーが未成年の場合上限金額を設けています。
・15歳以下　　1か月あたり5,000円まで。
・16歳以上19歳以下　1か月あたり20,000円まで。
・20歳以上　　購入限度額はございません。
6. ＰＴの購入金額は、当社が本サイト上で定めるものとします。ただし、為替や経済情勢の影響等により変更されることがあります。

第6条  本サービスの中断
1. 当社は当社の裁量により、ユーザーへ事前に通知することなく、いつでも本サービスの全部又は一部の提供を中断することができます。
2. 当社は、本サービスの中断に伴い、ユーザー又は第三者が被った損害について、一切の責任を負わないものとします。
3. ユーザーは本サービス中断に当たり、ユーザーが所有しているＰＴ残高に対して、一切の償還・返金を求めることができないものとします。

第7条  本サービスの中止
1. 当社は当社の裁量により、本サービス停止日より30日前までに「神の手」の本サイトにユーザーへの告知を掲載することにより、いつでも本サービスの全て又は一部の提供を中止することができるものとします。
2. 当社は本サービスの中止に伴って、ユーザー又は第三者が被った損害について、一切の責任を負わないものとします。
3. ユーザーは、本サービス中止の際に、ユーザーが所有しているＰＴ残高に関して、一切の償還・返金を求めることができないものとします。

第8条  免責事項
1. 当社は本サービスの運営・提供に関して、一切の責任を負うものではなく、本サービスに関してユーザー間、又はユーザーと第三者の間で何等かの問題・紛争・トラブル等が発生した場合であっても、これらについて一切の責任を負わないものとします。
2. 本サービスを提供するための機器の故障、トラブル、システムの障害、停電、並びに通信回線の異常など、当社の予測を超えた不可抗力によりユーザーに関するデータが遅延・消失することがあります。当社は、当社に故意または重過失がある場合を除いて、かかる事態の発生によりユーザーに関するデータが消失、遅延等した場合、及びこれによりユーザー及び第三者に生じた損害につき、一切責任を負わないものとします。
3. 本条の規定にもかかわらず、強行法規、裁判所の確定判決等により利用規約に規定する当社の免責が認められない場合には、当社はユーザーの被った直接損害に限り賠償する責任を負うものとします(すなわち逸失利益、結果損害その他の間接損害は、一切賠償の対象とはなりません)。
4. ユーザーが所有しているＰＴ残高に対しては、当該ＰＴの有効期限の終了、ユーザーの本サービス登録解約(当社からのユーザー資格の解除を含む)、本サービスの中断や中止等、事由を問わず当社は一切の償還・返金を行なわないものとします。
5. ユーザーが取得した景品について、ユーザーの保有期限が過ぎた後は、ユーザーは一切の権利を失い、当社はユーザーに対し保有や配送を含め一切の義務を負わないものとします。保有期限前にユーザーに配送した景品について、配送途中の過失による破損の場合を除き、ユーザーに対して当社は景品の品質などを含め一切の責任を持たないものとします。なお、配送途中の過失による破損の場合でも、景品が一点物、現物しか存在しないもの等の特定物の場合においては、同様のものを提供することができません。この場合、社会的に相当な範囲内で同程度の価値を有する景品を配送し、景品の送達完了とみなすものとします。ユーザーはかかる送達に関し一切の異議を述べることはできないものとします。

第9条  準拠法と紛争解決
本規約は日本法に準拠するものとします。ユーザーと当社との間で、本サービスに関連して何等かの問題・紛争・トラブル等が生じた場合には、当事者間で信義誠実の原則に則って協議によって解決を図るものとします。万が一、当事者間での協議により解決することができなかった場合には、東京地方裁判所を、当事者間の第一審の専属管轄裁判所として、その解決を図るものとします。
");
        });

        this._UIBtnDic["btn_history"].SetOnClick(delegate ()
        {
            CustomContents.OpenPointShopHistory();
        });

        this._UIBtnDic["btn_exchange"].SetOnClick(delegate ()
        {
            // The exchange button shows the notice required by the specified commercial
            // transactions act. The transfer button below shows the notice required by the payment
            // services act.
            CustomContents.OpenPointShopTerm("特定商取引法に基づく表示",
@"特定商取引法に基づく表示	　

事業者の名称・住所・電話番号
	株式会社ミナトソフト
　	　東京都港区見本町1-2-3
　	　　　見本ビル
　	　03-0000-0000

事業者の代表者または	
通信販売業務の責任者
　山田 太郎
	　
価格（税込）
	商品毎に記載

価格や送料以外の付帯的費用
	当サイトのページの閲覧、コンテンツ購入、ソフトウェアのダウンロード等に必要となるインターネット接続料金、通信料金等はユーザーの負担となります。 
　それぞれの料金は、ユーザーがご利用のインターネットプロバイダーまたは携帯電話会社にお問い合わせください。

代金の支払いの時期と方法	Pt購入時、即時決済
　	Googleウオレット、ｉＯＳ　Ａｐｐ内課金に準拠

商品の引き渡し時期
	申込受付時

	返品/返還の特約
	返品/返還不可
　	ｐｔ購入規約 第4条「本サービス」に記載されている通り、利用料金の返品/返還やその他の保証は一切いたしません。
");
        });

        this._UIBtnDic["btn_transfer"].SetOnClick(delegate ()
        {
            CustomContents.OpenPointShopTerm("資金決済法に基づく表示",
@"資金決済法に基づく表示

発行事業者
　株式会社ミナトソフト
　　東京都港区見本町1-2-3
　　　見本ビル

支払可能金額等
　上限はございません。 
　ただし、以下の通り、利用者の年齢により１つのゲームデータで1か月に購入できる額の上限が異なります。
　・15歳以下　　1か月あたり5,000円まで。
　・16歳以上19歳以下　1か月あたり20,000円まで。
　・20歳以上　　購入限度額はございません。

有効期間	　ユーザーが所有するＰＴは、ユーザーがＰＴを購入した日から有効とします。またＰＴはユーザーが本サービスの利用資格を得ている期間のみ有効とし、ユーザーが利用停止や、別段に当社が定める事由により本サービスの利用資格を剥奪された場合は、所有しているＰＴは失効するものとします。また、当該失効の措置に対し、ユーザーは一切の苦情を申し立てできないものとします。

ご相談窓口
　お客様相談室

使用場所
　サービスを提供するウェブサイト http://game.exampleもしくはダウンロードされたアプリケーション

利用上の注意
　原則払い戻しはいたしません。
　詳しくは、ＰＴ購入規約IOSをご覧ください。

未使用残高の確認方法
　サービス内の画面にて確認頂けます。

利用規約
　PT購入規約をご覧ください。 
");
        });

        CustomContents.VisibleSubHeader("Pt購入", false, true);
    }

    /// <summary>
    /// Grants points with no billing at all. After "yes", a second dialog opens, and the points are
    /// added and the header refreshed only when its OK is pressed. "No" passes a null callback and
    /// does nothing.
    /// </summary>
    public void DebugBuyPoint(string itemName, int ptValue)
    {
        DialogManager.instance.OpenDialogTwoButton("確認", itemName + "\n付与しますか？", "はい", (() =>
       {
           DialogManager.instance.OpenDialogOneButton("インフォメーション", itemName + "\n付与しました！", "ＯＫ", (() =>
           {
               UserDataManager.instance.DebugPointUp(ptValue);
               CustomContents.UpdateHeaderStatus();
           }));
       }),
       "いいえ", null, false);
    }

    /// <summary>ポイント購入開始</summary>
    public void BuyPoint(MBilling shopItem)
    {
        // A missing first_run key reads as 0, so the first tap on any item shows the age dialog
        // instead of a purchase. That tap ends once the age is saved, and the user has to tap an
        // item again to buy.
        if (PlayerPrefs.GetInt("first_run") == 0)
        {
            DialogBase dialog = DialogManager.instance.OpenDialogTwoButton("年齢確認", string.Empty, "はい", null, "いいえ", null, true);
            // The confirm button starts disabled, and nothing in this method enables it again.
            dialog._UIBtnDic["btn_positive"].interactable = false;
            GameObject content_obj = (GameObject)Instantiate(Resources.Load("UI/DialogContent/dialog_content_purchase_dob"));
            if (content_obj != null)
            {
                // SetParent keeps the world scale by default, so the local scale is reset to one
                // so that the content takes the dialog's scale.
                content_obj.transform.SetParent(dialog.gameObject.transform);
                content_obj.transform.localScale = Vector3.one;
                DialogContentPurchaseDob dialog_content = content_obj.GetComponent<DialogContentPurchaseDob>();
                dialog._UIBtnDic["btn_positive"].SetOnClick(delegate ()
                {
                    Debug.Log(dialog_content.GetMoneyLimit());
                    // All three values are saved before the dialog closes. Setting first_run to 1
                    // sends every later tap to the price confirmation instead.
                    PlayerPrefs.SetInt("first_run", 1);
                    PlayerPrefs.SetInt("money_limit", dialog_content.GetMoneyLimit());
                    PlayerPrefs.SetInt("current_age_box", dialog_content.GetSelectedIndex());
                    DialogManager.instance.CloseDialog(dialog);

                    // Reads back the limit just saved. Any nonzero value shows the
                    // guardian-consent notice, and zero skips it.
                    if (PlayerPrefs.GetInt("money_limit") != 0)
                    {
                        DialogManager.instance.OpenDialogOneButton("年齢確認", "\n\n未成年の方が有料ポイントを購入する場合、\n保護者に承諾を得て購入してください", "はい");
                    }

                    ApiUpdateAgeType api = new ApiUpdateAgeType();
                    // The server age type is the chosen index plus one, as a string: index 0 is
                    // sent as "1" and index 2 as "3". The result only goes to the log, and the
                    // local values are kept whether or not the update succeeds.
                    string type = (PlayerPrefs.GetInt("current_age_box") + 1).ToString();
                    api.SetData(type);
                    api.SetOnSuccess(delegate (TBaseResponse result) { Debug.Log("Age range was successfully updated..."); });
                    api.SetOnFailed(delegate (TBaseResponse result) { Debug.Log("Age range could not be updated..."); });
                    api.SendRequest();
                });
            }
        }
        else
        {
            // For example, Amount 500 and price 480 produce a message offering 500 Pt for 480 yen.
            // Cancel passes an empty action, so it only closes the dialog.
            string dialog_message = string.Format("{0} Ptを {1} 円で購入しますか？", shopItem.Amount, shopItem.price);
            DialogManager.instance.OpenDialogTwoButton("確認", dialog_message, "購入する", (() =>
            {
                // BuyPoint only starts the Android flow; StartBillingIOS is a separate entry
                // point.
                StartBillingAndroid(shopItem);
            }), "キャンセル", (() => { }), false);
        }
    }

    /// <summary>
    /// Asks the server to confirm the product, buys it from the store under the returned receipt
    /// id, parses the store's signed JSON and passes everything on to SendPurchaseAndroid.
    /// </summary>
    public void StartBillingAndroid(MBilling shopItem)
    {
        ApiBillingConfirmAndroid api_confirm = new ApiBillingConfirmAndroid();
        api_confirm.SetData(shopItem.product_id);

        api_confirm.SetOnSuccess(delegate (ApiBillingConfirmResponce confirmResult) {

            // The store gets the item's product id together with the server's receipt id. On
            // success it hands back the receipt id, the signed data and the signature.
            BillingManager.StartBillingAndroid(shopItem.product_id, confirmResult.receipt_id, (receipt_id, signedData, signeture) =>
            {
                Debug.LogError(receipt_id);
                Debug.LogError(signedData);
                Debug.LogError(signeture);

                GooglePlaySignedData googlePlaySignedData = null;
                // A parse exception is logged and leaves the object null. Control then falls into
                // the else branch instead of the exception leaving the store callback.
                try
                {
                    googlePlaySignedData = JsonMapper.ToObject<GooglePlaySignedData>(signedData);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
                if (googlePlaySignedData != null)
                {
                    SendPurchaseAndroid(shopItem, receipt_id, signedData, signeture, googlePlaySignedData);
                }
                else
                {
                    // The same limit message is shown for parse failures and confirm failures
                    // alike.
                    DialogManager.instance.OpenDialogOneButton("課金年齢制限", "月額課金額の上限に達しているため購入が出来ませんでした。", "ＯＫ");
                }
            }, error =>
            {
                // As on iOS: a store cancel shows the cancel notice, any other store error the purchase error.
                if(error == "cancel : historyId")
                {
                    DialogManager.instance.OpenDialogOneButton("購入キャンセル", "Pt購入がキャンセルされました。", "ＯＫ");
                }
                else
                {
                    DialogManager.instance.OpenDialogOneButton("購入エラー", "Pt購入処理がエラーとなりました。", "ＯＫ");
                }
            });

        });

        // Any confirm failure, whatever its cause, is reported as the monthly limit being reached,
        // and no store purchase starts.
        api_confirm.SetOnFailed(delegate (TBaseResponse result) {
            DialogManager.instance.OpenDialogOneButton("課金年齢制限", "月額課金額の上限に達しているため購入が出来ませんでした。", "ＯＫ");
        });
        api_confirm.SendRequest();
    }

    /// <summary>
    /// Sends the receipt id, the raw signed data, the signature and the parsed order id, product
    /// id, purchase time and state to the server. Time and state are sent as strings.
    /// </summary>
    public void SendPurchaseAndroid(MBilling shopItem, string receipt_id, string signedData, string signeture, GooglePlaySignedData googlePlaySignedData)
    {
        ApiBillingPurchaseAndroid api_purchase = new ApiBillingPurchaseAndroid();

        api_purchase.SetData(receipt_id, signedData, signeture, googlePlaySignedData.orderId, googlePlaySignedData.productId, googlePlaySignedData.purchaseTime.ToString(), googlePlaySignedData.purchaseState.ToString());
        api_purchase.SetOnSuccess(delegate (ApiBillingPurchaseResponce purchaseResult)
        {
            string dialog_message = string.Format("【{0} Pt】を購入しました！", shopItem.Amount);
            DialogManager.instance.OpenDialogOneButton("購入完了", dialog_message, "ＯＫ", () => { CustomContents.UpdateHeaderStatus(); });
            // The transaction is cleared right after the dialog opens, not when OK is pressed, and
            // only on server success. A failed send therefore keeps the same receipt id available
            // for the retry.
            BillingManager.instance.billingHelper.ClearTransaction(receipt_id);
        });
        api_purchase.SetOnFailed(delegate (TBaseResponse purchaseResult)
        {
            // Retry calls this method again with the same arguments. Each failure opens a new
            // one-button dialog, with no retry limit and no way to cancel.
            DialogManager.instance.OpenDialogOneButton("通信エラー", "通信に失敗しました\n通信環境をお確かめの上\nリトライを押してください", "リトライ", (() =>
            {
                SendPurchaseAndroid(shopItem, receipt_id, signedData, signeture, googlePlaySignedData);
            }));
        });
        api_purchase.SendRequest();
    }

    /// <summary>
    /// Same three steps as the Android flow, except that the store gets the product id from the
    /// confirm response. The store result goes straight to SendPurchaseIOS without any parsing.
    /// </summary>
    public void StartBillingIOS(MBilling shopItem)
    {
        Debug.Log("StartBillingIOS::" + shopItem.product_id);
        ApiBillingConfirmIOS api = new ApiBillingConfirmIOS();
        api.SetData(shopItem.product_id);

        api.SetOnSuccess(delegate (ApiBillingConfirmResponce confirmResult)
        {
            BillingManager.StartBillingIOS(confirmResult.product_id, confirmResult.receipt_id, (string historyId, string receipt) =>
            {
                // The store's history id becomes receipt_id in SendPurchaseIOS, and it is the key
                // cleared there after success.
                SendPurchaseIOS(shopItem, historyId, receipt);

            }, (string error) =>
            {
                // Only this exact string counts as a cancel. Any other error text gets the generic
                // purchase error.
                if(error == "cancel : historyId")
                {
                    DialogManager.instance.OpenDialogOneButton("購入キャンセル", "Pt購入がキャンセルされました。", "ＯＫ");
                }
                else
                {
                    DialogManager.instance.OpenDialogOneButton("購入エラー", "Pt購入処理がエラーとなりました。", "ＯＫ");
                }
            });

        });

        api.SetOnFailed(delegate (TBaseResponse result) {
            DialogManager.instance.OpenDialogOneButton("課金年齢制限", "月額課金額の上限に達しているため購入が出来ませんでした。", "ＯＫ");
        });
        api.SendRequest();
    }

    /// <summary>PT購入処理(iOS)</summary>
    public void SendPurchaseIOS(MBilling shopItem, string receipt_id, string receipt_data)
    {
        ApiBillingPurchaseIOS api_purchase = new ApiBillingPurchaseIOS();

        // Here the product id comes from the shop item, not from the confirm response that was
        // given to the store.
        api_purchase.SetData(receipt_id, receipt_data, shopItem.product_id);
        api_purchase.SetOnSuccess(delegate (ApiBillingPurchaseResponce purchaseResult)
        {
            string dialog_message = string.Format("【{0} Pt】を購入しました！", shopItem.Amount);
            DialogManager.instance.OpenDialogOneButton("購入完了", dialog_message, "ＯＫ", () =>
            {
                CustomContents.UpdateHeaderStatus();
            });
            BillingManager.instance.billingHelper.ClearTransaction(receipt_id);
        });
        // As on Android, the transaction is cleared only after server success, and Retry resends
        // the same receipt without limit.
        api_purchase.SetOnFailed(delegate (TBaseResponse purchaseResult)
        {
            DialogManager.instance.OpenDialogOneButton("通信エラー", "通信に失敗しました\n通信環境をお確かめの上\nリトライを押してください", "リトライ", (() =>
            {
                SendPurchaseIOS(shopItem, receipt_id, receipt_data);
            }));
        });
        api_purchase.SendRequest();
    }

    /// <summary>ポイントShopItemを追加</summary>
    public PointShopItemChild AddShopItem(MBilling shopItem, Action<PointShopItemChild> onClick)
    {
        // The grid builds the child from the prefab and the billing record and returns it;
        // StartRun does not use the returned child.
        return _shopItemGrid.AddItem<PointShopItemChild>(_shopItemPrefab, shopItem, onClick);
    }
}
