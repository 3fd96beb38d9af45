/*
 * Fills six address labels from the TUserAddress passed to SetAddress. SetAddress must run before
 * StartRun, or the labels keep their prefab text.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogContentConfirmDestination : UIParts
{
    private TUserAddress address;

    public override void StartRun()
    {
        base.StartRun();

        if (address != null)
        {
            _TextDic["lbl_name"].text = address.Name;
            _TextDic["lbl_pon"].text = address.tel;
            _TextDic["lbl_zip"].text = address.zipcode;
            _TextDic["lbl_city"].text = address.City;
            _TextDic["lbl_town"].text = address.Town;
            _TextDic["lbl_other"].text = address.Other;
        }
    }

    public void SetAddress(TUserAddress address)
    {
        this.address = address;
    }
}
