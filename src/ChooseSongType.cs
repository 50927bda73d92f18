/// <summary>
/// Index for GameManager.SetChooseSongInfo: each index sets its own level and those below it
/// (1 class type, 2 lesson, 3 course, 4 the song list's level only).
/// </summary>
public enum ChooseSongType
{
    grade = 4,
}
