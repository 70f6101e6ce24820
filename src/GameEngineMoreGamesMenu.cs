/// <summary>
/// The menu that lists the studio's other games.
/// </summary>
public class GameEngineMoreGamesMenu : GameEngineMenu
{
}
