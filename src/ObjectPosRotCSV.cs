/*
 * Rebuilds this object's children from CSV text. Existing children are destroyed first, then each
 * line with at least seven comma-separated columns becomes an empty child named by column 0,
 * placed at the local position in columns 1–3 and rotated by the local Euler angles in columns
 * 4–6.
 */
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
            DestroyImmediate(gameObject.transform.GetChild(i).gameObject, true);
        }

        string[] lines = csv.Split(new char[] { '\n' });
        foreach (string line in lines)
        {
            string[] cols = line.Split(new char[] { ',' });
            // Blank lines, such as the one after a trailing newline, give a single column and are
            // skipped; any columns after the seventh are ignored.
            if (cols.Length < 7)
            {
                continue;
            }

            string name = cols[0];

            // Numbers are read with a dot decimal point whatever the device's culture; a bad number
            // throws, leaving rows already built in place.
            float px = float.Parse(cols[1], System.Globalization.CultureInfo.InvariantCulture);
            float py = float.Parse(cols[2], System.Globalization.CultureInfo.InvariantCulture);
            float pz = float.Parse(cols[3], System.Globalization.CultureInfo.InvariantCulture);

            float rx = float.Parse(cols[4], System.Globalization.CultureInfo.InvariantCulture);
            float ry = float.Parse(cols[5], System.Globalization.CultureInfo.InvariantCulture);
            float rz = float.Parse(cols[6], System.Globalization.CultureInfo.InvariantCulture);

            Vector3 p = new Vector3(px, py, pz);
            Vector3 r = new Vector3(rx, ry, rz);

            GameObject o = new GameObject(name);
            o.transform.SetParent(transform);

            o.transform.localPosition = p;
            o.transform.localEulerAngles = r;
        }
    }
}
