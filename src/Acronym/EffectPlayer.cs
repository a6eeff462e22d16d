/*
 * Plays child tweens and particle systems on enable, then deactivates the object once every tween
 * is disabled and no particles are alive.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace Acronym
{
	public class EffectPlayer : MonoBehaviour
	{
		private List<TweenBase> tweens = new List<TweenBase>();
		private List<ParticleSystem> particleSystems = new List<ParticleSystem>();

		private void OnEnable()
		{
			tweens.AddRange(GetComponentsInChildren<TweenBase>());
			particleSystems.AddRange(GetComponentsInChildren<ParticleSystem>());

			tweens.ForEach(t => t.PlayForward());
			particleSystems.ForEach(ps => ps.Play());
		}

		private void OnDisable()
		{
			tweens.Clear();
			particleSystems.Clear();
		}

		private void Update()
		{
			// All is true for an empty list, so with no such children the object turns off on its
			// first Update.
			if (tweens.All(t => t.enabled == false))
			{
				if (particleSystems.All(ps => ps.particleCount <= 0))
				{
					gameObject.SetActive(false);
				}
			}
		}
	}
}
