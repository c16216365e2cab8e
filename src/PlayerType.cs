/// <summary>
/// In the order of the settings dropdowns' options, whose index is cast to it.
/// </summary>
public enum PlayerType {
    Human,
    AI
}
