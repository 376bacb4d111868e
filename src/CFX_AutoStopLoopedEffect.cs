/*
 * Counts down effectDuration from each enable. At zero it stops the particles, including children,
 * and disables any CFX_Demo_Translate on the object.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class CFX_AutoStopLoopedEffect : MonoBehaviour
{
	private float cachedT = 0.0f;
	public float effectDuration = 2.5f;

	void OnEnable()
	{
		cachedT = effectDuration;
	}
	void Update()
	{
		if(cachedT > 0)
		{
			cachedT -= Time.deltaTime;
			
			if(cachedT <= 0)
			{
				GetComponent<ParticleSystem>().Stop(true);
				CFX_Demo_Translate moveScript = this.gameObject.GetComponent<CFX_Demo_Translate>();
				if(moveScript != null)
				{
					moveScript.enabled = false;
				}
			}
		}
	}
}
