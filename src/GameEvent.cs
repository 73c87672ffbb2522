/// <summary>
/// Empty base type for the events raised through EventManager, such as car despawns and flattened
/// gravel piles.
/// </summary>
public class GameEvent
{

}
