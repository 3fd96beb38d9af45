/*
 * Public methods that activate or deactivate this GameObject, callable from events or other
 * scripts.
 */
using UnityEngine;

public class AnimationActionListener : MonoBehaviour
{
    public void SetActiveVisible(){
        this.gameObject.SetActive(true);
    }

    public void SetActiveHide()
    {
        this.gameObject.SetActive(false);
    }
}
