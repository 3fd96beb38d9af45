/*
 * Opens a one-button dialog and fills it with a content prefab chosen by the subclass.
 * CreateDialog adds T to the dialog only long enough to call the virtual GetPrefab, then removes
 * it. It instantiates the prefab under the dialog and returns that instance's T, or null if the
 * dialog or the instance could not be created.
 */
using UnityEngine;
using MiniJSON;

using UnityClassExtentions;

public class DialogContentBase : UIParts
{
    protected DialogBase _dialogBase;

    public DialogBase GetDialogBase()
    {
        return GetComponentInParent<DialogBase>();
    }

    public static T CreateDialog<T>(string title = "") where T : DialogContentBase
    {

        DialogBase dialog = DialogManager.instance.OpenDialogOneButton(title, string.Empty, string.Empty, null);

        if (dialog == null) { return null; }

        T content = dialog.gameObject.AddComponent<T>();

        GameObject prefab = content.GetPrefab();

        GameObject.Destroy(content);

        GameObject cont = (GameObject)GameObject.Instantiate(prefab);

        if (cont == null) { return null; }

        cont.transform.SetParent(dialog.gameObject.transform);
        cont.transform.localScale = Vector3.one;

        return cont.GetComponent<T>();
    }

    public virtual GameObject GetPrefab()
    {
        return Resources.Load<GameObject>("UI/DialogContent/dialog_content_category_password");
    }

}
