public enum GameDifficulty
{
	Easy,
	Normal,
	Hard,
}
