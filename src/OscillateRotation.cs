using UnityEngine;

/// <summary>
/// Turns its object slowly back and forth around where it started: the menu camera's idle drift.
/// </summary>
public class OscillateRotation : MonoBehaviour
{
	public float angle = 3f;
	public float period = 10f;

	private Quaternion origin;
	private float time;

	public void OnEnable()
	{
		origin = transform.localRotation;
		time = 0;
	}

	public void Update()
	{
		time += Time.deltaTime;
		transform.localRotation = origin * Quaternion.Euler(0, angle * Mathf.Sin(time * 2f * Mathf.PI / period), 0);
	}
}
