/// <summary>
/// Questions the units' behaviour asks about their situation.
/// </summary>
public static class AIGenericConsiderations
{
	/// <summary>
	/// How near a villager must stand to its resource site to work it.
	/// </summary>
	private const float RESOURCE_SITE_REACH = 3f;

	public static bool IsAtResourceSite(Entity villager)
	{
		CharacterResourceComponent resource = villager.Get<CharacterResourceComponent>(ComponentType.CharacterResourceComponent);
		Entity site = resource == null ? null : resource.ResourceSiteEntity;
		return EntityUtils.IsValid(site) && EntityUtils.IsPositionTooClose(villager, site.Position, RESOURCE_SITE_REACH * RESOURCE_SITE_REACH);
	}
}
