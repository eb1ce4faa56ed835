using UnityEngine;

/// <summary>
/// On an entity's root object: leads from a collider back to its entity.
/// </summary>
public class EntityRef : MonoBehaviour
{
	public Entity Entity { get; set; }
}
