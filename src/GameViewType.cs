/// <summary>
/// The view a match toggles between; every match opens in TopDownView.
/// </summary>
public enum GameViewType
{
	TopDownView,
	FirstPersonView,
}
