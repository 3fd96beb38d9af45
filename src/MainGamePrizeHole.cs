/*
 * Detects prizes falling into the hole: a collision with an object on the Prize layer finds the
 * PrizeObject on that object or a parent, turns off its colliders and, if a handler is set, plays
 * a voice and passes the prize on.
 */
using System;
using UnityEngine;
using UnityClassExtentions;
using Sound;

public class MainGamePrizeHole : UnityClassExtentions.ExtendMonoBehaviour {

    public System.Action<PrizeObject> _onPrizeGet;

    public void SetOnPrizeGet(System.Action<PrizeObject> onGet)
    {
        _onPrizeGet = onGet;
    }

    public void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.layer == LayerMask.NameToLayer("Prize"))
        {
            var prize = collision.gameObject.GetComponent<PrizeObject>();

            if(prize == null)
            {
                prize = collision.gameObject.GetComponentInParent<PrizeObject>();
            }

            if (prize != null)
            {
                prize.SetAllColliderEnable(false);
                if(_onPrizeGet != null)
                {
                    SoundManager.instance.PlayVoice(1, 0);
                    _onPrizeGet(prize);
                }
            }

        }
    }
}
