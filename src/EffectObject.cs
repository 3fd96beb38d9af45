/*
 * Destroys its GameObject once its effect ends. With an Animator, that is when the layer-0 state's
 * normalized time passes 1. Without one, it is when _emitTime exceeds the child ParticleSystem's
 * duration.
 */
using UnityEngine;

public class EffectObject : MonoBehaviour
{
	protected Animator _animator;
	protected ParticleSystem _particle;

	[SerializeField]
	protected float _emitTime;

	void Start()
	{
		_animator = GetComponent<Animator>();
		_particle = GetComponentInChildren<ParticleSystem>();
	}

	void Update()
	{
		// Animator
		if(_animator != null){
			if(_animator.GetCurrentAnimatorStateInfo(0).normalizedTime > 1){
				// For Complete to Destroy
				this.OnFinish();
				return;
			}
		// For Particle Only
		}else if(_particle != null){
			// _emitTime is serialized, so a non-zero starting value shortens the wait.
			_emitTime += Time.deltaTime;

			if(_emitTime > _particle.duration){
				this.OnFinish();
			}
		}
	}

	protected virtual void OnFinish(){
		Destroy(this.gameObject);
	}
}
