using System;
using UnityEngine;

/// <summary>
/// csvに記録されたオブジェクトの位置と角度から、子オブジェクトを生成する
/// </summary>
public class ObjectPosRotCSV : MonoBehaviour
{
    public void BuildObject(string csv)
    {
        // 子ゲームオブジェクトを削除しておく。
        for (int i = gameObject.transform.childCount - 1; i >= 0; i--)
        {
            // Runs backwards because each child is removed at once, shifting the indices after it.
            DestroyImmediate(gameObject.transform.GetChild(i).gameObject, true);
        }

        string[] lines = csv.Split(new char[] { '\n' });
        foreach (string line in lines)
        {
            string[] cols = line.Split(new char[] { ',' });
            // Blank or short lines are skipped, and columns after the seventh are ignored.
            if (cols.Length < 7)
            {
                continue;
            }

            string name = cols[0];

            // Parsing uses the current culture and throws on bad numbers, leaving rows already
            // built in place.
            float px = float.Parse(cols[1]);
            float py = float.Parse(cols[2]);
            float pz = float.Parse(cols[3]);

            float rx = float.Parse(cols[4]);
            float ry = float.Parse(cols[5]);
            float rz = float.Parse(cols[6]);

            Vector3 p = new Vector3(px, py, pz);
            Vector3 r = new Vector3(rx, ry, rz);

            GameObject o = new GameObject(name);
            o.transform.SetParent(transform);

            o.transform.localPosition = p;
            o.transform.localEulerAngles = r;
        }
    }
}
