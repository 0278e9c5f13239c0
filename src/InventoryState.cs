/// <summary>
/// Inventory states Items, Blocks, Objects, Weapons and Editor, numbered 0 to 4.
/// </summary>
public enum InventoryState
{
    Items,

    Blocks,

    Objects,

    Weapons,

    Editor,
}
