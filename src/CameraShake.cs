/*
 * Jitters the camera's local position randomly while shake is above 0, counting shake down by
 * decreaseFactor per second. Restores the position saved on enable when shake runs out or the
 * component is disabled.
 */
using UnityEngine;

public class CameraShake : Singleton<CameraShake>
{
	public Transform camTransform;
	
	public float shake = 0;
	public float shakeAmount = 0.2f;
	public float decreaseFactor = 1;

    private Vector3 originalPos;

	void Awake()
	{
		if (camTransform == null)
		{
            camTransform = (GetComponent(typeof(Transform))) as Transform;
		}
	}
	
	void OnEnable()
	{
        originalPos = camTransform.localPosition;
	}

    void OnDisable()
    {
        camTransform.localPosition = originalPos;
    }
	
	void Update()
	{
		// A paused game freezes the shake without using up its time.
		if (Time.timeScale == 0)
		{
			return;
		}

		if (shake > 0)
		{
            camTransform.localPosition = originalPos + Random.insideUnitSphere * shakeAmount;
			
			shake -= Time.deltaTime * decreaseFactor;

			if (shake <= 0)
			{
                shake = 0.0f;
				camTransform.localPosition = originalPos;
			}
		}
	}
}
