/// <summary>
/// An action a brain can choose: it scores itself, and rests for a while after it was chosen.
/// </summary>
public abstract class AIActionBase : GameComponentBase
{
	public abstract bool IsInCooldown { get; }

	public abstract void Evaluate(out float score, out float responseScore);
}
