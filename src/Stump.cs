/*
 * Sets the text shown on a stump's UI label.
 */
using UnityEngine;
using UnityEngine.UI;

public class Stump : MonoBehaviour
{
    public Text _lbl_text;

    public void SetStumpLabel(string text)
    {
        _lbl_text.text = text;
    }
}
