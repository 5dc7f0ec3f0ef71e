/*
 * Turns on the listed effect objects. AutoStopTime seconds later, when needStop is set, it
 * disables emission on each one's ParticleSystem. onStopEmission fires after the wait either way.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class TutorialParticlesStarter : MonoBehaviour
{
	public GameObject[]	particleSystems;
	public float 		AutoStopTime = 1f;
	public bool			needStop = true;
	public Action onStopEmission;

	public void PlayEffect()
	{
		StartCoroutine(AutoStop());
		foreach (var particleSystem in particleSystems)
		{
			particleSystem.SetActive(true);
		}
	}

	IEnumerator AutoStop()
	{
		yield return new WaitForSeconds(AutoStopTime);
		if(needStop)
		{
			foreach (var particleSystem in particleSystems)
			{
				// Each listed object needs a ParticleSystem component here.
				var comp = particleSystem.GetComponent<ParticleSystem>();
				var eM = comp.emission;
				eM.enabled = false;
			}
		}
		if(onStopEmission!=null)
			onStopEmission();
	}
}
