/*
 * Turns this object toward the camera every frame and scales it by its distance from the camera
 * plane.
 */
using UnityEngine;

public class CameraFacingBillboard : MonoBehaviour
{
	public Camera m_Camera;
	
	private Vector3 initialScale;
	
	public float objectScale = 1;
	
	void Start()
	{
		initialScale = transform.localScale;
		
		if (m_Camera == null)
		{
			m_Camera = Camera.main;
		}
	}
	
	void Update()
	{
		Plane cameraPlane = new Plane(m_Camera.transform.forward, m_Camera.transform.position);
		float distance = cameraPlane.GetDistanceToPoint(transform.position);
		// At distance 10 with objectScale 0.1, the scale equals the initial scale. Behind the
		// camera the distance is negative, which gives a negative scale.
		transform.localScale = initialScale * distance * objectScale;
		
		transform.LookAt(transform.position + m_Camera.transform.rotation * Vector3.back,
		                 m_Camera.transform.rotation * Vector3.up);
	}
}
