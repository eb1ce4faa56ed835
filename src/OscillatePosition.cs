using UnityEngine;

/// <summary>
/// Sways its object up and down around where it started: the menu camera's idle drift.
/// </summary>
public class OscillatePosition : MonoBehaviour
{
	public float amplitude = 0.5f;
	public float period = 8f;

	private Vector3 origin;
	private float time;

	public void OnEnable()
	{
		origin = transform.localPosition;
		time = 0;
	}

	public void Update()
	{
		time += Time.deltaTime;
		transform.localPosition = origin + Vector3.up * amplitude * Mathf.Sin(time * 2f * Mathf.PI / period);
	}
}
