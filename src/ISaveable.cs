/// <summary>
/// Part of a saved match. The file is read in the order it was written, so Load reads exactly
/// what Save wrote, in the same order.
/// </summary>
public interface ISaveable
{
	void Load(ES2Reader reader);
	void Save(ES2Writer writer);
}
