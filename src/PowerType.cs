/// <summary>
/// The boosters of the level HUD, with the ids of Inventory.Boosts.
/// </summary>
public enum PowerType
{
    undo = 10,
    shuffle,
    reverse,
    clear,
    change
}
