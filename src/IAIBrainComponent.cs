using System.Collections.Generic;

/// <summary>
/// A unit's brain: the actions it can choose from, and what it does with the one chosen.
/// </summary>
public interface IAIBrainComponent
{
	List<GameComponentBase> GetComponents();
	void OnActionFound(AIActionBase action);
}
