/*
 * Lists every GlobalOptions entry as a DebugOptionParameter row each time the panel is enabled.
 * Old rows are destroyed and one prefab is instantiated per option. The rows are then stacked 128
 * units apart and the grid is resized to fit. SaveAllOption writes each row back to GlobalOptions,
 * and SaveAllOptionsAsSimulation also sends the result as CSV text.
 */
using System.Collections.Generic;

using UnityClassExtentions;
using ClassExtentions;

using UnityEngine;
using UnityEngine.UI;

public class DebugOptionUI : MonoBehaviour
{
    /// <summary>
    /// コンテントの親
    /// </summary>
    public RectTransform _contentParent;

    public RectTransform _contentGrid;

    public GameObject _paramaterPrefab;

    /// <summary>
    /// Keeps rows in creation order, which is the order RefleshContentPosition stacks them in.
    /// </summary>
    public List<DebugOptionParameter> _contents = new List<DebugOptionParameter>();


    public void OnEnable()
    {
        ResetParameterContent();

        RefleshContentPosition();
    }

    public void ResetParameterContent()
    {
        foreach (DebugOptionParameter param in _contents)
        {
            Destroy(param.gameObject);
        }

        // Destroy takes effect at the end of the frame, so the list is cleared here to keep the
        // old rows from being positioned or saved.
        _contents.Clear();

        foreach (KeyValuePair<string, GlobalOptions.GlobalOptionParam> param in SingletonClass<GlobalOptions>.instance.option)
        {

            AddParameterContent(param.Key, param.Value.value);
        }
    }

    public void AddParameterContent(string key, object value)
    {
        GameObject param = Instantiate(_paramaterPrefab);

        param.transform.parent = _contentGrid;

        param.transform.localScale = Vector3.one;

        DebugOptionParameter opParam = param.GetComponent<DebugOptionParameter>();

        // An instance without the component stays under the grid but is not tracked, so later
        // resets do not destroy it.
        if(opParam != null)
        {
            _contents.Add(opParam);

            opParam.SetParameterKeyValue(key, value);
        }
    }

    public void RefleshContentPosition()
    {
        float x = 0;
        float y = 0;

        foreach(DebugOptionParameter param in _contents)
        {
            param.GetComponent<RectTransform>().localPosition = new Vector3(x, y);

            // Example: three rows land at y 0, -128 and -256; y ends at -384, which gives the grid
            // a height of 384 and a fixed width of 780.
            y = y - 128;
        }

        _contentGrid.sizeDelta = new Vector2(780, y * -1);
    }

    public void SaveAllOption()
    {
        foreach (DebugOptionParameter param in _contents)
        {
            param.SaveOption();
        }
    }

    /// <summary>
    /// 設定したパラメータをシミュレーションに反映させる
    /// </summary>
    public void SaveAllOptionsAsSimulation()
    {
        // Keeps the rows' values, then uploads them over the loaded simulation file as the
        // "key,value" lines SimulationCreationUI writes.
        SaveAllOption();
        string csv = string.Empty;
        foreach (DebugOptionParameter param in _contents)
        {
            csv += string.Format("{0},{1}\n", param._paramName, SingletonClass<GlobalOptions>.instance.option[param._paramName].value);
        }
        // UTF8Encoding(false) encodes the text without a byte order mark.
        StartCoroutine(TitleUI.UploadFile(NetworkUtill.GetServerURL() + "ghb/upload_file.php", "simulator/" + SingletonClass<GlobalOptions>.instance.FileName + ".csv",
            new System.Text.UTF8Encoding(false).GetBytes(csv), null, null, null));
    }
}
