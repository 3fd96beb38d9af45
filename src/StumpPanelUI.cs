/*
 * Spawns the stump prefab under this panel at the given position, sets its label text, and adds a
 * UILinkTransform that targets LinkWorldObject and stores the position in its _Add field.
 */
using UnityEngine;
using UnityClassExtentions;

public class StumpPanelUI : SingletonMonoBehaviour<StumpPanelUI>
{
    public GameObject _stumpPrefab;

    public void AddStump(string text, Transform LinkWorldObject, Vector3 position)
    {
        var gObj = Instantiate(_stumpPrefab);

        gObj.transform.SetParent(this.transform);
        gObj.transform.position = position;
        gObj.transform.localScale = Vector3.one;
        
        Stump lbl = gObj.GetComponent<Stump>();

        lbl.SetStumpLabel(text);

        UILinkTransform link = gObj.AddComponent<UILinkTransform>();
        link._transform = LinkWorldObject;
        link._Add = position;
    }
}
